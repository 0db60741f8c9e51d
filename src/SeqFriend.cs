/*
 * Runs the friend screen: three panels for the friend list, incoming requests and search, switched
 * by tabs, plus sort, chat and back-to-map buttons. Start restores both saved sort orders and
 * opens a page chosen from a one-shot static request, pending requests or the friend count.
 * SelectTab hides the old panel, shows the new one and sets the tab and sort-button states. Each
 * frame, Update refreshes the friend count label, the request badge and the sort button's
 * visibility. It also maps the Android back button to OnClickMap, which saves the sort orders
 * before returning to the map sequence.
 */
using System;
using UnityEngine;

public class SeqFriend : MonoBehaviour {
    #region Define

    /// <summary>
    /// SelectTab uses these values as indices into _tabButton, so the button order must follow
    /// Manage, Notice, Search. Default means no panel is shown yet.
    /// </summary>
    public enum PageType {
        Manage,     // 上から順番に
        Notice,
        Search,
        Default,
    }

    /// <summary>
    /// Max is the count of sort types and is used only for wrap-around; the other values index
    /// _sortTxt.
    /// </summary>
    public enum SortType {
        Time,
        Level,
        Job,
        Hp,
        Attack,
        Max,
    }

    #endregion Define

    #region Variable

    public PanelFriendManage _panelManage;      // 自身に配置されているパネル/ボタンマネージャ
    public PanelFriendNotice _panelNotice;
    public PanelFriendSearch _panelSearch;
    public UIButton[] _tabButton;       //タブ
    public UILabel _tabTxtManage;       //タブの所持フレンド数
    public GameObject _friendReqCounter;      //申請件数表示
    public GameObject _chatButton;
    public GameObject _sortButton;
    public UILabel _sortBtnTxt;
    public UILabel _friendReqNum;       //申請数
    /// <summary>
    /// This starts as Default, so the first SelectTab dismisses every panel before showing one.
    /// </summary>
    private PageType _currentPage;      // 現在のパネル
    private int _friendMax;   // フレンド数
    private int _friendNum;
    private int _reqNum;
    private bool _backFlag;
    /// <summary>
    /// Set through SetStartPage and read by the next Start, which resets it to Default so a request
    /// applies to one opening only.
    /// </summary>
    private static PageType _reqStartPage = PageType.Default;

    //ソート
    private SortType _sortTypeFriends;
    private SortType _sortTypeRequest;
    /// <summary>
    /// This is the base x scale for the sort label; ResizeText shrinks it for long texts.
    /// </summary>
    private int _defaultSize = 30;

    #endregion Variable

    #region Property

    /// <summary>
    /// Holds one label per SortType, from Time to Attack, in enum order.
    /// </summary>
    private readonly string[] _sortTxt = { "游戏时间排序",
                                           "按等级排序",
                                           "按职业排序",
                                           "按HP排序",
                                           "按攻击力排序"
                                         };

    #endregion Property

    public static void SetStartPage(SeqFriend.PageType type)
    {
        _reqStartPage = type;
    }

    /// <summary>
    /// 初期化（フェードインを始める）
    /// </summary>
    private void Awake() {
        _currentPage = PageType.Default;
        _chatButton.SetActive(false);
        // -1 differs from any non-negative request count, so the first Update sets the badge.
        _reqNum = -1;
        _backFlag = false;

        if(DataManager.environment.flag_bbs_button == 1) {
            _chatButton.SetActive(true);
        }
    }

    /// <summary>
    /// 開始
    /// </summary>
    private void Start() {
        // BGM再生
        SoundManager.GetBgmPlayer().Play("BGM_MENU");

        // パネル マネージャ初期化
        _panelManage.Initialize();

        // ソート情報を読み込んで保持
        int type = PlayerPrefs.GetInt("FriendsSortType" + TalrorixPlugin.PlayerPref);
        // Keys carry a per-player suffix. An unsaved key reads as 0, which is SortType.Time.
        _sortTypeFriends = (SortType)type;
        int reqType = PlayerPrefs.GetInt("FriendReqSortType" + TalrorixPlugin.PlayerPref);
        _sortTypeRequest = (SortType)reqType;

        // オープン
        PageType openType;
        // The page is chosen in this order: an explicit request, then pending friend requests,
        // then Search for a player with no friends, otherwise Manage.
        if (_reqStartPage != PageType.Default)
        {
            openType = _reqStartPage;
        }
        else if (DataManager.user.offeredCount.cnt > 0)
        {
            openType = PageType.Notice;
        }
        else
        {
            openType = (DataManager.user.player.friendCnt == 0)? PageType.Search : PageType.Manage;
        }
        SelectTab(openType);
        _reqStartPage = PageType.Default;
    }

