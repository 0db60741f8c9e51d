/*
 * Runs the screen that reveals one batch of obtained cards. Batches are queued as static lists
 * through CreateNewCardList and AddCardList, and each instance takes one of them in Start,
 * preloads its card images and voices, and then steps a state machine in Update once per frame. A
 * card is built, waits for its texture and may show a random rarity message with a voice line,
 * then enters the screen; taps, the skip button and the exit and compose handlers move `_state`
 * and `_currentCardIndex` forward. After the last card the sequence shows a newcomer event, card
 * details or the full list, and then changes to a scene chosen from the previous sequence name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// A Unity MonoBehaviour, so Awake, Start, Update, OnEnable and OnDisable are called by the engine.
/// PlayEffect and FadeEnd sit under the Animation event heading and, like OnClickExit, Skip,
/// OnTapCompose and ExitRewardSequence, have no caller inside this class.
/// </summary>
public class SeqReward : MonoBehaviour
{
    /// <summary>
    /// Chooses which rarity message panels appear before a card enters. Both shows the Pilica and
    /// the Yggd panels together, and GetGachaEffectType never returns Max.
    /// </summary>
    enum GachaEffectType
    {
        None,
        Pilica,
        Yggd,
        Both,
        Max
    }

    public Camera _camera;
    public GameObject _nullGachaEffect;
    public GameObject _nullRewardCard;
    public GameObject _nullRarityEffect;
    public GameObject _nullCharaInfo;
    public GameObject _nullNewComer;
    public GameObject _nullGetList;
    public GameObject _nullRareInfo;
    public GameObject _nullCommonPanel;
    public TweenColor _fader;
    public GameObject _nullReward;
    public TweenRotation _shineEffect;
    public UIButton _btnSkip;
    public GameObject _btnCompose;
    public GameObject[] _sideCover;
    /// <summary>
    /// Static, so it must be set before this scene starts. It turns on the gacha intro effect, the
    /// fader and the rarity messages, and the Done state sets it back to false.
    /// </summary>
    public static bool _isLottery = false;

    private PanelGachaEffect _gachaEffect;
    private CharaInfo _panelCardInfo;
    private PanelNewCommer _panelNewComer;
    private PanelGetCardList _panelGetList;
    /// <summary>
    /// Index of the next card SetCard will build, not of the card on screen. It goes up after each
    /// build, so it equals the batch count once the last card has been built.
    /// </summary>
    private int _currentCardIndex;
    /// <summary>
    /// The card being shown. `_nextRewardCard` holds a card built ahead of time while this one is
    /// being dismissed, and CardOut swaps it in once its texture is ready.
    /// </summary>
    private RewardedCard _curRewardCard;
    private RewardedCard _nextRewardCard;
    private GameObject _rareInfoPilica;
    private GameObject _rareInfoYggd;
    private GachaEffectType _gachaEffectType;
    /// <summary>
    /// Set by SetRareGachaInfo and cleared by SetCard, or after the voice has played once in
    /// RareInfo.
    /// </summary>
    private bool _playVoice;
    /// <summary>
    /// The list AddCardList appends to. It is the same object as the newest list in the queue, so
    /// appends after CreateNewCardList fill that queued batch by reference.
    /// </summary>
    private static List<CardInfo> _lastGetCardList = null;
    private static List<CardInfo> _currentGetCardList = null;
    /// <summary>
    /// Static, so batches outlive a scene instance; each Start dequeues just one of them.
    /// </summary>
    private static Queue<List<CardInfo>> _getCardListQueue = new Queue<List<CardInfo>>();

    //--------------------------------------------------------------------------
    //  枠監視
    //--------------------------------------------------------------------------
    private enum SeqState
    {
        GachaEffect,        //  ガチャ演出
        SetRewardCard,      //  カード生成
        Loading,
        RareInfo,               //レアカード確定時の表示
        CardIn,             //  カードイン
        CardOut,            //  カードアウト

        NewCommerEvent,     //  ニューカマーイベント開始

        StartGetList,       //  入手一覧へ
        ViewGetList,        //  入手一覧

        ViewCharaInfo,      //  カード詳細

        FadeWait,

        SendToPresentBox,   //  プレゼントボックスへ送った事を通知

        GoToComposoe,       //  合成へ遷移

        Done,

        /// <summary>
        /// Used as an idle value: Update has no case for it, and neither for FadeWait or
        /// SendToPresentBox, so these states do nothing until a callback or a handler sets a new
        /// state.
        /// </summary>
        Max,
    }

    private SeqState _state;
    /// <summary>
    /// Captured in Start and used in Done to pick the scene to return to.
    /// </summary>
    private string _lastSeq = null;
    /// <summary>
    /// Set by SetCard for the first card marked notOwnedCard. It makes CardOut show the present box
    /// notice before the details or the list.
    /// </summary>
    private bool _sendToPresentBox = false;
    private bool _showTouchScreen = false;
    private bool _showComposeBtn = false;

    //--------------------------------------------------------------------------
    //  メンバ関数
    //--------------------------------------------------------------------------
    ///!< カード取得リスト一元管理
    public static void AddCardList(CardInfo info)
    {
        // Requires CreateNewCardList to have run first, because it appends to the most recently
        // created list.
        _lastGetCardList.Add(info);
    }

    public static void CreateNewCardList()
    {
        // The new list is both the target for AddCardList and queued at once. Example: Create,
        // Add×3, Create, Add×1 leaves two batches of 3 and 1 cards, and each Start dequeues one of
        // them in that order.
        _lastGetCardList = new List<CardInfo>();
        _getCardListQueue.Enqueue(_lastGetCardList);
    }

    public static void ClearNewCardList()
    {
        // Only empties the queue; `_lastGetCardList` still refers to the last list, so
        // GetCardListNum keeps reporting its count.
        _getCardListQueue.Clear();
    }

    public static int GetCardListNum()
    {
        // Count of the most recently created batch, or 0 before any batch exists.
        return _lastGetCardList == null ? 0 : _lastGetCardList.Count;
    }

    private void Awake()
    {
        // The reward root stays hidden until a card is set up, or until the gacha effect has
        // finished.
        _nullReward.SetActive(false);
        // The fader only appears when coming from the lottery; Start plays it, and FadeEnd hides
        // it.
        if (_isLottery == false)
        {
            _fader.gameObject.SetActive(false);
        }
        else
        {
            _fader.gameObject.SetActive(true);
        }

        _btnCompose.SetActive(false);
        // 合成ボタンが表示出来るkシーンであれば表示する
        _showComposeBtn = false;
        string lastScene = SequenceManager.GetLastSequenceName();
        // Matches any previous sequence name that starts with "Battle".
        bool IsBattle = System.Text.RegularExpressions.Regex.IsMatch(lastScene, @"^Battle.*");
        // The compose button is allowed only outside the tutorial and when the previous scene was
        // neither a battle nor "Map". SetCard can still turn it off for this batch.
        if (SequenceManager.IsTutorial() == false &&
            IsBattle == false && 
            lastScene != "Map")
        {
            _showComposeBtn = true;
        }

        _gachaEffect = null;
        _panelCardInfo = null;
        _panelNewComer = null;
        _panelGetList = null;

        _curRewardCard = null;
        _nextRewardCard = null;

        _rareInfoPilica = null;
        _rareInfoYggd = null;


        _sendToPresentBox = false;
        _showTouchScreen = false;

        // Keeps Update idle until Start picks the first real state.
        _state = SeqState.Max;
    }

    private void Start()
    {
        SoundManager.GetBgmPlayer().Stop();

        _lastSeq = SequenceManager.GetLastSequenceName();
        // With no queued batch there is nothing to show, so Done makes the next Update leave the
        // scene.
        if (_getCardListQueue.Count == 0)
        {
            DebugUtils.LogError("Rewardに来たのに取得出来るカードがありません");
            _state = SeqState.Done;
            return;
        }
        // Takes the oldest batch; any later batches stay queued for another visit to this scene.
        _currentGetCardList = _getCardListQueue.Dequeue();
        SetSideCover(false);

        Reset();

        _currentCardIndex = 0;
        // The skip button only makes sense with several cards; SetCard disables or hides it as the
        // batch goes on.
        if (_currentGetCardList.Count > 1)
        {
            _btnSkip.gameObject.SetActive(true);
        }
        else
        {
            _btnSkip.gameObject.SetActive(false);
        }

        _gachaEffectType = GachaEffectType.None;

        // Lottery entry plays the gacha effect panel first and waits in GachaEffect until it ends.
        // Other entries build the first card at once.
        if (_isLottery == true)
        {
            SequenceManager.ShowLoadingIcon(false);
            _nullReward.SetActive(false);
            GameObject go = NGUITools.AddChild(_nullGachaEffect, Resources.Load("2D/Prefab/Lottery/PanelGachaEffect") as GameObject);
            _gachaEffect = go.GetComponent<PanelGachaEffect>();

            _fader.Play(true);
            PreloadCards();
            _state = SeqState.GachaEffect;
        }
        else
        {
            PreloadCards();
            SetCard();
        }
    }

    /// <summary>
    /// Queues low-priority downloads for every card in the batch, so the textures are likely ready
    /// when SetCard and Loading need them.
    /// </summary>
    private void PreloadCards()
    {
        foreach (CardInfo info in _currentGetCardList)
        {
            string path = "Bundle/Card_OrgSize";
            // Smelt weapon cards are keyed by rarity, the rest by ID, padded to five digits: a
            // smelt card of rarity 3 gives "cha_2d_card_smelt_00003", and a card with ID 123 gives
            // "cha_2d_card_00123".
            string fmt = info.type == CardType.WeaponSmelt ? "cha_2d_card_smelt_{0:D5}" : "cha_2d_card_{0:D5}";
            int targetID = info.type == CardType.WeaponSmelt ? info.rarity : info.ID;
            string fileName = string.Format(fmt, targetID);

            AssetBundleManager.Get().DownloadRequest(
                    typeof(Texture2D),
                    path,
                    fileName,
                    AssetBundleManager.ePriority.Low
                    );

            // Character cards also get their whole-body image and their "_1" voice clip requested.
            if (info.type == CardType.Character)
            {
                path = "Bundle/Trimmed_Whole";
                fileName = string.Format("cha_2d_whole_{0:D5}", info.ID);
                AssetBundleManager.Get().DownloadRequest(
                        typeof(Texture2D),
                        path,
                        fileName,
                        AssetBundleManager.ePriority.Low
                        );

                // The character model is loaded only for single-card batches, the only case where
                // CardOut goes straight to the detail panel.
                if (_currentGetCardList.Count == 1)
                {
                    CharacterFactory.LoadCharacter(info.ID, info.weaponid, false, eCharaType.PLAYER, true);
                }

                string voiceKey = string.Format("VOICE_{0:D5}_1", info.ID);
                // The saved voice setting (default 1) picks "Bundle/Voice" when it is 1 and
                // "Bundle/Voice1" otherwise; the same setting picks the rarity message voice in
                // Update.
                string bundlePass = (PlayerPrefs.GetInt("DefaultVoice" + TalrorixPlugin.PlayerPref, 1) == 1) ? "Bundle/Voice"       : "Bundle/Voice1";
                AssetBundleManager.Get().DownloadRequest(
                       typeof(AudioClip),
                       bundlePass,
                       voiceKey,
                       AssetBundleManager.ePriority.Low
                       );
            }
        }
    }

    private void Update()
    {
        // Advances at most one state step per frame.
        switch (_state)
        {
            // When the effect ends, SetCard builds the first card and moves to SetRewardCard.
            case SeqState.GachaEffect:
                if (_gachaEffect.IsEffectEnd() == true)
                {
                    _nullReward.SetActive(true);
                    _gachaEffect.gameObject.SetActive(false);
                    SetCard();
                }
                break;
            // Lasts exactly one frame: it shows the progress icon if the texture is not ready yet,
            // then always hands over to Loading.
            case SeqState.SetRewardCard:
                if (_curRewardCard == null ||
                    _curRewardCard.IsTextureReady() == false)
                {
                    SequenceManager.ShowProgressIcon(true);
                }
                _state = SeqState.Loading;
                break;
            // Polls every frame until the texture is ready. GetGachaEffectType draws a new random
            // number on each call, so each card gets its own roll.
            case SeqState.Loading:
                if (_curRewardCard != null &&
                    _curRewardCard.IsTextureReady() == true)
                {
                    SequenceManager.ShowProgressIcon(false);
                    _shineEffect.gameObject.SetActive(true);
                    _shineEffect.Play(true);

                    _gachaEffectType = GetGachaEffectType();
                    //レア度表示があるケース
                    if (_isLottery == true && _gachaEffectType != GachaEffectType.None)
                    {
                        SetRareGachaInfo();
                        _state = SeqState.RareInfo;
                    }
                    else
                    {
                        _curRewardCard.SetCardTexture();
                        _curRewardCard.BringCardIn();
                        _state = SeqState.CardIn;
                        _showTouchScreen = true;
                    }
                }
                break;
            // For Both, `anim` is the Yggd clip, so the voice and the card entry follow Yggd
            // timing even though both panels are playing.
            case SeqState.RareInfo:
                //レア度表示があったら、一定時間が経過するまで待つ
                AnimationState anim;
                if (_gachaEffectType == GachaEffectType.Pilica)
                {
                    anim = _rareInfoPilica.animation["PilicaMessage02"];
                }
                else
                {
                    anim = _rareInfoYggd.animation["YggdMessage01"];
                }
                if (_playVoice == true)
                {
                    //表示演出に合わせて音声を再生
                    if (_gachaEffectType == GachaEffectType.Pilica)
                    {
                        // Pilica voice at 0.33 s into the clip, Yggd voice at 0.5 s; clearing
                        // `_playVoice` keeps it to one play per card.
                        if (anim.time >= 0.33f)
                        {
                            string voice = (PlayerPrefs.GetInt("DefaultVoice" + TalrorixPlugin.PlayerPref, 1) == 1) ? "VOICE_PILICA_01" : "VOICE_PILICA_02";
                            SoundManager.GetSePlayer().PlaySE(voice);
                            _playVoice = false;
                        }
                    }
                    else
                    {
                        if (anim.time >= 0.5f)
                        {
                            string voice = (PlayerPrefs.GetInt("DefaultVoice" + TalrorixPlugin.PlayerPref, 1) == 1) ? "VOICE_YGGD_01" : "VOICE_YGGD_02";
                            SoundManager.GetSePlayer().PlaySE(voice);
                            _playVoice = false;
                        }
                    }
                }
                // The card enters at 0.7 s of the same clip, whether or not the voice has played.
                if (anim.time >= 0.7f)
                {
                    _curRewardCard.SetCardTexture();
                    _curRewardCard.BringCardIn();
                    _state = SeqState.CardIn;
                    _showTouchScreen = true;
                }
                break;
            // Shows the touch prompt once, after the entry animation finishes; the taps themselves
            // are handled in Reward_OnFingerTap.
            case SeqState.CardIn:
                if (_showTouchScreen == true && _curRewardCard.IsCardIn() == true)
                {
                    SequenceManager.ShowTouchPlease(true);
                    _showTouchScreen = false;
                }
                break;
            case SeqState.CardOut:
                // Waits for the dismiss animation started by the tap handler.
                if (_curRewardCard.IsCardOut() == true)
                {
                    // Both messages are switched off here (with Both, the two are showing).
                    if (_rareInfoPilica != null && _rareInfoPilica.activeSelf == true)
                    {
                        _rareInfoPilica.animation.Stop();
                        _rareInfoPilica.SetActive(false);
                    }
                    if(_rareInfoYggd!=null && _rareInfoYggd.activeSelf==true)
                    {
                        _rareInfoYggd.animation.Stop();
                        _rareInfoYggd.SetActive(false);
                    }

                    // ガチャ演出判定
                    if (_curRewardCard.PlayIntroDrama() == true)
                    {
                        // The state changes before the transition, so this branch is not entered
                        // again while the fade runs. `_panelNewComer` exists here because SetCard
                        // creates it for new or drama cards.
                        _state = SeqState.NewCommerEvent;
                        SequenceManager.StartTransition(TransitionType.FadeWait, () =>
                        {
                            _curRewardCard.EnableCard(false);
                            _shineEffect.gameObject.SetActive(false);
                            _panelNewComer.BringPanelIn();
                        });

                    }
                    else
                    {
                        // The tap handler built this card in advance. If its texture is not ready,
                        // the state stays CardOut and the check repeats on each frame.
                        if (_nextRewardCard != null)
                        {
                            if (_nextRewardCard.IsTextureReady() == true)
                            {
                                _curRewardCard.gameObject.SetActive(false);
                                _curRewardCard.DestroyCard();
                                NGUITools.Destroy(_curRewardCard.gameObject);
                                // Promotes the pre-built card and rolls a new rarity effect for
                                // it.
                                _curRewardCard = _nextRewardCard;
                                _nextRewardCard = null;
                                _gachaEffectType = GetGachaEffectType();
                                //レア度表示があるか
                                if (_isLottery == true && _gachaEffectType != GachaEffectType.None)
                                {
                                    SetRareGachaInfo();
                                    _state = SeqState.RareInfo;
                                }
                                else
                                {
                                    _curRewardCard.SetCardTexture();
                                    _curRewardCard.BringCardIn();
                                    _state = SeqState.CardIn;
                                    _showTouchScreen = true;
                                }
                            }
                        }
                        else
                        {
                            // NPCドラマもなく、一覧もない場合は詳細を表示
                            if (_currentGetCardList.Count == 1)
                            {
                                // プレゼントボックスへ行く演出をした時
                                if (_sendToPresentBox == true)
                                {
                                    // A single card with the present box notice ends after the
                                    // dialog, without showing details.
                                    ShowToPresentBoxInfo(SeqState.Done);
                                }
                                // 既に持っているキャラは演出だけ見ておしまい(但し図鑑から見る場合は良い。　そのフラグを見る)
                                else if (_curRewardCard.GetCardInfo().is_new == false && SequenceManager.GetLastSequenceName() == "Lottery")
                                {
                                    // A repeat card reached from "Lottery" only gets its reveal;
                                    // other single cards go on to details.
                                    _state = SeqState.Done;
                                }
                                else
                                {
                                    // Set before the fade so that this branch cannot run again
                                    // while the transition is in progress.
                                    _state = SeqState.ViewCharaInfo;
                                    if (_panelCardInfo == null)
                                    {
                                        // If no detail panel can be found or built, the sequence
                                        // just ends.
                                        bool res = CreateCharaInfoPanel();
                                        if (res == false)
                                        {
                                            _state = SeqState.Done;
                                            return;
                                        }
                                    }
                                    SequenceManager.StartTransition(TransitionType.Fade, () =>
                                    {
                                        _nullReward.SetActive(false);
                                        SetSideCover(true);
                                        _panelCardInfo.Show(_curRewardCard.GetCardInfo(), _curRewardCard.GetCardTexture());
                                        if (_showComposeBtn == true)
                                        {
                                            _btnCompose.SetActive(true);
                                        }
                                    });
                                }
                            }
                            // プレゼントボックスの表示準備をして、入手一覧へ飛ばす
                            else
                            {
                                // For several cards, the optional present box notice comes first,
                                // then StartGetList.
                                if (_sendToPresentBox == true)
                                {
                                    ShowToPresentBoxInfo(SeqState.StartGetList);
                                }
                                else
                                {
                                    _state = SeqState.StartGetList;
                                }
                            }
                        }
                    }
                }
                break;
            case SeqState.StartGetList:
                // Moves on at once so the transition starts only once; the list panel is built
                // inside its callback.
                _state = SeqState.ViewGetList;
                SequenceManager.StartTransition(TransitionType.Fade, () =>
                {
                    CreateGetListPanel();
                });
                break;
            case SeqState.NewCommerEvent:
                // While the newcomer event plays, the reward root is hidden. After it ends, a
                // batch of several cards goes to NextCard, and a single card opens the detail
                // panel.
                if (_panelNewComer.IsPlayingEvent() == true)
                {
                    _nullReward.SetActive(false);
                }
                else
                {
                    if (_panelNewComer.IsDone() == true)
                    {
                        if (_currentGetCardList.Count > 1)
                        {
                            NextCard();
                        }
                        else
                        {
                            if (_panelCardInfo == null)
                            {
                                bool res = CreateCharaInfoPanel();
                                if (res == false)
                                {
                                    _state = SeqState.Done;
                                    return;
                                }
                            }
                            _state = SeqState.ViewCharaInfo;
                            SequenceManager.StartTransition(TransitionType.Fade, () =>
                            {
                                _panelNewComer.HideEvent();
                                _nullReward.SetActive(false);
                                SetSideCover(true);
                                _panelCardInfo.Show(_curRewardCard.GetCardInfo(), _curRewardCard.GetCardTexture());
                                if (_showComposeBtn == true)
                                {
                                    _btnCompose.SetActive(true);
                                }
                            });
                        }
                    }
                }
                break;
            // Compose and Done share the exit logic; `_state` is checked inside the branch to tell
            // them apart.
            case SeqState.GoToComposoe:
            case SeqState.Done:

                //	チュートリアル戦闘から来た場合戦闘へ戻す
                bool hasDrama = DataManager.battle.hasEndingDrama;
                // In the tutorial, a battle with an ending drama goes to "Event" and passes false
                // to NextTutorialSequence. The drama's stage flag is false only at
                // TutorialQuest_1.
                if (SequenceManager.IsTutorial() == true && TutorialManager.IsTutorialSequence() == true)
                {
                    bool step = true;
                    if (Regex.IsMatch(_lastSeq, @"^Battle.*") == true && hasDrama == true)
                    {
                        bool stage = TutorialManager.GetCurrentTutorialStep() != TutorialManager.TutorialStep.TutorialQuest_1;
                        SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, stage, DataManager.battle.drama);
                        SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
                        step = false;
                    }
                    TutorialManager.NextTutorialSequence(step);
                }
                else
                {
                    // Exit priority: compose, then "Lottery", "Present", a battle with an ending
                    // drama, and "Map" as the fallback.
                    if (_state == SeqState.GoToComposoe)
                    {
                        WebViewer.DestroyWebViewInstance();
                        SequenceManager.ChangeSequence("Compose");
                    }
                    else if (_lastSeq == "Lottery")
                    {
                        SequenceManager.ChangeSequence("Lottery");
                    }
                    else if (_lastSeq == "Present")
                    {
                        SequenceManager.ChangeSequence("Present");
                    }
                    else if (Regex.IsMatch(_lastSeq, @"^Battle.*") == true && hasDrama == true)
                    {
                        SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, true, DataManager.battle.drama);
                        SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
                    }
                    else
                    {
                        SequenceManager.ChangeSequence("Map");
                    }
                }
                // Resets the static lottery flag and idles Update. If this batch was the last one
                // created, `_lastGetCardList` is the same list, so GetCardListNum then returns 0.
                _isLottery = false;
                _state = SeqState.Max;
                _currentGetCardList.Clear();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Parks the state in SendToPresentBox, which Update ignores, until OK is pressed on the
    /// dialog; then `nextState` takes over.
    /// </summary>
    private void ShowToPresentBoxInfo(SeqState nextState)
    {
        _state = SeqState.SendToPresentBox;
        var go = NGUITools.AddChild(_nullCommonPanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        var dialog = go.GetComponent<PanelCommonDialog>();

        System.Action<bool> View = (res) =>
        {
            // Unity reports a destroyed MonoBehaviour as equal to null, so a callback that arrives
            // after this object is gone returns without touching its state.
            DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
            if( this == null ){
                return;
            }
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            dialog.Dismiss(true);
            _state = nextState;
        };

        dialog.SetCommonDialog(View,
            PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution",
             Localization.instance.Get("ID_MSG_MAX_ARCANA_PRESENTBOX"),
            true, false);
        dialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
    }
    //--------------------------------------------------------------------------
    //  シーケンスのイベントハンドラ
    //--------------------------------------------------------------------------
    private void OnEnable()
    {
        // Tap events reach Reward_OnFingerTap only while this component is enabled.
        FingerGestures.OnFingerTap += this.Reward_OnFingerTap;
    }

    private void OnDisable()
    {
        // Unsubscribing keeps the static event from calling into a disabled or destroyed instance.
        // Only the Pilica animation is stopped here.
        FingerGestures.OnFingerTap -= this.Reward_OnFingerTap;
        if (_rareInfoPilica != null)
        {
            _rareInfoPilica.animation.Stop();
        }
    }

    //--------------------------------------------------------------------------
    //  メンバ関数
    //--------------------------------------------------------------------------
    //	カードキャラクター詳細作成
    private bool CreateCharaInfoPanel()
    {
        // Reuses a detail panel already under `_nullCharaInfo` if there is one. Otherwise it
        // instantiates the prefab and renames it so the FindChild lookup finds it next time.
        GameObject go;
        var charaInfo = _nullCharaInfo.transform.FindChild("UI_Root_CharaInfo");
        //	配下になければロード済みソース、それでもなければ新規作成
        if (charaInfo == null)
        {
            go = NGUITools.AddChild(_nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
            go.name = "UI_Root_CharaInfo";
        }
        else
        {
            go = charaInfo.gameObject;
        }

        // カードキャラクター情報の表示設定
        CharaInfo[] panelCardInfo = go.GetComponentsInChildren<CharaInfo>(true);
        // Searches inactive children too. If no CharaInfo is found, it returns false and callers
        // move to Done.
        if (panelCardInfo != null && panelCardInfo.Length > 0)
        {
            _panelCardInfo = panelCardInfo[0];
            _panelCardInfo.Initialize(_camera, this.gameObject, CharaInfo.SideMenuType.Reward);
            return true;
        }
        return false;
    }

    //入手一覧パネル作成
    private void CreateGetListPanel()
    {
        // Runs inside a transition callback. It hides every card-reveal element, then builds the
        // list for the whole current batch.
        if (_curRewardCard != null)
        {
            _curRewardCard.EnableCard(false);
        }

        if (_panelNewComer != null)
        {
            _panelNewComer.HideEvent();
        }
        _shineEffect.gameObject.SetActive(false);
        _nullReward.SetActive(false);
        SetSideCover(true);
        if (_showComposeBtn == true)
        {
            _btnCompose.SetActive(true);
        }
        // 入手一覧を出すので非表示
        SequenceManager.ShowTouchPlease(false);
        SequenceManager.ShowProgressIcon(false);

        GameObject go = NGUITools.AddChild(_nullGetList, Resources.Load("2D/Prefab/Reward/Panel_GetCardList") as GameObject);
        _panelGetList = go.GetComponent<PanelGetCardList>();
        _panelGetList.CreateCardList(this.gameObject, _currentGetCardList);
    }

    /// <summary>
    /// Builds the card at `_currentCardIndex`; once all cards are built, it moves to Done instead.
    /// </summary>
    private void SetCard()
    {
        _playVoice = false;
        if (_currentGetCardList.Count == _currentCardIndex)
        {
            _state = SeqState.Done;
            return;
        }

        _nullReward.SetActive(true);
        CardInfo info = _currentGetCardList[_currentCardIndex];

        GameObject go;
        // A card counts as a new member when it is new or carries a drama. The newcomer panel is
        // created once and reused, and InitPanel reports whether an event will play.
        bool isNewMember = (info.is_new == true || info.drama != null);
        bool isPlayingEvent = false;
        if (isNewMember == true)
        {
            if (_panelNewComer == null)
            {
                go = NGUITools.AddChild(_nullNewComer, Resources.Load("2D/Prefab/Reward/Panel_NewCommer") as GameObject);
                _panelNewComer = go.GetComponent<PanelNewCommer>();
            }

            isPlayingEvent = _panelNewComer.InitPanel(_currentGetCardList[_currentCardIndex]);
        }


        go = NGUITools.AddChild(_nullRewardCard, Resources.Load("2D/Prefab/Reward/RewardCard") as GameObject);
        RewardedCard newCard = go.GetComponent<RewardedCard>();
        newCard.InitCard(_currentGetCardList[_currentCardIndex], _nullRarityEffect, isNewMember, isPlayingEvent);
        //アイテムが複数スキップボタンの表示
        if (_btnSkip.gameObject.activeSelf == true)
        {
            if (_currentCardIndex == _currentGetCardList.Count - 1)
            {
                _btnSkip.gameObject.SetActive(false);
            }
            else if (isNewMember == true)
            {
                //入手演出有りはスキップボタン押せない
                _btnSkip.isEnabled = false;
            }
            else
            {
                _btnSkip.isEnabled = true;
            }
        }

        //倉庫が一杯だった
        if (_sendToPresentBox == false && info.notOwnedCard == true)
        {
            _sendToPresentBox = true;
            _showComposeBtn = false;
        }

        // With no current card (the first card, or after DestoryCurrentCards) the new card goes
        // through SetRewardCard and Loading. Otherwise it is marked ready and waits in
        // `_nextRewardCard` until CardOut swaps it in.
        if (_curRewardCard == null)
        {
            _curRewardCard = newCard;
            _state = SeqState.SetRewardCard;
        }
        else
        {
            newCard.SetCardReady();
            _nextRewardCard = newCard;
        }
        // Incremented after the build, so the index always points at the next card to create.
        ++_currentCardIndex;
    }

    /// <summary>
    /// Once every card is built, several cards lead to the list and a single card leads to Done.
    /// Otherwise FadeWait idles until the fade callback destroys the cards and calls SetCard.
    /// </summary>
    private void NextCard()
    {
        //一覧か詳細が出ている時はスタート画面に戻す
        if (_currentGetCardList.Count == _currentCardIndex)
        {
            if (_currentGetCardList.Count > 1)
            {
                _state = SeqState.ViewGetList;
                SequenceManager.StartTransition(TransitionType.Fade, () =>
                {
                    DestoryCurrentCards();
                    CreateGetListPanel();
                });
            }
            else
            {
                _state = SeqState.Done;
            }
        }
        else
        {
            _state = SeqState.FadeWait;
            SequenceManager.StartTransition(TransitionType.Fade, () =>
            {
                DestoryCurrentCards();
                if (_panelNewComer != null)
                {
                    _panelNewComer.HideEvent();
                }
                if (_panelCardInfo != null)
                {
                    _panelCardInfo.Hide();
                    SetSideCover(false);
                }
                SetCard();
            });
        }
    }

    /// <summary>
    /// Setting both fields to null makes the next SetCard treat its card as the first one, which
    /// sends it through the loading states.
    /// </summary>
    void DestoryCurrentCards()
    {
        if (_curRewardCard != null)
        {
            _curRewardCard.gameObject.SetActive(false);
            _curRewardCard.DestroyCard();
            NGUITools.Destroy(_curRewardCard.gameObject);
            _curRewardCard = null;
        }
        if (_nextRewardCard != null)
        {
            _nextRewardCard.gameObject.SetActive(false);
            _nextRewardCard.DestroyCard();
            NGUITools.Destroy(_nextRewardCard.gameObject);
            _nextRewardCard = null;
        }
    }
    /// <summary>
    /// `per` is in 0–99. Rarity 4: 0–49 None, 50–99 Pilica. Rarity 5: Pilica or Yggd, 50 each.
    /// Rarity 6: 0–24 Pilica, 25–74 Yggd, 75–99 Both. Example: rarity 6 with per 80 gives Both. Any
    /// other rarity, a non-lottery entry or a non-character card gives None.
    /// </summary>
    private GachaEffectType GetGachaEffectType()
    {
        if (_isLottery == false)
        {
            return GachaEffectType.None;
        }

        //キャラカードじゃなければ表示なし
        if (_curRewardCard.isCharacterCard() == false)
        {
            return GachaEffectType.None;
        }

        int rarity = _curRewardCard.GetRarity();
        int per = UnityEngine.Random.Range(0, 100);

        switch (rarity)
        {
            case 4:
            {
                //★4　パーセント確率
                // なし 50　%
                if (per < 50)
                {
                    return GachaEffectType.None;
                }
                //ピリカ 50%
                else
                {
                    return GachaEffectType.Pilica;
                }
            }
            case 5:
            {
                //★5　パーセント確率
                // ピリカ50%
                if (per < 50)
                {
                    return GachaEffectType.Pilica;
                }
                // ユグドラシル 50%
                else
                {
                    return GachaEffectType.Yggd;
                }
            }
            case 6:
            {
                //★6　パーセント確率
                // ピリカ25%
                if (per < 25)
                {
                    return GachaEffectType.Pilica;
                }
                //   ユグドラシル50%
                else if (per < 75)
                {
                    return GachaEffectType.Yggd;
                }
                // 両方25%
                else
                {
                    return GachaEffectType.Both;
                }
            }
        }

        return GachaEffectType.None;
    }

    /// <summary>
    /// The first use instantiates each panel. Later uses reactivate it and sample its clip at time
    /// 0 so it plays from the start again. Setting `_playVoice` lets RareInfo play one voice line.
    /// </summary>
    private void SetRareGachaInfo()
    {
        if (_gachaEffectType == GachaEffectType.Pilica || _gachaEffectType == GachaEffectType.Both)
        {
            //ピリカ
            if (_rareInfoPilica == null)
            {
                _rareInfoPilica = NGUITools.AddChild(_nullRareInfo, Resources.Load("2D/Prefab/Lottery/Panel_GachaMessage_Pilica") as GameObject);
            }
            else
            {
                _rareInfoPilica.SetActive(true);
                _rareInfoPilica.SampleAnimation(_rareInfoPilica.animation.clip,0.0f);
            }
            _rareInfoPilica.animation.Play();
        }
        if (_gachaEffectType == GachaEffectType.Yggd || _gachaEffectType == GachaEffectType.Both)
        {
            //ユグ
            if (_rareInfoYggd == null)
            {
                _rareInfoYggd = NGUITools.AddChild(_nullRareInfo, Resources.Load("2D/Prefab/Lottery/Panel_GachaMessage_Yggd") as GameObject);
            }
            else
            {
                _rareInfoYggd.SetActive(true);
                _rareInfoYggd.SampleAnimation(_rareInfoYggd.animation.clip,0.0f);
            }
            _rareInfoYggd.animation.Play();
        }
        _playVoice = true;
    }

    /// <summary>
    /// The shine stays off until Loading shows a ready card.
    /// </summary>
    private void Reset()
    {
        _shineEffect.Reset();
        _shineEffect.gameObject.SetActive(false);
    }

    private void SetSideCover(bool set)
    {
        for (int i = 0; i < _sideCover.Length; ++i)
        {
            _sideCover[i].SetActive(set);
        }
    }

    /// <summary>
    /// Shows details for the given card on top of the list, hiding the list and the compose button.
    /// </summary>
    private void SetCharaInfoPanel(CardInfo info)
    {
        if (_panelCardInfo == null)
        {
            bool res = CreateCharaInfoPanel();
            if (res == false)
            {
                _state = SeqState.Done;
                return;
            }
        }
        _panelGetList.gameObject.SetActive(false);
        _btnCompose.SetActive(false);
        _panelCardInfo.Show(info);
    }

    /// <summary>
    /// Only the CardIn and NewCommerEvent states react to taps.
    /// </summary>
    private void Reward_OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        switch (_state)
        {
            case SeqState.CardIn:
                //スキップボタンのクリック優先
                RaycastHit ray = UICamera.lastHit;
                if (ray.collider != null)
                {
                    if (ray.collider == _btnSkip.collider && _btnSkip.collider.enabled == true)
                    {
                        break;
                    }
                }

                if (_curRewardCard.IsCardIn() == true)
                {
                    SequenceManager.ShowTouchPlease(false);
                    _showTouchScreen = false;

                    //強化解放演出が見ていない、または演出開始前
                    if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_WEAPON_EVOLVE) == false && 
                        _curRewardCard.GetCardType() == CardType.WeaponEvolve)
                    {
                        _curRewardCard.SetFirstWeaponEvolveInfo();
                    }
                    //練成武器強化解放
                    else if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_WEAPON_REINFORCE) == false && 
                             _curRewardCard.GetCardType() == CardType.WeaponReinforce)
                    {
                        _curRewardCard.SetFirstWeaponReinforceInfo();
                    }
                    //制作武器解放
                    else if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_WEAPON_SMELT) == false &&
                      _curRewardCard.GetCardType() == CardType.WeaponSmelt)
                    {
                        _curRewardCard.SetFirstWeaponSmeltInfo();
                    }
                    else
                    {
                        // The value passed to DismissCard depends on the case: 0.25 before an
                        // intro drama, 0.3 for the last card, and 0.15 when more cards remain.
                        // Only the last case builds the next card now, through SetCard; after an
                        // intro drama, NextCard builds it later.
                        bool intro = _curRewardCard.PlayIntroDrama();
                        float move = 0.0f;
                        if (intro == true)
                        {
                            //NPCドラマ
                            move = 0.25f;
                            _nextRewardCard = null;
                        }
                        // 残りカードが無い場合
                        else if (_currentCardIndex == _currentGetCardList.Count)
                        {
                            move = 0.3f;
                            _nextRewardCard = null;
                        }
                        else
                        {
                            //カードを切り替え時
                            move = 0.15f;
                            SetCard();
                        }
                        _curRewardCard.DismissCard(move);
                        _state = SeqState.CardOut;
                    }
                }
                else
                {
                    // A tap during the entry animation only calls SkipEffect on the card.
                    _curRewardCard.SkipEffect();
                }
                break;
            case SeqState.NewCommerEvent:
                if (_panelNewComer != null)
                {
                    _panelNewComer.OnTapScreen();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// In the list view, the fade hides the details and brings the list back. From anywhere else,
    /// it goes on to the next card.
    /// </summary>
    private void OnClickExit()
    {
        if (_state == SeqState.ViewGetList)
        {
            SequenceManager.StartTransition(TransitionType.Fade, () =>
            {
                _panelCardInfo.Hide();
                _panelGetList.gameObject.SetActive(true);
                if (_showComposeBtn == true)
                {
                    _btnCompose.SetActive(true);
                }
            });
        }
        else
        {
            NextCard();
        }
    }

    private void ExitRewardSequence()
    {
        // Done takes effect on the next Update.
        SequenceManager.ShowOSProgressIcon(false);
        _state = SeqState.Done;
    }

    private void OnTapCompose()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        SequenceManager.ShowOSProgressIcon(false);

        bool goNext = true;
        // `goNext` is read right after ChangeWeaponAndLock returns, so only a result delivered
        // before that can stop the move to compose.
        if (_panelCardInfo != null)
        {
            // 詳細ボイスストップ
            _panelCardInfo.StopVoice();

            // 一覧を経ずに詳細から合成に飛ぶ場合
            if (_panelGetList == null)
            {
                _panelCardInfo.ChangeWeaponAndLock((ret) =>
                    {
                        goNext = ret;
                    }, false);
            }
        }

        if (goNext)
        {
            _state = SeqState.GoToComposoe;
        }
    }

    //--------------------------------------------------------------------------
    //  Animationイベントのイベントハンドラ
    //--------------------------------------------------------------------------
    private void PlayEffect()
    {
        // Tweenの順方向、逆方向、回数、開始終了値をそろえる必要が有る
        if (_shineEffect.direction == AnimationOrTween.Direction.Forward)
        {
            _shineEffect.from = new Vector3(0.0f, 0.0f, -181.0f);
            _shineEffect.to = new Vector3(0.0f, 0.0f, -359.0f);
            _shineEffect.Play(false);
        }
        else
        {
            _shineEffect.from = new Vector3(0.0f, 0.0f, 0.0f);
            _shineEffect.to = new Vector3(0.0f, 0.0f, -180.0f);
            _shineEffect.Play(true);
        }
    }

    private void FadeEnd()
    {
        // Turns the tween off as well as hiding it, so the fader does not keep running once it is
        // hidden.
        _fader.enabled = false;
        _fader.gameObject.SetActive(false);
    }

    /// <summary>
    /// Jumps ahead to the next character card that is new or has a drama, hides the rarity messages
    /// and calls NextCard. Example: with 5 cards at index 1 and a new character at index 3, the
    /// index becomes 3 and SetCard builds that card. If no card matches, the index becomes 5, so
    /// NextCard opens the list.
    /// </summary>
    private void Skip()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        SequenceManager.ShowTouchPlease(false);
        SequenceManager.ShowProgressIcon(false);

        _showTouchScreen = false;
        CardInfo info = null;

        //カウンタを飛ばし、ドラマがあるカードを詳細を出す
        int i = _currentCardIndex;
        for (; i < _currentGetCardList.Count; ++i)
        {
            info = _currentGetCardList[i];
            if (info.type == CardType.Character &&
                (info.is_new == true || info.drama != null))
            {
                break;
            }
        }
        _currentCardIndex = i;
        if (_rareInfoPilica != null && _rareInfoPilica.activeSelf == true)
        {
            _rareInfoPilica.animation.Stop();
            _rareInfoPilica.SetActive(false);
        }
        if (_rareInfoYggd != null && _rareInfoYggd.activeSelf == true)
        {
            _rareInfoYggd.animation.Stop();
            _rareInfoYggd.SetActive(false);
        }

        //	RewardCardを消し次のカードへ
        NextCard();
    }
}
