// Stands in for the NGUI library: a sprite keeping its atlas and sprite name.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	/// <summary>A sprite with no atlas set uses the blank atlas, which holds no sprites.</summary>
	public UIAtlas atlas { get { if (mAtlas == null) mAtlas = UIAtlas.blank; return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}
