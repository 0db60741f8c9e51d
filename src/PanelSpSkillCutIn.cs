/*
 * Three battle-screen components. PanelSpSkillCutIn plays a special-skill cut-in. SetCutIn starts
 * a coroutine that waits for the character's body texture, shows the panel, skill text and chain
 * badge, starts three animations and pauses the game through PanelBattleGUI. Update then drives
 * the clip times from real time until _animationTime passes, then unpauses, hides everything and
 * resets the camera zoom. SideCharaItem fills one side-panel entry from a CharaBehavior and passes
 * clicks to its PanelSideCharacter. SpriteArrow moves a projectile along its local right axis,
 * hides it after its particle system's duration, and destroys it on some Player-tagged hits.
 */
using System;
using System.Collections;
using UnityEngine;

public class PanelSpSkillCutIn : MonoBehaviour
{
    public GameObject   _nullCutIn      = null;
    public GameObject   _nullChain      = null;
    public UIPanel      _nullCutInPanel = null;
    public GameObject   _nullText       = null;
    public UITexture [] _charaSprites   = null;
    public Animation    _cutInAnim      = null;
    public Animation    _chainAnim      = null;
    public Animation    _textAnim       = null;
    public float        _animationTime  = 0f;
    public UISprite     _chainNum       = null;
    public UILabel      _textLabel      = null;

    /// <summary>
    /// Chain badge sprites indexed by chainNum - 2, so chain 2 uses the first entry and chain 5 the
    /// last.
    /// </summary>
    private static readonly string[] _chainNumName = {
        "btl_gui_Logo_1st_01",
        "btl_gui_Logo_2nd_01",
        "btl_gui_Logo_3rd_01",
        "btl_gui_Logo_MAX_01"
    };

    // *** implements ***

    public void Start() {
        // Caches the named clip states so StartAnimation and UpdateAnimation can set their time
        // directly.
        _cutInAnimState = _cutInAnim["Special_1"];
        _chainAnimState = _chainAnim["SP_Chain_in_00"];
        _textAnimState  = _textAnim ["BattleHissatuJimaku_1"];
        _animStartTime  = 0.0f;
        _isCutInPlaying = false;
        // Everything starts hidden; PlayCutIn shows only the parts a given cut-in needs.
        _nullCutInPanel.enabled = false;
        _nullCutIn.SetActive(false);
        _nullChain.SetActive(false);
        _nullText.SetActive(false);
    }

    public void Update() {
        if (_isCutInPlaying) {
            UpdateAnimation();
        }
    }

    public void OnDestroy() {
        StopAllCoroutines();

        _nullCutInPanel = null;
        _nullCutIn      = null;
        _nullChain      = null;
        _nullText       = null;
        _charaSprites   = null;
        _cutInAnim      = null;
        _chainAnim      = null;
        _textAnim       = null;
        _chainNum       = null;
        _textLabel      = null;

        _cutInAnimState = null;
        _chainAnimState = null;
        _textAnimState  = null;
    }

    // *** operations ***

    public void SetCutIn(BattleParam param, int chainNum) {
        // Returns at once and callers poll IsCutInEnd; _isCutInPlaying stays false while the
        // coroutine waits for the texture, so IsCutInEnd reports true until the texture has loaded
        // and StartAnimation runs.
        StartCoroutine(PlayCutIn(param, chainNum));
    }

    public bool IsCutInEnd() {
        return !_isCutInPlaying;
    }

    // *** commands ***

    private IEnumerator PlayCutIn(BattleParam param, int chainNum) {
        InterfaceManager interface_manager = InterfaceManager.Get();
        CharaTexManager  tex_manager       = interface_manager.GetCharaTexManager();

        // Polls once per frame until the texture manager returns a non-null body texture for this
        // cid; if it never does, the coroutine keeps waiting.
        Texture     loadedTex  = tex_manager.GetBodyTexture(param.cid);
        while (null == loadedTex) {
            yield return null;
            loadedTex = tex_manager.GetBodyTexture(param.cid);
        }

        PanelBattleGUI panel_battle_gui = interface_manager.GetBattleGUI();
        _charaSprites[0].mainTexture = loadedTex;

        _nullCutInPanel.enabled = true;
        _nullCutIn.SetActive(true);
        string skillText = param.skillText;
        // The text strip is shown only for non-null, non-empty skill text.
        if (skillText != null && 0 < skillText.Length) {
            _nullText.SetActive(true);
            _textLabel.text = skillText;
        }
        // The badge appears only from the second chain on; e.g. chainNum 3 gives index 1, the
        // second name. The table covers chainNum 2 to 5.
        if (2 <= chainNum) {
            _nullChain.SetActive(true);

            _chainNum.spriteName = _chainNumName[chainNum - 2];
        }

        // The animation is started before the game is paused, and UpdateAnimation advances it only
        // while BattleManager reports a pause.
        StartAnimation();

        panel_battle_gui.PauseGame(true);
        panel_battle_gui.startTresureInfoExit();

        yield return null;
    }

