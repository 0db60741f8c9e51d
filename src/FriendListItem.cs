/*
 * Drives one row of the friend list: it shows a friend's name, rank, comment, last play time, job
 * plate and icons, plus one status value whose attack and HP include any supporter bonus.
 * Initialize fills the row and requests icon textures from the shared CardResourceManager. Update
 * then polls for those textures each frame until they arrive. Update also hides the row's contents
 * while the row sits outside a vertical border. Buttons and the icon report to the owner object by
 * SendMessage, and the icon opens a character detail panel that Update closes on the Android back
 * key.
 */
using UnityEngine;

/// <summary>
/// フレンドリストのアイテム管理用クラス.
/// 
/// @state
/// -----------------------------
///	[GameObject]Panel
/// 　|-[Script]UITweener位置補正
/// 　|-[Script]UIPanel
/// 　|-[Script]UIDraggablePanelContents
/// 　|-[GameObject]ListThumbnail
/// 　|　|-[Script]UITexture
/// 　|-[GameObject]label
/// 　|　|-[Script]UILabel
/// 　|-[GameObject]labelTitle
/// 　|　|-[Script]UILabel
///	 |-[GameObject]button
///	　|-[Script]UIButton
/// 　|-[GameObject]label
/// 　|　|-[Script]UILabel
/// 　|-[GameObject]NullItem
///	-----------------------------
/// </summary>
public class FriendListItem : MonoBehaviour {
    //--------------------------------------------------
    /// <summary>画面外に出た時に非表示にするオブジェクト</summary>
    public GameObject _nullItem = null;
    /// <summary>キャラアイコンテクスチャ</summary>
    public UITexture _charaIcon = null;
    /// <summary>サポーターアイコンテクスチャ</summary>
    public UITexture _supporterIcon = null;
    /// <summary>フレンド名ラベル</summary>
    public UILabel _friendName = null;
    /// <summary>フレンドランクラベル</summary>
    public UILabel _friendRank = null;
    /// <summary>フレンドのコメントラベル</summary>
    public UILabel _friendMessage = null;
    /// <summary>フレンドの最終ログイン時間ラベル</summary>
    public UILabel _lastPlayTime = null;
    /// <summary>ステータスラベル</summary>
    public UILabel _statusLabel = null;
    /// <summary>ステータス値ラベル</summary>
    public UILabel _statusValue = null;
    /// <summary>職業パネル</summary>
    public UISprite _jobPanel = null;
    /// <summary>職業アイコン</summary>
    public UISprite _jobIcon = null;
    /// <summary>ボタンオブジェクト</summary>
    public GameObject[] _buttons = null;
    /// <summary>ボタンラベル</summary>
    public UILabel[] _buttonLabel = null;

    /// <summary>自身のトランスフォームキャッシュ</summary>
    private Transform _myTrans = null;
    /// <summary>非表示用の境界線</summary>
    private float _limitBorder = 0;
    /// <summary>テクスチャ管理クラス</summary>
    private CardResourceManager _texManager = null;
    /// <summary>フレンドデータ</summary>
    private FriendInfo _myInfo = null;
    /// <summary>フレンドアイコンテクスチャ名</summary>
    private string _iconTexName = null;
    /// <summary>サポーターアイコンテクスチャ名</summary>
    private string _supIconName = null;
    /// <summary>攻撃力</summary>
    private int _atkVal = 0;
    /// <summary>HP</summary>
    private int _hpVal = 0;
    /// <summary>ヘルパーキャラ情報</summary>
    private CardInfo _supporter = null;
    /// <summary>イベント受付</summary>
    private GameObject _eventReciever = null;
    /// <summary>キャラ詳細</summary>
    private GameObject _charaInfoObj = null;

    /// <summary>職業パネルのスプライト一覧</summary>
    private readonly string[] _jobPanelTable = { 
		"main_gui_HelperJobPlate_Red", 
		"main_gui_HelperJobPlate_Yellow",
		"main_gui_HelperJobPlate_Purple",
		"main_gui_HelperJobPlate_Green",
		"main_gui_HelperJobPlate_Blue",
		null
	};
	/// <summary>
	/// Indexed by the character's jobtype, in step with _jobPanelTable; the trailing null entry
	/// sets an empty sprite name for that index.
	/// </summary>
	private readonly string[] _jobIconTable = { 
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04",
		null
	};
    /// <summary>ステータス表示エリアのx軸サイズ上限値</summary>
    private readonly float _maxValWidth = 58.0f;

    /// <summary>フレンドデータプロパティ</summary>
    public FriendInfo friendInfo {  get { return _myInfo; } }

