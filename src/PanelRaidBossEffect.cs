using UnityEngine;

/// <summary>
/// Appearance of a raid boss the player has met: shows the boss's name and level for a while, then
/// reports the end to the object and method given to Initialize.
/// </summary>
public class PanelRaidBossEffect : MonoBehaviour
{
	public UILabel _bossName;
	public UILabel _bossLv;

	private readonly float _effectTime = 2.0f;

	private GameObject _parentObj;
	private string _endFunc;
	private float _counter = -1.0f;

	public void Initialize(int bossId, int bossLv, GameObject parent, string endFunc)
	{
		_parentObj = parent;
		_endFunc = endFunc;
		RaidBossParam boss = DataManager.raid.findRaidInfo(bossId);
		_bossName.text = (boss != null && boss.boss_param != null) ? boss.boss_param.name : string.Empty;
		_bossLv.text = "Lv." + bossLv;
		gameObject.SetActive(false);
	}

	public void StartEffect()
	{
		gameObject.SetActive(true);
		_counter = _effectTime;
	}

	void Update()
	{
		if (_counter < 0.0f) {
			return;
		}
		_counter -= Time.deltaTime;
		if (_counter < 0.0f) {
			_parentObj.SendMessage(_endFunc);
		}
	}
}
