using UnityEngine;

/// <summary>
/// The tint of a character body (dimmed while another fighter's skill plays) and its size.
/// </summary>
public class CharaMaterial : MonoBehaviour
{
	private eCharaType _type;
	private Color _baseColor = Color.white;

	public void InitDirection( eCharaType type )
	{
		_type = type;
	}

	/// <summary>
	/// Radius of the body in world units: a unit model scaled by the body's height.
	/// </summary>
	public float GetBoundsRadius()
	{
		return transform.localScale.y;
	}

	public void SetBaseColor( Color col )
	{
		_baseColor = col;
		Renderer[] rends = GetComponentsInChildren<Renderer>();
		foreach( Renderer rend in rends )
		{
			if( rend.material != null )
				rend.material.color = col;
		}
	}
}