    private void StartAnimation() {
        // Real time is the clock because the clip times are set by hand from it in
        // UpdateAnimation, not from game time.
        _animStartTime = Time.realtimeSinceStartup;
        _cutInAnim.Play();
        _chainAnim.Play();
        _textAnim.Play();
        // Times are reset to zero so each clip starts from its beginning on every cut-in.
        _cutInAnimState.time = 0.0f;
        _chainAnimState.time = 0.0f;
        _textAnimState .time = 0.0f;
        _isCutInPlaying = true;
    }

    private void UpdateAnimation() {
        // While not paused nothing moves, but real time keeps running, so once the pause returns
        // the clips jump ahead by the elapsed time.
        if (BattleManager.Get().IsPause()) {
            // Elapsed real seconds since StartAnimation; e.g. started at 10.0 and now 11.5 gives
            // 1.5 s for all three clips.
            float curTime = Time.realtimeSinceStartup - _animStartTime;
            _cutInAnimState.time = curTime;
            _chainAnimState.time = curTime;
            _textAnimState .time = curTime;

            // When elapsed time reaches _animationTime the cut-in ends: the game is unpaused, the
            // treasure info returns, the flag clears so IsCutInEnd returns true, the parts hide
            // and the zoom resets.
            if (curTime >= _animationTime) {
                PanelBattleGUI panelBattleGUI = InterfaceManager.Get().GetBattleGUI();
                panelBattleGUI.PauseGame(false);
                panelBattleGUI.startTresureInfoCome();
                _isCutInPlaying = false;

                _nullCutInPanel.enabled = false;
                _nullCutIn.SetActive(false);
                _nullChain.SetActive(false);
                _nullText.SetActive(false);

                CameraManager.Get().ResetZoom();
            }
        }
    }

    // *** attributes ***

    private AnimationState _cutInAnimState = null;
    private AnimationState _chainAnimState = null;
    private AnimationState _textAnimState  = null;
    /// <summary>
    /// Value of Time.realtimeSinceStartup when the current cut-in began.
    /// </summary>
    private float          _animStartTime  = 0.0f;
    private bool           _isCutInPlaying = false;
} // class PanelSpSkillCutIn

public class SideCharaItem : MonoBehaviour
{
    public UITexture	_charaIcon;
	public UISprite		_manaIcon;
	public UILabel		_manaLabel;
    public UIFilledSprite _hpGage;
    public UILabel      _charaName;
    public UILabel      _level;
	public UISprite _jobPanel;
	public UISprite _jobIcon;
	public UILabel		 _skillName;
#region ---Original


	/// <summary>
	/// Mana gem sprites indexed by the integer value of Constants.GetJobMana for the character's
	/// job type.
	/// </summary>
	readonly string[] _manaIconName = {
		"btl_gui_jem_blue_02",
		"btl_gui_jem_green_02",
		"btl_gui_jem_purple_02",
		"btl_gui_jem_red_02",
		"btl_gui_jem_yellow_02",
		"btl_gui_jem_s_empty",
	};

	/// <summary>
	/// Both job tables are indexed by charaParameter.jobtype, with five entries each.
	/// </summary>
	readonly string [] _jobPanelTable = {
		"main_gui_HelperJobPlate_Red",
		"main_gui_HelperJobPlate_Yellow",
		"main_gui_HelperJobPlate_Purple",
		"main_gui_HelperJobPlate_Green",
		"main_gui_HelperJobPlate_Blue",
	};
	readonly string [] _jobIconTable = {
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04",
	};
#endregion

    PanelSideCharacter _panelSideChara;
    CharaBehavior      _charaBehavior;

    string _charaIconName;     // 差し替える場合を見越して、文字列かクラスを持っておく
    
