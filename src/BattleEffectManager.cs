using UnityEngine;

/// <summary>
/// Places the battle's particle effects (prefabs under Resources/Effect/).
/// </summary>
public class BattleEffectManager : MonoBehaviour
{
	static private BattleEffectManager _instance = null;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if( _instance == this )
			_instance = null;
	}

	static public BattleEffectManager Get()
	{
		return _instance;
	}

	/// <summary>
	/// Puts the effect at pos with the given scale and returns it; with attach the effect is
	/// parented to this manager, else it stands alone in the scene.
	/// </summary>
	public Transform SetParticleSystem( bool attach, string path, Vector3 pos, Vector3 scale )
	{
		GameObject prefab = Resources.Load( "Effect/" + path ) as GameObject;
		GameObject obj = ( prefab != null ) ? (GameObject)Instantiate( prefab ) : new GameObject( path );
		Transform t = obj.transform;
		if( attach )
			t.parent = transform;
		t.position = pos;
		t.localScale = scale;
		return t;
	}
}
