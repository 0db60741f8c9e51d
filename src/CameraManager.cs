using UnityEngine;

/// <summary>
/// The battle camera: where it looks, its default position (zoom resets return there), and the
/// world-to-GUI projection used to place icons over fighters.
/// </summary>
public class CameraManager : MonoBehaviour
{
	/// <summary>
	/// Pitch of the basic battle camera; fighters' bodies are tilted by it to face the camera.
	/// </summary>
	private const float BASIC_PITCH = 30.0f;

	static private CameraManager _instance = null;

	private Transform _myTransform;
	private Vector3 _lookCenter;
	private Vector3 _defaultPosition;
	private Quaternion _defaultRotation;

	public Transform cachedTransform { get { return _myTransform; } }

	void Awake()
	{
		_instance = this;
		_myTransform = transform;
		_defaultPosition = _myTransform.position;
		_defaultRotation = _myTransform.rotation;
	}

	void OnDestroy()
	{
		if( _instance == this )
			_instance = null;
	}

	static public CameraManager Get()
	{
		return _instance;
	}

	static public Quaternion getForwardRotationFromBasicCamera()
	{
		return Quaternion.Euler( BASIC_PITCH, 0.0f, 0.0f );
	}

	public void lookCenter( Vector3 center )
	{
		_lookCenter = center;
	}

	/// <summary>
	/// Takes the current placement as the one zoom resets return to.
	/// </summary>
	public void resetDefaultPosition()
	{
		_defaultPosition = _myTransform.position;
		_defaultRotation = _myTransform.rotation;
	}

	public void ResetZoom()
	{
		_myTransform.position = _defaultPosition;
		_myTransform.rotation = _defaultRotation;
	}

	/// <summary>
	/// Screen position of a world point, through this object's camera when it has one.
	/// </summary>
	public Vector3 GetPositionWorldToGui( Vector3 pos )
	{
		Camera cam = GetComponent<Camera>();
		return ( cam != null ) ? cam.WorldToScreenPoint( pos ) : pos;
	}
}
