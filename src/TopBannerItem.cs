using UnityEngine;

/// <summary>
/// A picture banner on the home screen. The picture comes from the banner bundle; until it is
/// loaded the blank one given to Initialize is shown. A tap reports the banner to the home screen.
/// </summary>
public class TopBannerItem : MonoBehaviour
{
	public UITexture _bannerTex;

	private GameObject _parentObj;
	private BannerInfo _info;
	/// <summary>Picture still being loaded; null once it is shown.</summary>
	private string _texName;

	public void Initialize(GameObject parent, Texture2D dummyTex, BannerInfo info)
	{
		_parentObj = parent;
		_info = info;
		_bannerTex.mainTexture = dummyTex;
		_texName = null;
		if (info.name != null && info.name.Length > 0) {
			_texName = info.name;
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Banner", _texName);
		}
	}

	void Update()
	{
		if (_texName == null) {
			return;
		}
		Texture2D tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _texName, null) as Texture2D;
		if (tex != null) {
			_bannerTex.mainTexture = tex;
			_bannerTex.MarkAsChangedLite();
			_texName = null;
			// The picture's size may differ from the blank one, so the list is laid out again.
			_parentObj.SendMessage("ResetBannerPosition", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Tap()
	{
		_parentObj.SendMessage("SelectBanner", _info);
	}
}
