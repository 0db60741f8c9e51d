using UnityEngine;

/// <summary>
/// One mana gem on the mana gauge.
/// </summary>
public class ManaIcon : MonoBehaviour
{
	/// <summary>
	/// ELEMENT_TYPE counts 0,1,2..., ELEMENT_TYPE_FLAG is the matching bit (BLUE 1, GREEN 2...).
	/// </summary>
	public static ELEMENT_TYPE_FLAG transELEMENT_TYPE_FLAG( ELEMENT_TYPE type )
	{
		return (ELEMENT_TYPE_FLAG)( 1 << (int)type );
	}
}
