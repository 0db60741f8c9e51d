/*
 * Shows a popup for one enemy base in the conquest event. The popup holds the base's icon, status
 * text and colour, stage name, level, shortened info text, remaining-wave gauge and bravery
 * timers, plus the buttons its state allows. A caller first runs one of the InitWindow overloads.
 * That stores the base data and state, may show one-time tip dialogs, fills the panel through
 * SetEnemyBaseInfo and SetButtons, and opens it with BringIn. Update then swaps the stage and
 * difficulty labels every few seconds and redraws the bravery widgets from DataManager.conquest
 * each frame. A button pick goes to the callback given to InitWindow; with no callback it starts
 * the target in DataManager.conquest and sends selectCommand to the parent, and _decided blocks
 * further picks until reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// InitWindow must run before the first Update, because Update reads _conquestInfo every frame
/// without a null check. After that, Dismiss and TweenEnd decide whether the window is only hidden
/// or destroyed.
/// </summary>
public class PanelConquestWindow : MonoBehaviour
{
    /// <summary>
    /// The value handed to the callback or sent with selectCommand to the parent. The select
    /// handlers below use ExecAttack, FullAttack, Escape, Wait, Close and UseItem.
    /// </summary>
    public enum ConquestWindowSelectType
    {
        OK,
        Cancel,
        NormalAttack,
        CheckState,
        ExecAttack,
        FullAttack,
        Wait,
        Escape,
        UseItem,

        // 終了
        Close,
        Max
    };

    public enum ConquestWindowType
    { //共闘ウインドウのタイプ（パーティーを選択させるかどうか）

        Dispatch, //出撃
        Continue,  //継続出撃
        //戦線情報画面から出撃
        ExecAttack,
        HelpRequest,
        Max
    };

    //表示を切り替えるステート
    enum DispSubType
    {
        Difficulty,
        Stage,
        MAX
    }



    private string[] _memberSpriteName = new string[6];  // パーティメンバーのロールアイコンのスプライト名

    private string[] _supporterSpriteName = new string[6];  // サポーターの画像スプライト名

    private int[] _memberIdxList = new int[6];             // パーティメンバーのサーバーインデックスを格納

    private int[] _supporterIdxList = new int[6];          // サポーターのインデックスを格納

    // 親オブジェクト
    private GameObject _parentObj;

    // ダイアログのトゥイーン
    public UITweener _tweener;

    // 敵のアイコン
    public GameObject _bossIcon;
    public GameObject _enemyIcon;
    public GameObject _flagIcon;

    public GameObject _nullCaution;

    // クエスト名
    public GameObject _nullQuestName;
    public UILabel _txtQuestName;

    // HPゲージ
    public GameObject _nullHPGage;
    public UIFilledSprite _hpGage;
    public UILabel _txtHP;

    // クエストレベル
    public UILabel _txtLv;

    // ステージ名
    public UILabel _txtStage;

    // ブレイブコンテキナー表示
    public GameObject _nullBrave;
    public GameObject _nullBraveryTime;

    // 敵の弱点属性
    public UILabel _txtWeakPoint;

    // ウインドウ
    public GameObject _panelWindow;

    public Transform _btnClose;
    public Transform _btnOK;

    // ボタン
    public Transform _btnRoot;
    public UIButton _btnRushSelect;
    public UIButton _btnFullAttack;
    public UISlicedSprite _btnAttackBase;
    public UILabel _btnAttackLabel;

    public GameObject _baseWindow;

    // 攻撃情報
    public GameObject _attackInfoBase;

    public GameObject _bigBattle;

    public Transform _soulIcon;



    /// <summary>
    /// Width of one brave point in local scale units. Update multiplies it by braveNow, so 3 points
    /// set the icon's x scale to 78.
    /// </summary>
    readonly float _soulSize = 26.0f;
    public GameObject _txtBox;             // テキストボックス
    public UILabel _txtLabel;              // 説明文
    public UILabel _txtNormalAttack;       // 通常攻撃　勇気点1
    public UILabel _txtFullAttack;         // フル攻撃　勇気点2
    public UILabel _txtFullAttackParam;    // フル攻撃のパラメータ上昇値
    // 状態テキスト
    public UILabel _txtState;
    public UISlicedSprite _baseStateSprite;

    // 表示を切り替えるタイマー
    static readonly float stageDipsCount = 3.5f;
    /// <summary>
    /// Adds up Time.deltaTime in Update and goes back to 0 at each label swap, once it reaches
    /// stageDipsCount (3.5 seconds).
    /// </summary>
    float _fDispCounter = 0;
    /// <summary>
    /// Starts at Difficulty, the enum's first value, so the first swap after 3.5 seconds plays the
    /// tweens forward to show the stage side.
    /// </summary>
    DispSubType _dispSubType;

    public TweenScale _tweenStage;
    public TweenScale _tweenStageAttention;
    public TweenScale _tweenDifficulty;

    public TweenScale _tweenDifcltAttention;

    // 更新回復までの時間
    public UILabel _txtRefreshTime;
    // 勇気モードの残り時間
    public UILabel _braveryRestTime;

    // 入力ブロック用
    public GameObject _touchBlockObj;
    /// <summary>
    /// Turned on whenever the window is shown (InitWindow, BringIn). Turned off in Awake and when
    /// TweenEnd hides the window without destroying it.
    /// </summary>
    public Collider _touchBlock;

    protected MapTextureManager _texManager = null;
    ConquestParam _conquestInfo = null;
    /// <summary>
    /// The state passed to InitWindow. SetButtons and the wave gauge in SetEnemyBaseInfo branch on
    /// this value, while the status text and icon placement read _conquestInfo.status.
    /// </summary>
    private int _baseState;

    /// <summary>
    /// When null, the select handlers call DataManager.conquest.execConquestTarget and send
    /// selectCommand to _parentObj; otherwise they only call this delegate.
    /// </summary>
    private Action<ConquestWindowSelectType> _callback = null;
    /// <summary>
    /// Set by a selection so repeated taps, and the Android back close, do nothing. BringIn,
    /// SetButtons, EnableButtons and the info dialog's close clear it again.
    /// </summary>
    private bool _decided = false;
    /// <summary>
    /// Read by TweenEnd once the closing tween ends: true destroys the whole object, false only
    /// hides the panel. Dismiss sets it.
    /// </summary>
    private bool _destroyOnDismiss = true;
    /// <summary>
    /// True from BringIn or Dismiss until TweenEnd, so the Android back key cannot close the window
    /// mid-animation.
    /// </summary>
    private bool _isPlayingTween = false;
    private bool _isShowingFirstDesc = false;
    /// <summary>
    /// Result mode turns on _touchBlockObj, hides both bravery widgets in Update, and is the only
    /// mode where the Android back key closes the window.
    /// </summary>
    private bool _isResult = false;

    GameObject _nullCommonDialog;
    PanelCommonDialog _commonDialog;

    readonly Color _btnColorRed = new Color(0.81f, 0.03f, 0.21f, 1.0f);
    readonly Color _btnColorGreen = new Color(0.56f, 1.00f, 0.24f, 1.0f);
    readonly Color _txtColorRed = new Color(0.12f, 0.00f, 0.00f, 1.0f);
    readonly Color _txtColorGreen = new Color(0.06f, 0.20f, 0.30f, 1.0f);
    readonly string _partyIconBase = "conq_beta01";
    readonly string[] _jobPanelTable =
        {
            "gui_job_window_red",
            "gui_job_window_yellow",
            "gui_job_window_purple",
            "gui_job_window_green",
            "gui_job_window_blue",
            null
        };

    // Use this for initialization
    void Awake()
    {
        // Keeps the panel hidden and untouchable until InitWindow or BringIn shows it.
        _panelWindow.SetActive(false);
        _touchBlock.enabled = false;
        _decided = false;
        _destroyOnDismiss = true;
        _isPlayingTween = false;
        _isShowingFirstDesc = false;
        // Starting at -1 makes Update treat any other fill time as a change, so the refresh label
        // is written on the first frame that reads one.
        _braveFillTime = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // The back key closes only a visible result window with no common dialog open, no pick
        // made, no tween running and no first-run description showing. Close then reports Close
        // like the button would.
        if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _isResult && gameObject.activeSelf && _panelWindow.activeSelf && (_commonDialog == null) && !_decided && !_isPlayingTween && !_isShowingFirstDesc)
        {
            Close();
        }

        // The label swap runs only when the stage has a non-empty background name. Otherwise the
        // counter never advances and the difficulty side stays shown.
        string name = DataManager.battleinfo.GetBgName(_conquestInfo.bg);
        if (name.Length > 0)
        {
            // 時間を計測
            _fDispCounter += Time.deltaTime;
            // With stageDipsCount 3.5: at t=3.5 the tweens play forward and the state becomes
            // Stage; at t=7.0 they play backward and it returns to Difficulty. The counter resets
            // at each swap.
            if (_fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Difficulty)
            {
                // 次のステートへ
                _tweenDifficulty.Play(true);
                _tweenDifcltAttention.Play(true);

                _tweenStage.Play(true);
                _tweenStageAttention.Play(true);

                _fDispCounter = 0;
                _dispSubType = DispSubType.Stage;
            }
            else if (_fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Stage)
            {
                // 次のステートへ
                _tweenDifficulty.Play(false);
                _tweenDifcltAttention.Play(false);

                _tweenStage.Play(false);
                _tweenStageAttention.Play(false);

                _fDispCounter = 0;
                _dispSubType = DispSubType.Difficulty;
            }
        }

        // Bravery widgets are refreshed only outside result mode while the base's turn has not
        // ended. In every other frame both are forced off.
        if (!_isResult && !_conquestInfo.turn_end)
        {
            // ブレイブコンテキスト
            if (DataManager.conquest.isbraveryTime)
            {
                // ブレイブコンテキスト不表示
                if (_nullBrave.activeSelf)
                {
                    _nullBrave.SetActive(false);
                }
                // ブレイブコンテキスト残り時間
                if (!_nullBraveryTime.activeSelf)
                {
                    _nullBraveryTime.SetActive(true);
                }

                // 残り時間を表示
                int braveryTime = DataManager.conquest.braveryTime;
                // A remaining time of 125 seconds gives minute 2 and sec 5. "{0,2}" pads the
                // minutes to two characters, so the label reads " 2:05".
                int minute = braveryTime / 60;
                int sec = braveryTime % 60;
                _braveryRestTime.text = string.Format("{0,2}:{1:D2}", minute, sec);
            }
            else
            {
                // ブレイブコンテキスト表示
                if (!_nullBrave.activeSelf)
                {
                    _nullBrave.SetActive(true);
                }
                // ブレイブコンテキスト残り時間不表示
                if (_nullBraveryTime.activeSelf)
                {
                    _nullBraveryTime.SetActive(false);
                }

                // A positive braveNow stretches the icon in x to braveNow * _soulSize. Zero or
                // less hides the icon instead of scaling it to nothing.
                int soul = DataManager.conquest.braveNow;
                if (soul > 0)
                {
                    _soulIcon.gameObject.SetActive(true);
                    float width = _soulSize * soul;

                    Vector3 scale = _soulIcon.localScale;
                    scale.x = width;
                    _soulIcon.localScale = scale;
                }
                else
                {
                    _soulIcon.gameObject.SetActive(false);
                }

                // 更新回復までの時間
                int nextFillTime = DataManager.conquest.braveFillTime;
                // The refill label is rewritten only when the fill time differs from the value
                // drawn last frame. _braveFillTime holds that value.
                if (nextFillTime != _braveFillTime)
                {
                    // A fill time of zero or below shows the placeholder "--:--" instead of a
                    // countdown.
                    if (nextFillTime <= 0)
                    {
                        _txtRefreshTime.text = "--:--";
                    }
                    else
                    {
                        // Takes the time left within the current recovery period. With
                        // recovery_time 600 and nextFillTime 1450, 1450 % 600 = 250, shown as "
                        // 4:10".
                        int currentTime = nextFillTime % DataManager.conquest.getCurrentCoquestEventData().recovery_time;

                        // An exact multiple, such as 1200 with period 600, gives 0. It is shown as
                        // a full period, "10:00", rather than "0:00".
                        if (currentTime == 0)
                        {
                            currentTime = DataManager.conquest.getCurrentCoquestEventData().recovery_time;
                        }
                        int minute = currentTime / 60;
                        int sec = currentTime % 60;
                        _txtRefreshTime.text = string.Format("{0,2}:{1:D2}", minute, sec);
                    }
                    _braveFillTime = nextFillTime;
                }
            }
        }
        else
        {
            // ブレイブコンテキスト不表示
            _nullBrave.SetActive(false);
            // ブレイブコンテキスト残り時間不表示
            _nullBraveryTime.SetActive(false);
        }
    }


    public void InitWindow(GameObject parent, MapTextureManager mapTexManager, int state, bool result, ConquestParam info, Action<ConquestWindowSelectType> callback)
    {
        // The setup steps match the other overload; only this one may show the one-time tips and
        // keeps a callback.
        _parentObj = parent;
        _panelWindow.SetActive(true);
        _touchBlock.enabled = true;

        _texManager = mapTexManager;
        _baseState = state;
        _conquestInfo = info;
        _isResult = result;

        // 入力を禁止
        if (_isResult)
        {
            _touchBlockObj.SetActive(true);

            // 遊撃戦：敵据点の攻略の仕方　の説明 
            int endTipSeen = PlayerPrefs.GetInt("ConquestBattleEndFirstIn");

            // The first tip needs both an unseen marker and DataManager.conquest.data.trying.
            // Otherwise the else branch may go straight to the defeat tip.
            if ((endTipSeen != 3) && DataManager.conquest.data.trying)
            {
                CreateCommonDialog();
                // This callback runs after the player answers, possibly after the window is
                // destroyed. Unity's == treats a destroyed object as null, so the check stops work
                // on a dead window.
                _commonDialog.SetCommonDialog((bool res) =>
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null) return;

                    if (res)
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

                        // The current dialog must be dismissed and _commonDialog set to null
                        // first. Otherwise CreateCommonDialog would reuse the dialog being closed
                        // instead of making a new one for the second tip.
                        if (_commonDialog != null)
                        {
                            _commonDialog.Dismiss(true);
                            _commonDialog = null;
                        }


                        // 遊撃戦：ポイント敗北時の説明 
                        string tipMessage = "所有的敌方据点的战斗已经结束后\n";
                        tipMessage +=  "可以" + NGUIFontColorTag.red + "重新挑战[-]未通关的战斗哟。\n\n";
                        tipMessage +=  "并且这个时候，出击的各个部队都会回归\n";
                        tipMessage +=  "可以重新" + NGUIFontColorTag.red + "从所有角色[-]中变成部队。\n";
                        tipMessage +=  "让最强的部队重新挑战吧！"; 


                        int defeatTipSeen = PlayerPrefs.GetInt("ConquestBattleFirstDefeat");

                        // The defeat tip follows only when the player answered the first tip
                        // positively, the defeat key is not yet 3, and the base is not Smashed.
                        if ((defeatTipSeen != 3) && _conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Smashed)
                        {
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog((bool ok) =>
                            {
                                if (_commonDialog != null)
                                {
                                    _commonDialog.Dismiss(true);
                                    _commonDialog = null;
                                }

                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

                                return;
                            }, PanelCommonDialog.TitleType.CommonBase, "Tips：:重新挑战敌方据点！", tipMessage, true, false);
                            _commonDialog.SetOKButtonTxt("OK");

                            // Marked seen as soon as the second dialog exists, so it will not
                            // chain again on a later result window.
                            PlayerPrefs.SetInt("ConquestBattleFirstDefeat", 3);
                        }
                    }
                    return;
                }, PanelCommonDialog.TitleType.CommonBase, "Tips：讨伐的进行方法", "与所有的敌方据点战斗即可开始讨伐。", true, false);
                _commonDialog.SetOKButtonTxt("OK");

                // Written when the dialog is created, not when it is answered, so the tip counts
                // as seen even if the player never taps OK.
                PlayerPrefs.SetInt("ConquestBattleEndFirstIn", 3);
            }
            else
            {
                // 遊撃戦：ポイント敗北時の説明
                int defeatTipSeen = PlayerPrefs.GetInt("ConquestBattleFirstDefeat");

                // Same rule as the chained case: show once per device, and never for a base whose
                // status is Smashed.
                if ((defeatTipSeen != 3) && _conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Smashed)
                {
                    string tipMessage = "所有的敌方据点的战斗已经结束后\n";
                    tipMessage += "可以" + NGUIFontColorTag.red + "重新挑战[-]未通关的战斗哟。\n\n";
                    tipMessage += "并且这个时候，出击的各个部队都会回归\n";
                    tipMessage += "可以重新" + NGUIFontColorTag.red + "从所有角色[-]中变成部队。\n";
                    tipMessage += "让最强的部队重新挑战吧！";

                    CreateCommonDialog();
                    _commonDialog.SetCommonDialog((bool res) =>
                    {
                        if (_commonDialog != null)
                        {
                            _commonDialog.Dismiss(true);
                            _commonDialog = null;
                        }
                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                        return;
                    }, 
                        PanelCommonDialog.TitleType.CommonBase, "Tips：重新挑战敌方据点", tipMessage, true, false);
                    _commonDialog.SetOKButtonTxt("OK");


                    PlayerPrefs.SetInt("ConquestBattleFirstDefeat", 3);
                }
            }
        }
        else
        {
            _touchBlockObj.SetActive(false);
        }

        // Stored after the tips are set up. None of the tip callbacks use it, so tip dialogs never
        // report a selection.
        _callback = callback;

        // 敵のベース情報
        SetEnemyBaseInfo();

        // ボタンの設定
        SetButtons();

        // クエスト状態
        if (_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Idle && _conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Smashed)
        {
        }

        if (_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Idle)
        {
            _panelWindow.transform.localPosition = new Vector3(0.0f, 15.0f, -10.0f);
        }
        else
        {
            _panelWindow.transform.localPosition = new Vector3(0.0f, 15.0f, -10.0f);
        }


        // The retry bonus note is added only when the event enables retry_mana and this base has
        // taken at least one turn. The label shrinks from scale 30 to 26 for the longer two-line
        // text.
        if (DataManager.conquest.getCurrentCoquestEventData().retry_mana && _conquestInfo.turn > 0)
        {
            _txtNormalAttack.transform.localScale = new Vector3(26.0f, 26.0f, 1.0f);
            if (DataManager.conquest.isbraveryTime)
            {
                // In bravery mode the bonus line uses a darker colour tag ([808023]) than in
                // normal mode ([FFFF45]); the text is the same.
                _txtNormalAttack.text = "不消耗勇气点开始战斗\n[808023]【再战加成】持有法力的状态下重新开始战斗[-]";
            }
            else
            {
                _txtNormalAttack.text = "不消耗勇气点开始战斗\n[FFFF45]【再战加成】持有法力的状态下重新开始战斗[-]";
            }
        }
        else
        {
            _txtNormalAttack.transform.localScale = new Vector3(30.0f, 30.0f, 1.0f);
            _txtNormalAttack.text = "不消耗勇气点开始战斗";
        }

        // The parameter list is filled only if some full-attack bonus applies: atk_up or hp_up
        // above 1.0, or mana. For example, atk_up 1.5 with hp_up 1.0 and mana false adds only the
        // attack part, formatted "F1" as 1.5.
        if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1.0f
          || DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1.0f
          || DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana)
        {
            // 勇気モード時は表示を変える
            if (DataManager.conquest.isbraveryTime)
            {
                // In bravery mode the main full-attack sentence is cleared, so only the bonus list
                // is shown. Scale and position are left as they were.
                _txtFullAttack.text = string.Empty;

                _txtFullAttackParam.text = string.Empty;
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1.0f)
                {
                    _txtFullAttackParam.text += "攻击力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1.0f)
                {
                    _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana)
                {
                    _txtFullAttackParam.text += "持有法力的状态下";
                }
            }
            else
            {
                // Outside bravery mode the sentence moves up to y -79 at scale 26 to make room for
                // the bonus line. The no-bonus branch keeps it at y -89 and scale 30.
                _txtFullAttack.transform.localScale = new Vector3(26, 26.0f, 1.0f);
                _txtFullAttack.transform.localPosition = new Vector3(-116.0f, -79.0f, 1.0f);
                _txtFullAttack.text = "追加消耗１个勇气点，可以让战斗变得更有利";

                _txtFullAttackParam.text = string.Empty;
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1.0f)
                {
                    _txtFullAttackParam.text += "攻击力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1.0f)
                {
                    _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana)
                {
                    _txtFullAttackParam.text += "持有法力的状态下";
                }
            }
        }
        else
        {
            // No bonus applies, so the parameter label is emptied and the single sentence goes
            // back to its larger size and lower position.
            _txtFullAttack.transform.localScale = new Vector3(30, 30.0f, 1.0f);
            _txtFullAttack.transform.localPosition = new Vector3(-116.0f, -89.0f, 1.0f);
            _txtFullAttack.text = "追加消耗１个勇气点，可以让战斗变得更有利";
            _txtFullAttackParam.text = string.Empty;
        }

        // Reset so a later closing tween only hides the panel unless the caller asks for
        // destruction with Dismiss(true).
        _destroyOnDismiss = false;
        _isPlayingTween = false;
        _isShowingFirstDesc = false;
        // Plays the opening tween and clears _decided, so the buttons set by SetButtons respond.
        BringIn();
    }

    /// <summary>
    /// ウインドウ表示（選択状態のリターンを使用しない)
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="mapTexManager"></param>
    /// <param name="state"></param>
    /// <param name="result"></param>
    /// <param name="info"></param>
    public void InitWindow(GameObject parent, MapTextureManager mapTexManager, int state, bool result, ConquestParam info)
    {
        // Same display as the overload above, but without the tip dialogs. _callback is set to
        // null, so every pick goes through execConquestTarget and the parent's selectCommand
        // message.
        _parentObj = parent;
        _panelWindow.SetActive(true);
        _touchBlock.enabled = true;

        _texManager = mapTexManager;
        _baseState = state;
        _conquestInfo = info;
        _isResult = result;

        // 入力を禁止
        if (_isResult)
            _touchBlockObj.SetActive(true);
        else
            _touchBlockObj.SetActive(false);

        _callback = null;

        // 敵のベース情報
        SetEnemyBaseInfo();

        // ボタンの設定
        SetButtons();

        // クエスト状態
        if (_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Idle && _conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Smashed)
        {
        }

        if (_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Idle)
        {
            _panelWindow.transform.localPosition = new Vector3(0.0f, 15.0f, -10.0f);
        }
        else
        {
            _panelWindow.transform.localPosition = new Vector3(0.0f, 15.0f, -10.0f);
        }


        if (DataManager.conquest.getCurrentCoquestEventData().retry_mana && _conquestInfo.turn > 0)
        {
            _txtNormalAttack.transform.localScale = new Vector3(26.0f, 26.0f, 1.0f);
            if (DataManager.conquest.isbraveryTime)
            {
                _txtNormalAttack.text = "不消耗勇气点开始战斗\n[808023]【再战加成】持有法力的状态下重新开始战斗[-]";
            }
            else
            {
                _txtNormalAttack.text = "不消耗勇气点开始战斗\n[FFFF45]【再战加成】持有法力的状态下重新开始战斗[-]";
            }
        }
        else
        {
            _txtNormalAttack.transform.localScale = new Vector3(30.0f, 30.0f, 1.0f);
            _txtNormalAttack.text = "不消耗勇气点开始战斗";
        }

        if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1.0f
          || DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1.0f
          || DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana)
        {
            // 勇気モード時は表示を変える
            if (DataManager.conquest.isbraveryTime)
            {
                _txtFullAttack.text = string.Empty;

                _txtFullAttackParam.text = string.Empty;
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1.0f)
                {
                    _txtFullAttackParam.text += "攻击力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1.0f)
                {
                    _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana)
                {
                    _txtFullAttackParam.text += "持有法力的状态下";
                }
            }
            else
            {
                _txtFullAttack.transform.localScale = new Vector3(26, 26.0f, 1.0f);
                _txtFullAttack.transform.localPosition = new Vector3(-116.0f, -79.0f, 1.0f);
                _txtFullAttack.text = "追加消耗１个勇气点，可以让战斗变得更有利";

                _txtFullAttackParam.text = string.Empty;
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up > 1.0f)
                {
                    _txtFullAttackParam.text += "攻击力" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.atk_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up > 1.0f)
                {
                    _txtFullAttackParam.text += "ＨＰ" + DataManager.conquest.getCurrentCoquestEventData().full_atk_params.hp_up.ToString("F1") + "倍　";
                }
                if (DataManager.conquest.getCurrentCoquestEventData().full_atk_params.mana)
                {
                    _txtFullAttackParam.text += "持有法力的状态下";
                }
            }
        }
        else
        {
            _txtFullAttack.transform.localScale = new Vector3(30, 30.0f, 1.0f);
            _txtFullAttack.transform.localPosition = new Vector3(-116.0f, -89.0f, 1.0f);
            _txtFullAttack.text = "追加消耗１个勇气点，可以让战斗变得更有利";
        }

        _destroyOnDismiss = false;
        _isPlayingTween = false;
        _isShowingFirstDesc = false;
        BringIn();
    }


    /// <summary>
    /// Returns the ConquestParam stored by InitWindow. It is null after DestroyWindow.
    /// </summary>
    public ConquestParam getCounqeustInfo()
    {
        return _conquestInfo;
    }

    public void BringIn()
    {
        // Re-opening also clears _decided, so a window shown again after a pick accepts input.
        // TweenEnd later clears _isPlayingTween.
        _panelWindow.SetActive(true);
        _touchBlock.enabled = true;
        _tweener.Play(true);
        _isPlayingTween = true;
        _decided = false;
    }

    public void Dismiss(bool destroy)
    {
        // Only starts the reverse tween. The hide or destroy happens in TweenEnd once the tween
        // ends, based on the flag stored here.
        _tweener.Play(false);
        _isPlayingTween = true;
        _destroyOnDismiss = destroy;
    }

    public void DestroyWindow()
    {
        // Deactivates first so Update stops before the references it reads are cleared, then
        // destroys the GameObject through NGUITools.
        gameObject.SetActive(false);
        _texManager = null;
        _conquestInfo = null;
        _callback = null;
        NGUITools.Destroy(this.gameObject);
    }

    public void EnableButtons()
    {
        // Lets the owner allow another pick after it has handled one, without re-running
        // InitWindow.
        _decided = false;
    }

    void SetPartyMenber()
    {
        // A negative deck_id returns before GetPartyForm is called.
        if (_conquestInfo.deck_id < 0)
        {
            return;
        }

        PartyForm party = DataManager.conquest.GetPartyForm(_conquestInfo.deck_id);
        int membNum = 0;

        int jobNum = 6;

        List<int> jobPanelList = new List<int>(jobNum);
        List<int> jobIconlList = new List<int>(jobNum);
    }

    /// <summary>
    /// ベース情報の画面配置
    /// </summary>
    void SetEnemyBaseInfo()
    {
        // 討伐済？
        if (_conquestInfo.isCleared())
        {
            // 討伐済表示
            _flagIcon.SetActive(true);
            // Only one of the three icons ends up active. A cleared base shows the flag even if
            // formidable_flag is set; otherwise formidable_flag picks the boss icon over the plain
            // enemy icon.
            _bossIcon.SetActive(false);
            _enemyIcon.SetActive(false);
        }
        else if (_conquestInfo.formidable_flag)
        {
            _bossIcon.SetActive(true);
            _enemyIcon.SetActive(false);
            _flagIcon.SetActive(false);
        }
        else
        {
            _bossIcon.SetActive(false);
            _enemyIcon.SetActive(true);
            _flagIcon.SetActive(false);
        }

        // Default look is white text on a red sprite. Alpha comes from the widgets' current
        // colours, so assigning these colours does not undo a fade.
        string stateText = string.Empty;
        Color TextColor = new Color(1.0f, 1.0f, 1.0f);
        Color SpriteColor = new Color(0.8f, 0f, 0f);
        TextColor.a = _txtState.color.a;
        SpriteColor.a = _baseStateSprite.color.a;
        // The cases are matched on _conquestInfo.status. A status outside the listed cases leaves
        // the text empty with the default colours.
        switch (_conquestInfo.status)
        {
            // 出撃可能
            case (int)ConquestBaseState.ConquestBaseState_Idle:
                stateText = "战斗可能！";
                break;
            // 討伐済み
            case (int)ConquestBaseState.ConquestBaseState_Smashed:
                stateText = "攻略结束！";
                TextColor.r = 1;
                TextColor.g = 1;
                TextColor.b = 1;
                SpriteColor.r = 0.1f;
                SpriteColor.g = 0.4f;
                SpriteColor.b = 1f;
                break;
            case (int)ConquestBaseState.ConquestBaseState_TurnEnd:
                // The TurnEnd text depends on isDusk. The grey text and dark sprite mark the base
                // as not playable now.
                if (DataManager.conquest.isDusk())
                {
                    stateText = "休战中";
                }
                else
                {
                    stateText = "回合结束";
                }
                TextColor.r = 0.7f;
                TextColor.g = 0.7f;
                TextColor.b = 0.7f;
                SpriteColor.r = 0.3f;
                SpriteColor.g = 0.3f;
                SpriteColor.b = 0.3f;
                break;
            // 初回行動値更新ペナルティ
            case (int)ConquestBaseState.ConquestBaseState_Continue:
                stateText = "战斗重开！";
                break;
            // Charge uses the same greyed colours as TurnEnd and Night.
            case (int)ConquestBaseState.ConquestBaseState_Charge:
                stateText = "蓄力中";
                TextColor.r = 0.7f;
                TextColor.g = 0.7f;
                TextColor.b = 0.7f;
                SpriteColor.r = 0.3f;
                SpriteColor.g = 0.3f;
                SpriteColor.b = 0.3f;
                break;
            // 周回終了行動値更新ペナルティ
            case (int)ConquestBaseState.ConquestBaseState_PrepComq:
                stateText = "战斗重开！";
                break;
            case (int)ConquestBaseState.ConquestBaseState_Night:
                if (DataManager.conquest.isDusk())
                {
                    stateText = "休战中";
                }
                else
                {
                    stateText = "休战中";
                }
                TextColor.r = 0.7f;
                TextColor.g = 0.7f;
                TextColor.b = 0.7f;
                SpriteColor.r = 0.3f;
                SpriteColor.g = 0.3f;
                SpriteColor.b = 0.3f;
                break;
        }
        _txtState.text = stateText;
        _txtState.color = TextColor;
        _baseStateSprite.color = SpriteColor;

        // 超強ボス
        if (_conquestInfo.field_type == 1)
        {
            // field_type 1 turns the _bigBattle marker on; any other value turns it off.
            _bigBattle.SetActive(true);
        }
        else
        {
            _bigBattle.SetActive(false);
        }

        _nullQuestName.SetActive(true);
        _txtQuestName.text = _conquestInfo.name;
        _txtLv.text = _conquestInfo.level.ToString();
        _txtStage.text = DataManager.battleinfo.GetBgName(_conquestInfo.bg);

        string getItemText = string.Empty;
        // Only the text before the first newline is shown in the weak-point label. The full info
        // stays available through ShowInfomation.
        string[] subTextArray = _conquestInfo.info.Split('\n');
        int infoLen = subTextArray[0].Length;

        // A first line under 15 characters is shown whole, with "…" added when more lines follow.
        // Longer lines are cut to 13 characters plus "…", so a 20-character line shows 13
        // characters and the ellipsis.
        if (infoLen < 15)
        {
            // 改行により説明文が切れる
            if (subTextArray.Length <= 1)
            {
                _txtWeakPoint.text = subTextArray[0].Substring(0, infoLen);
            }
            else
            {
                _txtWeakPoint.text = subTextArray[0].Substring(0, infoLen);
                _txtWeakPoint.text += "…";
            }

        }
        else
        {
            _txtWeakPoint.text = subTextArray[0].Substring(0, 13);
            _txtWeakPoint.text += "…";
        }


        // Uses _baseState rather than status. A Smashed base shows "0/max_wave" with an empty
        // gauge, whatever its wave count.
        if (_baseState == (int)ConquestBaseState.ConquestBaseState_Smashed)
        {
            if (_conquestInfo != null)
            {
                _txtHP.text = "0/" + _conquestInfo.max_wave.ToString();
                float maxHpFillRatio = 0f;
                _hpGage.fillAmount = maxHpFillRatio;
            }
        }
        else
        {
            if (_conquestInfo != null)
            {
                _nullHPGage.SetActive(true);
                // 残りウェーブ数を算出
                int remainWave = _conquestInfo.max_wave;
                // wave 0 means no wave has been fought, so all waves remain. Otherwise wave counts
                // as the current one: max_wave 5 with wave 2 gives 5 - 2 + 1 = 4, shown "4/5" with
                // fill 0.8.
                if (_conquestInfo.wave == 0)
                {
                    // まだ攻撃をしていない状況
                    remainWave = _conquestInfo.max_wave;
                }
                else
                {
                    remainWave = _conquestInfo.max_wave - _conquestInfo.wave + 1;
                }
                // A wave number beyond max_wave + 1 would go negative, so it is clamped to 0.
                if (remainWave < 0) remainWave = 0;
                _txtHP.text = remainWave.ToString() + "/" + _conquestInfo.max_wave.ToString();
                float hpFillRatio = 0f;
                // A max_wave of 0 leaves the gauge at 0 instead of dividing by zero.
                if (_conquestInfo.max_wave > 0)
                {
                    hpFillRatio = (float)remainWave / (float)_conquestInfo.max_wave;
                }
                _hpGage.fillAmount = hpFillRatio;
            }
        }
    }


    /// <summary>
    /// ボタン設定
    /// </summary>
    void SetButtons()
    {
        // Result mode and normal mode each map _baseState to a button set. Smashed, TurnEnd,
        // Charge and Night show only OK with an explanation in the text box; other states differ
        // by mode.
        if (_isResult)
        {
            if (_baseState == (int)ConquestBaseState.ConquestBaseState_Smashed)
            {
                // Only OK is offered, with a message that depends on isDusk. The attack info,
                // caution and both attack buttons are hidden.
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "这里的敌方据点已经攻略完毕！\n天亮后继续击破剩余的敌方据点吧！";
                }
                else
                {
                    _txtLabel.text = "这里的敌方据点已经攻略完毕！\n使用其他部队继续击破剩余的敌方据点吧！";
                }

                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_TurnEnd)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "夜晚是休战时间。\n请等待天亮后再战。";
                }
                else
                {
                    _txtLabel.text = "该敌方据点的行动回合已经结束。\n使用其他部队继续击破剩余的敌方据点吧！";
                }
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_Charge)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                _txtLabel.text = "正在蓄力远征部队的力量。\n下一个行动回合时可以全力攻击！";
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_Night)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "所有的敌方据点的战斗已经结束。";
                }
                else
                {
                    _txtLabel.text = "所有的敌方据点的战斗已经结束。";
                }
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else
            {
                // Any other state in result mode gets only the Close button. The text box is not
                // touched here.
                _btnClose.gameObject.SetActive(true);
                _btnOK.gameObject.SetActive(false);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
        }
        else
        {
            // Idle and Continue are the states where the attack info, the caution and both attack
            // buttons appear, and the explanation box is hidden.
            if (_baseState == (int)ConquestBaseState.ConquestBaseState_Idle || _baseState == (int)ConquestBaseState.ConquestBaseState_Continue)
            {
                {
                    _btnClose.gameObject.SetActive(true);
                    _btnOK.gameObject.SetActive(false);
                    _attackInfoBase.gameObject.SetActive(true);
                    _nullCaution.SetActive(true);
                    _txtBox.SetActive(false);

                    _txtLabel.enabled = false;
                    _btnRushSelect.gameObject.SetActive(true);
                    _btnFullAttack.gameObject.SetActive(true);
                    // 勇気モードの場合　速攻攻略不可
                    if (DataManager.conquest.isbraveryTime)
                    {
                        // In bravery mode the rush button is disabled and greyed along with its
                        // label; otherwise it is re-enabled with normal colours. The full-attack
                        // button stays usable in both cases.
                        _btnRushSelect.isEnabled = false;
                        Color btnColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                        _btnAttackBase.color = btnColor;
                        _txtNormalAttack.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                    }
                    else
                    {
                        _btnRushSelect.isEnabled = true;
                        Color btnColor = new Color(0.866f, 0.866f, 0.866f, 1.0f);
                        _btnAttackBase.color = btnColor;
                        _txtNormalAttack.color = new Color(1.0f, 1.0f, 1.0f, 1f);
                    }
                }
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_PrepComq)
            {
                // PrepComq offers only Close, with no text box and no attack buttons.
                _btnClose.gameObject.SetActive(true);
                _btnOK.gameObject.SetActive(false);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(false);

                _txtLabel.enabled = false;
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_Smashed)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "这里的敌方据点已经攻略完毕！\n天亮后继续击破剩余的敌方据点吧！";
                }
                else
                {
                    _txtLabel.text = "这里的敌方据点已经攻略完毕！\n使用其他部队继续击破剩余的敌方据点吧！";
                }

                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_TurnEnd)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "夜晚是休战时间。\n请等待天亮后再战。";
                }
                else
                {
                    _txtLabel.text = "该敌方据点的行动回合已经结束。\n使用其他部队继续击破剩余的敌方据点吧！";
                }
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_Charge)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                _txtLabel.text = "正在蓄力远征部队的力量。\n下一个行动回合时可以全力攻击！";
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else if (_baseState == (int)ConquestBaseState.ConquestBaseState_Night)
            {
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(true);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _txtBox.SetActive(true);

                _txtLabel.enabled = true;
                if (DataManager.conquest.isDusk())
                {
                    _txtLabel.text = "所有的敌方据点的战斗已经结束。";
                }
                else
                {
                    _txtLabel.text = "所有的敌方据点的战斗已经结束。";
                }
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
            else
            {
                // States not listed above show no Close, OK or attack button in normal mode.
                _btnClose.gameObject.SetActive(false);
                _btnOK.gameObject.SetActive(false);
                _attackInfoBase.gameObject.SetActive(false);
                _nullCaution.SetActive(false);
                _btnRushSelect.gameObject.SetActive(false);
                _btnFullAttack.gameObject.SetActive(false);
            }
        }

        // Each button rebuild makes the window accept a new pick.
        _decided = false;
    }

    void SelectBattleEntry()
    {
        // Ignores repeat taps after a pick until _decided is cleared.
        if (_decided)
            return;
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _decided = true;
        // Without a callback the window starts the target itself through execConquestTarget
        // (second argument 0 here) and tells the parent with selectCommand; with a callback it
        // only reports ExecAttack.
        if (_callback == null)
        {
            DataManager.conquest.execConquestTarget(_conquestInfo, 0);
            _parentObj.SendMessage("selectCommand", ConquestWindowSelectType.ExecAttack);
        }
        else
        {
            ConquestWindowSelectType result = ConquestWindowSelectType.ExecAttack;
            _callback(result);
        }
    }

    void SelectFullAttack()
    {
        if (_decided)
            return;
        // SE再生
        SoundManager.GetSePlayer().PlaySE("SE_FIX_SPECIAL");
        _decided = true;
        if (_callback == null)
        {
            // Full attack is the handler that passes 1 to execConquestTarget; the other handlers
            // pass 0.
            DataManager.conquest.execConquestTarget(_conquestInfo, 1);
            _parentObj.SendMessage("selectCommand", ConquestWindowSelectType.FullAttack);
        }
        else
        {
            ConquestWindowSelectType result = ConquestWindowSelectType.FullAttack;
            _callback(result);
        }
    }

    void SelectEscape()
    {
        if (_decided)
            return;

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _decided = true;
        if (_callback == null)
        {
            // Escape uses the same path as a normal entry, only the reported value differs.
            DataManager.conquest.execConquestTarget(_conquestInfo, 0);
            _parentObj.SendMessage("selectCommand", ConquestWindowSelectType.Escape);
        }
        else
        {
            ConquestWindowSelectType result = ConquestWindowSelectType.Escape;
            _callback(result);
        }
    }

    void SelectCharge()
    {
        if (_decided)
            return;

        // SE再生
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        // Reports Wait through the same callback-or-parent path as the other handlers.
        if (_callback == null)
        {
            DataManager.conquest.execConquestTarget(_conquestInfo, 0);
            _parentObj.SendMessage("selectCommand", ConquestWindowSelectType.Wait);
        }
        else
        {
            ConquestWindowSelectType result = ConquestWindowSelectType.Wait;
            _callback(result);
        }
    }

    void ShowInfomation()
    {
        // Blocks picks while the info dialog is open. The dialog's callback clears _decided again.
        if (_decided)
        {
            return;
        }

        _decided = true;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        CreateCommonDialog();
        // Shows the base's full name and info text. On close it re-enables picks and removes the
        // dialog so a later CreateCommonDialog builds a fresh one.
        _commonDialog.SetCommonDialog((bool result) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) return;
            _decided = false;
            if (result)
            {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            }

            if(_commonDialog != null)
            {
                _commonDialog.Dismiss(true);
                _commonDialog = null;
            }
            return;
        }, PanelCommonDialog.TitleType.CommonBase, _conquestInfo.name, _conquestInfo.info, true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }

    void Close()
    {
        // Close runs the same parent path as the other picks, including execConquestTarget with 0
        // before selectCommand Close.
        if (_decided)
            return;

        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        _decided = true;
        if (_callback == null)
        {
            DataManager.conquest.execConquestTarget(_conquestInfo, 0);
            _parentObj.SendMessage("selectCommand", ConquestWindowSelectType.Close);
        }
        else
        {
            _callback(ConquestWindowSelectType.Close);
        }
    }

    void TweenEnd()
    {
        // Called when _tweener finishes, as the Android back check needs this flag cleared.
        _isPlayingTween = false;

        // After the forward (opening) tween nothing more is needed. A finished reverse tween
        // either destroys the window or only hides it and releases the touch block.
        if (_tweener.direction == AnimationOrTween.Direction.Forward)
        {
        }
        else if (_destroyOnDismiss)
        {
            DestroyWindow();
        }
        else
        {
            _panelWindow.SetActive(false);
            _touchBlock.enabled = false;
        }
    }

    void SelectParty()
    {
        if (_decided)
            return;

        // SE再生
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        // These static fields tell the Party sequence to edit this base's deck. No selection is
        // reported to the callback or parent before the sequence change.
        SeqParty._isConquestParty = true;
        SeqParty._targetPartyIdx = _conquestInfo.deck_id;
        SequenceManager.ChangeSequence("Party");
    }

    /// <summary>
    /// 勇気ポイント回復アイテム使用
    /// </summary>
    void SelectUseItem()
    {
        // SE再生
        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        // no値セット
        PanelAreaMap._setRouteOpenEffect = false;

        // Picks use the same callback-or-parent path as the attack handlers.
        if (_callback == null)
        {
            DataManager.conquest.execConquestTarget(_conquestInfo, 0);
            _parentObj.SendMessage("selectCommand", ConquestWindowSelectType.UseItem);
        }
        else
        {
            _callback(ConquestWindowSelectType.UseItem);
        }
    }

    void CreateCommonDialog()
    {
        // The parent for dialogs is looked up by name once and cached.
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        // A new Panel_Common prefab is instantiated only when no dialog is held. Callers that want
        // a second dialog must null _commonDialog first, as the tip chain in InitWindow does.
        if (_commonDialog == null)
        {
            GameObject panelCommonDialog = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);

            _commonDialog = panelCommonDialog.GetComponent<PanelCommonDialog>();
        }
    }

    /// <summary>
    /// The fill time last drawn by Update, so the refresh label is rewritten only on change.
    /// </summary>
    private int _braveFillTime = -1;
}
