/*
 * Runs the conquest stage-select panel, which also plays a stage-clear sequence. Each frame,
 * Update either steps through the clear sequence (seal stamp, reward panel, advance to the next
 * division, optional switch to the reward sequence) or refreshes the selection screen: bravery
 * gauge or countdown, recovery timer, item button, page arrows and start label. InitWindow must
 * follow Awake to supply the parent, reward list and starting stage. It initializes the division
 * list (expedition counts) and the stage list (blocks), then BringIn starts the tween that
 * TweenEnd completes. Button handlers share the _decided flag, so one action locks out the rest
 * until it is reset, and most pass the choice to the parent object by SendMessage.
 */
using UnityEngine;
using mpProtocol;
using System.Collections.Generic;

public class PanelConquestStageSelect : MonoBehaviour
{

    /// <summary>
    /// Steps of the clear sequence: Animation until the result panel is done, StageChange while
    /// waiting to advance, TreasureCheck while a card-type first reward may switch sequence, and
    /// Finish when the sequence is over.
    /// </summary>
    private enum eState
    {
        Animation = 0,
        StageChange,
        TreasureCheck,
        Finish,
    }

    /// <summary>
    /// StageSelect shows the normal selection controls. StageClear hides them and runs the clear
    /// branch of Update until the Finish state switches the type back.
    /// </summary>
    public enum eWindowType
    {
        StageSelect = 0,
        StageClear,
    }

    private static readonly int MaxTreasureNum = 2;


    private PanelConquestStageSelect.eState _state = eState.Animation;
    private float _jingleTime = 0.0f;
    private float _touchTime = 0.0f;
    private float _touchTimeMax = 1.0f;

    public UILabel _textStartButton = null;
    public GameObject _nullButtons = null;

    public GameObject _nullReward = null;
    public GameObject _nullRoot = null;

    public UITweener _tweener;
    public GameObject _nullSeal = null;
    public Animation _sealAnimation;
    public GameObject _sealEffect;
    public GameObject _nullArrow = null;

    public GameObject _nullBrave = null;
    public GameObject _nullBraveryTime = null;
    public GameObject _nullUseItem = null;
    public UISlicedSprite _useItemBase;
    public UISprite _useItemIcon;
    public UILabel _useItemText;
    public UILabel _useItemNumText;
    public UIButton _useItemButton;

    public GameObject _arrowL = null;
    public GameObject _arrowR = null;
    public GameObject _stageArrowL = null;
    public GameObject _stageArrowR = null;

    public GameObject _stageBGList = null;
    public GameObject _divisionInfoList = null;

    public UIButton _buttonBase = null;
    public UIButton _buttonMenu = null;
    public UIButton _buttonHome = null;

    public Transform _soulIcon;
    /// <summary>
    /// Local x scale given per bravery point. For example, 3 points make the soul icon 78 wide.
    /// </summary>
    private readonly float _soulSize = 26.0f;

    public UILabel _txtRefreshTime;
    public UILabel _braveryRestTime;

    public GameObject[] _tresureBoxObject;
    private int TreasureLeftX = -200;
    private int TreasureRightX = 200;

    private GameObject _parent = null;

    private PanelConquestStageWindow _conquestStageWindow = null;

    private string _funcName = string.Empty;

    /// <summary>
    /// Used as the flick amount for both lists: the negative value pages forward and the positive
    /// value pages back, the same sign convention OnTapArrow uses.
    /// </summary>
    enum DistancePage
    {
        ToNext = -10,
        ToBack = 10,
    }

    private PanelConquestStageSelect.eWindowType _windowType = eWindowType.StageSelect;

    public PanelConquestStageList _stageList = null;
    public PanelConquestDivisionList _divisionList = null;
    private int _currentStageIdx = 0;

    private PanelConquestResult _conquestResult;
    private MapTextureManager _mapTexManager;

    private ConquestParam _conquestParam = null;

    private List<ItemDetail> _rewardItem = new List<ItemDetail>();

    /// <summary>
    /// Set once a button action is taken, so later taps and Android back are ignored. It is cleared
    /// by BringIn, by setEnableButton(true) and by the stage info window's callback.
    /// </summary>
    private bool _decided = false;
    /// <summary>
    /// True from BringIn or Dismiss until TweenEnd. While true it blocks Android back and pauses
    /// _dispCount.
    /// </summary>
    private bool _isPlayingTween = false;
    /// <summary>
    /// Decides what TweenEnd does at the end of a backward tween: destroy the panel or only hide
    /// _nullRoot. Awake sets it to true and Dismiss overwrites it.
    /// </summary>
    private bool _destroyOnDismiss = false;

