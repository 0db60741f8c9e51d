/*
 * Draws a route between two map places as a base sprite under a filled gauge, whose fill amount is
 * the closed share of the route (1 is fully closed). Initialize stretches every child to the route
 * length and resets the gauge. SetOpenPathRatio turns an open ratio into a fill amount, either at
 * once or by letting Update shrink the fill at a fixed speed. Ratios strictly between 0 and 1 are
 * mapped into the span left after a margin at each end, and GetPositionOnPath uses the same
 * mapping.
 */
using UnityEngine;

public class MapPath : MonoBehaviour {
	[SerializeField]
	public UIFilledSprite _pathGage = null;
	[SerializeField]
	public UISprite _pathBase = null;

	private daRouteInfo _routeInfo = null;
	private Vector3 _fromPos;
	private Vector3 _toPos;
	/// <summary>
	/// Route length in local units; it is used as the children's x scale and to convert between
	/// length and fill amount.
	/// </summary>
	private float _dist;
	private float _openRatio = 0.0f;
	/// <summary>
	/// Target fill amount that the animation in Update stops at.
	/// </summary>
	private float _curRatio;
	private bool _isAnimating = false;

	private readonly Color _openColor = new Color(0.9f, 0.8f, 0.0f, 1.0f);
	private readonly float _margin = 50.0f;
	/// <summary>
	/// Length per second by which the gauge shrinks while animating.
	/// </summary>
	private readonly float _animSpeed = 175.0f;
	
	private GameObject _myGameObject = null;
	private Transform _myTranform = null;

	public GameObject cachedGameObject {
		get {
			return _myGameObject;
		}
	}

	public Transform cachedTransform {
		get {
			return _myTranform;
		}
	}

	void Awake()
	{
		_myGameObject = gameObject;
		_myTranform = transform;
		_openRatio = 0.0f;
		_curRatio = -1.0f;
		_isAnimating = false;
	}

	public bool isMatch(int from, int to)
	{
		return (from == _routeInfo.from && to == _routeInfo.to);
	}
	
	void Update()
	{
		if (_isAnimating) {
			// Fill is turned into a length, reduced by speed times frame time, and turned back.
			// E.g. dist 350, fill 1 and 0.02 s give 346.5 / 350 = 0.99.
			float work = _pathGage.fillAmount * _dist;
			work -= _animSpeed * Time.deltaTime;
			work /= _dist;
			if (work <= _curRatio) {
				// 移動終了
				_pathGage.fillAmount = _curRatio;
				_isAnimating = false;
				// Once the gauge is empty the route is fully open, so the base takes the open
				// colour.
				if (_curRatio <= 0.0f) {
					_pathBase.color = _openColor;
				}
			} else {
				// 移動中
				_pathGage.fillAmount = work;
			}
		}
	}
	
	/// <summary>
	/// Every child, including the gauge and base, gets x scale equal to dist, so dist is a length
	/// in the children's units.
	/// </summary>
	public void Initialize (daRouteInfo route, Vector3 fromPos, Vector3 toPos, float dist)
	{
		// パスの長さを調整する
		{
			// 子供ＵＩを全部調整する
			int count = cachedTransform.childCount;
			for (int i = 0; i < count; i++) {
				var work = cachedTransform.GetChild(i);
				Vector3 scale = work.localScale;
				scale.x = dist;
				work.localScale = scale;
			}
		}
		
		_routeInfo = route;
		_fromPos = fromPos;
		_toPos = toPos;
		_dist = dist;

		_pathGage.fillAmount = 1.0f;
		_curRatio = 1.0f;
		_isAnimating = false;
	}
	
	public void SetOpenPathRatio(float ratio)
	{
		SetOpenPathRatio(ratio, true);
	}

