using UnityEngine;

/// <summary>
/// The battle settings dialog opened from the pause dialog's settings button (the pause dialog
/// removes that button, so it is never shown).
/// </summary>
public class BattleSettingDialog : MonoBehaviour
{
}
