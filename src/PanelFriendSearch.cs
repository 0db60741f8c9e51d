/*
 * Drives the friend-search panel: it shows the player's own ID, sends the typed ID to the server,
 * and shows the result as one FriendListItem row. From that row, Accept asks for confirmation and
 * RequestCallback sends the friend offer. BringIn and Dismiss slide the panel in and out with its
 * UITweener, and TweenEventReceiver hides it after the reverse play. _targetItem and
 * _foundFriendInfo connect the search to the request, so Accept and RequestCallback rely on a
 * search that has succeeded. A review button and a second review dialog request the "review"
 * incentive and open the market URL.
 */
using UnityEngine;

public class PanelFriendSearch : MonoBehaviour
{
	public CardResourceManager _texManager;
	public PanelFriendList	_friendList;
    public UILabel 			_myIDText;
    public UIInput 			_inputID;
    public UIButton 		_searchButton;
	public GameObject 		_reviewButton;

	/// <summary>
	/// Guards BringIn and Dismiss against running twice in a row. It starts true in Awake, so
	/// BringIn does nothing until Dismiss has run once.
	/// </summary>
	private bool _isPanelIn;
	private PanelCommonDialog _cmnDialog;
	/// <summary>
	/// The single result row, reused across searches. Dismiss, Reject and RequestCallback destroy
	/// its GameObject but leave the field set; Unity's null comparison then treats it as null, so
	/// the next search creates a new row.
	/// </summary>
	private FriendListItem _targetItem;

	private UITweener _myTweener;
	/// <summary>
	/// The last successful search result; Accept reads its name and RequestCallback reads its uid.
	/// </summary>
	private FriendInfo _foundFriendInfo;

    private readonly string _initialText = "여기를 터치하여 입력!";

    // Use this for initialization
    void Awake ()
	{
        _isPanelIn = true;
		_myTweener = GetComponent<UITweener>();
    }

	public void BringIn()
	{
		if (_isPanelIn)
		{
			return;
		}
		gameObject.SetActive(true);
		// The friend list is brought in and cleared before the tween plays, so the result row
		// appears on an empty list.
		_friendList.BringIn();
		_friendList.ClearList();
		_myTweener.Play(true);
		_isPanelIn = true;

		// int型キャストに失敗したら（intに収まりきらないとか）そのまま文字列で出す
		int uid = 0;
		bool success = int.TryParse(DataManager.user.player.open_id, out uid);
		if (success)
		{
			// For example, an open_id of "1234567" shows as "1,234,567"; IDs that are not digits
			// or exceed int range fall through to the raw string.
			_myIDText.text = uid.ToString("#,0");
		}
		else
		{
			_myIDText.text = DataManager.user.player.open_id;
		}
		// Unlike OnSubmit, this test does not compare against _initialText.
		bool isTextLengthAcceptable = (_inputID.text.Length > 0);
        _searchButton.isEnabled = isTextLengthAcceptable;
    }

	public void Dismiss()
	{
		if (!_isPanelIn)
		{
			return;
		}
		if (_targetItem != null)
		{
			Destroy(_targetItem.gameObject);
		}
		// Plays the tween backwards; the panel is deactivated later in TweenEventReceiver, not
		// here.
		_myTweener.Play(false);
		_isPanelIn = false;
    }

	void TweenEventReceiver()
	{
		// Acts only when the tweener is not running Forward, that is after Dismiss played it in
		// reverse, so bringing the panel in never hides it.
		if (_myTweener.direction != AnimationOrTween.Direction.Forward)
		{
			_friendList.Dismiss();
			gameObject.SetActive(false);
		}
	}



    void OnSubmit(string input)
    {
        // The search button is enabled only when the input holds real text, neither empty nor
        // equal to the placeholder _initialText.
        bool isTextLengthAcceptable = (_inputID.text != _initialText) && (_inputID.text.Length > 0);
        _searchButton.isEnabled = isTextLengthAcceptable;
    }


