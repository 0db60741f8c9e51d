/*
 * Runs the friend management page. It slides in and out with a UITweener, fills PanelFriendList in
 * Manage mode, and handles friend removal. A removal takes a confirmation dialog, a server release
 * request, and then removal of the row from the list.
 */
using UnityEngine;

public class PanelFriendManage : MonoBehaviour {
public PanelFriendList _friendList;
public UILabel _message;

private PanelCommonDialog _cmnDialog = null;
private FriendListItem _targetItem = null;
/// <summary>
/// Starts as true, so BringIn does nothing until Dismiss has run once.
/// </summary>
private bool _isPanelIn = true;
private UITweener _myTweener = null;

private void Awake() {
	_isPanelIn = true;
	_myTweener = GetComponent<UITweener>();
}

public void Initialize() {
}

//--------------------------------------------------
/// <summary>
/// フレンド一覧の取得.
/// </summary>
public void BringIn(SeqFriend.SortType sortType) {
	if (_isPanelIn) { return; }

	gameObject.SetActive(true);

	_message.cachedGameObject.SetActive(false);
	_friendList.BringIn();
	// This object is passed as owner, so rows and the list send "Reject" and "EmptyList" here.
	_friendList.InitList(gameObject, SeqFriend.PageType.Manage, sortType);

	// The forward tween slides the panel in; Dismiss plays it in reverse.
	_myTweener.Play(true);
	_isPanelIn = true;
}

/// <summary>
/// 非表示状態にする.
/// </summary>
public void Dismiss() {
	if (!_isPanelIn) { return; }

	_myTweener.Play(false);
	_isPanelIn = false;
}

/// <summary>
/// リストの数を取得.
/// </summary>
/// <returns>フレンドリストの数</returns>
public int GetListNum() { return _friendList.GetListNum(); }

/// <summary>
/// リストのソート.
/// </summary>
/// <param name="sortType">ソートタイプ</param>
public void SortList(SeqFriend.SortType sortType) {
	_friendList.SortList(sortType);
}

/// <summary>
/// Runs as the tween's event receiver. Only the reverse direction deactivates the list and the
/// page, after the slide-out finishes.
/// </summary>
private void TweenEventReceiver() {
	// 動的に消す
	if (_myTweener.direction != AnimationOrTween.Direction.Forward) {
		_friendList.Dismiss();
		gameObject.SetActive(false);
	}
}

/// <summary>
/// リストが空だった時に呼ばれるメソッド.
/// </summary>
public void EmptyList() {
	// The message is hidden again on each BringIn.
	_message.cachedGameObject.SetActive(true);
}

/// <summary>
/// 除名.
/// </summary>
/// <param name="item">除名するアイテム</param>
public void Reject( FriendListItem item ) {
	// Held until RejectCallback or closeItem, since the dialog's reply carries no row.
	_targetItem = item;

	// 確認ウィンドウ生成
	GameObject dialogPanel = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
	_cmnDialog = dialogPanel.GetComponent<PanelCommonDialog>();
	// The dialog calls back "RejectCallback" on this object with the label of the button pressed.
	_cmnDialog.SetCommonDialog(gameObject, "RejectCallback", PanelCommonDialog.TitleType.CommonBase, Localization.instance.Get("ID_UI_RELEASE_FRIEND"), Localization.instance.Get("ID_MSG_CLEAR_THIS_FRIEND_WANT"), true, true);
	_cmnDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_YES") );
	_cmnDialog.SetCancelButtonTxt( Localization.instance.Get("ID_UI_NO") );
}

/// <summary>
/// 拒否処理のコールバック.
/// </summary>
/// <param name="buttonName">コールバック文字列</param>
public void RejectCallback(string buttonName) {
	// The choice is detected by comparing with the localized yes text set on the OK button.
	if (buttonName == Localization.instance.Get("ID_UI_YES")) {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		SequenceManager.ShowProgressIcon(true);

		// リクエスト
		DataManager.accessor.friendCommand(delegate(DP_RESULT res) {
			SequenceManager.ShowProgressIcon(false);

			// 画面遷移前にLambdaが実行されるとクラッシューするので存在チェックしました
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) { return; }

			if (res == DP_RESULT.SUCCESS) {
				// The row slides out only after the server confirms the release.
				_friendList.RemoveItem(_targetItem);
				closeItem();
			} else {
				// エラー時のダイアログ表示
				_cmnDialog.SetCommonDialog(delegate(bool res2) {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) { return; }

					closeItem();
				}, PanelCommonDialog.TitleType.CommonBase, Localization.instance.Get("ID_UI_RELEASE_FRIEND"), SeqFriend.GetFriendErrMsg(res, Localization.instance.Get("ID_UI_REMOVE")), true, false);
				_cmnDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_OK") );
			}
		}, FRIEND_OPERATION.RELEASE, this._targetItem.friendInfo.uid);
	} else {
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		closeItem();
	}
}

private void closeItem() {
	_targetItem = null;
	// Clears the target and closes the dialog on success, on cancel and after an error.
	_cmnDialog.Dismiss(true);
}

//--------------------------------------------------
}
