/*
 * Drives the world-map panel: it lays out area icons from map data, builds a table of top banners,
 * refreshes the present badge every frame, and turns taps into a WorldMapState value that its
 * owner reads through GetCurrentState and GetSelectedArea. Initialize must run first; it shows the
 * object, sets up the icons, requests event banners asynchronously and moves the state from Max to
 * Update. Tap handlers either open a dialog or web view and leave the state alone, or store a
 * selection and change the state. Async and dialog callbacks check this == null because the panel
 * can be destroyed before they fire.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class PanelWorldMap : MonoBehaviour {
    /// <summary>
    /// Indexed in step with _areaIcon, _questNumIcon, _questNumTxt and _areaNameLabel by position
    /// in DataManager.map.getAreas(); InitAreaIcons only checks _questNumIcon's length, so the
    /// other arrays must be at least as long.
    /// </summary>
    public UIButton[] _btnAreaIcon;

    public Transform[] _areaIcon;

	public GameObject[] _questNumIcon;
	public UILabel[]    _questNumTxt;

    public GameObject[] _areaNameLabel;

    public UIButton _presentIcon;
	public GameObject _presentAnim;
    public UILabel _presentNum;
	public GameObject _presentNumIcon;


    /// <summary>
    /// Parent table for every banner CreateTopBanner adds; Reposition must be called after children
    /// are added so they are laid out.
    /// </summary>
    public UITable _nullEventBanner;

    /// <summary>
    /// The single "next quest" marker; InitAreaIcons destroys it and may create a new one on each
    /// call.
    /// </summary>
    private GameObject _nextIcon;

    /// <summary>
    /// Tint for areas that can be entered but whose rank is above the player's level.
    /// </summary>
    private readonly Color _disabledColor = new Color(0.35f, 0.35f, 0.35f, 1.0f);
    /// <summary>
    /// Bit tested against banner target masks: a mask of 0 matches everything, otherwise this bit
    /// must be set, so mask 3 passes and mask 1 is skipped.
    /// </summary>
    private readonly int targetFlag = 2;

    /// <summary>
    /// Max doubles as the "not running" value, set by Awake and DestroyWorldMap; with the implicit
    /// numbering, CoverOpeningDrama is 7.
    /// </summary>
    public enum WorldMapState{
        Update = 0,
        SelectArea,
        SelectPresent,
        SelectBanner,
        Hidden,
        CoverInfoUpdate,
        CoverDramaLoading,
        CoverOpeningDrama,
        Max = 8
    }
    private WorldMapState _state;
    /// <summary>
    /// -1 means no selection; otherwise an area id taken from a button name or from the cover event
    /// data.
    /// </summary>
    private int           _selectedArea;
    /// <summary>
    /// Area of the next main quest; set back to -1 when that area is capped so no marker is placed.
    /// </summary>
    private int           _nextMainAreaID;
    private Texture2D     _dummyBannerTex;
    private GameObject     _nullCommonDialog;
    /// <summary>
    /// At most one common dialog at a time; callbacks null this after dismissing so
    /// CreateCommonDialog's assert holds for the next one.
    /// </summary>
    private PanelCommonDialog    _commonDialog;

    public GameObject _eventIcon;

    /// <summary>
    /// The state stays Max until Initialize runs, so Update does nothing before that. Hiding the
    /// badge here lets the first frame with presents see it inactive and start the animation.
    /// </summary>
    private void Awake() {
        _nextIcon = null;
        _state = WorldMapState.Max;
        _selectedArea = -1;
        _nextMainAreaID = -1;
        _dummyBannerTex = null;
        _presentNumIcon.SetActive( false );
   }

    private void Start () {
    }
    
	
	// Update is called once per frame
	private void Update () {
        // Every non-Update state, including Hidden, Max and the cover loading states, pauses the
        // badge refresh.
        if (_state != WorldMapState.Update) { return; }

        UpdatePresentNum();
	}

    public void Initialize() {
        gameObject.SetActive( true );
        InitAreaIcons();

        // The banner request is asynchronous; the panel may be destroyed before it answers, and
        // banners are built only on an OK result.
        DataManager.accessor.getEventBanner((res) => {
            if (this == null) { return; }
            if (res == DP_RESULT.DP_RESULT_OK) { CreateTopBanner(); }
        });

        // Set at once, before the banner response arrives, so the panel is usable without banners.
        _state = WorldMapState.Update;
    }

    public WorldMapState GetCurrentState() {
        return _state;
    }
    public int GetSelectedArea() {
        return _selectedArea;
    }

    /// <summary>
    /// Sets state to Max before destroying, so anyone still polling sees the panel as inactive.
    /// </summary>
    public void DestroyWorldMap() {
        gameObject.SetActive(false);
        _state = WorldMapState.Max;
        UnityEngine.Object.Destroy(gameObject);

    }
    /// <summary>
    /// Keeps the object alive; the Hidden state stops the per-frame refresh until Initialize runs
    /// again.
    /// </summary>
    public void Dismiss() {
        gameObject.SetActive(false);
        _state = WorldMapState.Hidden;
    }

    /// <summary>
    /// Rebuilds every area icon from current map data: notification count, scale, tint, collider,
    /// name label, rank key and next-quest marker; also clears the selection.
    /// </summary>
    public void InitAreaIcons() {
        daAreaInfo[] areas = DataManager.map.getAreas();

        // 次回クエストが遊べるエリアの表示
        if (_nextIcon != null) {
            _nextIcon.SetActive(false);
            NGUITools.Destroy(_nextIcon);
            _nextIcon = null;
            _nextMainAreaID = -1;
        }
        QuestDigest next = DataManager.quest.nextMainQuest;
        if(next != null){
            _nextMainAreaID = next.area_id;
        }

        // 各マップアイコンの事前設定
        for (int i = 0; i < areas.Length; i++)
        {
            // Areas beyond the number of badge slots are skipped entirely.
            if (i >= this._questNumIcon.Length) { break; }

            // マップに書く数字
            int num = areas[i].notifications;
            // A count of 0 or less hides the badge.
            if (num > 0)
            {
                _questNumIcon[i].SetActive(true);
                _questNumTxt[i].text = num.ToString();
                // 一応、000を入力した時にレイアウトがでかいのが流れる時があるかと思ったので、そん時は文字大きさを変えるようにした
                Vector3 scale = _questNumTxt[i].transform.localScale;
                // For example, 99 is shown at scale 28 and 100 at scale 20.
                if (num < 100)
                {
                    // ３ケタ未満は大きく表示する
                    scale.x = scale.y = 28;
                }else{
                    // ３ケタは少し小さく
                    scale.x = scale.y = 20;
                }
                _questNumTxt[i].transform.localScale = scale;
            }else{
                _questNumIcon[i].SetActive(false);
            }
            

            bool canEnter = areas[i].enable;
            bool isCapped = areas[i].isCapped;
            Vector3 iconScale = _btnAreaIcon[i].transform.localScale;
            Color cl = Color.white;
            // Only enterable, capped areas go through the open-time and rank checks.
            if( canEnter && isCapped )
            {
                daAreaInfo area = DataManager.map.getAreaInfo(areas[i].areaId);
                // An area counts as open when its open time is non-negative and not later than
                // server time; a negative or future time blocks entry.
                if( area.open >= 0 && area.open <= DataManager.getServerTime() )
                {
                    // The area stays enterable but is greyed and gets a key icon showing the
                    // required rank.
                    if( area.rank > DataManager.user.player.lv )
                    {
                        cl = _disabledColor;
                        SetKeyIcon( i, area.rank );
                    }
                }else
                {
                    //開放されていないため遊ばせられない
                    canEnter = false;
                }

                // A capped area never receives the next-quest marker.
                if( areas[ i ].areaId == _nextMainAreaID )
                {
                    _nextMainAreaID = -1;
                }
                
            }

            // Enterable areas are restored to full scale and get their tint; others are drawn at
            // half width and height with no name label.
            if (canEnter)
            {
                iconScale = Vector3.one;
                _areaNameLabel[i].SetActive(true);
                _btnAreaIcon[i].defaultColor = cl;
            }
            else
            {
                iconScale.x = 0.5f;
                iconScale.y = 0.5f;
                _areaNameLabel[i].SetActive(false);
            }
            // Disabling the collider is what stops taps on areas that cannot be entered.
            _btnAreaIcon[i].gameObject.collider.enabled = canEnter;
            _btnAreaIcon[i].UpdateColor(canEnter, true);
            _btnAreaIcon[i].transform.localScale = iconScale;

            // 初めて遊べるようになるスポットにアイコンを付ける
            if (areas[i].areaId == _nextMainAreaID)
            {
                _nextIcon = NGUITools.AddChild(_btnAreaIcon[i].gameObject, Resources.Load("2D/Prefab/Map/Null_NextIcon") as GameObject);
                _nextIcon.name = "NextIcon";
                Vector3 p = _nextIcon.transform.localPosition;
                p.x = _areaIcon[i].localPosition.x;
                // Places the marker above the icon's centre: with icon y 100 and scale.y 200, y
                // becomes 100 + 100 - 70 = 130.
                p.y = _areaIcon[i].localPosition.y + _areaIcon[i].localScale.y / 2f - 70;
                _nextIcon.transform.localPosition = p;
            }
        }

        // Any earlier selection is dropped after a rebuild.
        _selectedArea = -1;

    }

    /// <summary>
    /// Adds banners from the server list, then one chain-quest banner per playable campaign quest,
    /// then fallback raid, cover and special-quest banners when the server list had none of those
    /// types. Each child is named with a running number in creation order, such as
    /// 001_TopBannerItem and 002_TopBannerItem.
    /// </summary>
    private void CreateTopBanner() {
        if(_dummyBannerTex == null) {
            _dummyBannerTex = Resources.Load("2D/Texture/Common/banner_Blank") as Texture2D;
        }

        int bnIdx = 1;
        BannerInfo[] banner = DataManager.gameinfo.banner;
        // A null list is treated as empty so the fallback banners are still added.
        if (banner == null) { banner = new BannerInfo[0]; }

        bool    raidBossFound = false;
        bool    existsCampEvent = false;
        bool    existsSpQuest = false;

        foreach (BannerInfo bnr in banner) {
            TopBannerItem bItem = null;
            if (bnr.type == BannerType.TeleMapEvent) { continue; }
            // A start or end of 0 means no bound on that side; banners outside their window are
            // skipped.
            if ((bnr.start > 0) && (DataManager.getServerTime() < bnr.start)) { continue; }
            if ((bnr.end > 0) && (DataManager.getServerTime() > bnr.end)) { continue; }

            if (bnr.type == BannerType.CompMapEvent) {
                // This flag is set before the target-mask test, so a cover banner filtered out by
                // target still stops the fallback cover banner from being added.
                if (!DataManager.cover.isOpen) { continue; } else { existsCampEvent = true; }
            }
            
            if(bnr.type == BannerType.RaidBoss) {
                raidBossFound = true;
                // The name and window are written onto the object in DataManager.gameinfo.banner
                // itself, so the change stays for later calls.
                if (DataManager.raid.listEnable) { bnr.name = "banner_MajinShurai_01"; }
                bnr.start = DataManager.gameinfo.raid.event_start;
                bnr.end = DataManager.gameinfo.raid.event_end;
            }

            if(bnr.type == BannerType.SpecialQuest) {
                existsSpQuest = true;
            }

            int targetMask = (int)bnr.target;
            // Same mask rule as SelectBanner: 0 targets everything, otherwise targetFlag's bit
            // must be present.
            if ((targetMask != 0) && ((targetMask & targetFlag) == 0)) { continue; }

            GameObject    btn = NGUITools.AddChild( _nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject );
            btn.name = string.Format("{0:D3}_TopBannerItem", bnIdx++);
            bItem = btn.GetComponent<TopBannerItem>();
            bItem.Initialize(gameObject, _dummyBannerTex, bnr);
        }

        // チャプター終了クエストチェック
        EpisodeList[] epsoList = DataManager.episode.getCampaginEpisode();
        if (epsoList != null) {
            for (int li = 0; li < epsoList.Length; li++) {
                if (epsoList[li].hide) { continue; }
                EpisodeInfo epsoInfo = epsoList[li].episode[0];
                int[] qids = epsoInfo.quest;

                if (qids != null) {
                    for (int q = 0; q < qids.Length; q++) {
                        QuestDigest questInfo = DataManager.quest.findDigest(qids[q]);
                        if (questInfo != null) {
                            daPlaceInfo place = DataManager.map.getAreaInfo(questInfo.area_id).getPlace(questInfo.place_id);
                            bool   bQuestEnable = DataManager.quest.isPlayable(questInfo.quest_id);
                            bool   bPlaceEnable = place.enable;

                            if (bQuestEnable && bPlaceEnable) {
                                GameObject    btn = NGUITools.AddChild( _nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_Common") as GameObject );
                                btn.name = string.Format("{0:D3}_TopBannerItem", bnIdx++);
                                TopBannerChain bItem = btn.GetComponent<TopBannerChain>();
                                BannerInfo bnr = new BannerInfo();
                                bnr.type = BannerType.ChainQuest;
                                bnr.quest_id = questInfo.quest_id;
                                bnr.area_id = questInfo.area_id;
                                bnr.place_id = questInfo.place_id;
                                bItem.Initialize(gameObject, bnr);
                            }

                        }
                    }
                }
            }
        }

        // A raid banner is added when the server sent none and the raid is open; its name depends
        // on whether the raid list is enabled.
        if(!raidBossFound && DataManager.gameinfo.raid.isOpen) {
            BannerInfo bnr = new BannerInfo();
            bnr.type = BannerType.RaidBoss;
            bnr.name = DataManager.raid.listEnable ? "banner_MajinShurai_01" : "banner_Rade_event_01";
            bnr.start = DataManager.gameinfo.raid.event_start;
            bnr.end = DataManager.gameinfo.raid.event_end;

            GameObject    btn = NGUITools.AddChild( _nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject );
            btn.name = string.Format("{0:D3}_TopBannerItem", bnIdx++);
            TopBannerItem bItem = btn.GetComponent<TopBannerItem>();
            bItem.Initialize(gameObject, _dummyBannerTex, bnr);
        }

        // The cover banner uses the distribution window, not the event window.
        if(!existsCampEvent && DataManager.gameinfo.cover.isOpen) {
            // 指バナー表示
            BannerInfo bnr = new BannerInfo();
            bnr.type = BannerType.CompMapEvent;
            bnr.name = "banner_travel_event_01";
            bnr.start = DataManager.gameinfo.cover.dist_start;
            bnr.end = DataManager.gameinfo.cover.dist_end;

            GameObject    btn = NGUITools.AddChild( _nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject );
            btn.name = string.Format("{0:D3}_TopBannerItem", bnIdx++);
            TopBannerItem bItem = btn.GetComponent<TopBannerItem>();
            bItem.Initialize(gameObject, _dummyBannerTex, bnr);
        }

        if(!existsSpQuest) {
            // Only the first quest of type Other is used for the fallback special-quest banner.
            QuestCurrent[] spQuestCurrentInfo = DataManager.quest.getAllQuest(QuestType.Other);
            if(spQuestCurrentInfo.Length > 0) {
                QuestDigest questInfo = DataManager.quest.findDigest(spQuestCurrentInfo[0].id);
                if (questInfo != null)
                {
                    // 指バナー表示
                    BannerInfo bnr = new BannerInfo();
                    bnr.type = BannerType.SpecialQuest;
                    bnr.quest_id = questInfo.quest_id;
                    bnr.name = "banner_SpecialQuest_01";
                    bnr.start = spQuestCurrentInfo[0].start;
                    bnr.end = spQuestCurrentInfo[0].end;
                    bnr.area_id = questInfo.area_id;
                    bnr.place_id = questInfo.place_id;

                    GameObject btn = NGUITools.AddChild(this._nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject);
                    btn.name = string.Format("{0:D3}_TopBannerItem", bnIdx++);
                    TopBannerItem bItem = btn.GetComponent<TopBannerItem>();
                    bItem.Initialize(this.gameObject, this._dummyBannerTex, bnr);
                }
            }
        }
        _nullEventBanner.Reposition();
    }

	/// <summary>
	/// Runs every frame in the Update state. The animation starts only when the badge goes from
	/// hidden to shown, and stops and resets to frame 0 when it goes from shown to hidden, so it is
	/// not restarted every frame.
	/// </summary>
	private void UpdatePresentNum()
	{
		int presentNum = DataManager.user.player.presentCnt;
		if( presentNum > 0 )
		{
			if( !_presentNumIcon.activeSelf )
			{
				_presentAnim.animation.Play();
			}

			_presentIcon.isEnabled = true;
			_presentNumIcon.SetActive( true );
			_presentNum.text = presentNum.ToString();
			Vector3 scale = _presentNum.transform.localScale;
			// For example, 99 uses scale 20 and 100 uses scale 15.
			if (presentNum < 100) {
				// ３ケタ未満は大きく表示する
				scale.x = scale.y = 20;
			} else {
				// ３ケタは少し小さく
				scale.x = scale.y = 15;
			}
			_presentNum.transform.localScale = scale;

		}else
		{
			if( _presentNumIcon.activeSelf )
			{
				_presentAnim.animation.Stop();
				_presentAnim.SampleAnimation( _presentAnim.animation.clip, 0 );
			}

			_presentIcon.isEnabled = false;
			_presentNumIcon.SetActive( false );
		}

	}


    /// <summary>
    /// Adds a cap icon under the area button, writes the rank into its first label (inactive labels
    /// included), and places it near the icon's lower edge at iconY - scale.y/2 + 5.
    /// </summary>
    private void SetKeyIcon( int idx, int rank )
    {
        GameObject  key = NGUITools.AddChild( _btnAreaIcon[idx].gameObject, Resources.Load("2D/Prefab/Map/Null_CapIcon") as GameObject );
        UILabel[]   lbls = key.GetComponentsInChildren<UILabel>( true );
        lbls[0].text = rank.ToString();

        Vector3 iconPos = _areaIcon[idx].transform.localPosition;
        Vector3 pos = key.transform.localPosition;
        pos.x = iconPos.x;
        pos.y = iconPos.y - _areaIcon[idx].localScale.y / 2f + 5f;
        key.transform.localPosition = pos;
    }
    public GameObject GetPresentIcon() {
        return _presentIcon.gameObject;
    }


    /// <summary>
    /// Reads the area id from the text after the last underscore in the tapped object's name, so
    /// "Area_3" gives 3; with no underscore the whole name is parsed, and a failed parse leaves 0.
    /// If the area's rank is above the player's level, a caution dialog opens and the state is
    /// unchanged; otherwise, even when the area is null, the id is stored and the state becomes
    /// SelectArea.
    /// </summary>
    private void SelectArea( GameObject obj )
    {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
        string name = obj.name;
        string num = name.Substring( name.LastIndexOf('_')+1 );
        int idx = 0;
        int.TryParse( num, out idx );
        daAreaInfo area = DataManager.map.getAreaInfo( idx );
        if( area != null && area.rank > DataManager.user.player.lv )
        {
            string msg = "下一章为玩家排名" + NGUIFontColorTag.green +  area.rank + "可在[-]上进行。\n\n";
            msg += "在自由任务或活动任务中提高等级后，\n";
            msg += "向下一段故事前进吧！";
            // Asserts that no other common dialog is open.
            CreateCommonDialog();
            _commonDialog.SetCommonDialog( (ret)=> {
                DebugUtils.Assert(this != null, "在Lambda演算中对象无效");
                if (this == null) { return; }

                SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
                _commonDialog.Dismiss(true);
                _commonDialog = null;
            }, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", msg, true, false );
            _commonDialog.SetOKButtonTxt( "OK" );
        }else
        {
            _selectedArea = idx;
            _state = WorldMapState.SelectArea;
        }

    }

    /// <summary>
    /// When the cover event has ended but distribution is still running, only an error is shown.
    /// When the cover point is negative, cover data and then the opening drama are fetched, moving
    /// the state CoverInfoUpdate, CoverDramaLoading, CoverOpeningDrama; any error returns it to
    /// Update. Otherwise the cover area is selected directly.
    /// </summary>
    private void SelectEventArea() {

        if (DataManager.gameinfo.cover.event_end < DataManager.getServerTime() && 
            DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
            SequenceManager.SetErrorWindow((res) => {}, "战之年代记活动已结束", "OK");
            return;
        }

        int idx = DataManager.gameinfo.cover.area_id;
        if (DataManager.cover.point < 0) {
            SequenceManager.ShowProgressIcon(true);
            DataManager.accessor.updateCoverData((res) => {

                // The end check is repeated after the response, because time passes during the
                // request.
                if(DataManager.gameinfo.cover.event_end < DataManager.getServerTime() &&
                DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
                    SequenceManager.ShowProgressIcon(false);
                    SequenceManager.SetErrorWindow((r) => { _state = WorldMapState.Update; }, "战之年代记活动已结束", "OK");
                    return;
                }
                if (res != DP_RESULT.DP_RESULT_OK) {
                    SequenceManager.ShowProgressIcon(false);
                    SequenceManager.SetErrorWindow((r) => { _state = WorldMapState.Update; }, "[D61900]网络错误[-]\n现在战之年代记活动无法开展\n(Err:" + (int)res + ")", "OK");
                    return;
                }

                DataManager.accessor.getCoverOpeninng((result, dramaData) => {
                    if (result != DP_RESULT.DP_RESULT_OK) {
                        SequenceManager.ShowProgressIcon(false);
                        SequenceManager.SetErrorWindow((r) => { _state = WorldMapState.Update; }, "[D61900]网络错误[-]\n现在战之年代记活动无法开展\n(Err:" + (int)result + ")", "OK");
                        return;
                    }

                    SequenceManager.ShowProgressIcon(false);
                    DebugUtils.Assert(this != null, "在Lambda演算中对象无效");
                    if (this == null) { return; }

                    // Hands the drama to SeqEvent with "Map" and points SeqMap's static area
                    // fields at the cover area before the state change.
                    SeqEvent.SetDramaInfo(dramaData, "Map");
                    SeqMap._currentAreaID = idx;
                    SeqMap._currentMapType = SeqMap.MapType.Area;
                    _state = WorldMapState.CoverOpeningDrama;
                });
                // This and the assignment below run after each request starts, so they rely on the
                // callbacks firing later; a callback that ran synchronously would have its state
                // overwritten.
                _state = WorldMapState.CoverDramaLoading;
            });
            _state = WorldMapState.CoverInfoUpdate;
        } else {
            // A non-negative point skips the fetch and selects the cover area like a normal area
            // tap.
            _selectedArea = idx;
            _state = WorldMapState.SelectArea;
        }
    }

    private void SelectPresent()
    {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _state = WorldMapState.SelectPresent;
    }
    private void ResetBannerPosition() {
        _nullEventBanner.Reposition();

    }

    /// <summary>
    /// Plays the confirm sound, then acts by banner type: a sequence change, a dialog or web view,
    /// an external URL, or storing SeqMap targets and setting the state to SelectBanner. Unknown
    /// types do nothing.
    /// </summary>
    private void SelectBanner(BannerInfo info) {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
        switch (info.type) {
        case BannerType.Gacha:
            SeqLottery.SetGlobalMode();
            SequenceManager.ChangeSequence("Lottery");
            break;
        case BannerType.CompMapEvent:
            if (DataManager.cover.isPlayable) {
                SelectEventArea();
            } else {
                // Falls back to the server's cover page when the banner has no URL.
                string   url = (info.url != null) ? info.url : DataManager.accessor.getWebURL("web/cover");
                ShowWebDialog("【战之年代记活动信息！】", url);
            }
            break;
        case BannerType.RaidBoss:
            if(!DataManager.gameinfo.raid.isOpen) {
                CreateCommonDialog();
                _commonDialog.SetCommonDialog( (result)=> {
                    DebugUtils.Assert(this != null, "在Lambda演算中对象无效");
                    if (this == null) { return; }

                    SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
                    _commonDialog.Dismiss(true);
                    _commonDialog = null;
                }, PanelCommonDialog.TitleType.None, string.Empty, DataManager.gameinfo.raid.isBefore ? "魔神讨伐活动尚未开始，\n请稍候": "魔神讨伐活动已结束", true, false );
                _commonDialog.SetOKButtonTxt( "OK" );
            } else if( DataManager.raid.listEnable ) {
                // Area -1 with the raid boss town tells the map sequence to open the raid town
                // directly.
                SeqMap._currentAreaID = -1;
                SeqMap._currentTownID = SeqMap._raidBossTownID;
                _state = WorldMapState.SelectBanner;
            } else {
                string   url = (info.url != null) ? info.url : DataManager.accessor.getWebURL("web/raid");
                ShowWebDialog("【战略头目活动信息】", url);
            }
            break;
        case BannerType.SpecialQuest:
        case BannerType.ChainQuest:
            daAreaInfo area = DataManager.map.getAreaInfo(info.area_id);
            // Only navigates when both the area and the place exist; otherwise the banner URL, if
            // any, is shown.
            if (area != null && area.getPlace(info.place_id) != null) {
                SeqMap._currentAreaID = info.area_id;
                SeqMap._currentTownID = info.place_id;
                // Stores per-area last-from and last-to keys, with the plugin prefix and area id
                // in the key; last-to is cleared to -1.
                PlayerPrefs.SetInt("LastFrom" + TalrorixPlugin.PlayerPref + info.area_id.ToString(), info.place_id);
                PlayerPrefs.SetInt("LastTo"   + TalrorixPlugin.PlayerPref + info.area_id.ToString(), -1);
                _state = WorldMapState.SelectBanner;
            } else {
                if (info.url != null) { ShowWebDialog("【任务信息】", info.url); }
            }
            break;
        case BannerType.Information:
            int infoTargetMask = (int)info.target;
            // Information opens the in-app web dialog, while InfoExt below opens the URL outside
            // the app; both use the same target mask rule.
            if ((infoTargetMask == 0) || ((targetFlag & infoTargetMask) != 0)) {
                if (info.url != null) { ShowWebDialog("【Information】", info.url); }
            }
            break;
        case BannerType.InfoExt:
            int extTargetMask = (int)info.target;
            if ((extTargetMask == 0) || ((targetFlag & extTargetMask) != 0)) {
                if (info.url != null) { Application.OpenURL(info.url); }
            }
            break;
        case BannerType.Shop:
            SequenceManager.ChangeSequence("Shop");
            break;
        case BannerType.Compose:
            SequenceManager.ChangeSequence("Compose");
            break;
        case BannerType.Present:
            SequenceManager.ChangeSequence("Present");
            break;
        default:
            break;
        }
    }

    private void OnTapInformation() {
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        string url = DataManager.accessor.getWebURL("web/info");
        ShowWebDialog( "【公告】", url );
    }

    /// <summary>
    /// Instantiates a new web panel on each call, with no parent; closing it dismisses the panel
    /// and marks the news as shown in the session.
    /// </summary>
    private void ShowWebDialog(string header, string src)
    {
        GameObject  obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
        obj.name = "Panel_Web";
        PanelWebDialog  webDialog = obj.GetComponent<PanelWebDialog>();
        webDialog.SetWebViewDialog( (sel)=> {
            DebugUtils.Assert(this != null, "在Lambda演算中对象无效");
            if (this == null) { return; }
            webDialog.Dismiss(true);

            DataManager.session.setNewsShown();
        }, header, src);
    }


    /// <summary>
    /// Finds the dialog parent by name once and caches it, then creates a common dialog panel only
    /// if none is open.
    /// </summary>
    private void CreateCommonDialog()
    {
        DebugUtils.Assert( _commonDialog == null, "已经有某个CommonDialog对话框弹出了！！" );
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }
        if (_commonDialog == null)
        {
            GameObject cmnObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = cmnObj.GetComponent<PanelCommonDialog>();
        }
    }

    /// <summary>
    /// Passes the current session id to the plugin.
    /// </summary>
    public void onEventButtonClicked(){
        // イベントを再生する
        PrivoDex_Plugin.RunEvent(DataManager.session.sid);
    }
}
