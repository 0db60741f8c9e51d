/*
 * Drives the casino info button and its ticket counter. Initialize stores progress digests for the
 * casino quests, and Update plays a one-time prize-button animation keyed by a stored player
 * preference. Tapping the info button opens a reward dialog built from those digests. _isInfoOpen
 * blocks a second dialog until OnClickPartyCancel dismisses the first.
 */
using System;
using UnityEngine;

public class CasinoInfo : MonoBehaviour
{
	public GameObject _btnInfo;

	public UILabel _windowText;

	public GameObject _nullAnimation;

	public GameObject _prizeButtonEff;

	private bool _isInfoOpen;

	private GameObject _nullRewardDialog;

	private PanelCasinoReward _rewardDialog;

	private MapTextureManager _texManager;

	private QuestDigest[] _selectedQuest;

	private void Awake()
	{
		this._nullRewardDialog = null;
		this._texManager = null;
	}

	private void Update()
	{
		// A stored value of 2 marks the prize animation as already shown. Once CasinoGuild01
		// stops, the effect plays once and the value is saved; later frames only hide the effect
		// when PrizeButton01 ends.
		int firstInState = PlayerPrefs.GetInt("CasinoFirstIn");
		if (!this._nullAnimation.animation.IsPlaying("CasinoGuild01") && firstInState != 2)
		{
			if (!this._prizeButtonEff.activeSelf)
			{
				this._prizeButtonEff.SetActive(true);
			}
			this._nullAnimation.animation.Play("PrizeButton01");
			PlayerPrefs.SetInt("CasinoFirstIn", 2);
		}
		else if (this._prizeButtonEff.activeSelf && !this._nullAnimation.animation.IsPlaying("PrizeButton01"))
		{
			this._prizeButtonEff.SetActive(false);
		}
	}

	public void Initialize(QuestDigest[] questDigest)
	{
		this._selectedQuest = new QuestDigest[questDigest.Length];
		this._isInfoOpen = false;
		int[] questIds = new int[questDigest.Length];
		for (int i = 0; i < questDigest.Length; i++)
		{
			questIds[i] = questDigest[i].quest_id;
		}
		// Slots follow ascending quest ID: for IDs 7, 0, 3 the sorted order is 0, 3, 7. Slot 0
		// stays null, and slots 1 and 2 get the progress for quests 3 and 7 if those are casino
		// quests flagged time-executable; any other slot stays null.
		Array.Sort<int>(questIds);
		for (int j = 0; j < questDigest.Length; j++)
		{
			if (questIds[j] != 0)
			{
				for (int k = 0; k < questDigest.Length; k++)
				{
					if (questDigest[k].is_casino && questDigest[k].isTimeExecutable && questDigest[k].quest_id == questIds[j])
					{
						this._selectedQuest[j] = DataManager.quest.getDigestProgress(questDigest[k].quest_id);
					}
				}
			}
		}
	}

	public void SetTicketNum(int coin_num)
	{
		Vector3 localScale = this._windowText.cachedTransform.localScale;
		// Narrows the text as digits grow: 12345 gets width 40, 2500 gets 50 and 999 gets 60;
		// values above 99999 show as 99999.
		if (coin_num / 10000 > 0)
		{
			localScale.x = 40f;
			localScale.y = 60f;
			localScale.z = 1f;
		}
		else if (coin_num / 1000 > 0)
		{
			localScale.x = 50f;
			localScale.y = 60f;
			localScale.z = 1f;
		}
		else
		{
			localScale.x = 60f;
			localScale.y = 60f;
			localScale.z = 1f;
		}
		this._windowText.cachedTransform.localScale = localScale;
		if (coin_num > 99999)
		{
			this._windowText.text = "99999";
		}
		else
		{
			this._windowText.text = coin_num.ToString();
		}
	}

	public void HideInfoButton(bool hide)
	{
		this._btnInfo.SetActive(!hide);
	}

	private void OnTapInfo()
	{
		if (this._isInfoOpen)
		{
			return;
		}
		if (this._prizeButtonEff.activeSelf)
		{
			this._prizeButtonEff.SetActive(false);
		}
		if (this._texManager == null)
		{
			// The texture manager is found by object name on the first tap and reused afterwards.
			GameObject texManagerObj = GameObject.Find("MapTextureManager");
			this._texManager = texManagerObj.GetComponent<MapTextureManager>();
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._isInfoOpen = true;
		this.CreateRewardDialog();
	}

	private void CreateRewardDialog()
	{
		if (this._nullRewardDialog == null)
		{
			this._nullRewardDialog = GameObject.Find("Null_RewardInfo");
		}
		GameObject rewardDialogObj = NGUITools.AddChild(this._nullRewardDialog, Resources.Load("2D/Prefab/NetEvent/Panel_RewardInfo") as GameObject);
		this._rewardDialog = rewardDialogObj.GetComponent<PanelCasinoReward>();
		this._rewardDialog.Initialize(this._texManager, base.gameObject, this._selectedQuest);
		this._rewardDialog.BringIn();
	}

	private void OnClickPartyCancel()
	{
		if (this._rewardDialog != null)
		{
			this._rewardDialog.Dismiss();
			this._rewardDialog = null;
		}
		this._isInfoOpen = false;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
	}
}
