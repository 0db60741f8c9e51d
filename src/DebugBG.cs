/*
 * At Awake, activates the debug background object only when _showDebugBG is set, and deactivates
 * it otherwise.
 */
using UnityEngine;

public class DebugBG : MonoBehaviour
{
    public GameObject _debugBG;  // 背景画像
    public bool _showDebugBG;    // デバッグメニュー表示するか

	void Awake()
	{
		if (_showDebugBG)
		{
			_debugBG.SetActive(true);
		}
		else
		{
			_debugBG.SetActive(false);
		}
	}
}
