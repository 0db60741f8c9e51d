using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A character's level-up after a battle or a fusion: level, cap, attack and HP before and after, and
/// the quest it opened; done after DISP_TIME seconds or a tap. The weapon effects keep it only for the
/// character's picture (HideInfoPanel, SetCharaTex).
/// </summary>
public class PanelLvUpChara : MonoBehaviour
{
	private const float DISP_TIME = 2.0f;

	// クエストで新たに使えるようになったキャラ(マップに出るとき消す)
	public static List<CharaResultInfo> _newQuestCharaList = new List<CharaResultInfo>();

	public GameObject	_nullInfo;
	public UITexture	_charaTex;
	public UILabel		_txtName;
	public UILabel		_txtLv;
	public UILabel		_txtAtk;
	public UILabel		_txtHp;
	public UILabel		_txtNewQuest;

	private float _counter = 0f;

	public void SetLevelUpInfo(CharaResultInfo info) {
		_nullInfo.SetActive(true);
		charaParameter chara = DataManager.chara.get(info.charaID);
		_txtName.text = (chara == null) ? string.Empty : chara.name;
		_txtLv.text = "Lv " + info.prev.lv + "/" + info.prev.maxlv + " > " + info.now.lv + "/" + info.now.maxlv;
		_txtAtk.text = "ATK " + info.prev.atk + " > " + info.now.atk;
		_txtHp.text = "HP " + info.prev.hp + " > " + info.now.hp;
		_txtNewQuest.text = (info.newOpenedQuest == null) ? string.Empty : "新任务：" + info.newOpenedQuest.name;
		if (info.newOpenedQuest != null && !_newQuestCharaList.Contains(info)) {
			_newQuestCharaList.Add(info);
		}
		if (info.charaTex != null) {
			SetCharaTex(info.charaTex);
		}
		_counter = DISP_TIME;
	}

	public bool IsDone() {
		return _counter <= 0f;
	}

	public void HideInfoPanel() {
		_nullInfo.SetActive(false);
		_counter = 0f;
	}

	public void SetCharaTex(Texture tex) {
		_charaTex.mainTexture = tex;
	}

	void OnClick() {
		_counter = 0f;
	}

	void Update() {
		if (_counter > 0f) {
			_counter -= Time.deltaTime;
		}
	}
}
