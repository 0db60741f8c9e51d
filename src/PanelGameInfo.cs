using UnityEngine;

/// <summary>
/// Player status bar of the map: name, rank, AP with its refill time, spirit stones and the
/// present count. SeqMap refreshes it every frame and may show a lower AP while it animates a
/// quest's cost.
/// </summary>
public class PanelGameInfo : MonoBehaviour
{
	public GameObject _nullInfo;		// ステータス表示全体
	public GameObject _nullPresent;		// プレゼント表示
	public UILabel _playerName;
	public UILabel _playerLv;
	public UILabel _stamina;
	public UILabel _staminaTime;
	public UIFilledSprite _staminaGage;
	public UILabel _stoneNum;
	public UILabel _moneyNum;
	public GameObject _presentIcon;
	public UILabel _presentNum;

	public void UpdatePlayerInfo()
	{
		PlayerInfo player = DataManager.user.player;
		_playerName.text = player.name;
		_playerLv.text = player.lv.ToString();
		_stoneNum.text = player.soulStone.ToString();
		_moneyNum.text = player.money.ToString();
		UpdateMapDispStatus(-1);
	}

	/// <summary>
	/// staminaDisp of zero or more is shown instead of the real AP (the cost animation); -1 shows the
	/// real value.
	/// </summary>
	public void UpdateMapDispStatus(int staminaDisp)
	{
		PlayerInfo player = DataManager.user.player;
		int stamina = (staminaDisp >= 0) ? staminaDisp : player.staminaNow;
		_stamina.text = stamina + "/" + player.staminaMax;
		if (player.staminaMax > 0) {
			_staminaGage.fillAmount = Mathf.Clamp01((float)stamina / player.staminaMax);
		}
		// Time until the next AP point, e.g. 650 s left at 300 s a point shows 0:50.
		int fillTime = player.staminaFillTime;
		if (fillTime > 0 && DataManager.config.stamina_recover > 0) {
			int next = fillTime % DataManager.config.stamina_recover;
			if (next == 0) {
				next = DataManager.config.stamina_recover;
			}
			_staminaTime.text = string.Format("{0}:{1:D2}", next / 60, next % 60);
		}
		else {
			_staminaTime.text = string.Empty;
		}
		_stoneNum.text = player.soulStone.ToString();
		_presentNum.text = player.presentCnt.ToString();
		_presentNum.cachedGameObject.SetActive(player.presentCnt > 0);
	}

	public void SetActive(bool active)
	{
		_nullInfo.SetActive(active);
		_nullPresent.SetActive(active);
	}

	/// <summary>Shows the status alone, without the present box, e.g. while AP is spent.</summary>
	public void ShowInfoPanelOnly()
	{
		_nullInfo.SetActive(true);
		_nullPresent.SetActive(false);
	}

	public GameObject GetPresentIcon()
	{
		return _presentIcon;
	}
}
