using UnityEngine;

/// <summary>
/// The rename button put on the party drum; SeqParty points its message at itself.
/// </summary>
public class PanelButtonRename : MonoBehaviour
{
	public GameObject _button;
}
