using UnityEngine;

/// <summary>
/// The compose base's equipped weapon: which slot, its name, rank and kind.
/// </summary>
public class EquipWeaponInfoController : MonoBehaviour
{
	public UILabel _txtSlot;
	public UILabel _txtName;
	public UILabel _txtRank;

	public void InitEquipWeaponInfo(int weaponId, int currentWeapon) {
		weaponParameter weapon = DataManager.weapon.get(weaponId);
		_txtSlot.text = "第" + (currentWeapon + 1) + "武器";
		if (weapon == null) {
			_txtName.text = string.Empty;
			_txtRank.text = string.Empty;
			return;
		}
		_txtName.text = weapon.name;
		_txtRank.text = "Rank " + CharaInfo._rankColor[weapon.rank] + CharaInfo._weaponRankName[weapon.rank] + "[-] " + CharaInfo._weaponTypeName[(int)weapon.type];
	}
}