    /// <summary>
    /// フレンド申請数が変更したら更新する
    /// </summary>
    private void Update() {
        // 所持フレンド数表示更新
        _tabTxtManage.text = Localization.instance.Get("ID_FRIEND") + "\n" + DataManager.user.player.friendCnt + "/" + DataManager.user.player.friendMax;

        // 申請数表示更新
        int reqNum = DataManager.user.offereds;
        // The badge changes only when the count changes, and a count of zero hides it.
        if(_reqNum != reqNum) {
            if(reqNum == 0) {
                _friendReqCounter.SetActive(false);
            }
            else {
                _friendReqCounter.SetActive(true);
                _friendReqNum.text = reqNum.ToString();
            }

            _reqNum = reqNum;
        }

        // リスト件数が２未満ならソートボタンを隠す
        int num = 0;
        // Search leaves num at 0, so the sort button is hidden there. On a list page it shows only
        // when the list has two or more entries.
        if(_currentPage == PageType.Manage) {
            num = _panelManage.GetListNum();
        }
        else if (_currentPage == PageType.Notice){
            num = _panelNotice.GetListNum();
        }

        if(_sortButton.activeSelf && num < 2) {
            _sortButton.SetActive(false);
        }
        else if(!_sortButton.activeSelf && num > 1){
            _sortButton.SetActive(true);
        }

        //Androidのbackボタンが押されたら
        if(SequenceManager.IsAndroidBack()) {
            // Back is ignored during a sequence change or while a common popup or the character
            // info UI is open.
            if(SequenceManager.GetBlockFlag()) {    //シーケンス移動中は無視
                return;
            }

            //他にオープンしているポップアップメッセージがあったら戻らない
            if(GameObject.Find("Panel_Common") != null) {
                return;
            }
            if(GameObject.Find("Panel_Common(Clone)") != null) {
                return;
            }
            if(GameObject.Find("UI_Root_CharaInfo") != null) {
                return;
            }

            OnClickMap();
        }
    }

    #region Event Handler