    /// <summary>
    /// Delays in seconds for the clear sequence: seal after _dispCount passes 0.5, reward panel
    /// after _effectStartCount passes 2, Finish after _nextCount passes 1, and the reward sequence
    /// after _changeGetSequenceCount passes 0.7.
    /// </summary>
    private float _sealDelay = 0.5f;
    private float _treasureDelay = 2.0f;
    private float _nextDelay = 1.0f;
    private float _changeSequenceDelay = 0.7f;

    /// <summary>
    /// Accumulators of Time.deltaTime for the delays above. This class only ever increments them.
    /// </summary>
    private float _dispCount = 0;
    private float _nextCount = 0;
    private float _effectStartCount = 0;
    private float _changeGetSequenceCount = 0;

    /// <summary>
    /// Last recovery time written to the label. Starting at -1 makes any other first value trigger
    /// a redraw, and after that the label is rewritten only when the value changes.
    /// </summary>
    private int _braveFillTime;

    /// <summary>
    /// Makes Finish run only once per clear sequence.
    /// </summary>
    bool isNexStageFinish = false;
    /// <summary>
    /// True while the web info dialog is open. It blocks a second dialog and Android back.
    /// </summary>
    private bool _isInfoOpen = false;

    private GameObject _nullCommonDialog;
    private PanelCommonDialog _commonDialog;

    /// <summary>
    /// Copied from the result panel before that panel is destroyed. It decides whether Finish moves
    /// to TreasureCheck (card type) or straight to Finish.
    /// </summary>
    private ItemDetail _getFirstRewardItem;
    /// <summary>
    /// Resets the flags, hides the seal and arrow, and asks for every block banner of the current
    /// expedition to be loaded.
    /// </summary>
    void Awake()
    {
        _decided = false;
        _destroyOnDismiss = true;
        _isPlayingTween = false;
        _conquestStageWindow = null;
        _windowType = eWindowType.StageSelect;

        _nullSeal.SetActive(false);
        _nullArrow.SetActive(false);

        _stageBGList.SetActive(true);
        _divisionInfoList.SetActive(true);
        _isInfoOpen = false;

        _braveFillTime = -1;

        // Each block's stage_img_id is requested. PreloadConquestBgTexture skips negative ids.
        for (int i = 0; i < DataManager.conquest.getCurrentExpenditionData().blocks.Length; i++)
        {
            PreloadConquestBgTexture(DataManager.conquest.getCurrentExpenditionData().blocks[i].stage_img_id);
        }
        _getFirstRewardItem = null;
    }

    void Start()
    {


    }

