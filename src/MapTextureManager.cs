using UnityEngine;
using System.Collections.Generic;

// マップで使うカードアイコンの管理 (the "MapTextureManager" object of the map): requests the icons
// of the cards a panel shows from the asset bundles and hands them out once loaded.
public class MapTextureManager : MonoBehaviour
{
	private const string ICON_PATH		= "Bundle/Card_Icon";
	private const string LONG_ICON_PATH	= "Bundle/Card_Long";

	private Texture2D		_dummyIconTex = null;
	private Texture2D		_emptyIconTex = null;

	public string GetIconTexName(int cid)
	{
		return string.Format("cha_2d_icon_{0:D5}", cid);
	}

	private string GetLongIconTexName(int cid)
	{
		return string.Format("cha_2d_tanz_{0:D5}", cid);
	}

	public void CreateIconTextures(List<int> cardIds)
	{
		foreach (int cid in cardIds) {
			Request(ICON_PATH, GetIconTexName(cid));
		}
	}

	public void CreateLongIconTextures(List<int> cardIds)
	{
		foreach (int cid in cardIds) {
			Request(LONG_ICON_PATH, GetLongIconTexName(cid));
		}
	}

	private void Request(string path, string texName)
	{
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), path, texName);
	}

	// 読み込み済みならテクスチャ、まだならnull
	public Texture2D GetIconTexture(string texName)
	{
		return AssetBundleManager.Get().GetObject(typeof(Texture2D), texName, null) as Texture2D;
	}

	// 選択中クエストのアイコン: none is chosen through this manager, so the blank icon
	public Texture2D GetSelectedQuestIcon()
	{
		return GetDummyIconTex();
	}

	public Texture2D GetDummyIconTex()
	{
		if (_dummyIconTex == null) {
			_dummyIconTex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}
		return _dummyIconTex;
	}

	public Texture2D GetEmptyIconTex()
	{
		if (_emptyIconTex == null) {
			_emptyIconTex = Resources.Load("2D/Texture/Card/cha_2d_icon_empty") as Texture2D;
		}
		return _emptyIconTex;
	}

	// 読み込んだテクスチャを解放
	public void UnloadResources()
	{
		AssetBundleManager.Get().ReleaseAll(false);
	}
}
