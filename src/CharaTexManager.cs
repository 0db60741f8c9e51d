using UnityEngine;

/// <summary>
/// The 2D pictures of the battle's characters: face (bust-up), whole body and list icon.
/// </summary>
public class CharaTexManager : MonoBehaviour
{
	public Texture2D GetFaceTexture( int cid )
	{
		return GetTexture( "Bundle/Trimmed_BustUp", string.Format( "cha_2d_face_{0:D5}", cid ) );
	}

	public Texture2D GetBodyTexture( int cid )
	{
		return GetTexture( "Bundle/Trimmed_Whole", string.Format( "cha_2d_whole_{0:D5}", cid ) );
	}

	public Texture2D GetIconTexture( int cid )
	{
		return GetTexture( "Bundle/Card_Icon", string.Format( "cha_2d_icon_{0:D5}", cid ) );
	}

	/// <summary>
	/// From the downloaded bundles, else the picture shipped under Resources.
	/// </summary>
	private Texture2D GetTexture( string path, string file )
	{
		Texture2D tex = AssetBundleManager.Get().GetObject( typeof(Texture2D), file, path ) as Texture2D;
		if( tex == null )
			tex = Resources.Load( path + "/" + file, typeof(Texture2D) ) as Texture2D;
		return tex;
	}
}
