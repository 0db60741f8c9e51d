/*
 * Queues card texture loads from three bundle paths through AssetBundleManager and keeps two name
 * lists: every name requested since the last unload, and the names not yet fetched. GetTexture
 * answers only for names that have been requested, and drops a name from the pending list once the
 * bundle manager returns its texture. UnloadResouces releases all bundles and clears both lists.
 * It does this when forced, or when too many names are held and none are pending, but never while
 * the bundle manager still has loads queued. Placeholder textures come from Resources instead, are
 * loaded on first use and kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardResourceManager : MonoBehaviour
{
	/// <summary>
	/// Every name passed to a Load method since the last unload. A name requested twice appears
	/// twice.
	/// </summary>
	private List<string>		_textureList;
	/// <summary>
	/// Names requested but not yet returned non-null by GetTexture. While this holds anything, only
	/// a forced unload releases bundles.
	/// </summary>
	private List<string>		_requests;

	/// <summary>
	/// Placeholder textures, null until their getter first runs.
	/// </summary>
	private Texture2D			_dummyTanzTex;
	private Texture2D			_dummyIconTex;
	private Texture2D			_emptyIconTex;


	//==================================================
	private void Awake()
	{
		_textureList	= new List<string>();
		_requests		= new List<string>();

		_dummyTanzTex	= null;
		_dummyIconTex	= null;
		_emptyIconTex	= null;
	}

	//==================================================
	//==================================================
	public string LoadTanzakuTexture(string texName)
	{
		// The name itself is returned as the handle for GetTexture.
		const string BUNDLE_PATH = "Bundle/Card_Long";
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), BUNDLE_PATH, texName);

		_textureList.Add(texName);
		_requests.Add(texName);

		return texName;
	}

	//==================================================
	public string LoadCardTexture(string texName)
	{
		const string BUNDLE_PATH = "Bundle/Card_OrgSize";
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), BUNDLE_PATH, texName);

		_textureList.Add(texName);
		_requests.Add(texName);

		return texName;
	}

	//==================================================
	public string LoadIconTexture(string texName)
	{
		const string BUNDLE_PATH = "Bundle/Card_Icon";
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), BUNDLE_PATH, texName);

		_textureList.Add(texName);
		_requests.Add(texName);

		return texName;
	}

	//==================================================
	public bool IsExist(string texName)
	{
		return _textureList.Contains(texName);
	}

	//==================================================
	//==================================================
	public Texture2D GetTexture(string texName)
	{
		// Names not requested since the last unload give null without asking the bundle manager.
		if(IsExist(texName) == false) {
			return null;
		}

		Texture2D texture = AssetBundleManager.Get().GetObject(typeof(Texture2D), texName, null) as Texture2D;
		// List.Remove drops one occurrence only, so a name requested twice stays pending until a
		// second successful fetch. A null texture leaves it pending.
		if(texture != null) {
			_requests.Remove(texName);
		}

		return texture;
	}

	//==================================================
	public Texture2D GetDummyTanzTex()
	{
		if(_dummyTanzTex == null) {
			// Loaded once, then reused while the cached reference stays non-null.
			_dummyTanzTex = Resources.Load("2D/Texture/Common/cha_2d_tanz_Blank") as Texture2D;
		}

		return _dummyTanzTex;
	}

	//==================================================
	public Texture2D GetDummyIconTex()
	{
		if(_dummyIconTex == null) {
			_dummyIconTex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}

		return _dummyIconTex;
	}

	public Texture2D GetEmptyIconTex()
	{
		if(_emptyIconTex == null) {
			_emptyIconTex = Resources.Load("2D/Texture/Card/cha_2d_icon_empty") as Texture2D;
		}
				
		return _emptyIconTex;
	}

	//==================================================
	//==================================================
	public void UnloadResouces(int maxCount, bool force)
	{
		//ロード中ならアンロードしない.
		if(AssetBundleManager.Get().GetLoadRequestNum() > 0) {
			return;
		}

		// With maxCount 30, 31 held names and nothing pending, all bundles are released; with 30
		// names, nothing happens unless force is true.
		if(force == true || (_textureList.Count > maxCount && _requests.Count == 0)) {
			AssetBundleManager.Get().ReleaseAll(false);
			_textureList.Clear();
			_requests.Clear();
		}
	}
}
