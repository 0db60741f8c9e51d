/*
 * Runs an event-area HUD panel. It shows the event title, the player's victory points, the points
 * left to the next reward and a fever indicator with time left, and a tap opens a web info dialog.
 * Initialize resets the labels and sets the cached values to -1 or empty, so the next
 * SetVictoryPoint call with non-negative values rewrites both labels. Showing or hiding the reward
 * row also resizes the info background and moves the fever widgets. SetFeverInfo starts this
 * object's animation, and HideFeverInfo stops it and resets it to its first frame.
 */
using System;
using UnityEngine;

public class AreaCompState : MonoBehaviour
{
	public GameObject _btnInfo;

	public UILabel _eventName;

	public UILabel _winPoint;

	public UILabel _rewardRestPt;

	public GameObject _nullRewardInfo;

	public Transform _infoBase;

	public Transform _feverEffect;

	public GameObject _nullFeverInfo;

	public GameObject _normalFever;

	public GameObject _spFever;

	public UILabel _feverTimeLeft;

	/// <summary>
	/// Last point value written to the label. -1 means nothing has been shown yet.
	/// </summary>
	private int _point;

	private int _rewardPt;

	private string _time;

	/// <summary>
	/// Blocks a second web panel while one is open. The dialog's close callback clears it.
	/// </summary>
	private bool _isInfoOpen;

	private void Awake()
	{
		this._nullFeverInfo.SetActive(false);
	}

	public void Initialize(string eventName)
	{
		string title = Localization.instance.Get("ID_UI_CHRONICLE_OF_WAR");
		// A null or empty event name falls back to the localized default title.
		if (eventName != null && eventName.Length > 0)
		{
			title = eventName;
		}
		this._eventName.text = title;
		this._winPoint.text = "0pt";
		this._rewardRestPt.text = "0pt";
		this._point = -1;
		this._rewardPt = -1;
		this._time = string.Empty;
		this._isInfoOpen = false;
	}

	public void SetVictoryPoint(int point, int rewardPt)
	{
		if (this._point != point)
		{
			this._winPoint.text = point.ToString() + "pt";
			this._point = point;
			this._rewardPt = -1;	// 次の報酬までの残りも書き直す
		}
		if (this._rewardPt != rewardPt)
		{
			// With point 30 and rewardPt 50, the label shows "20pt". A rewardPt of 0, or points at
			// or past the reward, hides the row.
			int restPt = rewardPt - point;
			if (rewardPt > 0 && restPt > 0)
			{
				this._rewardRestPt.text = restPt.ToString() + "pt";
				// The layout only changes when the row's visibility flips. Showing it grows the
				// background to 120 and moves the fever widgets to y -35; hiding restores 85 and
				// 0.
				if (!this._nullRewardInfo.activeSelf)
				{
					this._nullRewardInfo.SetActive(true);
					Vector3 localScale = this._infoBase.localScale;
					localScale.y = 120f;
					this._infoBase.localScale = localScale;
					Vector3 localPosition = this._nullFeverInfo.transform.localPosition;
					localPosition.y = -35f;
					this._nullFeverInfo.transform.localPosition = localPosition;
					this._feverEffect.localPosition = localPosition;
				}
			}
			else if (this._nullRewardInfo.activeSelf)
			{
				this._nullRewardInfo.SetActive(false);
				Vector3 localScale = this._infoBase.localScale;
				localScale.y = 85f;
				this._infoBase.localScale = localScale;
				Vector3 localPosition = this._nullFeverInfo.transform.localPosition;
				localPosition.y = 0f;
				this._nullFeverInfo.transform.localPosition = localPosition;
				this._feverEffect.localPosition = localPosition;
			}
			this._rewardPt = rewardPt;
		}
	}

	public void HideInfoButton(bool hide)
	{
		this._btnInfo.SetActive(!hide);
	}

	public void SetFeverInfo(FeverType type, string timeLeft)
	{
		// Play is called only when the animation is idle, so repeated updates don't restart it.
		if (!base.animation.isPlaying)
		{
			base.animation.Play();
		}
		if (type == FeverType.None)
		{
			this._nullFeverInfo.SetActive(false);
		}
		else
		{
			this._nullFeverInfo.SetActive(true);
			if (type == FeverType.GreatFever)
			{
				this._normalFever.SetActive(false);
				this._spFever.SetActive(true);
			}
			else
			{
				this._normalFever.SetActive(true);
				this._spFever.SetActive(false);
			}
		}
		if (this._time != timeLeft)
		{
			this._feverTimeLeft.text = Localization.instance.Get("ID_UI_GOINGTO") + timeLeft;
		}
	}

	public void HideFeverInfo()
	{
		if (this._nullFeverInfo.activeSelf)
		{
			base.animation.Stop();
			// Sampling at time 0 puts the animated properties back to their first-frame values
			// after Stop.
			base.gameObject.SampleAnimation(base.animation.clip, 0f);
			this._nullFeverInfo.SetActive(false);
		}
	}

	private bool IsFeverInfoActive()
	{
		return this._nullFeverInfo.activeSelf;
	}

	private void OnTapInfo()
	{
		if (this._isInfoOpen)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._isInfoOpen = true;
		GameObject webPanel = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		webPanel.name = "Panel_Web";
		PanelWebDialog webDialog = webPanel.GetComponent<PanelWebDialog>();
		string title = Localization.instance.Get("ID_UI_CHRONICLE_INFO");
		webDialog.SetWebViewDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			// The callback can run after this component is destroyed. Unity's overloaded == then
			// reports null, so no fields are touched.
			if (this == null)
			{
				return;
			}
			webDialog.Dismiss(true);
			webDialog = null;
			this._isInfoOpen = false;
			DataManager.session.setNewsShown();
		}, title, DataManager.accessor.getWebURL("web/cover"));
	}
}
