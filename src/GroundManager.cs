/*
 * Sets up the battle floor grid of 1.5 by 1.5 cells and converts between cell indices and world
 * positions through static helpers. It also places the camera and background for the wide field
 * types, drives background and character tinting, and plays animated background swaps with a timed
 * or death-triggered revert. Awake registers the first instance as the singleton.
 * RequestAssetBundle must queue the background texture before Initialize assigns it. Start reads
 * the field type from BattleManager and rewrites the shared static grid sizes and effect offsets,
 * so the static helpers return the 6x3 defaults until Start runs. Update then advances the tint
 * state machine every frame, while startChangeField queues swap planes that Update plays only
 * during the Battle sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grid sizes, offsets and the singleton are static and shared, so the last GroundManager whose
/// Start ran decides what every static helper returns.
/// </summary>
public class GroundManager : MonoBehaviour {

	/// <summary>
	/// World size of one grid cell; a cell index x has its center at (x + 0.5) * boxWidth, so cell
	/// 2 sits at x = 3.75.
	/// </summary>
	public const float boxWidth = 1.5f;
	public const float boxDepth = 1.5f;

    /// <summary>
    /// Besides trimming the depth of GetInboundRect, this 0.1 is reused as the per-frame easing
    /// fraction in CheckTargetColor, as a scale factor for break planes, and as the amount taken
    /// off the break controller's duration.
    /// </summary>
    public const float marginDepth = 0.1f;
    public const float depthOffset = 0.0f;

	/// <summary>
	/// Background plane whose material is retinted and retextured; Start reads its renderer, so it
	/// must be assigned in the scene.
	/// </summary>
	public GameObject _bgBack;
	public GameObject _bgCloud;
	/// <summary>
	/// Effect grid, rescaled by Start for some field types and shown or hidden by DispGridLine.
	/// </summary>
	public GameObject _bgGrid;
    /// <summary>
    /// Shown or hidden by DispEndLine.
    /// </summary>
    public GameObject _bgEndLine;

    /// <summary>
    /// EndWarning pulses the background between these two colors; base is also the rest color every
    /// reset returns to.
    /// </summary>
    public Color _bgBaseColor;
    public Color _bgWarnColor;
    /// <summary>
    /// Asset name stored by the instance RequestAssetBundle and read by Initialize, so
    /// RequestAssetBundle has to run first.
    /// </summary>
    private string _bgName;

	//背景演出用パラメータ（０６０３用）
	private Transform _bgBackTransform;
	/// <summary>
	/// Per-renderer material instance taken in Start; every tint and texture change on the
	/// background goes through it.
	/// </summary>
	private Material _bgBackMaterial;
	
    /// <summary>
    /// Current colors actually applied; the Target fields below are what CheckTargetColor eases
    /// them toward.
    /// </summary>
    private Color _bgColor;
	private Color _charaColor;
    private Color _bgColorTarget;
    private Color _charaColorTarget;
    /// <summary>
    /// Selects which branch of Update runs; changed by SetColorMode, ResetBGColor and Update
    /// itself.
    /// </summary>
    private eBgColorMode _bgColorMode;
    /// <summary>
    /// Meaning depends on the mode: remaining seconds in SkillExec, pulse phase in EndWarning.
    /// </summary>
    private float _bgColorCount;
    /// <summary>
    /// Character left white while every other character is tinted.
    /// </summary>
    private CharaBehavior _skillChara;

	/// <summary>
	/// Defaults used before Start; Start overwrites width, depth, player area and front line for
	/// the chosen field type.
	/// </summary>
	static private int _groundWidth = 6;
	static private int _groundDepth = 3;
	static private int _playerAreaWidth = 3;
	static private int _playerAreaDepth = 4; //足で書かなくなったので無意味
	/// <summary>
	/// Public and writable, so code elsewhere may move it; Start sets it to groundWidth minus
	/// playerAreaWidth.
	/// </summary>
	static public int _frontLine = 3;

    /// <summary>
    /// Defaults here are reset and then adjusted per field type by Start, and handed out by the
    /// GetOffset methods.
    /// </summary>
    static private Vector3 _vOffsetChara = new Vector3(0.0f, 2.0f, -2.2f);
    static private Vector3 _vOffsetBoss = new Vector3(0.0f, 2.0f, -2.9f);
    static private Vector3 _vOffsetEffect = new Vector3(0.0f, 3.0f, -2.5f);
    static private Vector3 _vOffsetEffectBack = new Vector3(0.0f, 0.8f, -0.5f);
    static private Vector3 _vOffsetMarker = new Vector3(0.0f, 4.0f, -3.0f);
    static private Vector3 _vOffsetFieldObject = new Vector3(0.0f, 2.0f, -1.5f);

	/// <summary>
	/// Read-only views of the shared static grid values.
	/// </summary>
	static public int groundWidth {
		get {
			return _groundWidth;
		}
	}
	static public int groundDepth {
		get {
			return _groundDepth;
		}
	}
	static public int playerAreaWidth {
		get {
			return _playerAreaWidth;
		}
	}
	static public int playerAreaDepth {
		get {
			return _playerAreaDepth;
		}
	}
	static public int frontLine {
		get {
			return _frontLine;
		}
	}

	//---------------------------------------------------------------//
	//
	//---------------------------------------------------------------//

	static private GroundManager _mgr = null;
	
    /// <summary>
    /// Cached in Start; Update dereferences it, so Update relies on Start having run first, which
    /// Unity's call order provides.
    /// </summary>
    private BattleManager _battleManager;

	private Transform _myTransform;

    /// <summary>
    /// Latest field change that may need reverting; each startChangeField call overwrites it, so a
    /// revert always targets the most recent change.
    /// </summary>
    private cFieldChangeData _bgChangeCurrentData = new cFieldChangeData();

    /// <summary>
    /// Pending swap effects; only one plays at a time, held in _bgChangeCurrentWork.
    /// </summary>
    private Queue<cFieldChangeWork> _bgChangePlaneList = new Queue<cFieldChangeWork>();
    private cFieldChangeWork _bgChangeCurrentWork;

    /// <summary>
    /// _bgFieldIDOrg is the field a revert returns to; _bgStartFieldID is the field at battle start
    /// that continueUpdate restores.
    /// </summary>
    private int _bgFieldIDOrg;
    private int _bgStartFieldID;

    public Transform cachedTransform
    {
        get { return _myTransform; }
    }

	/// <summary>
	/// Only the first instance becomes the singleton; later ones still cache their transform but
	/// Get keeps returning the first.
	/// </summary>
	void Awake() {
		if(_mgr == null) {
			_mgr = this;
		}

		_myTransform = transform;
	}
	/// <summary>
	/// Returns null before any Awake and after OnDestroy clears the reference.
	/// </summary>
	static public GroundManager Get() {
		return _mgr;
	}
	
	// Use this for initialization
	void Start () {

		//背景演出用準備
		_bgBackMaterial = _bgBack.renderer.material;
		// Cached so the swap planes can copy the background's position, rotation and scale.
		_bgBackTransform = _bgBack.transform;

        // Tinting starts settled: current equals target, so CheckTargetColor returns true on the
        // first Normal frame.
        _bgColor = _bgColorTarget = _bgBaseColor;
		_charaColor = _charaColorTarget = Color.white;
        _bgColorMode = eBgColorMode.Normal;
        _bgColorCount = 0.0f;

        _skillChara = null;

        // Start needs BattleManager to exist already, because the field type chooses every size
        // below.
        _battleManager = BattleManager.Get();

		//本当は計算して出す
		switch(_battleManager._kBattleFieldType) {
		// Unknown field types fall through to the 6x3 layout: player area 3, so the front line is
		// 6 - 3 = 3.
		default:
		case BattleManager.eBattleFieldType.kBattle0306:
			_groundWidth = 6;
			_groundDepth = 3;
			_playerAreaWidth = 3;
			_frontLine = _groundWidth - _playerAreaWidth;
			
			//エフェクトグリッド
			Transform gridTransform = _bgGrid.transform;
			// Sits 0.01 below the floor and is scaled by 1.5 to match the cell size.
			gridTransform.position = new Vector3(0.0f, -0.01f, 0.0f);
			gridTransform.localScale = new Vector3(1.5f, 1.0f, 1.5f);
			break;
		case BattleManager.eBattleFieldType.kBattle2:
			_groundWidth = 8;
			_groundDepth = 4;
			_playerAreaWidth = 4;
			_frontLine = _groundWidth - _playerAreaWidth;
			break;
		case BattleManager.eBattleFieldType.kBattle3:
			_groundWidth = 11;
			_groundDepth = 6;
			_playerAreaWidth = 6;
			_frontLine = _groundWidth - _playerAreaWidth;
			break;
        // Both wide layouts share the camera and background code; only the sizes and the camera
        // distance differ.
        case BattleManager.eBattleFieldType.kBattle4:
        case BattleManager.eBattleFieldType.kBattle0507:
	        // カメラ視線が遠くへ行くように調整。
            // 背景が視界より広くするようにすると移動した時に縮んでいくように見えるので広くらならないようにすること
            // 視界に壁が来ないようにすると壁の外が見えて怖くなくなります
            const float CameraShiftDist4 = 58.0f;
            const float CameraShiftDist0507 = 50.0f;
            // Starts at the kBattle4 distance; the branches below pick the value per type.
            float cameraShiftDist = CameraShiftDist4;
			if(_battleManager._kBattleFieldType == BattleManager.eBattleFieldType.kBattle4) {
				_groundWidth = 8; 
				_groundDepth = 5; 
				_playerAreaWidth = 4;
                cameraShiftDist = CameraShiftDist4;
            }
            else if(_battleManager._kBattleFieldType == BattleManager.eBattleFieldType.kBattle0507) {
				_groundWidth = 7; 
				_groundDepth = 5; 
				_playerAreaWidth = 3;
                cameraShiftDist = CameraShiftDist0507;
            }
			_frontLine = _groundWidth - _playerAreaWidth;
			CameraManager cm = CameraManager.Get();
			Transform ctrans = cm.cachedTransform;

			// Center of the floor: for kBattle4 it is (1.5*8*0.5, 0, 1.5*5*0.5) = (6, 0, 3.75);
			// for kBattle0507 it is (5.25, 0, 3.75).
			Vector3 lookVec = new Vector3(boxWidth*groundWidth*0.5f, 0.0f, boxDepth*groundDepth*0.5f);

            //カメラを正面に
            {
                // Putting the camera at the same x as the center makes the view direction below
                // have no x part, so the camera faces the field straight on.
                Vector3 pos = ctrans.position;
                pos.x = lookVec.x;
                ctrans.position = pos;
            }
			//注視点の正面のライン
			Vector3 camdir = (ctrans.position - lookVec);
			Vector3 camdirx = camdir.normalized;
			Vector3 ray = camdirx * cameraShiftDist;
			ctrans.position = lookVec + ray;
			
			// Called once the new position is set.
			cm.lookCenter(lookVec);
			cm.resetDefaultPosition();

			//背景
			{
				// The background goes 6.33 units from the floor center on the far side from the
				// camera, centered across the field's width.
				Transform t = _bgBack.transform;
				t.gameObject.isStatic = false; // 余計なstaticがあると困るので消しておく
				Vector3 pos = t.position;
				Vector3 offset = -camdirx * 6.33f;
                pos.x = _groundWidth * boxWidth * 0.5f;
                pos.y = lookVec.y + offset.y;
				pos.z = lookVec.z + offset.z;
				t.position = pos;

                // Uses the camera's rotation with the pitch negated.
                Quaternion rot = ctrans.rotation;
                Vector3 v = rot.eulerAngles;
                v.x = -v.x;
                t.rotation = Quaternion.Euler(v);

				// Scaled against the 6-wide layout: width 8 grows it by 8/6, width 7 by 7/6.
				Vector3 scale = t.localScale;
                scale *= _groundWidth * (1.0f / 6.0f);
				t.localScale = scale;

				t.gameObject.isStatic = true;//最適化で固定位置の敵が直線状に流れてしまうので、スタティックに戻す
			}
			break;
        case BattleManager.eBattleFieldType.kBattle0508C:
            _groundWidth = 8;
            _groundDepth = 5;
            _playerAreaWidth = 3;
            _frontLine = _groundWidth - _playerAreaWidth;

            //エフェクトグリッド
            Transform gridTrans = _bgGrid.transform;
            gridTrans.position = new Vector3(0.0f, -0.01f, 0.0f);
            // グリッド表示で消し忘れたらバグるので、ベタデータ固定、つまりファイル固定になります。(グリッド表示しない場合は非表示になるため)
            gridTrans.localScale = new Vector3(1.5f, 1.0f, 1.5f);
            break;
		}

        //演出位置較正
        _vOffsetChara = new Vector3(0.0f, 2.0f, -2.2f);
        _vOffsetBoss = new Vector3(0.0f, 2.0f, -2.9f);
        _vOffsetEffect = new Vector3(0.0f, 3.0f, -2.5f);
        _vOffsetEffectBack = new Vector3(0.0f, 0.8f, -0.5f);
        _vOffsetMarker = new Vector3(0.0f, 4.0f, -3.0f);
        _vOffsetFieldObject = new Vector3(0.0f, 2.0f, -1.5f);

        // Each offset is adjusted for the field type; for kBattle4 and kBattle0507 this flattens
        // its height while keeping its length.
        _vOffsetChara = transVectorUtil(_vOffsetChara, _battleManager._kBattleFieldType);
        _vOffsetBoss = transVectorUtil(_vOffsetBoss, _battleManager._kBattleFieldType);
        _vOffsetEffect = transVectorUtil(_vOffsetEffect, _battleManager._kBattleFieldType);
        _vOffsetEffectBack = transVectorUtil(_vOffsetEffectBack, _battleManager._kBattleFieldType);
        _vOffsetMarker = transVectorUtil(_vOffsetMarker, _battleManager._kBattleFieldType);
        _vOffsetFieldObject = transVectorUtil(_vOffsetFieldObject, _battleManager._kBattleFieldType);

		// Player area depth always equals the full field depth.
		_playerAreaDepth = _groundDepth;
		
        // メンバモデルである主人公が一番後ろに表示されているので、最優先で後ろに表示する
        // (これをしないとtransparentとして扱われて身体の裏（腰の前など）が表示されてしまう
        _bgBackMaterial.renderQueue += 200;

        // boss.json の sym_boss_position の影響を受けてしまうため、最後に行う
        EnemyManager.Get().adjustWarning();
	}
	
	/// <summary>
	/// Clears the singleton whichever instance is destroyed.
	/// </summary>
	void OnDestroy() {
        _mgr = null;
	}
	
	//******************************************************************//
	//背景
	//******************************************************************//
    public void power(float x, float z, float value) {
	}

    /// <summary>
    /// Records the battle's background ID both as the revert target and as the start field, then
    /// queues its texture.
    /// </summary>
    public void RequestAssetBundle()
    {
        _bgFieldIDOrg = DataManager.battle.bg;
        _bgStartFieldID = _bgFieldIDOrg;
        _bgName = RequestAssetBundle(DataManager.battle.bg);
    }
	/// <summary>
	/// Queues a Texture2D load from the Battle_BG bundle and returns the name used later to fetch
	/// it with GetObject.
	/// </summary>
	public static string RequestAssetBundle(int bg_id) {
        string bg_name = BGAssetBundleName(bg_id);
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Battle_BG", bg_name);
        return bg_name;
	}
    public static string BGAssetBundleName(int bg_id) {
        // Zero-pads the ID to three digits: ID 7 gives "bg_battle_back_007"; IDs of four or more
        // digits keep all of them.
        string bg_name = string.Format("bg_battle_back_{0:D3}", bg_id);
        return bg_name;
    }

    // バトルマネージャを利用して初期化
    // 2013/10/8 バトルマネージャのInitialize内の処理の順序が変わったのでバトルマネージャ側で仕様している
    public void Initialize()
    {
		// The texture queued by RequestAssetBundle must already be loaded, since the wrap mode is
		// then set on the returned texture.
		_bgBackMaterial.mainTexture = AssetBundleManager.Get().GetObject (typeof(Texture2D), _bgName, null) as Texture2D;
		_bgBackMaterial.color = _bgColor;
		_bgBackMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
	}

	// Update is called once per frame
	void Update () {
		
		//背景演出
		
        //終了モード（オールグリーンで右端に行ったか判定する）
        bool check = false;
        // The edge check runs only in the Battle sequence; outside it, check stays false, so
        // EndWarning drops back to Normal.
        bool battle = _battleManager.GetBattleSequence() == BattleManager.eBattleSeq.Battle;
        if(battle) {
    		List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.ENEMY);
		    for (int i = 0; i < list.Count; i++) {
			    CharaBehavior chara = list[i];
                if (chara == null) 		continue;
                if (chara._isActive == false) 	continue;
                if (chara.IsAlive() == false) 	continue;
			
                //敵が右端にいるか
                if (chara.GroundX() == groundWidth - 1) {
                    check = true;
                    break;
                }
            }
        }


        // Tint state machine: Normal eases toward targets, SkillDisp eases and holds, SkillExec
        // holds for a set time, EndWarning pulses.
        switch(_bgColorMode) {
        case eBgColorMode.Normal:
            // CheckTargetColor is evaluated first, so easing runs every Normal frame; the warning
            // starts only after the colors have settled.
            if (CheckTargetColor() && check) {
                // Starting the phase at 1.0 makes the first EndWarning frame pass 1.0, wrap, and
                // play the alert at once.
                _bgColorCount = 1.0f;
                _bgColorMode = eBgColorMode.EndWarning;
            }
            break;
        case eBgColorMode.SkillDisp:
            // Stays in this mode until SetColorMode or ResetBGColor changes it.
            CheckTargetColor();
            break;
        case eBgColorMode.SkillExec:
            // Colors were applied instantly by SetColorMode; when the time runs out the targets
            // return to rest and Normal eases back.
            _bgColorCount -= Time.deltaTime;
            if (_bgColorCount <= 0) { 
                _bgColorTarget = _bgBaseColor;
	            _charaColorTarget = Color.white;
                _bgColorMode = eBgColorMode.Normal;
            }
            break;
        case eBgColorMode.EndWarning:
            if(check) {
                if(Time.timeScale > 0.01f) {
    		        // Dividing by timeScale keeps the pulse in real seconds when the game is
    		        // slowed; at timeScale 0.01 or below the phase is left alone.
    		        _bgColorCount += Time.deltaTime / Time.timeScale;
                }
    	        if(_bgColorCount > 1.0f) {
    		        _bgColorCount -= 1.0f;
                    SoundManager.GetSePlayer().PlaySE("SE_BATTLE_ALERT");
    	        }
    	        // Phase 0 gives t = 0 (base color), phase 0.5 gives t = 1 (warning color), and
    	        // phase 1 returns to base, so one pulse per second with the alert at each restart.
    	        float t = 1.0f - Mathf.Abs(Mathf.Cos(Mathf.PI * _bgColorCount));
                ChangeBGColor((1.0f-t) * _bgBaseColor + t * _bgWarnColor);
            }
            else {
                // The background may be left mid-pulse; Normal then eases it back to the target.
                _bgColorMode = eBgColorMode.Normal;
            }
            break;
        default:
            break;
        }

        // Swap effects and their reverts advance only during battle; outside it they stay frozen.
        if (battle) {
    		update_bg_change();
        }
	}

	/// <summary>
	/// x may go one cell beyond either edge (-1 to groundWidth) while z stays inside the field;
	/// cell (2, 1) gives (3.75, 0, 2.25), and x = 10 on a 6-wide field clamps to 6, giving 9.75.
	/// </summary>
	static public Vector3 GetPos(int x, int z) {
        x = Mathf.Clamp(x,-1,groundWidth);
		z = Mathf.Clamp(z,0,groundDepth-1);

        Vector3 pos = Vector3.zero;
        pos.x = (x + 0.5f) * boxWidth;
        pos.z = (z + 0.5f) * boxDepth;
        return pos;
	}
    /// <summary>
    /// Same formula without clamping; y is always 0.
    /// </summary>
    static public Vector3 GetPosNoClamp(int x, int z) {
        Vector3 pos = Vector3.zero;
        pos.x = (x + 0.5f) * boxWidth;
        pos.z = (z + 0.5f) * boxDepth;
        return pos;
    }
    static public float GetPosX(int x) {
        x = Mathf.Clamp(x, -1, groundWidth);
        float posx = (x + 0.5f) * boxWidth;
        return posx;
    }
    static public float GetPosZ(int z) {
        z = Mathf.Clamp(z, 0, groundDepth - 1);
        float posz = (z+ 0.5f) * boxDepth;
        return posz;
    }
    /// <summary>
    /// Centers of the first and last cells; on a 6-wide field x runs from 0.75 to 8.25.
    /// </summary>
    static public float GetPosXMin() {
        float minPosX = 0.50f * boxWidth;
        return minPosX;
    }
    static public float GetPosXMax() {
        float maxPosX = (groundWidth - 1 + 0.50f ) * boxWidth;
        return maxPosX;
    }
    static public float GetPosZMin() {
        float minPosZ = 0.50f * boxDepth;
        return minPosZ;
    }
    static public float GetPosZMax() {
        float maxPosZ = (groundDepth-1 + 0.50f) * boxDepth;
        return maxPosZ;
    }
    //座標からグループ座標への変換
    static public int GetGroundX(float x) {
        // Multiplying by 2/3 divides by the cell size of 1.5, and the int cast truncates toward
        // zero: 3.75 gives 2, and -1.0 gives 0, not -1.
        int val = (int)(x * (2.0f / 3.0f)); // 毎回計算するのコストが激しそうなので乗算へ置き換え
        return val;
    }
    static public int GetGroundXMin() {
        return 0;
    }
    static public int GetGroundXMax() {
        // Works out to groundWidth - 1, for example 5 on a 6-wide field.
        return (int)((groundWidth - 1) * boxWidth * (2.0f / 3.0f));
    }
    static public int GetGroundZ(float z) {
        int val = (int)(z * (2.0f / 3.0f)); // 毎回計算するのコストが激しそうなので乗算へ置き換え
        return val;
    }
    static public int GetGroundZMin() {
        return 0;
    }
    static public int GetGroundZMax() {
        return (int)((groundDepth - 1) * boxDepth * (2.0f / 3.0f));
    }
    //通常座標の取得
    static public Vector3 GetGroundPos(Vector3 pos) {
        // Snaps a world position to its cell and back to the clamped cell center: (4.0, y, 1.0)
        // becomes cells (2, 0), then (3.75, 0, 0.75), and y is dropped.
        int x = (int)(pos.x * (2.0f / 3.0f)); // 毎回計算するのコストが激しそうなので乗算へ置き換え
        int y = (int)(pos.z * (2.0f / 3.0f)); // 毎回計算するのコストが激しそうなので乗算へ置き換え
        return GetPos(x,y);
    }

    static public bool isInboundX(Vector3 pos) {
        // X bounds include both edges, 0 and groundWidth * 1.5 (9 on a 6-wide field); the Z checks
        // below leave both edges out.
        if (pos.x >= 0.0f && pos.x <= groundWidth * boxWidth) return true;
        return false;
    }
    static public bool isInboundX(float posx) {
        if (posx >= 0.0f && posx <= groundWidth * boxWidth) return true;
        return false;
    }
    static public bool isEnemyOutbound(Vector3 pos) {
        // Only passing the right edge counts; a negative x is not outbound here.
        if (pos.x > groundWidth * boxWidth) return true;
        return false;
    }
	static public bool isInboundZ(Vector3 pos) {
        if (pos.z > 0.0f && pos.z < groundDepth * boxDepth) return true;
        return false;
    }
    static public bool isInboundZ(float posz) {
        if (posz > 0.0f && posz < groundDepth * boxDepth) return true;
        return false;
    }
    static public bool isInbound(Vector3 pos) {
        // All four edges are excluded, unlike isInboundX.
        if (pos.x > 0.0f && pos.x < groundWidth * boxWidth && pos.z > 0.0f && pos.z < groundDepth * boxDepth) return true;
        return false;
    }
    static public Rect GetInboundRect() {
        // On the 6x3 field this is 9 wide and 4.5 - 0.1 = 4.4 deep.
        return new Rect(0.0f, 0.0f, boxWidth * groundWidth, boxDepth*groundDepth -marginDepth);
    }
    static public int GetRandomLine() {
        // A negative current line means any lane may be picked.
        return GetRandomLine(-1, 0);
    }
    static public int GetRandomLine(int currentLine, int diffMax) {
        // Random.Range with ints leaves out the max, so this returns 0 to groundDepth - 1.
        if (currentLine < 0) return Random.Range(0, groundDepth);
        int min = Mathf.Max(currentLine - diffMax, 0);
        int max = Mathf.Min(currentLine + diffMax, groundDepth-1);
        // Picks in [min, max) and turns a repeat of the current line into max; with depth 3,
        // current 1 and diffMax 1 the result is 0 or 2, and with diffMax 0 it returns the current
        // line.
        int to = Random.Range(min, max);
        if (to == currentLine) to = max;
        return to;
    }

	//************************************************************************************
	//ステータスゲージやエフェクトデポジット位置のオフセットを調整するよん
	//************************************************************************************
	public float StatesGageOffsetRate() {
		// The field type is read on every call; kBattle4 gives 0.8, kBattle0507 gives 0.7, and
		// every other value gives 1.
		BattleManager.eBattleFieldType kBattleType = BattleManager.Get()._kBattleFieldType;
		float rate = 1.0f;
		switch(kBattleType) {
			case BattleManager.eBattleFieldType.kBattle0306:
				break;
			case BattleManager.eBattleFieldType.kBattle2:
				break;
			case BattleManager.eBattleFieldType.kBattle3:
				break;
			case BattleManager.eBattleFieldType.kBattle4:
			rate = 0.8f;
				break;
			case BattleManager.eBattleFieldType.kBattle0507:
			rate = 0.7f;
				break;
            case BattleManager.eBattleFieldType.kBattle0508C:
                break;
		}

		return rate;
	}

	//YZをKBattleTypeに合わせて調節
    static public Vector3 transVectorUtil(Vector3 p){
        // Needs BattleManager to exist; it uses the current field type.
        BattleManager.eBattleFieldType kBattleType = BattleManager.Get()._kBattleFieldType;
        return transVectorUtil(p, kBattleType);        

    }

    /// <summary>
    /// Other layouts return p unchanged; for the two wide ones y is scaled by a fixed rate and the
    /// vector is then stretched back to its original length, tilting it toward the floor. A zero
    /// vector stays zero.
    /// </summary>
    static public Vector3 transVectorUtil(Vector3 p, BattleManager.eBattleFieldType field_type) {
		switch(field_type) {
			default:
			case BattleManager.eBattleFieldType.kBattle0306:
			case BattleManager.eBattleFieldType.kBattle2:
			case BattleManager.eBattleFieldType.kBattle3:
            case BattleManager.eBattleFieldType.kBattle0508C:
				return p;
			case BattleManager.eBattleFieldType.kBattle4:{
                float magnitude = p.magnitude;
                float rate = 0.56842107f;

                p.y *= rate;

                Vector3 norm = p.normalized;
                p = norm * magnitude;
				}
				return p;
			case BattleManager.eBattleFieldType.kBattle0507:{
                float magnitude = p.magnitude;
                float rate = 0.4631579f;

                p.y *= rate;

                Vector3 norm = p.normalized;
                p = norm * magnitude;
				}
				return p;
		}
    }

	//***********************************************************************************//
	//演出
	//***********************************************************************************//
    static public Vector3 GetOffsetChara() {
        // These getters return values computed in Start; before that they return the unadjusted
        // defaults.
        return _vOffsetChara;
    }

    static public Vector3 GetOffsetBoss() {
        return _vOffsetBoss;
    }

    static public Vector3 GetOffsetEffect() {
        return _vOffsetEffect;
    }

   static public Vector3 GetOffsetEffectBack() {
        return _vOffsetEffectBack;
   }

    static public Vector3 GetOffsetMarker() {
        return _vOffsetMarker;
    }

    static public Vector3 GetOffsetFieldObject() {
        return _vOffsetFieldObject;
    }
	
	/// <summary>
	/// Current character tint, which may be partway toward its target.
	/// </summary>
	public Color GetCharaColor() {
        return _charaColor;
    }

	//戦闘終了時キャラカラーとBGカラーをリセットする
    public void ResetBGColor() {
		// Only the targets and mode change; the visible colors ease back over the following Normal
		// frames.
		_bgColorTarget = _bgBaseColor;
        _charaColorTarget = Color.white;
        _bgColorMode = eBgColorMode.Normal;
    }
	
    //ある物以外を全部白黒にする
	public void SetColorMode(eBgColorMode mode, Color bgCol, Color chrCol, float time, CharaBehavior ignoreChara) {
        // SkillExec applies both colors at once and uses time as its duration; other modes ease
        // toward the targets, and EndWarning would use time as its starting phase.
        _bgColorMode = mode;
        _bgColorTarget = bgCol;
        _charaColorTarget = chrCol;
        _bgColorCount = time;
        _skillChara = ignoreChara;
        if (_bgColorMode == eBgColorMode.SkillExec) {
            ChangeBGColor(bgCol);
            ChangeCharaColor(chrCol, _skillChara);
        }
    }

    private void ChangeBGColor(Color bgCol) {
        // The active swap plane is tinted too, so it matches the background during an effect.
        _bgColor = bgCol;
        _bgBackMaterial.color = _bgColor;
        if (_bgChangeCurrentWork != null)
            _bgChangeCurrentWork._bgMaterial.color = _bgColor;
    }

    private void ChangeCharaColor(Color charaCol, CharaBehavior ignoreChara) 
    {
		// Applied to every character in the battle list; nulls are skipped, and the ignored
		// character is set to white.
		_charaColor = charaCol;

        List<CharaBehavior> list = _battleManager.GetAllCharaList();
        for (int i = 0; i < list.Count; i++) {
            CharaBehavior chr = list[i];
            if (chr != null)
            {
                if (chr == ignoreChara)
                    chr._charaMat.SetBaseColor(Color.white);
                else
                    chr._charaMat.SetBaseColor(_charaColor);
            }
        }
    }

    private bool CheckTargetColor() {
        // True only when both background and character colors are within 0.01 of target on R, G
        // and B; alpha is not compared but is eased along with them.
        bool chk = true;
        float sv = 0.01f;
        if (Mathf.Abs(_bgColor.r - _bgColorTarget.r) > sv || 
            Mathf.Abs(_bgColor.g - _bgColorTarget.g) > sv ||
            Mathf.Abs(_bgColor.b - _bgColorTarget.b) > sv) {
            // Moves 10% (marginDepth) of the remaining gap each frame: a channel at 1.0 heading to
            // 0.5 goes 0.95, 0.905, and so on, settling within 0.01 after 38 frames.
            ChangeBGColor(_bgColor + (_bgColorTarget - _bgColor) * marginDepth);
            chk = false;
        }
        if (Mathf.Abs(_charaColor.r - _charaColorTarget.r) > sv ||
            Mathf.Abs(_charaColor.g - _charaColorTarget.g) > sv ||
            Mathf.Abs(_charaColor.b - _charaColorTarget.b) > sv) {
            ChangeCharaColor(_charaColor + (_charaColorTarget - _charaColor) * marginDepth, _skillChara);
            chk = false;
        }
        return chk;
    }

    //ステージ番号を取得する
    public int GetStageNo() {
        // Reports the changed field while a change is pending revert, and otherwise the battle's
        // own background ID.
        if (_bgChangeCurrentData._bChange) 
            return _bgChangeCurrentData._bgID;

        return DataManager.battle.bg;
    }

    //end lineのオブジェクトの表示フラグを切り替えます
    public void DispEndLine(bool flag) {
        // Toggles the end-line object; it is not touched by any other code here.
        _bgEndLine.SetActive(flag);
    }
    //grid displayのオブジェクトの表示フラグを切り替えます
    public void DispGridLine(bool flag) {
        _bgGrid.SetActive(flag);
    }

    //*******************H3損分のみ**********************//
    private void playFieldChangeSE(eFieldChangePattern pattern) {
        // Maps each pattern to a sound; the rotating patterns play at half volume, and a value
        // outside these cases plays nothing.
        string id = null;
        float vol = 1.0f;
        switch (pattern) {
        case eFieldChangePattern.kMosaic:
            id = "SE_FIELD_CHANGE_01";
            break;
        case eFieldChangePattern.kRasterScroll:
            id = "SE_FIELD_CHANGE_02";
            break;
        case eFieldChangePattern.kRotScroll:
        case eFieldChangePattern.kRotScrollR:
            id = "SE_FIGHTER_CHARGE";
            vol = 0.5f;
            break;
        case eFieldChangePattern.kBreak:
        case eFieldChangePattern.kBreakFF:
            id = "SE_FIELD_CHANGE_03";
            break;
        case eFieldChangePattern.kBreakR:
        case eFieldChangePattern.kBreakRR:
            id = "SE_FIELD_CHANGE_04";
            break;
        case eFieldChangePattern.kRotScrollFF:
        case eFieldChangePattern.kRotScrollRR:
            id = "SE_FIGHTER_CHARGE";
            vol = 0.5f;
            break;
        }

        if (id != null) SoundManager.GetSePlayer().PlaySE(id, 1.0f, false, vol);
    }

    //フィールドチェンジ開始
    public bool startChangeField(eFieldChangePattern pattern, int bgID, float change_time,
                                    Vector3 camera_pos, Vector3 pos, CharaBehavior chara, 
                                    bool bDeathRet, bool bOverwrite) {
        cFieldChangeWork work;
        // The FF and RR variants use the plane and sound of their same-direction base pattern,
        // kRotScroll, kRotScrollR, kBreak or kBreakR.
        eFieldChangePattern pat = pattern;
        switch (pat) {
        case eFieldChangePattern.kRotScrollFF:
            pat = eFieldChangePattern.kRotScroll;
            break;
        case eFieldChangePattern.kRotScrollRR:
            pat = eFieldChangePattern.kRotScrollR;
            break;
        case eFieldChangePattern.kBreakFF:
            pat = eFieldChangePattern.kBreak;
            break;
        case eFieldChangePattern.kBreakRR:
            pat = eFieldChangePattern.kBreakR;
            break;
        }

        //指定バックグラウンドのテクスチャ生成
        bool ret = make_change_plane(out work, pat, bgID, change_time, camera_pos, pos);
        if (ret == false) return false;

        //SE
        playFieldChangeSE(pat);

        //変更作業キューに入れる
        _bgChangePlaneList.Enqueue(work);

        // Overwriting makes the new field the revert target and the battle's background, so later
        // reverts return here rather than to the start field.
        if (bOverwrite) {
            DataManager.battle.bg = bgID;
            _bgFieldIDOrg = bgID;
        }

        //主人公が倒れて元に戻すデータ
        //フィールド変更となった直後、次のフィールドへの変更指示が出ると最初の正常な元に戻すデータが上書きされて、
        //今操作している主人公が倒れても、元のフィールドに戻らなくなってしまう
        //3つまで溜まる場合があるが、3つとも演出が掛かった状態になるキュー構造になっているため
        //常に最後の状態を記憶しておき、元に戻す動作は常に最後に行われた状態に戻るように修正。
        _bgChangeCurrentData._bChange = true;
        // The timer restarts, so a timed revert counts change_time from this call; zero disables
        // the timed revert.
        _bgChangeCurrentData._bgID = bgID;
        _bgChangeCurrentData._changeTime = change_time;
        _bgChangeCurrentData._changeTimeCount = 0.0f;
        _bgChangeCurrentData._bDeathRet = bDeathRet;

        // Reverts play in the opposite direction: kBreak reverts with kBreakR and kRotScroll with
        // kRotScrollR. The FF and RR variants revert with the same direction, so kBreakFF plays
        // kBreak both ways. Mosaic and raster keep their own pattern.
        eFieldChangePattern pat2 = pattern;
        switch (pat2) {
        case eFieldChangePattern.kRotScroll:
            pat2 = eFieldChangePattern.kRotScrollR;
            break;
        case eFieldChangePattern.kRotScrollR:
            pat2 = eFieldChangePattern.kRotScroll;
            break;
        case eFieldChangePattern.kBreak:
            pat2 = eFieldChangePattern.kBreakR;
            break;
        case eFieldChangePattern.kBreakR:
            pat2 = eFieldChangePattern.kBreak;
            break;
        case eFieldChangePattern.kRotScrollFF:
            pat2 = eFieldChangePattern.kRotScroll;
            break;
        case eFieldChangePattern.kRotScrollRR:
            pat2 = eFieldChangePattern.kRotScrollR;
            break;
        case eFieldChangePattern.kBreakFF:
            pat2 = eFieldChangePattern.kBreak;
            break;
        case eFieldChangePattern.kBreakRR:
            pat2 = eFieldChangePattern.kBreakR;
            break;
        }
        //これらの処理では倒された位置（pos）でwork._patternのオブジェクトが割れる演出を行うので。
        //work._patternでstart_changeFieldが呼ばれた場合、倒れた位置に変更前のステージがかぶってしまう
        _bgChangeCurrentData._pattern = pat2;
        // Fallback center used when no character is given or tracked.
        _bgChangeCurrentData._pos = pos;

        _bgChangeCurrentData._chara = chara;

        return true;
    }

    //フィールドチェンジ用のプレーンを作り元の画像にせっていさせる
    private bool make_change_plane(out cFieldChangeWork work, eFieldChangePattern pattern,
                                    int bgID, float change_time, Vector3 camera_pos, Vector3 pos) {
        // The work object is created first so the out parameter is set even when false is
        // returned.
        work = new cFieldChangeWork();

        //切り替え先フィールドを取得していなければ戻る
        string bgNameDist = BGAssetBundleName(bgID);
        // Only textures already loaded through the bundle manager can be swapped in.
        Texture2D texDist = AssetBundleManager.Get().GetObject(typeof(Texture2D), bgNameDist, null) as Texture2D;
        if (texDist == null) return false;

        //背景切り替えようPlaneを生成
        Object plane = null;
        // The break patterns use their own prefab; all other patterns share the flat plane.
        if (pattern == eFieldChangePattern.kBreak || pattern == eFieldChangePattern.kBreakR) {
            plane = Resources.Load("Environment/Prefab/BGBreakPlane");
        }
        else {
            plane = Resources.Load("Environment/Prefab/BGPlane");
        }
        // On any failure past this point the new object is destroyed or never made, so nothing is
        // left behind.
        GameObject planeObj = Instantiate(plane) as GameObject;
        if (planeObj == null) return false;

        Transform trans = planeObj.transform;
        MeshRenderer renderer = trans.GetComponentInChildren<MeshRenderer>();
        if (renderer == null) {
            Destroy(planeObj);
            return false;
        }
        float scale = 1.0f;


        // Parented under the ground object and placed with the background's local rotation, one
        // unit from it toward the camera.
        trans.parent = cachedTransform;
        Vector3 camToBG = _bgBackTransform.position - camera_pos;
        Vector3 dirCamToBG = camToBG.normalized; //原理原則だが、nearf使う時はnear clip面の距離で行う事
        trans.localPosition = _bgBackTransform.localPosition - dirCamToBG * scale; //フィールドテクスチャより少し手前に表示させる
        trans.localRotation = _bgBackTransform.localRotation;

        Vector3 camToPlane = trans.position - camera_pos;
        // Rescaled by its distance ratio so it fills the same view: if the background is 10 from
        // the camera and the plane 9, the scale is 0.9.
        scale = camToPlane.magnitude / camToBG.magnitude;
        trans.localScale = _bgBackTransform.localScale * scale; //視界画角が等しくなるように補正する

        // A copy of the background material, so shader and texture changes on the plane leave the
        // background alone.
        Material mat = new Material(_bgBackMaterial);
        
        //指定パラメータを作業クラスに渡す
        work._bStart = false;
        work._changeTime = change_time;
        work._bgID = bgID;
        work._preTex = _bgBackMaterial.mainTexture;
        work._nextTex = texDist;
        work._bgObject = planeObj;
        work._bgMaterial = mat;
        work._pattern = pattern;

        //_bgColorと同じだが、演出開始時の頻度へ応じて再生速度を変えたいときにここを修正する
        work._timer = 2.0f;
        work._timerMax = work._timer;
        work._color = _bgColor;

        // Reverse patterns swap the textures: the background keeps the old field while the plane
        // runs, and takes the new one when the effect ends.
        if (pattern == eFieldChangePattern.kRotScrollR || pattern == eFieldChangePattern.kBreakR) {
            Texture tex = work._preTex;
            work._preTex = work._nextTex;
            work._nextTex = tex;
        } 
        
        switch (pattern) {
        case eFieldChangePattern.kMosaic:
        default:
            mat.shader = Shader.Find("FC_Mosaic");
            break;
		case eFieldChangePattern.kRasterScroll:
			mat.shader = Shader.Find("FC_RasterScroll");
			break;
        case eFieldChangePattern.kRotScroll:
        case eFieldChangePattern.kRotScrollR:
            //回転縮退の中心点を主人公のポジションにする
			mat.shader = Shader.Find("FC_RotScroll");
            // The rotation center is where the character appears on the background, in its UV
            // space.
            Vector2 calcPos = calc_charaPos2UV(camera_pos, pos);
            work._bgMaterial.SetFloat("_RotVal", 0);
            work._bgMaterial.SetFloat("_CenterX", calcPos.x); //中心の位置が決められない場合はGroundMgr.GetPos()の結果を
            work._bgMaterial.SetFloat("_CenterY", calcPos.y); //calc_charaPos()に渡して取得した座標を
            work._bgMaterial.SetFloat("_Slope", 5); //角度
			break;
        case eFieldChangePattern.kBreak:
        case eFieldChangePattern.kBreakR:
			//本当はFC_ShieldBreakにしたいが、オブジェクトの回転に対応しておらず、オブジェクトを
			//そのまま回転させているとシェーダーの割れ方向ベクトルだとこちらの都合のような割れ方
			//向にならないため、暫定対応ということで自分で作ったシェーダーの見かけを再現した
			mat.shader = Shader.Find("SengokuT/cnst_op_double");
            mat.SetFloat("_ColorBias", 2);
            mat.SetColor("_Color", _bgColor);
            //DrawCall抑制とモデルのポリゴン数みてる人には悪いけど、面白く演出したいので上下左右反転させて表示させる
            Vector3 scaleTemp = trans.localScale * marginDepth;
            scaleTemp.x *= -1;
            scaleTemp.z *= -1;
            trans.localScale = scaleTemp;
            break;
        }
        // The plane starts out showing preTex.
        mat.mainTexture = work._preTex;
        renderer.material = mat;

        if (pattern == eFieldChangePattern.kBreak || pattern == eFieldChangePattern.kBreakR)
        {
            //作り直したのでシェーダえふぇくつのスクリプトも作りなおす
            ShieldBreakCtrl ctrl = planeObj.AddComponent<ShieldBreakCtrl>();

            // The break point is where the camera-to-character ray meets the background plane.
            Vector3 offsetpos = calc_charaPos(camera_pos, pos);
            float width = boxWidth * groundWidth;
            bool bRev = false;
            if (pattern == eFieldChangePattern.kBreakR)
                bRev = true;

            // The controller gets 0.1 second less than the 2-second timer.
            ctrl.InitializeBreakPos(width, offsetpos, bRev, 1, work._timer - marginDepth, false);
        }

        // Kept hidden until update_bg_change_sub starts it.
        planeObj.SetActive(false);
        return true;
    }


    //バックグラウンド変更演出メイン
    private void update_bg_change() {
        //関数の最初で作っておく、キューの要素の数
        int queue_count = _bgChangePlaneList.Count;

        //現在演出中の作業クラスがあるかを確認する
        if (_bgChangeCurrentWork != null && queue_count > 0) {
            // A waiting item cuts the running effect short: it is destroyed, so the newest queued
            // change plays next, one per frame.
            dest_bg_change(ref _bgChangeCurrentWork);
        }

        //リストに作業データが存在するかを確認する
        if (_bgChangeCurrentWork == null && queue_count > 0) {
            // Starts the next pending effect, if any.
            _bgChangeCurrentWork = _bgChangePlaneList.Dequeue();
        }

        //フィールド変更が発生したかユーザーの死亡による変更が発生したかを判断する為のフラグ
        bool revertField = false;
        Vector3 change_pos = Vector3.zero;

        //フィールド変更命令が出ているかを確認する
        if (_bgChangeCurrentData._bChange) {
            //キャラが消えて復帰型？
            if (_bgChangeCurrentData._changeTime > 0.0f) {
                // Counts scaled game time; once the count reaches change_time it keeps asking for
                // a revert until one succeeds.
                float time = Time.deltaTime;
                _bgChangeCurrentData._changeTimeCount += time;
                if (_bgChangeCurrentData._changeTimeCount >= _bgChangeCurrentData._changeTime) {
                    revertField = true;
                    // Follows the character's current position when one is tracked, and otherwise
                    // uses the stored position.
                    change_pos = (_bgChangeCurrentData._chara != null) ? _bgChangeCurrentData._chara.ScopeObject.position : _bgChangeCurrentData._pos;
                }
            }

            //主人公が死亡して復帰型か
            if (_bgChangeCurrentData._chara != null && _bgChangeCurrentData._bDeathRet && _bgChangeCurrentData._chara.IsAlive() == false) {
                // A tracked character that has died triggers the revert at its position, if
                // death-revert was requested.
                revertField = true;
                change_pos = _bgChangeCurrentData._chara.ScopeObject.position;
            }
        }

        //変更可能であれば変更作業クラスを使用して次のステージに移行する
        if (revertField) {
            // Reverts use the stored reverse pattern and change_time 0, so the returned field
            // never schedules another timed revert.
            eFieldChangePattern pattern = _bgChangeCurrentData._pattern;
            cFieldChangeWork work;

            CameraManager cam_mgr = CameraManager.Get();
            bool ret = make_change_plane(out work, pattern, _bgFieldIDOrg, 0.0f, cam_mgr.cachedTransform.position, change_pos);
            // Only on success is the change cleared; if the texture is missing, the revert is
            // tried again next frame.
            if (ret) {
                _bgChangePlaneList.Enqueue(work);

                _bgChangeCurrentData._bgID = _bgFieldIDOrg;
                _bgChangeCurrentData._bChange = false;

                playFieldChangeSE(pattern);
            }
        }

        //ここから作業を開始する
        if (_bgChangeCurrentWork != null) {
            // Advances at most one effect per frame.
            update_bg_change_sub(ref _bgChangeCurrentWork);
        }
    }

    //バックグラウンド変更演出
    private void update_bg_change_sub(ref cFieldChangeWork work) {

        //各パターン毎処理
        if (work._bStart == false) {
            // First-frame setup for this effect.
            work._bStart = true;

            // The background switches to nextTex at once, and the plane covers it with preTex
            // while the effect runs.
            _bgBackMaterial.mainTexture = work._nextTex;

            switch (work._pattern) {
            case eFieldChangePattern.kMosaic:
            default:
                // Mosaic starts at full screen resolution.
                work._bgMaterial.SetFloat("_ColorBias", 2);
                work._bgMaterial.SetFloat("_MainFloatX", Screen.width);
                work._bgMaterial.SetFloat("_MainFloatY", Screen.height);
                work._bgMaterial.SetColor("_Color", _bgColor);
                break;
            case eFieldChangePattern.kRasterScroll:
                work._bgMaterial.SetFloat("_ColorBias", 2);
                work._bgMaterial.SetFloat("_TimeFloatX", 0);
                work._bgMaterial.SetFloat("_HeightFloatX", 0);
                work._bgMaterial.SetFloat("_MountFloatX", 1.0f);
                work._bgMaterial.SetColor("_Color", _bgColor);
                break;
            case eFieldChangePattern.kRotScroll:
            case eFieldChangePattern.kRotScrollR:
                //回転縮退の中心点を主人公のポジションにする
                CameraManager camMgr = CameraManager.Get();
                Vector3 calcRot = (_bgChangeCurrentData._chara != null) ? _bgChangeCurrentData._chara.ScopeObject.position : _bgChangeCurrentData._pos;
                Vector2 calcPos = calc_charaPos2UV(camMgr.cachedTransform.position, calcRot);
                work._slopeMax = 50.0f;
                work._bgMaterial.SetFloat("_RotVal", 0);
                // Rotating patterns: forward sets _Slope to 1, reverse to 0.
                work._bgMaterial.SetFloat("_RotMax", 720);
                work._bgMaterial.SetFloat("_CenterX", calcPos.x); //中心の位置が決められない場合はGroundMgr.GetPos()の結果を
                work._bgMaterial.SetFloat("_CenterY", calcPos.y); //calc_charaPos()に渡して取得した座標を
                if (work._pattern == eFieldChangePattern.kRotScroll) {
                    work._bgMaterial.SetFloat("_Slope", 1); //角度
                }
                else {
                    work._bgMaterial.SetFloat("_Slope", 0); //角度
                }
                break;
            case eFieldChangePattern.kBreak:
            case eFieldChangePattern.kBreakR:
                break;
            }

            // Made visible only now, after its parameters are set.
            work._bgObject.SetActive(true);
        }

        //演出再生
        float time = Time.deltaTime;
        bool bFinish = false;
        switch (work._pattern) {
        case eFieldChangePattern.kMosaic:
        default:
            //演出再生
            float timePre = work._timer;
            // Progress from the timer: with 2 seconds total and 1.5 left, ratio is 0.25.
            work._timer -= time;
            float ratio = 1.0f - (work._timer / work._timerMax);
            if (ratio >= 1.0f) {
                bFinish = true;
            }
            else {
                float xx = Screen.width;
                float yy = Screen.height;
                float ratioPre = 1.0f - (timePre / work._timerMax);
                // Swaps the plane's texture on the one frame that crosses halfway, because the
                // previous ratio was below 0.5.
                if (ratio >= 0.5f && ratioPre < 0.5f) {
                    work._bgMaterial.mainTexture = work._nextTex;
                }
				// p is sin(ratio * 180 degrees) reshaped to 1 - (p - 1)^2, still 0 at both ends
				// and 1 at the middle. At width 1280 and ratio 0.25, p is 0.914 and r is about
				// 111, and at ratio 0.5 r is 1.
				float p = Mathf.Sin(Mathf.Deg2Rad * ratio * 180.0f);
				p = -1.0f * ((p-1.0f) * (p-1.0f)) + 1.0f;
				float r = (xx+(1-xx)*p);
				float s = (yy+(1-yy)*p);
                work._bgMaterial.SetFloat("_MainFloatX", r);
                work._bgMaterial.SetFloat("_MainFloatY", s);
                float thr = 0.8f; //80％意見点
                // Over the last 20% the plane fades out: at ratio 0.9, rt is 0.5 and alpha 0.5.
                if (ratio > thr) {
                    float rt = (ratio - thr) * (1.0f / (1.0f - thr));
                    Color trans = _bgColor;
                    trans.a = 1.0f - rt;
                    work._bgMaterial.SetColor("_Color", trans);
                }
            }
            break;
        case eFieldChangePattern.kRasterScroll:
			//演出再生
			work._timer -= time;
			ratio = 1.0f - (work._timer / work._timerMax);
			if (ratio >= 1.0f) {
				bFinish = true;
			}
			else {
				// Height grows to 0.25 and amount to 5 as ratio runs from 0 to 1.
				work._bgMaterial.SetFloat("_TimeFloatX", work._timer);
				work._bgMaterial.SetFloat("_HeightFloatX", ratio * 0.25f);
				work._bgMaterial.SetFloat("_MountFloatX", ratio * 5);
				float thr = 0.8f; //80％意見点
				if (ratio > thr) {
					float rt = (ratio - thr) * (1.0f/(1.0f - thr));
					Color trans = _bgColor;
					trans.a = 1.0f - rt;
					work._bgMaterial.SetColor("_Color", trans);
				}
			}
			break;
        case eFieldChangePattern.kRotScroll:
        case eFieldChangePattern.kRotScrollR:
            work._timer -= time;
            ratio = 1.0f - (work._timer / work._timerMax);
            if (ratio >= 1.0f) {
                bFinish = true;

                // The reverse pattern hands the plane's texture (the new field) to the background
                // only at the end.
                if (work._pattern == eFieldChangePattern.kRotScrollR) {
                    _bgBackMaterial.mainTexture = work._bgMaterial.mainTexture;
                }
            }
            else {
                //回転縮退の中心点を主人公のポジションにする
                CameraManager camMgr = CameraManager.Get();
                // The center tracks the character each frame, so the swirl follows it as it moves.
                Vector3 calcPos = (_bgChangeCurrentData._chara != null) ? _bgChangeCurrentData._chara.ScopeObject.position : _bgChangeCurrentData._pos;
                Vector2 calcUv = calc_charaPos2UV(camMgr.cachedTransform.position, calcPos);
                work._bgMaterial.SetFloat("_CenterX", calcUv.x); //中心の位置が決められない場合はGroundMgr.GetPos()の結果を
                work._bgMaterial.SetFloat("_CenterY", calcUv.y); //calc_charaPos()に渡して取得した座標を

                float thr;
                // Forward runs slope 0 to 1, and reverse runs 1 to 0, so reverse starts fully
                // faded (slope 1, alpha 0) and reaches full alpha by ratio 0.2. This fade uses the
                // base color instead of the current tint.
                float slope = (work._pattern == eFieldChangePattern.kRotScroll) ? ratio : (1.0f - ratio); 
                work._bgMaterial.SetFloat("_Slope", 1.0f - slope); //角度

                thr = 0.8f; //80％イコール点
                if (slope > thr) {
                    float rt = (slope - thr) * (1.0f/(1.0f - thr));
                    Color trans = _bgBaseColor;
                    trans.a = 1.0f - rt;
                    work._bgMaterial.SetColor("_Color", trans);
                }
            }
            break;
        case eFieldChangePattern.kBreak:
        case eFieldChangePattern.kBreakR:
            //演出再生(シェーダー作り直したので、とりあえず固定時間でフィールド演出するように)
            work._timer -= time;
            if (work._timer <= 0.0f) {
                bFinish = true;
                if (work._pattern == eFieldChangePattern.kBreakR) {
                    _bgBackMaterial.mainTexture = work._bgMaterial.mainTexture;
                }
            }
            break;
        }

        // Passing by ref makes dest_bg_change null the caller's field, so the next effect can
        // start.
        if (bFinish) {
            dest_bg_change(ref work);
        }
    }

    //バックグラウンド変更終了
    private void dest_bg_change(ref cFieldChangeWork work) {
        // Destroys the plane and nulls the caller's reference through ref.
        if (work._bgObject != null) {
            Destroy(work._bgObject);
        }
        work._bgObject = null;
        work = null;
    }

    /*******************************************************************
     * @par     説明
     *                  ：ユーザーのカメラの位置と主人公の位置から、
     *                  ：背景板上の交点座標を取得する
     ******************************************************************/
    private Vector3 calc_charaPos(Vector3 camera_pos, Vector3 chara_pos) {
        //背景板の面法線
        Vector3 normal = _bgBackTransform.up;
        //背景板の中心点
        Vector3 bgCenter = _bgBackTransform.position;
        //（視点からの）キャラへの線分
        Vector3 vEyeToChara = chara_pos - camera_pos;

        //（視点座標とユーザーからキャラへの線分との交点を算出し、視点を始点として、キャラとの距離比から交点座標を導く為の比率を3種作る）
        float d = normal.x * bgCenter.x 
                + normal.y * bgCenter.y 
                + normal.z * bgCenter.z;

        // Ray-plane intersection: the plane is all X with normal·X = d (background up through its
        // center). The ray is camera + s*v, with s = (d - normal·camera) / (normal·v). A ray
        // parallel to the plane makes t zero and the float division gives infinity or NaN.
        float t = normal.x * vEyeToChara.x 
                + normal.y * vEyeToChara.y 
                + normal.z * vEyeToChara.z;
        
        float d2 = -1.0f * (normal.x * camera_pos.x 
                        + normal.y * camera_pos.y 
                        + normal.z * camera_pos.z - d);
        
        // Example: normal (0,0,1) and center z = 10, camera at z = 0 and character at z = 2 give t
        // = 2, d2 = 10, ratio 5, so the hit is at z = 10. A ratio above 1 means the plane lies
        // past the character.
        float ratio = d2 / t;

        //比率を元にユーザーとキャラの間の座標を算出する
        Vector3 intersect;
            intersect = camera_pos + ratio * vEyeToChara;

        return intersect;
    }

    /*******************************************************************
     * @par     説明
     *                  ：ユーザーのカメラの位置と主人公の位置から、
     *                  ：背景板上のUV座標を取得する
     ******************************************************************/
    private Vector2 calc_charaPos2UV(Vector3 camera_pos, Vector3 chara_pos) {
        //背景板の面法線
        Vector3 normal = _bgBackTransform.up;
        //背景板の中心点
        Vector3 bgCenter = _bgBackTransform.position;
        //（視点からの）キャラへの線分
        Vector3 vEyeToChara = chara_pos - camera_pos;

        //（視点座標とユーザーからキャラへの線分との交点を算出し、視点を始点として、キャラとの距離比から交点座標を導く為の比率を3種作る）
        float d = normal.x * bgCenter.x 
                + normal.y * bgCenter.y
                + normal.z * bgCenter.z;

        float t = normal.x * vEyeToChara.x 
                + normal.y * vEyeToChara.y 
                + normal.z * vEyeToChara.z;
        
        float d2 = -1.0f * (normal.x * camera_pos.x 
                        + normal.y * camera_pos.y 
                        + normal.z * camera_pos.z - d);
        
        // Same intersection as calc_charaPos, then turned into the background's UV below.
        float ratio = d2 / t;

        //比率を元にユーザーとキャラの間の座標を算出する
        Vector3 intersect;
        intersect = camera_pos + ratio * vEyeToChara;


        //UV通常算出用UV取得
        Vector2 uv = Vector2.zero;
        Vector3 scale = _bgBackTransform.localScale;
        // The hit's offset from the center is projected on the background's right and forward axes
        // and divided by half its scale. An offset of half scale.x gives u = 1 and the center
        // gives 0.5; with scale.x 20, an offset of 5 gives 0.75.
        Vector3 lensVec = intersect - bgCenter;
        Vector3 right = _bgBackTransform.right;
        Vector3 forward = _bgBackTransform.forward;
        float lensDotRight = Vector3.Dot(right, lensVec); 
        float lensDotForward = Vector3.Dot(forward, lensVec);
        uv.x = 0.5f + 0.5f * (lensDotRight / (scale.x * 0.5f));
        uv.y = 0.5f + 0.5f * (lensDotForward / (scale.z * 0.5f));

        return uv;
    }
    /// <summary>
    /// When the field shown is not the start field, it restores the start texture, revert target
    /// and battle ID, then cancels the pending change, the running effect and the queue. If the
    /// start texture is not loaded it does nothing.
    /// </summary>
    internal void continueUpdate() {
        if (GetStageNo() != _bgStartFieldID) {
            //切り替え先フィールドを取得していなければ戻る
            string bgNameDist = BGAssetBundleName(_bgStartFieldID);
            Texture2D texDist = AssetBundleManager.Get().GetObject(typeof(Texture2D), bgNameDist, null) as Texture2D;
            if (texDist == null) return;

            _bgFieldIDOrg = _bgStartFieldID;
            DataManager.battle.bg = _bgStartFieldID;
            _bgBackMaterial.mainTexture = texDist;

            _bgChangeCurrentData._bChange = false;
            if (_bgChangeCurrentWork != null) {
                dest_bg_change(ref _bgChangeCurrentWork);
            }
            _bgChangePlaneList.Clear();
        }
    }

    /// <summary>
    /// 背景変更演出作業用クラス
    /// </summary>
    private class cFieldChangeWork {
        //作業用オブジェクト
        public GameObject _bgObject;
        /// <summary>
        /// The copy made in make_change_plane; ChangeBGColor also tints it while this work is
        /// current.
        /// </summary>
        public Material _bgMaterial;

        /// <summary>
        /// Already normalized, so it is never an FF or RR variant.
        /// </summary>
        public eFieldChangePattern _pattern;

        //切り替え元テクスチャ, 変更先テクスチャ
        public Texture _preTex;
        /// <summary>
        /// For reverse patterns the two textures are swapped, so nextTex is the old field.
        /// </summary>
        public Texture _nextTex;
        public int _bgID;

        //一定時間でフィールド変更発生時間
        public float _changeTime;
        public float _slopeMax;

        //演出開始フラグ
        public bool _bStart;

        //カラー加味等影響がある場合は生じさせておけ
        public Color _color;


        //演出再生用タイマー
        public float _timer;
        /// <summary>
        /// Fixed at 2 seconds; ratio is measured against it.
        /// </summary>
        public float _timerMax;
    }


    /// <summary>
    /// 背景変更データ
    /// </summary>
    private class cFieldChangeData {
        /// <summary>
        /// True from startChangeField until a revert succeeds or continueUpdate cancels it.
        /// </summary>
        public bool _bChange;
        /// <summary>
        /// Reported by GetStageNo while a change is pending.
        /// </summary>
        public int _bgID;
        //キャラが一定時間消えて復帰する時用
        public float _changeTime;
        /// <summary>
        /// Game time since the change, compared with _changeTime.
        /// </summary>
        public float _changeTimeCount;
        //キャラがやられて復帰する時用
        public bool _bDeathRet;
        /// <summary>
        /// Pattern the revert will use, already reversed where needed.
        /// </summary>
        public eFieldChangePattern _pattern;
        /// <summary>
        /// Tracked character whose death or position drives the revert; null falls back to _pos.
        /// </summary>
        public CharaBehavior _chara;
        public Vector3 _pos;
    }
    /// <summary>
    /// フィールド変更演出パターン
    /// </summary>
    public enum eFieldChangePattern {
        /// <summary>
        /// Values start at 0 in the order listed.
        /// </summary>
        kMosaic = 0,
        kRasterScroll,
        kRotScroll,
        kRotScrollR,
        kBreak,
        kBreakR,
        /// <summary>
        /// These four are normalized to the base patterns before any plane is built.
        /// </summary>
        kRotScrollFF,
        kRotScrollRR,
        kBreakFF,
        kBreakRR,
    }

    /// <summary>
    /// 背景カラーモード
    /// </summary>
    public enum eBgColorMode {
        /// <summary>
        /// Normal and EndWarning are set to 0 and 1; SkillDisp and SkillExec follow as 2 and 3.
        /// </summary>
        Normal = 0,
        EndWarning = 1,
        SkillDisp,
        SkillExec
    }
}
