// Stands in for the NGUI library: a sprite atlas; only the names of its sprites are kept.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite (string name)
	{
		foreach (Sprite s in spriteList) if (s.name == name) return s;
		return null;
	}

	static UIAtlas mBlank;

	/// <summary>The atlas of sprites whose art was never set: it holds no sprites.</summary>
	internal static UIAtlas blank { get { if (mBlank == null) mBlank = NGUITools.MakeBlank<UIAtlas>("Blank Atlas"); return mBlank; } }
}