    //--------------------------------------------------
    /// <summary>
    /// awake.
    /// </summary>
    private void Awake() {
		// The transform is cached because Update reads its position every frame.
		_myTrans		= this.transform;
        // A border of 0 turns off the off-screen check in Update until SetListLimitPos gives a
        // positive value.
        _limitBorder	= 0;
        _texManager		= null;
        _myInfo			= null;
        _eventReciever	= null;
        _charaInfoObj	= null;
        _iconTexName	= null;
        _supIconName	= null;
        _atkVal			= 0;
        _hpVal			= 0;
        _supporter		= null;
    }

    //--------------------------------------------------
    /// <summary>
    /// 毎フレーム処理.
    /// </summary>
    private void Update() {
        // リストが上限を超えていたら非表示処理
        if (_limitBorder > 0) {
            // This is the world position. The border is compared against it symmetrically, so a
            // row is shown only while -_limitBorder <= y <= _limitBorder.
            Vector3 myLocalPos = _myTrans.position;
            if (myLocalPos.y > _limitBorder || myLocalPos.y < -(_limitBorder)) {
                // activeSelf is checked first so SetActive runs only when visibility actually
                // changes.
                if (_nullItem.activeSelf) { _nullItem.SetActive(false); }   // 画面外
            } else {
                if (!_nullItem.activeSelf) { _nullItem.SetActive(true); }   // 画面内
            }
        }

        // テクスチャ差し替え
        if (_iconTexName != null) {
            // The texture may not be loaded yet. The name is kept until GetTexture returns
            // non-null, so the lookup repeats on later frames.
            Texture2D loadedIconTex = _texManager.GetTexture(_iconTexName);
            if (loadedIconTex != null) {
                _charaIcon.enabled = false;
                _charaIcon.mainTexture = loadedIconTex;
                _charaIcon.enabled = true;

                // Clearing the name stops the per-frame lookup once the real icon is shown.
                _iconTexName = null;
            }
        }
        // Same polling as the main icon. It is only active when Initialize found a supporter.
        if (_supIconName != null) {
            Texture2D loadedSupTex = _texManager.GetTexture(_supIconName);
            if (loadedSupTex != null) {
                _supporterIcon.enabled = false;
                _supporterIcon.mainTexture = loadedSupTex;
                _supporterIcon.enabled = true;

                _supIconName = null;
            }
        }

        // AndroidバックキーでキャラStatus画面遷移時のnull対策
        if( SequenceManager.IsAndroidBack()         && //Androidの通常アプリ中戻るキー押下の場合
            _charaInfoObj != null                   && //CharaStatus画面表示中
            !SequenceManager.GetBlockFlag()         && //戻るキー処理がブロックされてない
            GameObject.Find("Panel_Common") == null &&
            GameObject.Find("Panel_Common(Clone)") == null )
        {
            // The back key closes the detail panel opened by OnClickIcon. The Find checks skip
            // this while a Panel_Common dialog (e.g. the removal confirmation created by
            // PanelFriendManage) exists.
            SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
            OnClickExit();
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// アイテムを初期化.
    /// </summary>
    /// <param name="info">フレンドデータ</param>
    /// <param name="owner">イベント受付</param>
    /// <param name="texManager">テクスチャ管理キャッシュ</param>
    public void Initialize( FriendInfo info, GameObject owner, SeqFriend.PageType type, CardResourceManager texManager ) {
        // キャッシュ
        _texManager		= texManager;
        // Kept for the friendInfo property, which the list's comparators and the removal request
        // read.
        _myInfo			= info;
        _eventReciever	= owner;
        // Reset here because CalcStatusParam below only adds a bonus when _supporter is non-null.
        _supporter		= null;

        // テクスチャ差し替え
        Texture2D tex = texManager.GetDummyIconTex();
        // IDs are zero-padded to five digits, e.g. card ID 123 gives "cha_2d_icon_00123".
        _iconTexName = string.Format( "cha_2d_icon_{0:D5}", info.card.ID );
        texManager.LoadIconTexture( _iconTexName );
        // The dummy texture shows until Update swaps in the loaded one.
        _charaIcon.mainTexture = tex;

        // サポーター処理
        if (info.sup_cid > 0) {
            // The supporter icon uses the same naming rule as the main icon.
            _supIconName = string.Format("cha_2d_icon_{0:D5}", info.sup_cid);
            texManager.LoadIconTexture(_supIconName);
            _supporterIcon.mainTexture = tex;

            // サポーター情報
            _supporter = new CardInfo( info.sup_cid, CardType.Chara );
            _supporter.lv = info.sup_lv;
        } else {
            _supIconName = null;
            // With no supporter, the empty icon is set and no texture polling starts.
            _supporterIcon.mainTexture = texManager.GetEmptyIconTex();
        }

        _friendName.text	= info.name;
        // A null comment falls back to PlayerInfo.INIT_COMMENT.
        _friendMessage.text	= info.comment ?? PlayerInfo.INIT_COMMENT;
        _friendRank.text	= info.lv.ToString();
        _lastPlayTime.text	= DataManager.getDiffTime( info.lasttime, false );

        // Base values taken before the supporter bonus is added; they are also the values the HP
        // and attack sorts compare.
        _atkVal	= info.card.ATK;
        _hpVal	= info.card.HP;

        // ステータス計算
        CalcStatusParam( info.card.ID );
        _atkVal += info.card.weaponAttack * 100;

        // ステータス更新
        if (type == SeqFriend.PageType.Search) {
            // Only the search page sets the status here. On other pages PanelFriendList.SortList
            // calls SetParamStatus for every row after creation.
            SetParamStatus(SeqFriend.SortType.Level);
        }

        // 職業アイコン
        charaParameter param	= DataManager.chara.get( info.card.ID ); 
        // jobtype indexes both sprite tables directly, so it must lie within their six entries.
        _jobPanel.spriteName	= _jobPanelTable[param.jobtype];
        _jobIcon.spriteName		= _jobIconTable[param.jobtype];

        // The icon sprite is resized to its native pixel size; the panel keeps its set size.
        _jobIcon.MakePixelPerfect();

        // ボタンの初期化処理
        switch (type) {
        // Only button 0 is used here, labelled for removal. Button 1 is hidden.
        case SeqFriend.PageType.Manage: // 除名ボタンのみ
            _buttons[1].SetActive(false);
            _buttons[0].SetActive(true);
            _buttonLabel[0].text = Localization.instance.Get("ID_UI_REMOVE");
            break;
        // Button 0 rejects and button 1 approves.
        case SeqFriend.PageType.Notice: // 承認・拒否
            _buttons[1].SetActive(true);
            _buttons[0].SetActive(true);
            _buttonLabel[0].text = Localization.instance.Get("ID_UI_REJECT");
            _buttonLabel[1].text = Localization.instance.Get("ID_UI_APPROVE");
            break;
        case SeqFriend.PageType.Search: // 検索結果画面
            _buttons[1].SetActive(true);
            _buttons[0].SetActive(true);
            _buttonLabel[0].text = Localization.instance.Get("ID_UI_BACK");
            _buttonLabel[1].text = Localization.instance.Get("ID_UI_REQUEST");

            // 検索結果ではドラッグを無効にする
            UIDragPanelContents[] dragEventReciever = gameObject.GetComponentsInChildren<UIDragPanelContents>();
            foreach( var dragPanel in dragEventReciever )
            {
                dragPanel.enabled = false;
            }
            break;
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// 非表示用の境界線設定.
    /// </summary>
    /// <param name="posY">Y座標</param>
    public void SetListLimitPos( float posY ) {
        // The contents are made visible again first, since a border of 0 leaves them in whatever
        // state the last check left.
        _nullItem.SetActive( true );
        // PanelFriendList passes 0 for the first and last rows, which keeps them always shown, and
        // its scaled border for the rest.
        _limitBorder = posY;
    }

    //--------------------------------------------------
    /// <summary>
    /// ステータス計算.
    /// </summary>
    /// <param name="baseCid">サポートキャラ</param>
    private void CalcStatusParam( int baseCid ) {
        // Without a supporter, attack and HP stay at the card's base values.
        if (_supporter != null) {
            float baseUp = 1.0f;
            float friendUp = 1.0f;
            bool isSameHome = false;

            // ホームが同じか取得
            charaParameter baseChara = DataManager.chara.get(baseCid);
            charaParameter supChara = DataManager.chara.get(_supporter.ID);
            if (supChara != null && baseChara != null) {
                // If either character record is missing, the same-home case stays false.
                if (baseChara.home == supChara.home) { isSameHome = true; }
            }

            // 計算・補正
            PartyManager.GetSupParaUpRate(_supporter, isSameHome, out baseUp, out friendUp);
            // The rates come back as percentages, so they are divided by 100 and rounded down to
            // two decimal places. The attack rate scales ATK and the second rate scales HP.
            float baseAtk = PartyManager.ToRoundDown(baseUp / 100.0f, 2) * _atkVal;
            float baseHp = PartyManager.ToRoundDown(friendUp / 100.0f, 2) * _hpVal;

            // The int cast drops any fraction of the bonus.
            _atkVal += (int)baseAtk;
            _hpVal += (int)baseHp;
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// ステータス表示を初期化.
    /// </summary>
    /// <param name="type">現在のソートタイプ</param>
    /// <remarks>
    /// 表示文字数が多い表記では文字幅をステータス表示エリアより小さくして表示するようにした
    /// </remarks>
    public void SetParamStatus( SeqFriend.SortType type ) {
        // Hp and Attack show the totals from Initialize; every other sort type, including Level,
        // Time and Job, shows the card level.
        switch (type) {
        case SeqFriend.SortType.Hp:
            _statusLabel.text = "HP";
            if (_myInfo.sup_cid > 0) {
                // A supporter bonus is marked by wrapping the value in NGUI's green color tag and
                // the "[-]" closing tag.
                _statusValue.text = NGUIFontColorTag.green + _hpVal.ToString() + "[-]";
            } else {
                _statusValue.text = _hpVal.ToString();
            }
            break;
        case SeqFriend.SortType.Attack:
            _statusLabel.text = "Atk";
            if (_myInfo.sup_cid > 0) {
                _statusValue.text = NGUIFontColorTag.green + _atkVal.ToString() + "[-]";
            } else {
                _statusValue.text = _atkVal.ToString();
            }
            break;
        default:
            _statusLabel.text = "Lv.";
            _statusValue.text = _myInfo.card.lv.ToString();
            break;
        }

        // 文字の高さから表示幅を算出し、最大値以下になるようにスケール
        Vector3 scale = _statusValue.cachedTransform.localScale;
        // The width of the printed string in font units is computed at unit scale.
        Vector2 textSize = _statusValue.font.CalculatePrintedSize(_statusValue.text, true, UIFont.SymbolStyle.None);
        // Height scale turns font units into on-screen width.
        float printedWidth = scale.y * textSize.x;
        if (printedWidth > _maxValWidth) {
            // Only the x scale shrinks. For example, scale.y 20 and text width 3.5 print as 70,
            // which exceeds 58, so scale.x becomes 20 * 58 / 70, about 16.6.
            scale.x = scale.y * (_maxValWidth / printedWidth);
        } else {
            // Short values get uniform scale back, undoing any squeeze from an earlier, longer
            // value.
            scale.x = scale.y;
        }
        _statusValue.cachedTransform.localScale = scale;
    }

    //--------------------------------------------------
    /// <summary>
    /// フレンドの攻撃力を返す.
    /// </summary>
    /// <returns>ソート処理用の攻撃力</returns>
    public int GetFriendAtkVal() { return _atkVal; }

    //--------------------------------------------------
    /// <summary>
    /// フレンドのHPを返す.
    /// </summary>
    /// <returns>ソート処理用のHP</returns>
    public int GetFriendHpVal() { return _hpVal; }

    //--------------------------------------------------
    /// <summary>
    /// 承認ボタンイベント.
    /// </summary>
    private void OnClickAccept() {
        // The owner receives "Accept" with this row as the argument and handles the request.
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        _eventReciever.SendMessage( "Accept", this );
    }

    //--------------------------------------------------
    /// <summary>
    /// 拒否ボタンイベント.
    /// (名称は仕様に合わせています)
    /// </summary>
    private void OnClickReject() {
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        // The owner's "Reject" handler gets this row; PanelFriendManage uses it to confirm
        // removal.
        _eventReciever.SendMessage( "Reject", this );
    }

    //--------------------------------------------------
    /// <summary>
    /// アイコン押下イベント.
    /// </summary>
    /// <note>
    /// いきなりキャラ情報に飛ぶようにした
    /// </note>
    private void OnClickIcon() {
        // Plays the touch sound, then opens the detail panel straight away.
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // キャラ詳細画面生成
        Camera menuCamera = GameObject.Find("Camera").GetComponent<Camera>();
        // The panel is parented under the owner object rather than this row, placed in front at z
        // -30.
        _charaInfoObj = NGUITools.AddChild(_eventReciever, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
        _charaInfoObj.transform.localPosition = new Vector3(0, 0, -30);
        _charaInfoObj.name = "UI_Root_CharaInfo";

        // キャラ情報のセットアップ
        CharaInfo charaInfo = _charaInfoObj.GetComponentInChildren<CharaInfo>();
        // This row is passed to the detail panel as its receiver.
        charaInfo.Initialize(menuCamera, this.gameObject, CharaInfo.SideMenuType.Helper);
        // The supporter is passed so the detail panel can show it; it may be null.
        charaInfo.Show(_myInfo.card, CharaInfo.SideMenuType.Helper, _supporter);
    }

    //--------------------------------------------------
    /// <summary>
    /// キャラ詳細画面終了.
    /// </summary>
    private void OnClickExit() {
        // Runs from the back-key path in Update. Clearing the reference stops that path from
        // firing again.
        GameObject.Destroy( _charaInfoObj );
        _charaInfoObj = null;

    }
    //--------------------------------------------------
}
