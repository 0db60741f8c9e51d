// Stands in for the NGUI library: a widget showing a texture through its own material.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Material mMat;

	/// <summary>Made on first use with NGUI's usual shader, as NGUI does for a texture set from code.</summary>
	public Material material
	{
		get { if (mMat == null) mMat = new Material(Shader.Find("Unlit/Transparent Colored")); return mMat; }
		set { mMat = value; }
	}
	public Shader shader { get { return material.shader; } set { material.shader = value; } }
	public Texture mainTexture { get { return material.mainTexture; } set { material.mainTexture = value; } }
}
