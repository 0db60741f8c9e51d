using UnityEngine;

/// <summary>
/// シーケンスメニュー
/// </summary>
public class DebugSceneMenu : MonoBehaviour
{
    /// <summary>
    /// 開始
    /// </summary>
	void Start()
    {
	}

	void Update ()
    {
	}

    /// <summary>
    /// Not a Unity message name, so this only runs if something calls it by name.
    /// </summary>
    void GUI()
    {
        // その他のGUIビュアーに変更
        SequenceManager.ChangeSequence("SampleGUIViewer");
    }
}