	public void SetOpenPathRatio(float ratio, bool animate)
	{
		_openRatio = ratio;

		// E.g. dist 400 and ratio 0.25: (400 - 100) * 0.25 = 75, plus 50 is 125, over 400 is
		// 0.3125, so fill becomes 0.6875. Ratios 0 and 1 pass through unmapped.
		float changeVal = ratio;
		if (ratio > 0.0f && ratio < 1.0f) {
			changeVal = (_dist - _margin * 2) * ratio;
			changeVal = (changeVal + _margin) / _dist;
		}

		changeVal = 1.0f - changeVal;
		if (animate) {
			// The animation only shrinks the gauge; a target equal to or above the current fill is
			// set directly.
			float work = _pathGage.fillAmount - changeVal;
			if (work <= 0.0f) {
				_pathGage.fillAmount = changeVal;
			} else {
				_isAnimating = true;
			}
		} else {
			_pathGage.fillAmount = changeVal; 
		}
		_curRatio = changeVal;

		// A ratio of 0 hides the base. A full ratio with no animation running shows the base in
		// the open colour and hides the gauge.
		if (ratio < 1.0f || _isAnimating) {
			if (ratio > 0.0f) {
				_pathBase.cachedGameObject.SetActive(true);
				_pathBase.color = Color.white;
			} else {
				_pathBase.cachedGameObject.SetActive(false);
			}
		} else {
			// 100%時はゲージ隠し
			_pathBase.cachedGameObject.SetActive(true);
			_pathBase.color = _openColor;
			_pathGage.cachedGameObject.SetActive(false);
		}
	}
	
	public float GetOpenPathRatio()
	{
		return _openRatio;
	}
	
	/// <summary>
	/// Ratio 0 or below returns the start and 1 or above returns the end. Ratios between are mapped
	/// with the same margins as SetOpenPathRatio, and z is forced to 0.
	/// </summary>
	public Vector3 GetPositionOnPath(float ratio)
	{
		Vector3 pos;
		if (ratio <= 0.0f) {
			// 始点座標
			pos = _fromPos;
		} else if (ratio >= 1.0f) {
			// 終点座標
			pos = _toPos;
		} else {
			// 始点座標が0％、終点座標が100％と考え、それに対しての比を求める
			float length = (_dist - _margin * 2) * ratio;
			ratio = (length + _margin) / _dist;
			pos = (_toPos - _fromPos) * ratio;
			pos += _fromPos;
			pos.z = 0.0f;
		}
		return pos;
	}

	/// <summary>
	/// Follows the live gauge edge, including mid-animation, and uses the fill directly with no
	/// margin mapping.
	/// </summary>
	public Vector3 GetCurrentEdgePos()
	{
		float ratio = 1.0f - _pathGage.fillAmount;
		Vector3 pos;
		if (ratio <= 0.0f) {
			// 始点座標
			pos = _fromPos;
		} else if (ratio >= 1.0f) {
			// 終点座標
			pos = _toPos;
		} else {
			pos = (_toPos - _fromPos) * ratio;
			pos += _fromPos;
			pos.z = 0.0f;
		}
		return pos;
	}

	public void SetOpenEffect()
	{
		SoundManager.GetSePlayer().PlaySE("SE_ROUTE_OPEN");
		GameObject temp = Resources.Load("2D/Prefab/Map/MapPath_effect") as GameObject;
		GameObject obj = NGUITools.AddChild(cachedGameObject, temp);
		{	// 長さを調整
			Transform work = obj.transform.Find("Null_Base/Base");
			Vector3 scale = work.localScale;
			scale.x = _dist;
			work.localScale = scale;
		}
		// The effect is destroyed after its clip's length, so the prefab root needs an animation
		// with a clip.
		Destroy(obj, obj.animation.clip.length);
	}

	public bool IsAnimating()
	{
		return _isAnimating;
	}
	
	public daRouteInfo GetRouteInfo()
	{
		return _routeInfo;
	}

	public int GetFromID()
	{
		return _routeInfo.from;
	}
	
	public int GetToID()
	{
		return _routeInfo.to;
	}
	
	public Vector3 GetFromPos()
	{
		return _fromPos;	
	}

	public Vector3 GetToPos()
	{
		return _toPos;	
	}

	public float GetDistance()
	{
		return _dist;
	}
}