    private void OnClickMap() {
        // _backFlag makes repeated back presses or taps leave the screen only once.
        if(_backFlag) {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        PlayerPrefs.SetInt("FriendsSortType" + TalrorixPlugin.PlayerPref, (int)_sortTypeFriends);
        PlayerPrefs.SetInt("FriendReqSortType" + TalrorixPlugin.PlayerPref, (int)_sortTypeRequest);
        SequenceManager.ChangeSequence("Map");
        _backFlag = true;
    }

    /// <summary>
    /// 游戏社区
    /// </summary>
    private void OnClickChat() {
        // SE再生
        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        // チケット取得
        TalrorixPlugin.GetTicket((code, msg) => {
            // パネルのインスタンス化
            GameObject dialog = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
            dialog.name = "Panel_Web";

            // パネルの初期化を行う
            PanelWebDialog webDialog = dialog.GetComponent<PanelWebDialog>();
            string url = DataManager.environment.bbs_link_url;

            // Webにチケットを渡す形であればURL加工
            if(DataManager.environment.type_bbs_link_url == 1) {
                // When the link type is 1, placeholders in the address are replaced with the game,
                // ticket, area and channel values. The player name is escaped with
                // Uri.EscapeDataString so it can sit in a URL.
                url = url.Replace("__GAMEID__", TalrorixPlugin._selravikGameID);
                url = url.Replace("__TICKET__", TalrorixPlugin.Ticket);
                url = url.Replace("__ROLENAME__", Uri.EscapeDataString(DataManager.user.player.name));
                url = url.Replace("__AREAID__", TalrorixPlugin._areaID);
                url = url.Replace("__CHANNELID__", TalrorixPlugin._channelID);
            }

            // A mode_browser of 0 opens the system browser; any other value shows the address in
            // the in-game web dialog.
            if(DataManager.environment.mode_browser == 0) {   //外部ブラウザ
                Application.OpenURL(url);
            }
            else {   //ゲーム内ブラウザ
                     //▼UnityViewブラウザ表示
                webDialog.SetWebViewDialog((sel) => {
                    // The close callback can run after this component is destroyed. Unity's
                    // overloaded null check catches that before the dialog is dismissed and news
                    // is marked as shown.
                    DebugUtils.Assert(this != null, "在Lambda演算中对象无效");
                    if(this == null) {
                        return;
                    }
                    webDialog.Dismiss(true);
                    DataManager.session.setNewsShown();
                }, "【BBS】", url);
            }
        });
    }

    /// <summary>
    /// フレンドパネルボタン
    /// </summary>
    private void OnClickFriendManage() {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        SelectTab(PageType.Manage);
    }

    /// <summary>
    /// フレンド通知パネルボタン
    /// </summary>
    private void OnClickFriendNotice() {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        SelectTab(PageType.Notice);
    }

    /// <summary>
    /// フレンド検索パネルボタン
    /// </summary>
    private void OnClickFriendSearch() {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        SelectTab(PageType.Search);
    }

    /// <summary>
    /// ソートボタン
    /// </summary>
    private void OnClickSort() {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        string sortTypeTxt = string.Empty;

        if(_currentPage == PageType.Manage) {
            // Each press moves to the next sort type and wraps via Max. For example, Attack (4)
            // plus one is 5, and 5 % 5 gives Time.
            int sortInt = ((int)_sortTypeFriends + 1) % (int)SortType.Max;
            _sortTypeFriends = (SortType)sortInt;

            _panelManage.SortList(_sortTypeFriends);
            sortTypeTxt = _sortTxt[(int)_sortTypeFriends];
        }
        else if(_currentPage == PageType.Notice) {
            int sortInt = ((int)_sortTypeRequest + 1) % (int)SortType.Max;
            _sortTypeRequest = (SortType)sortInt;

            _panelNotice.SortList(_sortTypeRequest);
            sortTypeTxt = _sortTxt[(int)_sortTypeRequest];
        }

        // On Search neither branch runs, so the label becomes empty, though the button is hidden
        // on that page.
        _sortBtnTxt.text = sortTypeTxt;
        ResizeText(_sortBtnTxt);
    }
    #endregion Event Handler

    /// <summary>
    /// 疎通エラーを標準化したメッセージに変換する
    /// </summary>
    /// <param name="res"></param>
    /// <param name="opt"></param>
    /// <returns></returns>
    public static string GetFriendErrMsg(DP_RESULT res, string opt) {
        if(opt == null) {
            opt = Localization.instance.Get("ID_UI_OPERATION");
        }

        string strTmp = string.Empty;
        // Known friend errors map to specific messages, and both not-found codes share one. Any
        // other result gets the general failure text plus the network error description, with the
        // numeric result code substituted in.
        switch(res) {
            case DP_RESULT.ERR_FRIEND_OVER_REQUEST_CNT:		//▼リクエスト数超過
                strTmp = Localization.instance.Get("ID_MSG_OTHER_FRIEND_NUM_UPPPER_LIMIT");
                break;
            case DP_RESULT.ERR_FRIEND_OFFER_TO_FRIEND:		//▼すでにフレンド申請満たされている
                strTmp = Localization.instance.Get("ID_MSG_ALREADY_FRIEND");
                break;
            case DP_RESULT.ERR_FRIEND_NON_EXIST_REQUEST_UID:	//▼フレンド申請無し（存在もしない）
            case DP_RESULT.ERR_FRIEND_NOT_FOUND_OPEN_ID:		//▼openID誤り（存在もしない）
                strTmp = Localization.instance.Get("ID_MSG_CORRESP_PLAYER_NOT_FOUND");
                break;
            default:
                strTmp = Localization.instance.Get("ID_MSG_FAILED_TO_FRIEND") + StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), new string[] { ((int)res).ToString() });
                break;
        }
        return strTmp;
    }

    /// <summary>
    /// タブを押したら反応する
    /// </summary>
    /// <param name="type"></param>
    private void SelectTab(PageType type) {
        // Panels change only when the page differs; the tab and sort-button states below are
        // reapplied either way.
        if(_currentPage != type) {
            // 前のパネルを隠す
            switch(_currentPage) {
                case PageType.Manage:
                    _panelManage.Dismiss();
                    break;
                case PageType.Notice:
                    _panelNotice.Dismiss();
                    break;
                case PageType.Search:
                    _panelSearch.Dismiss();
                    break;
                default:
                    _panelManage.Dismiss();
                    _panelNotice.Dismiss();
                    _panelSearch.Dismiss();
                    break;
            }

            // 次のパネルを表示
            switch(type) {
                case PageType.Manage:
                    // The page's stored sort type is passed in and its label shown, so each list
                    // keeps its own order.
                    _panelManage.BringIn(_sortTypeFriends);
                    _sortBtnTxt.text = _sortTxt[(int)_sortTypeFriends];

                    ResizeText(_sortBtnTxt);
                    break;
                case PageType.Notice:
                    _panelNotice.BringIn(_sortTypeRequest);
                    _sortBtnTxt.text = _sortTxt[(int)_sortTypeRequest];

                    ResizeText(_sortBtnTxt);
                    break;
                case PageType.Search:
                    _panelSearch.BringIn();
                    break;
            }
        }

        // ボタン表示を整える
        int len = _tabButton.Length;
        // The current page's tab is disabled so it cannot be pressed again, and the others are
        // enabled.
        for(int i = 0; i < len; ++i) {
            if(i == (int)type) {
                _tabButton[i].isEnabled = false;
            }
            else {
                _tabButton[i].isEnabled = true;
            }
        }

        bool sortFlag = type != PageType.Search;

        _sortButton.SetActive(sortFlag);

        //パネル開いている印をつける
        _currentPage = type;
    }

    /// <summary>
    /// Texts over four characters shrink the x scale to 30 * 4 / length, using integer division.
    /// The six-character Time label gets 20 and a five-character label gets 24; four characters or
    /// fewer keep 30.
    /// </summary>
    private void ResizeText(UILabel label) {
        int size = _defaultSize;
        if(label.text.Length > 4) {
            size = (_defaultSize * 4) / label.text.Length;
        }

        Vector3 scale = label.transform.localScale;
        scale.x = size;
        label.transform.localScale = scale;
    }
}
