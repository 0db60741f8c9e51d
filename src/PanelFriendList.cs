/*
 * Builds, sorts and animates the scrolling list of FriendListItem rows under a UIGrid. InitList
 * clears old rows and fetches friends from the server through DataManager. On success it calls
 * CreateList, which instantiates one row per FriendInfo and then calls SortList. _listItems holds
 * the rows in display order and is shared by sorting, removal and the per-frame gap-closing slide
 * in Update. The owner object is notified by SendMessage with "EmptyList" when nothing can be
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンド一覧パネル制御.
/// </summary>
public class PanelFriendList : MonoBehaviour {
    //--------------------------------------------------
    /// <summary>画面ルートトランスフォームコンポネント</summary>
    public Transform _rootTrans = null;
    /// <summary>リソース管理クラス</summary>
    public CardResourceManager _texManager = null;
    /// <summary>グリッドコンポーネント</summary>
    public UIGrid _listGrid = null;

    /// <summary>オーナーゲームオブジェクト</summary>
    private GameObject _ownerObject = null;
    /// <summary>ドラッグコンポーネント</summary>
    private UIDraggablePanel _dragPanel = null;
    /// <summary>位置調整のフラグ</summary>
    private bool _adjustListFlag = false;
    /// <summary>位置調整する長さ</summary>
    private float _adjustLen = 0;
    /// <summary>位置調整開始位置</summary>
    private int _adjustIdx = 0;
    /// <summary>リスト描画範囲のY境界線</summary>
    private float _listBorderY = 0;
    /// <summary>リストのアイテム</summary>
    private List<FriendListItem> _listItems = new List<FriendListItem>();
	//--------------------------------------------------

	/// <summary>ジョブソート用テーブル</summary>
	private static readonly int[]	_jobSort = new int[]
	{
		0,			// 速度型
		2,			// 技巧型
		3,			// 火力型
		4,			// 体力型
		1			// バランス型
	};
	//--------------------------------------------------

    //--------------------------------------------------
    /// <summary>
    /// awake.
    /// </summary>
    /// <remarks>リストのサイズをここで決めている</remarks>
    private void Awake() {
        // Used by SortList to snap the scroll view back after the rows are repositioned.
        _dragPanel			= gameObject.GetComponent<UIDraggablePanel>();
        _adjustListFlag		= false;
        // The border is in world units, scaled by the root so it matches the world positions each
        // row checks; e.g. root scale y 0.0025 gives 1.0.
        _listBorderY		= 400 * _rootTrans.localScale.y;
    }

    //--------------------------------------------------
    /// <summary>
    /// 毎フレーム処理.
    /// </summary>
    private void Update() {
        // ずれた位置を戻す処理
        if (_adjustListFlag) {
            // The slide speed is one cell height per 0.2 seconds, capped at the distance left.
            // With cellHeight 100 and a 0.016 s frame, rows move 8 units per frame until 100 is
            // used up.
            float val = Mathf.Min(Time.deltaTime * _listGrid.cellHeight / 0.2f, _adjustLen);
            _adjustLen -= val;

            // 処理を始める位置から後ろのアイテムを下にずらす
            int listNum = _listItems.Count;
            // Only rows at and after the removed index move, closing the gap left by the removed
            // row.
            for (int i = _adjustIdx; i < listNum; ++i) {
                Vector3 pos = _listItems[i].transform.localPosition;
                pos.y += val;
                _listItems[i].transform.localPosition = pos;
            }

            if (_adjustLen <= 0) {
                // The flag is cleared once the full cell height has been covered.
                _adjustListFlag = false;
            }
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// リストの初期化.
    /// </summary>
    /// <param name="owner">親ゲームオブジェクト</param>
    /// <param name="type">初期化するリストの種類</param>
    public void InitList( GameObject owner, SeqFriend.PageType type, SeqFriend.SortType sortType ) {
        _ownerObject = owner;

        // Old rows are destroyed before the request, so a failed fetch leaves the list empty.
        ClearList();

        SequenceManager.ShowProgressIcon(true);
        // Notice needs two requests in a chain: the friend list first, then the offered list.
        if (type == SeqFriend.PageType.Notice) {
            DataManager.accessor.getFriendList(delegate(DP_RESULT res) {
                SequenceManager.ShowProgressIcon(false);

                // 画面遷移前にLambdaが実行されるとクラッシューするので存在チェックしました
                DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                // A destroyed Unity object compares equal to null, so the callback returns without
                // touching the panel if it no longer exists.
                if (this == null) { return; }

                // 追加リクエスト申請中のフレンド一覧取得
                if (res == DP_RESULT.SUCCESS || res == DP_RESULT.ERR_API_NOT_MODIFIED) {
                    SequenceManager.ShowProgressIcon(true);
                    DataManager.accessor.getFriendOfferedList(delegate( DP_RESULT res2 ) {
                        SequenceManager.ShowProgressIcon(false);

                        // 画面遷移前にLambdaが実行されるとクラッシューするので存在チェックしました
                        DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                        if (this == null) { return; }

                        // 申請リスト取得成功のイベント
                        if (res2 == DP_RESULT.SUCCESS || res2 == DP_RESULT.ERR_API_NOT_MODIFIED) {
                            CreateList( type, sortType, DataManager.user.offeredList );
                        }

                        // The count is updated from offeredList whatever the result of the second
                        // request.
                        DataManager.user.offereds = DataManager.user.offeredList.Length;
                    } );

                } else {
                    // When the first request fails, the owner shows its empty message.
                    _ownerObject.SendMessage( "EmptyList" );
                }
            } );
        } else {
            DataManager.accessor.getFriendList(delegate(DP_RESULT res) {
                SequenceManager.ShowProgressIcon(false);

                // 画面遷移前にLambdaが実行されるとクラッシューするので存在チェックしました
                DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                if (this == null) { return; }

                // フレンド一覧取得成功のイベント
                if (res == DP_RESULT.SUCCESS || res == DP_RESULT.ERR_API_NOT_MODIFIED) {
                    // The same list serves both Manage and Search pages; the page type only
                    // changes how each row sets up its buttons.
                    CreateList( type, sortType, DataManager.user.friendList );
                } else {
                    _ownerObject.SendMessage( "EmptyList" );
                }
            } );
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// リストの作成.
    /// </summary>
    /// <param name="type">作成するリストの種類</param>
    /// <param name="friendList">フレンドのリスト</param>
    public void CreateList( SeqFriend.PageType type, SeqFriend.SortType sortType, FriendInfo[] list ) {
        // Rows are added as children of the grid so UIGrid positions them.
        GameObject gridInstance = _listGrid.gameObject;

        // リスト作成
        GameObject itemInstance = null;
        GameObject itemLoadObj = null;
        for (int i = 0; i < list.Length; ++i) {
            // アイテムインスタンス作成
            if (itemLoadObj == null) {
                // The prefab is loaded once on the first iteration. An empty list never loads it
                // and sends EmptyList below.
                itemLoadObj = Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject;
            }
            itemInstance = NGUITools.AddChild(gridInstance, itemLoadObj);

            // 初期化
            FriendListItem itemScript = itemInstance.GetComponent<FriendListItem>();
            // Rows are added in server order; SortList reorders this list afterwards.
            _listItems.Add(itemScript); // 管理リスト追加

            itemScript.Initialize(list[i], _ownerObject, type, _texManager);

            // 表示範囲へのチェックの為、境界線初期化
            if (i == 0 || i == (list.Length - 1)) {
                // First and last rows get a border of 0, which keeps them always shown. SortList
                // resets borders by sorted position anyway.
                itemScript.SetListLimitPos(0);
            } else {
                itemScript.SetListLimitPos(_listBorderY);
            }
        }

        // Sorting also sets each row's status label and positions the rows.
        SortList( sortType );

        // リストのアイテムが存在しない場合の処理
        if (_listItems.Count <= 0) {
            _ownerObject.SendMessage("EmptyList");

        // 拒否ボタンを表示するための処理
        } else if (type == SeqFriend.PageType.Notice) {
            // DontRequireReceiver lets owners without a reject-all button ignore the message.
            _ownerObject.SendMessage("SetRejectAllButton", SendMessageOptions.DontRequireReceiver );
        }
    }

    //--------------------------------------------------
    // フレンド除名時に呼ばれる想定
    public void RemoveItem( FriendListItem item ) {
		// 消そうとしてるアイテムの場所をおぼえておく
		int removeIndex = _listItems.IndexOf( item );
        
        // The index is captured above, before removal, because it is the position where the slide
        // must start.
        _listItems.Remove(item);
        
        // DestroyImmediate removes the row from the grid at once, before borders are recomputed.
        DestroyImmediate(item.gameObject);

        // Borders are recomputed so the new first and last rows become always visible.
        ResetListItems();

        // ずれを調整するフラグを立てる
        // (リストに削除したアイテムがあったら)
        if ( removeIndex < _listItems.Count ) {
            _adjustListFlag = true;
            // Rows after the gap will move up by exactly one cell in Update.
            _adjustLen = _listGrid.cellHeight;
            _adjustIdx = removeIndex;
        }

        if (_listItems.Count <= 0) {
            // The owner shows its empty message after the last friend is removed.
            _ownerObject.SendMessage("EmptyList");
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// リスト消去.
    /// </summary>
    public void ClearList() {
        // DestroyImmediate is used so the grid has no stale children when CreateList adds new ones
        // in the same frame.
        foreach (var item in _listItems) {
            DestroyImmediate(item.gameObject);
        }

        _listItems.Clear();
    }

    //--------------------------------------------------
    /// <summary>
    /// 推移.
    /// </summary>
    public void BringIn() {
        // Only toggles the object; the rows are rebuilt by InitList.
        gameObject.SetActive( true );
    }
    
    //--------------------------------------------------
    /// <summary>
    /// フェードアウト.
    /// </summary>
    public void Dismiss() {
        // Rows stay in _listItems while hidden.
        gameObject.SetActive( false );
    }
    
    //--------------------------------------------------
    /// <summary>
    /// リストの参照.
    /// </summary>
    /// <returns>リスト</returns>
    public List<FriendListItem> GetFriendList() { return _listItems; }
    
    //--------------------------------------------------
    /// <summary>
    /// リストの数を返す.
    /// </summary>
    /// <returns>リストの数</returns>
    public int GetListNum() { return _listItems.Count; }

    //--------------------------------------------------
    /// <summary>
    /// リスト間の距離を返す.
    /// </summary>
    /// <returns>float</returns>
    public float GetGridHeight() { return _listGrid.cellHeight; }
    
    //--------------------------------------------------
    /// <summary>
    /// リストのソート.
    /// </summary>
    /// <param name="sortType">ソートタイプ</param>
    public void SortList( SeqFriend.SortType sortType ) {
        switch (sortType) {
        case SeqFriend.SortType.Time:    // ログイン時間
            // List.Sort is not stable, so every comparator falls back to login time on ties to
            // keep the order fixed.
            _listItems.Sort( CompareLoginTime );
            break;
        case SeqFriend.SortType.Level:   // レベル
            _listItems.Sort( CompareLv );
            break;
        case SeqFriend.SortType.Job:     // 職業
            _listItems.Sort( CompareJob );
            break;
        case SeqFriend.SortType.Hp:      // HP
            _listItems.Sort( CompareHP );
            break;
        case SeqFriend.SortType.Attack:  // 攻撃力
            _listItems.Sort( CompareAtk );
            break;
        }

        // オブジェクトの名前変更・表示修正
        for (int i = 0; i < _listItems.Count; ++i) {
            // Names are zero-padded to three digits, so alphabetical order matches list order for
            // up to 1000 rows.
            _listItems[i].gameObject.name = string.Format("FriendListItem_{0:D3}", i);
            _listItems[i].SetParamStatus( sortType );
        }

        // ソートしたいときは、今回のためUpdate内の戻しを停止
        if (_listGrid != null) {
            // Borders are reassigned by the new positions before the grid repositions the rows.
            ResetListItems();
            _listGrid.repositionNow = true;
            // The scroll view returns to its start position after the rows are reordered.
            _dragPanel.ResetPosition();
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// アイテムの表示・非表示切り替え.
    /// </summary>
    private void ResetListItems() {
        for (int i = 0; i < _listItems.Count; ++i) {
            // The first and last rows get 0, which disables their off-screen check; the others
            // hide outside ±_listBorderY.
            if (i == 0 || i == (_listItems.Count - 1)) {
                _listItems[i].SetListLimitPos(0);
            } else {
                _listItems[i].SetListLimitPos(_listBorderY);
            }
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// ソート用メソッド(ログイン日時).
    /// </summary>
    /// <param name="a">ソートしたい対象A</param>
    /// <param name="b">ソートしたい対象B</param>
    /// <returns>大小判定</returns>
    private static int CompareLoginTime( FriendListItem a, FriendListItem b ) {
        FriendInfo infoA = a.friendInfo;
        FriendInfo infoB = b.friendInfo;

        // Negating the difference sorts by most recent first. For example, lasttime 200 against
        // 100 gives -100, so a comes first.
        return -1 * ( infoA.lasttime - infoB.lasttime );
    }

    //--------------------------------------------------
    /// <summary>
    /// ソート用メソッド(レベル).
    /// </summary>
    /// <param name="a">ソートしたい対象A</param>
    /// <param name="b">ソートしたい対象B</param>
    /// <returns>大小判定</returns>
    private static int CompareLv( FriendListItem a, FriendListItem b ) {
        CardInfo infoA = a.friendInfo.card;
        CardInfo infoB = b.friendInfo.card;

        // 同レベルの場合はログイン日時で判定
        if (infoA.lv == infoB.lv) {
            return CompareLoginTime( a, b );
        }

        // Higher level first; equal levels were handled above.
        return -1 * (infoA.lv - infoB.lv);
    }

    //--------------------------------------------------
    /// <summary>
    /// ソート用メソッド(職業).
    /// </summary>
    /// <param name="a">ソートしたい対象A</param>
    /// <param name="b">ソートしたい対象B</param>
    /// <returns>大小判定</returns>
    private static int CompareJob( FriendListItem a, FriendListItem b ) {
        charaParameter paramA = DataManager.chara.get( a.friendInfo.card.ID );
        charaParameter paramB = DataManager.chara.get( b.friendInfo.card.ID );

        // 同職業の場合はログイン日時で判定
        if (paramA.jobtype == paramB.jobtype) {
            return CompareLoginTime( a, b );
        }

        // Ascending by rank in _jobSort, which orders jobtypes 0, 4, 1, 2, 3. jobtype must be 0–4
        // to index it.
        return _jobSort[ paramA.jobtype ] - _jobSort[ paramB.jobtype ];
    }

    //--------------------------------------------------
    /// <summary>
    /// ソート用メソッド(HP).
    /// </summary>
    /// <param name="a">ソートしたい対象A</param>
    /// <param name="b">ソートしたい対象B</param>
    /// <returns>大小判定</returns>
    private static int CompareHP( FriendListItem a, FriendListItem b ) {
        int hpA = a.GetFriendHpVal();
        int hpB = b.GetFriendHpVal();

        // 同HPの場合はログイン日時で判定
        if (hpA == hpB) {
            return CompareLoginTime( a, b );
        }

        // Higher HP first, using the supporter-adjusted total from the row.
        return -1 * (hpA - hpB);
    }

    //--------------------------------------------------
    /// <summary>
    /// ソート用メソッド(攻撃力).
    /// </summary>
    /// <param name="a">ソートしたい対象A</param>
    /// <param name="b">ソートしたい対象B</param>
    /// <returns>大小判定</returns>
    private static int CompareAtk( FriendListItem a, FriendListItem b ) {
        int atkA = a.GetFriendAtkVal();
        int atkB = b.GetFriendAtkVal();

        // 同攻撃力の場合はログイン日時で判定
        if (atkA == atkB) {
            return CompareLoginTime( a, b );
        }

        // Higher attack first, including supporter bonus and weapon attack.
        return -1 * ( atkA - atkB );
    }
}
