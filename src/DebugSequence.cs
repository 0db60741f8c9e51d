/*
 * Runs a debug battle-background scene. Awake hides the GUI and boss objects and fills two-slot
 * front and back texture arrays. Slot 0 holds the textures already on the renderers, and slot 1
 * holds textures loaded from Resources. SwitchBG alternates slots together with the matching cloud
 * colour, while SwitchGUI and FakeBoss toggle their objects. OnDestroy drops the texture
 * references before unloading unused assets.
 */
using System;
using UnityEngine;

public class DebugSequence : MonoBehaviour
{
	public GameObject _objGUI;
	public GameObject _bgFront;
	public GameObject _bgBack;
	public GameObject _bgCloud;
	public GameObject _fakeBoss;
	
	// 背景テクスチャの配列
	private Texture[] _bgTexBack;
	private Texture[] _bgTexFront;
	
	// 雲の色
	private readonly Color[] _cloudCol = 
	{new Color(0.984f, 0.690f, 0.690f, 1.0f), new Color(0.678f, 0.592f, 0.925f, 1.0f)};
	
	// 現在の背景　0:夕方　1:夜明
	private int _bg;


	private void Awake()
	{
		// 最初はGUI非表示
		_objGUI.SetActive(false);
		// ボス用モンスターも非表示
		_fakeBoss.SetActive(false);
		// 背景は夕方から開始
		_bg = 0;		
		
		// 背景配列をセット
		_bgTexFront = new Texture[2];
		_bgTexBack = new Texture[2];
					
		// 夕方は最初にセットされている背景をセット
		_bgTexFront[0] = _bgFront.renderer.material.mainTexture;
		_bgTexBack[0] = _bgBack.renderer.material.mainTexture;
		
		// 夜明の背景をロード
		string path = string.Format("Environment/Texture/bg_battle_test{0:D2}_front", 2);
		// With argument 2, the format yields paths ending in bg_battle_test02_front and
		// bg_battle_test02_mid.
		string path_back = string.Format("Environment/Texture/bg_battle_test{0:D2}_mid", 2);
		_bgTexFront[1] = Resources.Load(path, typeof(Texture)) as Texture;
		_bgTexBack[1] = Resources.Load(path_back, typeof(Texture)) as Texture;
	}
	
	
	void Update ()
	{
				
	}
	
	
	// 破棄時
	private void OnDestroy()
	{
		for (int i = 0; i < 2; ++i)
		{
			_bgTexBack[i] = null;
			_bgTexFront[i] = null;
		}
		_bgTexBack = null;
		_bgTexFront = null;
		
		// Unloading frees only assets that nothing references any more, which is why the arrays
		// are nulled first.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	private void ReturnToMap()
	{
		// マップに戻る
		SequenceManager.ChangeSequence("Map");
	}
	
	// ボタンが押された時に呼ばれる(背景切り替え)
	private void SwitchBG()
	{
		// 背景切り替え
		_bg++;
		// Cycles 0, 1, 0, and so on. A null slot texture leaves the current one in place, but the
		// cloud colour still changes.
		_bg %= 2;
		
		// 背景にテクスチャセット
		if (_bgTexFront[_bg] != null)
		{
			_bgFront.renderer.material.mainTexture = _bgTexFront[_bg];
		}
		if (_bgTexBack[_bg] != null)
		{
			_bgBack.renderer.material.mainTexture = _bgTexBack[_bg];
		}
		
		// 雲の色も切り替え
		_bgCloud.renderer.material.color = _cloudCol[_bg];
	}	
	
	// ボタンが押された時に呼ばれる(GUI表示/非表示)
	private void SwitchGUI()
	{
		bool act = _objGUI.activeInHierarchy;
		_objGUI.SetActive(!act);
	}
	
	// FakeBossキャラ表示切り替え
	private void FakeBoss()
	{
		bool vibe = _fakeBoss.activeInHierarchy;
		_fakeBoss.SetActive(!vibe);
	}
}
