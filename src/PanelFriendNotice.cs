/*
 * Runs the panel for incoming friend requests. It slides in and out with its tweener, fills the
 * shared PanelFriendList in Notice mode, and lets the player accept one request, reject one, or
 * reject them all. Each choice opens a Panel_Common dialog as a child, and a Yes answer starts a
 * server call through DataManager.accessor behind a blocking progress icon. On success the entry
 * leaves both the list and the user's offered list, and Update slides the reject-all button toward
 * its new place. _state records whether the panel is idle, waiting on the server or showing a
 * dialog, and Dismiss acts only while it is idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelFriendNotice : MonoBehaviour
{
	/// <summary>
	/// Max marks the closed panel. Awake and Dismiss set it, and only BringIn moves the state to
	/// Update.
	/// </summary>
	private enum SeqState
	{
		Update,	// うごき
		Connecting,	// つないでいる
		ShowDialog,	// ダイアログ見せている
		Max,
	}

	public PanelFriendList	_friendList;
    public UILabel 			_message;

	public UIButton _btnRejectAll;


	/// <summary>
	/// BringIn returns early while this is true and Dismiss returns early while it is false, so the
	/// two must alternate.
	/// </summary>
	private bool _isPanelIn;
	private PanelCommonDialog _cmnDialog;
	/// <summary>
	/// The request whose dialog is open. Reject and the non-full branch of Accept set it, the
	/// callbacks read its uid, and closeItem clears it.
	/// </summary>
	private FriendListItem _targetItem;

	private UITweener _myTweener;

	private SeqState _state = SeqState.Max;

	/// <summary>
	/// Set to the list size before a reject-all request and lowered by one when the server answers.
	/// </summary>
	private int _clearOfferNum;

	/// <summary>
	/// While set, Update keeps moving the reject-all button until _adjustLen is used up.
	/// </summary>
	private bool _adjustBtnFlg = false;
	/// <summary>
	/// Remaining vertical distance, in local units, that the reject-all button still has to travel.
	/// </summary>
	private float _adjustLen = 0.0f;

    // Use this for initialization
    void Awake ()
	{
		_isPanelIn = true;
		_myTweener = GetComponent<UITweener>();
		_btnRejectAll.gameObject.SetActive(false);
		_adjustBtnFlg = false;
		_adjustLen = 0.0f;
		_state = SeqState.Max;
    }
	
	// Update is called once per frame
	void Update ()
	{
		if (_adjustBtnFlg)
		{
			// One grid row of distance takes 0.2 seconds. With a grid height of 100 and deltaTime
			// 0.02, each step is 10, so 25 units go as 10, 10, 5. Min keeps the last step from
			// overshooting. A negative distance is applied in a single frame because Min then
			// returns it whole.
			float add = Mathf.Min(Time.deltaTime * _friendList.GetGridHeight() / 0.2f, _adjustLen);
			_adjustLen -= add;
			Vector3 pos = _btnRejectAll.transform.localPosition;
			pos.y += add;
			_btnRejectAll.transform.localPosition = pos;
			if (_adjustLen <= 0)
			{
				_adjustBtnFlg = false;
			}
		}
	}



	/// <summary>
	/// Shows the panel, hides the empty-list message, and fills the list in Notice mode with the
	/// given sort. It then plays the tween forward and marks the panel idle.
	/// </summary>
	public void BringIn(SeqFriend.SortType sortType)
	{
		if (_isPanelIn)
		{
			return;
		}
		gameObject.SetActive(true);
		_message.cachedGameObject.SetActive(false);
		_friendList.BringIn();
		_friendList.InitList(gameObject, SeqFriend.PageType.Notice, sortType);
		_myTweener.Play(true);
		_isPanelIn = true;
		_state = SeqState.Update;
	}

	/// <summary>
	/// Does nothing while a dialog or request is pending. The tween only plays backward here;
	/// TweenEventReceiver hides the object once the slide-out reports.
	/// </summary>
	public void Dismiss()
	{
		if (!_isPanelIn || _state != SeqState.Update)
		{
			return;
		}
		_btnRejectAll.gameObject.SetActive(false);
		_myTweener.Play(false);
		_isPanelIn = false;
		_state = SeqState.Max;
    }

	public int GetListNum()
	{
		return _friendList.GetListNum();
	}

	public void SortList(SeqFriend.SortType sortType)
	{
		_friendList.SortList(sortType);
	}

	/// <summary>
	/// A forward play leaves the panel alone. After a reverse play it closes the list and
	/// deactivates the object.
	/// </summary>
	void TweenEventReceiver()
	{
		if (_myTweener.direction != AnimationOrTween.Direction.Forward)
		{
			_friendList.Dismiss();
			gameObject.SetActive(false);
		}
	}



	/// <summary>
	/// Shows the empty-list message. The reject-all button is hidden because there is nothing left
	/// to reject.
	/// </summary>
	public void EmptyList()
	{
		_message.cachedGameObject.SetActive(true);
		_btnRejectAll.gameObject.SetActive(false);
    }

	/// <summary>
	/// The reject-all button appears only with two or more requests. With zero or one it stays
	/// hidden.
	/// </summary>
	public void SetRejectAllButton()
	{
		if (_friendList.GetListNum() > 1)
		{
			_btnRejectAll.gameObject.SetActive(true);
			_btnRejectAll.isEnabled = true;
		}
		else
		{
			_btnRejectAll.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The target y is just below the last row: -count × grid height. With 3 rows of height 120 and
	/// the button at -480, yTo is -360 and _adjustLen is 120, so Update lifts the button 120 units
	/// over 0.2 seconds. Fewer than two rows hides the button at once.
	/// </summary>
	public void AdjustRejectAllButtonPosition()
	{
		int num = _friendList.GetListNum();
		if (num < 2)
		{
			_btnRejectAll.gameObject.SetActive(false);
			return;
		}

		_adjustBtnFlg = true;

		float y = _btnRejectAll.transform.localPosition.y;
		float yTo = -1.0f * _friendList.GetListNum() * _friendList.GetGridHeight();
		_adjustLen = yTo - y;
	}

    /// <summary>
    /// Dialog answers come back either through a lambda or by method name on this object. When the
    /// friend list is exactly full, the dialog offers only OK, and its handler just closes the
    /// dialog. Otherwise the item is stored and AcceptCallback receives the Yes/No answer.
    /// </summary>
    public void Accept(FriendListItem item)
    {
		_state = SeqState.ShowDialog;
	    GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
	    _cmnDialog = go.GetComponent<PanelCommonDialog>();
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
					closeItem();
					_state = SeqState.Update;
				},
				PanelCommonDialog.TitleType.CommonBase,
				Localization.instance.Get("ID_UI_SIGNUP_FRIEND"),
				Localization.instance.Get("ID_MSG_WILL_NOT_ABLE_MORE_FRIEND"), true, false);
			_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
    }
		else
		{
			_targetItem = item;
			_cmnDialog.SetCommonDialog(
				gameObject,
				"AcceptCallback",
				PanelCommonDialog.TitleType.CommonBase,
				Localization.instance.Get("ID_UI_SIGNUP_FRIEND"),
				Localization.instance.Get("ID_MSG_APPROVE_APPLY_PLAYER"),
				true, true);
			_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
			_cmnDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
}
	}

	public void Reject(FriendListItem item)
	{
		_targetItem = item;
		_state = SeqState.ShowDialog;
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_cmnDialog = go.GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog(
			gameObject,
			"RejectCallback",
			PanelCommonDialog.TitleType.CommonBase,
			Localization.instance.Get("ID_UI_SIGNUP_FRIEND"),
			Localization.instance.Get("ID_MSG_REFUSE_APPLY_PLAYER"),
			true, true);
		_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
		_cmnDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
    }


	/// <summary>
	/// Only the localized Yes label counts as acceptance; any other button name is handled as a
	/// cancel.
	/// </summary>
	public void AcceptCallback(string buttonName)
	{
		if(buttonName == Localization.instance.Get("ID_UI_YES"))
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_state = SeqState.Connecting;
			SequenceManager.ShowProgressIcon(true);
			// The `this == null` checks rely on Unity's overloaded equality, which is true for a
			// destroyed component, so a reply that arrives after the panel is gone changes
			// nothing.
			DataManager.accessor.friendCommand((DP_RESULT res) =>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if(this == null)
				{
					return;
				}
				if (res == DP_RESULT.RESULT_OK)
				{
					// The item is removed before the button is adjusted so the count already
					// excludes it. Its uid is read before closeItem clears _targetItem.
					_friendList.RemoveItem(_targetItem);
					AdjustRejectAllButtonPosition();
					DataManager.user.RemoveOfferedList(_targetItem.friendInfo.uid);
					closeItem();
					_state = SeqState.Update;
		}
		else
		{
					// On failure the open confirm dialog is reused to show an OK-only error, and
					// pressing OK closes it.
					_state = SeqState.ShowDialog;
					_cmnDialog.SetCommonDialog(
						(bool res2) =>
						{
							DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
							if(this == null)
							{
								return;
							}
							closeItem();
							_state = SeqState.Update;
						},
						PanelCommonDialog.TitleType.CommonBase,
						Localization.instance.Get("ID_UI_SIGNUP_FRIEND"),
						SeqFriend.GetFriendErrMsg(res, Localization.instance.Get("ID_UI_CONFIRM")), true, false);
					_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
    }
			},
			FRIEND_OPERATION.ACCEPT,
			_targetItem.friendInfo.uid
			);
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			closeItem();
			_state = SeqState.Update;
		}
    }

	/// <summary>
	/// Like AcceptCallback, but it withdraws the offer with a one-element uid array. A failure
	/// shows the global error window, whose OK closes the confirm dialog that is still open.
	/// </summary>
	public void RejectCallback(string buttonName)
	{
		if(buttonName == Localization.instance.Get("ID_UI_YES"))
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_state = SeqState.Connecting;
			int[] uids = new int[] { _targetItem.friendInfo.uid };
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.friendRemoveOffer((DP_RESULT res) =>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if(this == null)
				{
					return;
				}
				if (res == DP_RESULT.RESULT_OK)
				{
					_friendList.RemoveItem(_targetItem);
					AdjustRejectAllButtonPosition();
					DataManager.user.RemoveOfferedList(_targetItem.friendInfo.uid);
					closeItem();
					_state = SeqState.Update;
		}
		else
		{
					_state = SeqState.ShowDialog;
					SequenceManager.SetErrorWindow(
						(bool ok) =>
						{
							DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
							if(this == null)
							{
								return;
							}
							closeItem();
							_state = SeqState.Update;
						},
						SeqFriend.GetFriendErrMsg(res, Localization.instance.Get("ID_UI_APPROV_DENIED")),
						Localization.instance.Get("ID_UI_OK"),
						null
					);
				}
				},
				uids
				);
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			closeItem();
			_state = SeqState.Update;
		}
    }

	/// <summary>
	/// _cmnDialog is used without a null check, so a dialog must be open when this runs.
	/// </summary>
	private void closeItem()
	{
		_targetItem = null;
		_cmnDialog.Dismiss(true);
		_cmnDialog = null;
	}



	/// <summary>
	/// The button stays disabled until the dialog or the request finishes, which blocks repeat
	/// taps.
	/// </summary>
	private void OnClickRejectAll()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_state = SeqState.ShowDialog;
		_btnRejectAll.isEnabled = false;
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_cmnDialog = go.GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog(
			gameObject,
			"RejectAllCallback",
			PanelCommonDialog.TitleType.CommonBase,
			Localization.instance.Get("ID_UI_SIGNUP_FRIEND"),
			Localization.instance.Get("ID_MSG_ALL_REJECT_REALLY_WANT"),
			true, true);
		_cmnDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
		_cmnDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
    }

	private void RejectAllCallback(string buttonName)
	{
		if(buttonName == Localization.instance.Get("ID_UI_YES"))
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_state = SeqState.Connecting;
			SequenceManager.ShowProgressIcon(true);
			// Every listed uid goes into a single request, not one call per item.
			List<FriendListItem> list = _friendList.GetFriendList();
			_clearOfferNum = list.Count;

			List<int> uids = new List<int>();
			for (int i = 0; i < list.Count; ++i)
			{
				uids.Add(list[i].friendInfo.uid);
			}

			DataManager.accessor.friendRemoveOffer((DP_RESULT res) =>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if(this == null)
				{
					return;
				}
				_clearOfferNum--;

				if (res == DP_RESULT.RESULT_OK)
				{
					// After the list is cleared, AdjustRejectAllButtonPosition sees fewer than two
					// rows and hides the button, and EmptyList shows the message.
					_friendList.ClearList();
					DataManager.user.ClearOfferedList();
					AdjustRejectAllButtonPosition();
					EmptyList();
					_state = SeqState.Update;
		}
		else
		{
					_state = SeqState.ShowDialog;
					SequenceManager.SetErrorWindow(
						(bool ok) =>
						{
							DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
							if(this == null)
							{
								return;
							}
							// The error window's OK re-enables the button so the player can try
							// again.
							_state = SeqState.Update;
							_btnRejectAll.isEnabled = true;
						},
						SeqFriend.GetFriendErrMsg(res, Localization.instance.Get("ID_UI_APPROV_DENIED")),
						Localization.instance.Get("ID_UI_OK"),
						null
					);
    }
				// Runs after either branch, so the confirm dialog closes as soon as the reply
				// arrives, even while the error window is showing.
				closeItem();
			},
				uids.ToArray()
			);

		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			_state = SeqState.Update;
			_btnRejectAll.isEnabled = true;
			closeItem();
    }
	}
}