    void OnClickSearchButton()
	{
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// 自分を検索しないように
		if (_inputID.text == DataManager.user.player.open_id)
		{
			GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_cmnDialog = go.GetComponent<PanelCommonDialog>();
			_cmnDialog.SetCommonDialog(
				(bool result) => 
				{
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					// Unity's overloaded == is true for a destroyed object, so the callback stops
					// if the panel was destroyed while the dialog was open.
					if(this == null)
					{
						return;
					}
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					_cmnDialog.Dismiss(true);
				},
				PanelCommonDialog.TitleType.CommonBase,
                Localization.instance.Get("ID_UI_FRIEND_REQUEST"),
				Localization.instance.Get("ID_MSG_NOT_FIND_YOURSELF"),
				true,
				false);
			_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		}
		else
		{

			// 通信成功時に親子関係が外れていると永遠に待機してしまうので
			// とりあえず中央プロセスアイコンで我慢する
			SequenceManager.ShowProgressIcon(true);
			// The typed text is sent as the search key; the progress icon is hidden first in the
			// callback so that it is cleared even on error or teardown.
			DataManager.accessor.searchFriend((DP_RESULT res, FriendInfo info) =>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if(this == null)
				{
					return;
		}

				if (res == DP_RESULT.RESULT_OK)
				{
					DebugUtils.Assert(info != null, "친구정보가이상입니다");
					_foundFriendInfo = info;
					// Only the first successful search creates the row, placed at y = 164 under
					// the friend list; later searches re-initialize the same row with the new
					// info.
					if (_targetItem == null)
			{
						GameObject go = NGUITools.AddChild(_friendList.gameObject, Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject);
						go.transform.localPosition = new Vector3(0, 164, 0);
						_targetItem = go.GetComponent<FriendListItem>();
			}

					// Passes this panel's gameObject so the row can call back into Accept or
					// Reject.
					_targetItem.Initialize(info, gameObject, SeqFriend.PageType.Search, _texManager);
		}
		else
		{
					GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
					_cmnDialog = go.GetComponent<PanelCommonDialog>();
					_cmnDialog.SetCommonDialog(
						(bool result) =>
						{
							DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
							if(this == null)
							{
								return;
							}
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							_cmnDialog.Dismiss(true);
						},
						PanelCommonDialog.TitleType.CommonBase,
                        Localization.instance.Get("ID_UI_FRIEND_REQUEST"),
						SeqFriend.GetFriendErrMsg(res, Localization.instance.Get("ID_UI_REQUEST")),
						true,
						false);
					_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
				}
			},
				_inputID.text
			);
				}
			}

	public void Accept(FriendListItem item)
			{
        // The dialog is offset to (0, -50, -2), so it sits in front of the result row.
        GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		go.transform.localPosition = new Vector3(0, -50, -2);
        _cmnDialog = go.GetComponent<PanelCommonDialog>();

		// Equality with friendMax blocks the request; the dialog then offers only OK.
		if (DataManager.user.player.friendCnt == DataManager.user.player.friendMax)
		{
			_cmnDialog.SetCommonDialog(
				(bool res) =>
				{
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if(this == null)
					{
						return;
					}
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					_cmnDialog.Dismiss(true);
				},
				PanelCommonDialog.TitleType.CommonBase,
                Localization.instance.Get("ID_UI_FRIEND_REQUEST"),
				Localization.instance.Get("ID_MSG_YOUR_FRIEND_NUM_UPPPER_LIMIT"),
				true,
				false);
			_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		}
		else
		{
			// The yes/no dialog gets this gameObject and the method name "RequestCallback", so the
			// answer reaches RequestCallback by name; the shown friend name comes from
			// _foundFriendInfo, not from item.
			_cmnDialog.SetCommonDialog(
				gameObject,
				"RequestCallback",
				PanelCommonDialog.TitleType.CommonBase,
                Localization.instance.Get("ID_UI_FRIEND_REQUEST"),
                StrFormat.Replace(Localization.instance.Get("ID_MSG_SEND_REQUEST_SURE_WANT"), new string[] { _foundFriendInfo.name }),
                true, true);
			_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
			_cmnDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
}
	}

	public void Reject(FriendListItem item)
	{
		Destroy(_targetItem.gameObject);
    }

	void OnClickReviewButton()
		{
		// The incentive is requested only while the review flag is unset, and the flag is set only
		// after a successful reply; the market URL opens right away without waiting for that
		// reply.
		if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.GET_REVIEW_PRESENT))
		{
			SequenceManager.ShowProgressIconNonBlock(true);
			DataManager.accessor.getIncentive((DP_RESULT res) =>
			{
				SequenceManager.ShowProgressIconNonBlock(false);
				if (res == DP_RESULT.RESULT_OK)
				{
					DataManager.accessor.updateUserFlag((DP_RESULT r) =>
					{
						return;
					}, USER_FLAGS.GET_REVIEW_PRESENT);
		}
				}, "review");
			}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		Application.OpenURL(DataManager.environment.market_url);
	}

	void OnClickCopyID()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		NativePlugin.SetClipBoard(DataManager.user.player.open_id);
	}


    public void RequestCallback(string buttonName)
    {
        // The pressed button is identified by its localized caption, so this must match the text
        // set through SetCancelButtonTxt and SetOKButtonTxt in Accept.
        if(buttonName == Localization.instance.Get("ID_UI_YES"))
        {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
            SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.friendCommand((DP_RESULT result) =>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if(this == null)
				{
					return;
				}
				// On either result, the row and the confirmation dialog are removed first, then a
				// fresh dialog reports success or the SeqFriend error message.
				Destroy(_targetItem.gameObject);
				_cmnDialog.Dismiss(true);
				GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
				_cmnDialog = go.GetComponent<PanelCommonDialog>();
				// Here the OK caption is set before SetCommonDialog, unlike the other dialogs in
				// this class.
				_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
				if (result == DP_RESULT.RESULT_OK)
            {
					_cmnDialog.SetCommonDialog(
						(bool res) =>
						{
							DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
							if(this == null)
							{
								return;
							}
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							_cmnDialog.Dismiss(true);
						},
						PanelCommonDialog.TitleType.CommonBase,
                        Localization.instance.Get("ID_UI_FRIEND_REQUEST"),
                        Localization.instance.Get("ID_MSG_SEND_REQUEST_FRIEND"),
						true,
						false);
			}
			else
			{
					_cmnDialog.SetCommonDialog(
						(bool res) =>
						{
							DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
							if(this == null)
							{
								return;
							}
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							_cmnDialog.Dismiss(true);
						},
						PanelCommonDialog.TitleType.CommonBase,
                        Localization.instance.Get("ID_UI_FRIEND_REQUEST"),
						SeqFriend.GetFriendErrMsg(result, Localization.instance.Get("ID_UI_REQUEST")),
						true,
						false);
    }
			},
				FRIEND_OPERATION.OFFER,
				_foundFriendInfo.uid
			);
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			// A "No" also removes the result row, so the user must search again to retry.
			Destroy(_targetItem.gameObject);
			_cmnDialog.Dismiss(true);
}
	}

	void checkPresentBoxRecommend()
	{
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog dialog = go.GetComponent<PanelCommonDialog>();
		// A hard-coded multi-line message whose first line is wrapped in a red color tag; the
		// dialog has no title.
		string msg = NGUIFontColorTag.red + "礼盒已满！[-]" + "\n";
		msg += "\n";
		msg += "填写评论获得精灵石后" + "\n";
		msg += "有可能会失去旧的道具。" + "\n";
		msg += "\n";
		msg += "确定不整理礼盒" + "\n";
		msg += "就填写评论吗？";
		dialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if(this == null)
				{
					return;
				}
				dialog.Dismiss(true);
				// The dialog is dismissed before any network call, so only the progress icon shows
				// while getIncentive runs.
				dialog = null;
				if (sel)
				{
		SequenceManager.ShowProgressIconNonBlock(true);
					DataManager.accessor.getIncentive((DP_RESULT res) =>
					{
						SequenceManager.ShowProgressIconNonBlock(false);
						if (res == DP_RESULT.RESULT_OK)
						{
							DataManager.accessor.updateUserFlag((DP_RESULT r) =>
							{
								return;
							}, USER_FLAGS.GET_REVIEW_PRESENT);
						}
						}, "review");
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					Application.OpenURL(DataManager.environment.market_url);
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
			},
			PanelCommonDialog.TitleType.None,
			string.Empty,
			msg,
			true,
			true);
		dialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
		dialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
	}
}