    void Awake()
    {
        _panelSideChara = null;
        _charaBehavior  = null;
    }

    public void SetSideCharacter(PanelSideCharacter parent, CharaBehavior chara)
    {
        _panelSideChara	= parent;
        _charaBehavior  = chara;
        
		// Without a character, the entry hides itself and leaves its widgets unset.
		if (_charaBehavior == null)
        {
			DebugUtils.Assert(false, "Character not found!\n");
            gameObject.SetActive(false);
            return;
        }
        
		_charaIcon.mainTexture = InterfaceManager.Get().GetCharaTexManager().GetIconTexture(chara._param.cid);

		//テキスト置き換え
		_manaIcon.spriteName = _manaIconName[(int)Constants.GetJobMana(chara._param.jobType)];
		// Shows the skill cost after a multiplication sign and a full-width space.
		_manaLabel.text	= "×　" + chara._param.skillCost; // 全角スペースですよ
        
        // The fill fraction is hp times the stored inverse of max hp; e.g. hp 300 with inv_hpMax
        // 1/1200 gives 0.25.
        _hpGage.fillAmount = _charaBehavior._param.hp * _charaBehavior._param.inv_hpMax;

        // The hero's name comes from the selected helper when this hero is a helper, and otherwise
        // from the player's hero name.
        if (_charaBehavior._param.cid != charaParameter.HERO_CID) {
            _charaName.text = _charaBehavior._param.dispName;
        } else {
            if ( chara._param.isHelper )
            {
                _charaName.text = DataManager.battle.selectedHelper.name;
            }
            else
            {
                _charaName.text = DataManager.user.player.heroName;
            }
        }

        _level.text = _charaBehavior._param.lv.ToString();

		charaParameter param = chara._param.getCharaParameter();
		_jobPanel.spriteName = _jobPanelTable[param.jobtype];
		_jobIcon.spriteName	= _jobIconTable[param.jobtype];
		// Resizes the job icon to its new sprite's native size.
		_jobIcon.MakePixelPerfect();
		_skillName.text = param.skillname;
    }

    /// <summary>
    /// Depends on SetSideCharacter having set _panelSideChara, which Awake leaves null.
    /// </summary>
    void OnClickSelect()
    {
		// clickされたので、対象情報を呼び出す
        _panelSideChara.SelectCharacter(_charaBehavior);
    }
}

public class SpriteArrow : MonoBehaviour
{
    public ParticleSystem   _parentObj;     // 生成元
    public float            _initialVelocity;      // 飛翔速度
    
    Transform   _myTrans;
    float       _yRot;
    float       _counter;
    float       _maxDispTime;

    void Start()
    {
        _myTrans    = gameObject.transform;
        _counter    = 0.0f;

        // The particle start rotation is in radians; it is kept for the hit filter in
        // OnTriggerEnter.
        _yRot       = _parentObj.startRotation;

        // Adds the particle start rotation (radians, converted to degrees) on top of the current rotation.
        _myTrans.Rotate(Vector3.up, _yRot * Mathf.Rad2Deg);

        // The lifetime equals the particle system's duration, counted down in Time.deltaTime
        // seconds.
        _maxDispTime = _parentObj.duration;
    }

    void Update()
    {
        if (_counter >= _maxDispTime)
        {
            gameObject.SetActive(false);
            return;
        }

        // The arrow travels along its local right axis, which the rotation in Start has turned;
        // the velocity is set again every frame.
        Vector3 forward = _myTrans.right;
        rigidbody.velocity = forward * _initialVelocity;

        _counter += Time.deltaTime;
    }

    public void OnTriggerEnter(Collider collisionInfo)
    {
        // Only objects tagged "Player" can stop the arrow.
        if (collisionInfo.gameObject.tag == "Player")
        {
            string targetName = collisionInfo.gameObject.name;
            
            // A rotation within ±1 radian (about ±57°) ignores objects whose name contains
            // "Chara"; any other rotation ignores names containing "Enemy". Any other
            // Player-tagged hit destroys the arrow.
            if (_yRot > -1.0f && _yRot < 1.0f)
            {
                if (targetName.Contains("Chara"))
                {
                    return;
                }
            }
            else
            {
                if (targetName.Contains("Enemy"))
                {
                    return;
                }
            }

            GameObject.Destroy(gameObject);
        }
    }
}