    void Update()
    {
        // Android back acts as Home only on the active selection screen, and only when no action
        // is taken, no tween is running and the info dialog is closed.
        if (SequenceManager.IsAndroidBack() == true && SequenceManager.GetBlockFlag() == false)
        {
            if (this.gameObject.activeSelf == true)
            {
                if (_windowType == eWindowType.StageSelect &&
                    _decided == false && _isPlayingTween == false && !_isInfoOpen)
                {
                    GoHome();
                }
            }
        }

        // In StageClear mode this branch returns early, so the gauge, item and arrow updates below
        // wait until the type becomes StageSelect.
        if (_windowType == eWindowType.StageClear)
        {
            // 帰ってきて500ms後に表示
            if (_dispCount > _sealDelay && _nullSeal.activeSelf == false)
            {
                _nullSeal.SetActive(true);
                _sealAnimation.Play();
                SoundManager.GetSePlayer().PlaySE("SE_ENSEI_COMPLETED");
            }

            // Keeps the seal hidden during the first half second, unless the stage was already
            // cleared.
            if (_dispCount < _sealDelay && DataManager.conquest.isAlreadyCleared() == false)
            {
                _nullSeal.SetActive(false);
            }

            // Once the result panel reports done, its first reward is kept, the panel is
            // destroyed, and StageChange starts _nextCount.
            if (_conquestResult != null && _conquestResult.IsDone() && _state != eState.StageChange)
            {
                _getFirstRewardItem = _conquestResult.getFirstRewardItem();
                Destroy(_conquestResult.gameObject);
                _conquestResult = null;
                _state = eState.StageChange;
            }

            // スタンプを押す音タイミングに合わせて、エフェクトも表示する
            if (_nullSeal.activeSelf == true && _sealEffect.activeSelf == false)
            {
                string anim = "ConquestSeal";

                // Indexing the Animation by clip name gives that clip's state. Its time is seconds
                // into the clip, so the effect appears 0.05 s after the stamp starts.
                AnimationState aniState = _sealAnimation[anim];

                if (aniState.time >= 0.05f)
                {
                    _sealEffect.SetActive(true);
                }
            }

            // After the stamp finishes, the reward panel is created in the Animation state once
            // the treasure delay has passed, or at once if already cleared. With no rewards the
            // window returns to StageSelect, the state stays Animation, and the clear branch stops
            // next frame.
            if (_nullSeal.activeSelf == true && _sealAnimation.isPlaying == false)
            {
                if (_rewardItem != null && _rewardItem.Count > 0 && _conquestResult == null)
                {
                    if (_effectStartCount > _treasureDelay || DataManager.conquest.isAlreadyCleared() == true)
                    {
                        if (_state == eState.Animation)
                        {
                            SetReward();
                        }
                    }
                }
                if (_rewardItem == null || _rewardItem.Count == 0)
                {
                    _windowType = eWindowType.StageSelect;
                }

                _effectStartCount += Time.deltaTime;
            }

            // Finish runs once StageChange has lasted the next delay, or at once in StageChange
            // when already cleared. It also turns off the clear effect on both lists.
            if (_nextCount > _nextDelay || DataManager.conquest.isAlreadyCleared() == true)
            {
                if (isNexStageFinish == false &&
                    _state == eState.StageChange)
                {
                    Finish();
                    isNexStageFinish = true;
                    _stageList.setClearEffect(false);
                    _divisionList.setClearEffect(false);
                }
            }

            // The display timer pauses while a tween plays, so the seal delay counts from the end
            // of the BringIn tween.
            if (_isPlayingTween == false)
            {
                _dispCount += Time.deltaTime;
            }

            if (_state == eState.StageChange)
            {
                _nextCount += Time.deltaTime;
            }
            else if (_state == eState.TreasureCheck)
            {
                // TreasureCheck is only entered with a card-type reward. It changes to the Reward
                // sequence after the division list settles and the delay passes, storing the
                // current expedition count in ConquestStageNum first.
                if (_getFirstRewardItem != null)
                {
                    if (_getFirstRewardItem.isCardType &&
                        _divisionList.IsFixed() == true &&
                        _changeGetSequenceCount > _changeSequenceDelay)
                    {
                        SequenceManager.ChangeSequence("Reward");
                        PlayerPrefs.SetInt("ConquestStageNum", _divisionList.getCurrentExpenditionCount());
                        _state = eState.Finish;
                    }
                    _changeGetSequenceCount += Time.deltaTime;
                }
                else
                {
                    _state = eState.Finish;
                }

            }
            else if (_state == eState.Finish)
            {
                // Returning to StageSelect restores the buttons and makes IsDone true.
                if (_windowType != eWindowType.StageSelect)
                {
                    _windowType = eWindowType.StageSelect;
                    setButtons();
                }
            }

            return;
        }
        else
        {
            _sealEffect.SetActive(false);
        }

        // During bravery time the gauge is swapped for a countdown. For example, 125 s shows as "
        // 2:05", because {0,2} pads the minutes to width two.
        if (DataManager.conquest.isbraveryTime)
        {
            if (_nullBrave.activeSelf == true)
            {
                _nullBrave.SetActive(false);
            }
            if (_nullBraveryTime.activeSelf == false && _nullBrave.activeSelf == false)
            {
                _nullBraveryTime.SetActive(true);
            }
            int total_sec = DataManager.conquest.braveryTime;
            int min = total_sec / 60;
            int sec = total_sec % 60;
            _braveryRestTime.text = string.Format("{0,2}:{1:D2}", min, sec);
        }
        else
        {
            if (_nullBrave.activeSelf == false && _nullBraveryTime.activeSelf == false)
            {
                _nullBrave.SetActive(true);
            }
            if (_nullBraveryTime.activeSelf == true)
            {
                _nullBraveryTime.SetActive(false);
            }

            // Zero or negative bravery hides the icon instead of scaling it to zero width.
            int brave = DataManager.conquest.braveNow;
            if (brave > 0)
            {
                _soulIcon.gameObject.SetActive(true);
                float size = _soulSize * brave;
                Vector3 temp = _soulIcon.localScale;
                temp.x = size;
                _soulIcon.localScale = temp;
            }
            else
            {
                _soulIcon.gameObject.SetActive(false);
            }

            // 勇気回復時間
            int braveFillTime = DataManager.conquest.braveFillTime;

            // For example, with recovery_time 300, a value of 650 gives 650 % 300 = 50, shown as "
            // 0:50". A value of 600 gives 0, which becomes 300 and shows " 5:00", so an exact
            // multiple shows a full interval.
            if (braveFillTime != _braveFillTime)
            {
                if (braveFillTime <= 0)
                {
                    _txtRefreshTime.text = "--:--";
                }
                else
                {
                    int braveSec = braveFillTime % DataManager.conquest.getCurrentCoquestEventData().recovery_time;
                    if (braveSec == 0)
                    {
                        braveSec = DataManager.conquest.getCurrentCoquestEventData().recovery_time;
                    }
                    int min = braveSec / 60;
                    int sec = braveSec % 60;

                    _txtRefreshTime.text = string.Format("{0,2}:{1:D2}", min, sec);

                }
                _braveFillTime = braveFillTime;
            }
        }

        // 勇気回復アイテム情報
        int[] itemNum = DataManager.user.player.item;
        // The count is read at index 19 of the player's item array. A positive count enables the
        // use button at full colour, and anything else greys it out and disables it.
        int braveryItemIndex = 19;
        int braveryItemNum = itemNum[braveryItemIndex];
        if (braveryItemNum > 0)
        {
            if (_nullUseItem.activeSelf == false)
            {
                _nullUseItem.SetActive(true);
            }
            Color color = new Color(1f, 1f, 1f, 1f);
            _useItemBase.color = useItemBaseDefault;
            _useItemIcon.color = color;
            _useItemText.color = color;
            _useItemButton.isEnabled = true;

            Vector3 pos = new Vector3(-212, -3, -1);
            _useItemText.transform.localPosition = pos;
            _useItemText.text = "使用觉醒的黄金笛";
            _useItemNumText.text = "（剩余：" + braveryItemNum.ToString() + "个）";
        }
        else
        {
            if (_nullUseItem.activeSelf == false)
            {
                _nullUseItem.SetActive(true);
            }
            // The dimmed look halves the RGB of the icon, the text and the base colour but keeps
            // alpha. It also shifts the text to x -190 and clears the count label.
            Color color = new Color(1f, 1f, 1f, 1f);
            color.r *= 0.5f;
            color.g *= 0.5f;
            color.b *= 0.5f;
            _useItemIcon.color = color;
            _useItemText.color = color;

            color = useItemBaseDefault;
            color.r *= 0.5f;
            color.g *= 0.5f;
            color.b *= 0.5f;
            _useItemBase.color = color;
            Vector3 pos = new Vector3(-190, -3, -1);
            _useItemText.transform.localPosition = pos;
            _useItemButton.isEnabled = false;

            _useItemText.text = "没有觉醒的黄金笛";
            _useItemNumText.text = string.Empty;
        }

        // The furthest selectable expedition is one past the reached count, clamped to 1 through
        // the last expedition. For example, reached 4 with last 10 gives 5, and reached 10 gives
        // 10.
        int maxNum = DataManager.conquest.data.reached_expedition_cnt + 1;
        if (maxNum < 1)
        {
            maxNum = 1;
        }
        else if (maxNum > DataManager.conquest.getLastExpenditionNum())
        {
            maxNum = DataManager.conquest.getLastExpenditionNum();
        }

        int currentExpenditionNum = _divisionList.getCurrentExpenditionCount();
        // Arrows: none before any expedition is reached, only left at the maximum, only right at
        // expedition 1, and both otherwise.
        if (DataManager.conquest.data.reached_expedition_cnt < 1)
        {
            _arrowL.SetActive(false);
            _arrowR.SetActive(false);
        }
        else if (currentExpenditionNum == maxNum)
        {
            _arrowL.SetActive(true);
            _arrowR.SetActive(false);
        }
        else if (currentExpenditionNum == 1)
        {
            _arrowL.SetActive(false);
            _arrowR.SetActive(true);
        }
        else
        {
            _arrowL.SetActive(true);
            _arrowR.SetActive(true);
        }

        //出撃ボタンドン＆停戦中のみ「おかえり」コメント
        if (currentExpenditionNum == DataManager.conquest.data.expedition_cnt &&
            DataManager.conquest.data.trying == true)
        {
            _textStartButton.text = "返回挑战中的讨伐";
        }
        else
        {
            _textStartButton.text = "挑战此次讨伐";
        }

        // Block numbers for the maximum and current expeditions, plus the block the stage list
        // shows now.
        int maxBlockNum = DataManager.conquest.getBlockNum(maxNum);
        int currentBlockNum = DataManager.conquest.getBlockNum(currentExpenditionNum);
        int oldBlockNum = _stageList.getCurrentBlockNum();

        // When the division list has moved, the stage list flicks one page step toward the new
        // block (for example block 1 to 2 uses ToNext). Clearing the flag makes this happen once
        // per change.
        if (_divisionList.isChange() == true)
        {
            if (currentBlockNum - oldBlockNum > 0)
            {
                _stageList.FlickList((int)DistancePage.ToNext, true);
            }
            else if (currentBlockNum - oldBlockNum < 0)
            {
                _stageList.FlickList((int)DistancePage.ToBack, true);
            }

            _divisionList.setChangeFlag(false);

        }

        // Stage arrows: none when the maximum block is below 1, only right at block 0, only left
        // at the maximum block, and both otherwise.
        if (maxBlockNum < 1)
        {
            _stageArrowL.SetActive(false);
            _stageArrowR.SetActive(false);
        }
        else if (currentBlockNum == 0)
        {
            _stageArrowL.SetActive(false);
            _stageArrowR.SetActive(true);
        }
        else if (currentBlockNum == maxBlockNum)
        {
            _stageArrowL.SetActive(true);
            _stageArrowR.SetActive(false);
        }
        else
        {
            _stageArrowL.SetActive(true);
            _stageArrowR.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the parent, texture manager, type, rewards and starting stage, then initializes both
    /// lists with the current expedition data. It shows a first-visit tip in StageSelect mode, then
    /// sets the buttons and starts BringIn. funcName is the message StageSelect later sends to the
    /// parent.
    /// </summary>
    public void InitWindow(GameObject parent, MapTextureManager mapTexManager,
        eWindowType type, string funcName, List<ItemDetail> item, int currentStage)
    {
        _parent = parent;
        _mapTexManager = mapTexManager;
        _windowType = type;
        _rewardItem = item;
        _currentStageIdx = currentStage;

        _funcName = funcName;

        if (_divisionList != null)
        {
            _divisionList.Initialize(DataManager.conquest.getCurrentExpenditionData(), currentStage);
        }

        if (_stageList != null)
        {
            _stageList.Initialize(DataManager.conquest.getCurrentExpenditionData(), currentStage);
        }

        // PlayerPrefs.GetInt returns 0 for a missing key, so the tip shows until the key is set to
        // 3.
        int isFirst = PlayerPrefs.GetInt("ConquestAreaFirstIn");

        if (isFirst != 3 && _commonDialog == null && _windowType == eWindowType.StageSelect)
        {

            CreateCommonDialog();
            _commonDialog.SetCommonDialog(delegate(bool result)
            {
                // Destroyed Unity objects compare equal to null, so the callback does nothing if
                // the panel is already gone.
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                _commonDialog.Dismiss(true);
                _commonDialog = null;
            }, PanelCommonDialog.TitleType.CommonBase,
                "Tips：开始讨伐战！",
                NGUIFontColorTag.red + "点击【挑战此次讨伐】[-]后出发开始讨伐吧。\n根据讨伐的据点数会消耗" + NGUIFontColorTag.red + "勇气[-]点数。", true);
            _commonDialog.SetOKButtonTxt("OK");
            PlayerPrefs.SetInt("ConquestAreaFirstIn", 3);
        }

        setButtons();
        BringIn();
    }

    /// <summary>
    /// Creates the success panel under _nullReward. The null check keeps repeated Update calls from
    /// adding more than one.
    /// </summary>
    public void SetReward()
    {

        if (_conquestResult == null)
        {
            GameObject obj = NGUITools.AddChild(_nullReward, Resources.Load("2D/Prefab/Map/Panel_Conquest_Success") as GameObject);
            obj.name = "Conquest_Success";
            _conquestResult = obj.GetComponent<PanelConquestResult>();
            _conquestResult.SetReward(_rewardItem);
        }

    }

    /// <summary>
    /// Switches the UIButton components of the base, home and menu buttons on or off, leaving their
    /// game objects active.
    /// </summary>
    public void setEnableButtons(bool flag)
    {
        _buttonBase.enabled = flag;
        _buttonHome.enabled = flag;
        _buttonMenu.enabled = flag;
    }

    /// <summary>
    /// StageSelect shows the button group and hides whichever of the gauge or countdown doesn't
    /// apply; Update turns the other one on. StageClear hides all three. The base button shows only
    /// while trying, and the menu shows if any expedition is reached or while trying.
    /// </summary>
    private void setButtons()
    {

        if (_windowType == eWindowType.StageSelect)
        {
            _nullButtons.SetActive(true);
            if (DataManager.conquest.isbraveryTime == true)
            {
                _nullBrave.SetActive(false);
            }
            else
            {
                _nullBraveryTime.SetActive(false);
            }
        }
        else if (_windowType == eWindowType.StageClear)
        {
            _nullButtons.SetActive(false);
            _nullBrave.SetActive(false);
            _nullBraveryTime.SetActive(false);
        }

        if (DataManager.conquest.data.trying == true)
        {
            _buttonBase.gameObject.SetActive(true);
        }
        else
        {
            _buttonBase.gameObject.SetActive(false);
        }

        if (DataManager.conquest.data.reached_expedition_cnt > 0)
        {
            _buttonMenu.gameObject.SetActive(true);
        }
        else if (DataManager.conquest.data.trying == false)
        {
            _buttonMenu.gameObject.SetActive(false);
        }
        else
        {
            _buttonMenu.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Plays the forward tween and hides the arrows, which Update's selection branch turns back on.
    /// In StageClear mode it hides the item button and starts the clear effect on both lists. It
    /// also clears _decided.
    /// </summary>
    public void BringIn()
    {
        _nullRoot.SetActive(true);
        _stageBGList.SetActive(true);
        _divisionInfoList.SetActive(true);
        _tweener.Play(true);

        _isPlayingTween = true;
        _arrowL.SetActive(false);
        _arrowR.SetActive(false);
        _stageArrowL.SetActive(false);
        _stageArrowR.SetActive(false);

        if (_windowType == eWindowType.StageClear)
        {
            _nullUseItem.SetActive(false);
            _stageList.setClearEffect(true);
            _divisionList.setClearEffect(true);
        }
        _decided = false;
    }

    /// <summary>
    /// Plays the tween backward. TweenEnd then destroys or hides the panel according to the flag
    /// stored here.
    /// </summary>
    public void Dismiss(bool destroy)
    {
        _tweener.Play(false);
        _isPlayingTween = true;
        _destroyOnDismiss = destroy;
    }

    /// <summary>
    /// Deactivates the object before destroying it and drops the texture manager reference.
    /// </summary>
    public void DestroyWindow()
    {
        this.gameObject.SetActive(false);

        _mapTexManager = null;
        NGUITools.Destroy(this.gameObject);
    }

    /// <summary>
    /// The mapping is inverted: passing false sets _decided, which locks every guarded handler.
    /// </summary>
    public void setEnableButton( bool flag )
    {
        _decided = ( flag == false );
    }

    /// <summary>
    /// Clears the tween flag. At the end of a forward tween in StageClear mode, it shows the seal
    /// when reached_expedition_cnt equals getPreeReachedExpeditionCnt() and hides it otherwise. At
    /// the end of a backward tween, it destroys or hides the panel.
    /// </summary>
    private void TweenEnd()
    {
        _isPlayingTween = false;

        if (_tweener.direction == AnimationOrTween.Direction.Forward)
        {
            if (_windowType == eWindowType.StageClear)
            {

                if (DataManager.conquest.data.reached_expedition_cnt != DataManager.conquest.getPreeReachedExpeditionCnt())
                {
                    _nullSeal.SetActive(false);
                }
                else
                {
                    _nullSeal.SetActive(true);
                }
            }
            _nullArrow.SetActive(true);

        }
        else
        {
            if (_destroyOnDismiss)
            {
                DestroyWindow();
            }
            else
            {
                _nullRoot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fades the BGM in when the jingle time is positive. It pages the division list forward with
    /// the open effect when a new expedition was reached and the current one is below the maximum.
    /// On the first visit it shows a tip and delays the state change until OK; otherwise a
    /// card-type first reward leads to TreasureCheck and anything else to Finish.
    /// </summary>
    private void Finish()
    {
        if (_jingleTime > 0.0f)
        {
            SoundManager.GetBgmPlayer().FadeIn(0.5f);
        }

        int maxNum = DataManager.conquest.data.reached_expedition_cnt + 1;
        if (maxNum < 1)
        {
            maxNum = 1;
        }
        else if (maxNum > DataManager.conquest.getLastExpenditionNum())
        {
            maxNum = DataManager.conquest.getLastExpenditionNum();
        }

        int currentExpenditionNum = _divisionList.getCurrentExpenditionCount();
        if (currentExpenditionNum < maxNum && DataManager.conquest.data.reached_expedition_cnt != DataManager.conquest.getPreeReachedExpeditionCnt())
        {
            _divisionList.FlickList((int)DistancePage.ToNext, true);
            _divisionList.setPlayOpen(true);
        }

        int isFirst = PlayerPrefs.GetInt("ConquestBattleEndFirstIn");

        if (isFirst != 3 && _commonDialog == null)
        {

            CreateCommonDialog();
            _commonDialog.SetCommonDialog(delegate(bool res)
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                // Only a true result dismisses the tip and advances the state. Otherwise the state
                // stays StageChange, and isNexStageFinish keeps Finish from running again.
                if (res)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                    if (_commonDialog != null)
                    {
                        _commonDialog.Dismiss(true);
                        _commonDialog = null;
                    }

                    if (_getFirstRewardItem != null)
                    {
                        if (_getFirstRewardItem.isCardType == true)
                        {
                            _state = eState.TreasureCheck;
                        }
                        else
                        {
                            _state = eState.Finish;
                        }
                    }
                    else
                    {
                        _state = eState.Finish;
                    }
                }

            }, PanelCommonDialog.TitleType.CommonBase,
                "Tips：讨伐的进行方法",
                 "与所有的敌方据点战斗即可开始讨伐。", true);
            _commonDialog.SetOKButtonTxt("OK");
            PlayerPrefs.SetInt("ConquestBattleEndFirstIn", 3);
        }
        else
        {
            if (_getFirstRewardItem != null)
            {
                if (_getFirstRewardItem.isCardType == true)
                {
                    _state = eState.TreasureCheck;
                }
                else
                {
                    _state = eState.Finish;
                }
            }
            else
            {
                _state = eState.Finish;
            }

        }
    }

    /// <summary>
    /// Does nothing after a decision or when total_point_reward_text is non-empty.
    /// "SelectConquestStage" receives the current expedition count, any other non-empty name is
    /// sent with no argument and needs no receiver, and an empty name destroys this panel.
    /// </summary>
    public void StageSelect()
    {
        //二度押し禁止
        if (_decided == true) return;
        //サービス終了してたら出撃もとめる
        if (DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _decided = true;

        int childNum = _divisionList.getCurrentExpenditionCount();

        if (_funcName.Length > 0 && _funcName == "SelectConquestStage")
        {
            _parent.SendMessage(_funcName, childNum);
        }
        else if (_funcName.Length > 0)
        {
            _parent.SendMessage(_funcName, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            this.gameObject.SetActive(false);

            NGUITools.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Same guards as StageSelect. It asks the parent for SelectConquestBack, which needs no
    /// receiver.
    /// </summary>
    public void Back()
    {
        //二度押し禁止
        if (_decided == true) return;
        if (DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _decided = true;

        _parent.SendMessage("SelectConquestBack", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Locks input and opens the stage info window, whose callback unlocks it again.
    /// </summary>
    public void ShowStageInfo()
    {
        //二度押し禁止
        if (_decided == true) return;
        //サービス終了してたら出撃もとめる
        if (DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _decided = true;
        CreateStageInfo();
    }

    /// <summary>
    /// When not trying, it stores the current expedition count in ConquestStageNum before asking
    /// the parent to go home.
    /// </summary>
    public void GoHome()
    {
        //二度押し禁止
        if (_decided == true) return;
        //サービス終了してたら出撃もとめる
        if (DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0)
        {
            return;
        }

        if (DataManager.conquest.data.trying != true)
        {
            int childNum = _divisionList.getCurrentExpenditionCount();
            PlayerPrefs.SetInt("ConquestStageNum", childNum);
        }
        _decided = true;

        _parent.SendMessage("GoHome", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Like GoHome, but it sends SelectConquestHome with false as the argument. The default
    /// SendMessage options require a receiver.
    /// </summary>
    public void SelectConquestHome()
    {
        //二度押し禁止
        if (_decided == true) return;
        //サービス終了してたら出撃もとめる
        if (DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0)
        {
            return;
        }

        _decided = true;

        if (DataManager.conquest.data.trying != true)
        {
            int childNum = _divisionList.getCurrentExpenditionCount();
            PlayerPrefs.SetInt("ConquestStageNum", childNum);
        }

        _parent.SendMessage("SelectConquestHome", false);
    }

    /// <summary>
    /// Jumps the division list to the first expedition of the next block with one unanimated ToNext
    /// flick per step. For example, current 7 and a next block starting at 11 gives 4 flicks.
    /// </summary>
    public void NextStage()
    {
        //二度押し禁止
        if (_decided == true) return;
        //サービス終了してたら出撃もとめる
        if (DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0)
        {
            return;
        }

        int currentNum = _divisionList.getCurrentExpenditionCount();
        int nextBlockNum = _stageList.getCurrentBlockNum() + 1;

        int nextNum = DataManager.conquest.getCurrentExpenditionData().blocks[nextBlockNum].start_expedition_cnt;

        for (int i = 0; i < nextNum - currentNum; i++)
        {
            _divisionList.FlickList((int)DistancePage.ToNext, false);
        }
    }

    /// <summary>
    /// Flicks back to the first expedition of the previous block. For example, current 7 and a
    /// previous block starting at 1 gives 6 flicks.
    /// </summary>
    public void BackStage()
    {
        //二度押し禁止
        if (_decided == true) return;
        //サービス終了してたら出撃もとめる
        if (DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0)
        {
            return;
        }
        int currentNum = _divisionList.getCurrentExpenditionCount();
        int nextBlockNum = _stageList.getCurrentBlockNum() - 1;

        int nextNum = DataManager.conquest.getCurrentExpenditionData().blocks[nextBlockNum].start_expedition_cnt;

        for (int i = 0; i < currentNum - nextNum; i++)
        {
            _divisionList.FlickList((int)DistancePage.ToBack, false);
        }
    }

    /// <summary>
    /// Clears PanelAreaMap._setRouteOpenEffect and asks the parent for EntryBraveryTime. _decided
    /// is not checked here.
    /// </summary>
    private void SelectUseItem()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        PanelAreaMap._setRouteOpenEffect = false;
        _parent.SendMessage("EntryBraveryTime", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Allows only one info window at a time, opened for the current block and expedition. Its
    /// callback ignores the selection, dismisses the window and clears _decided.
    /// </summary>
    private void CreateStageInfo()
    {
        if (_conquestStageWindow != null)
        {
            return;
        }

        int currentStageNum = _divisionList.getCurrentExpenditionCount();
        int currentBlockNum = _stageList.getCurrentBlockNum();

        GameObject obj = NGUITools.AddChild(_nullRoot, Resources.Load("2D/Prefab/NetEvent/Panel_ConquestStageWindow") as GameObject);

        _conquestStageWindow = obj.GetComponent<PanelConquestStageWindow>();

        _conquestStageWindow.InitWindow(_mapTexManager, currentBlockNum, currentStageNum, delegate (PanelConquestStageWindow.SelectType sel)
        {
            _conquestStageWindow.Dismiss(true);
            _conquestStageWindow = null;
            _decided = false;

            return;
        });
    }

    /// <summary>
    /// Returns 0 when no stage list is assigned.
    /// </summary>
    public int getCurrentBlockNum()
    {
        if (_stageList == null)
        {
            return 0;
        }
        return _stageList.getCurrentBlockNum();
    }

    /// <summary>
    /// Returns 0 when no division list is assigned.
    /// </summary>
    public int getCurrentStage()
    {
        if (_divisionList == null)
        {
            return 0;
        }
        return _divisionList.getCurrentExpenditionCount();
    }

    /// <summary>
    /// _state changes only inside the clear sequence, so a window opened as StageSelect, or a clear
    /// with no rewards, never reports done.
    /// </summary>
    public bool IsDone()
    {
        return _state == eState.Finish && _windowType == eWindowType.StageSelect;
    }

    /// <summary>
    /// Requests the texture StageBanner_&lt;id&gt; from Bundle/Conquest at high priority. Negative
    /// ids are ignored.
    /// </summary>
    public void PreloadConquestBgTexture(int bgID)
    {
        if (bgID < 0)
        {
            return;
        }

        string name = "StageBanner_" + bgID;
        string folder = "Bundle/Conquest";

        AssetBundleManager.Get().LoadRequest(typeof(Texture2D), folder, name, AssetBundleManager.ePriority.High);
    }

    /// <summary>
    /// Finds Null_CommonDialog by name once and caches it. A dialog is created only if none exists,
    /// and callers check _commonDialog first.
    /// </summary>
    private void CreateCommonDialog()
    {
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        if (_commonDialog == null)
        {
            GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = obj.GetComponent<PanelCommonDialog>();
        }
    }

    /// <summary>
    /// Ignores taps while the division list is still moving. Arrow_R flicks by -1 (forward, the
    /// same sign as ToNext) and any other name by +1. maxNum is below 1 only when the reached count
    /// is negative.
    /// </summary>
    private void OnTapArrow(GameObject obj)
    {
        int maxNum = DataManager.conquest.data.reached_expedition_cnt + 1;
        // まだ最前線に立っていない
        if (maxNum < 1)
        {
            return;
        }
        if (_divisionList.IsFixed() == false){
           return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        int dir = 1;
        if (obj.name == "Arrow_R")
        {
            dir = -1;
        }
        _divisionList.FlickList(dir, true);
    }

    /// <summary>
    /// Opens the web dialog at the subjugation page. _isInfoOpen blocks a second dialog and Android
    /// back until the callback closes it and marks news as shown.
    /// </summary>
    private void OnTapInfo()
    {
        if( _isInfoOpen ){
            return;
        }
        
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        _isInfoOpen = true;

       	GameObject obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		obj.name = "Panel_Web";
		PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog> ();
		string title = "【讨伐战活动情报！】";
		webDialog.SetWebViewDialog( delegate(bool sel){	
			
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			
			if(this == null)
				return;
			
			webDialog.Dismiss(true);
			webDialog=null;
			
			_isInfoOpen = false;
			DataManager.session.setNewsShown();
		}, title, DataManager.accessor.getWebURL("web/subjugation"));
	}

    /// <summary>
    /// Base colour of the item button when it is enabled. The disabled look halves its RGB.
    /// </summary>
    private static readonly Color useItemBaseDefault = new Color(0.9f, 0.71f, 0.35f, 1f);
}
