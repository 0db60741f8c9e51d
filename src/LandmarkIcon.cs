/*
 * Shows one place marker on the map from a daPlaceInfo. Initialize sets dragging, the label, icon
 * sprite, quest counter and gacha bar, then lays out the child anchors around the icon size and
 * sets the open state. Taps play a sound and send SelectTown to the parent. A separate next-place
 * marker can be created under a given root and is removed by SetNextIcon(false) or DestroyIcon.
 */
using UnityEngine;

public class LandmarkIcon : MonoBehaviour {
	/// <summary>
	/// SetState changes colours only for Open and InfoOnly; other values are just recorded.
	/// </summary>
	public enum OpenState {
		Open = 0,
		InfoOnly,
		Closed,
		Max,
	}

	[SerializeField]
	public UISprite _sprite = null;
	[SerializeField]
	public UISprite _labelBase = null;
	[SerializeField]
	public UILabel _labelName = null;
	[SerializeField]
	public UILabel _questNum = null;
	[SerializeField]
	public GameObject _nullEventEffect = null;
	[SerializeField]
	public Transform _nullIcon = null;
	[SerializeField]
	public Transform _nullCounter = null;
	[SerializeField]
	public Transform _nullNext = null;
	[SerializeField]
	public Transform _nullBar = null;
	[SerializeField]
	public UIAtlas _iconAtlas1 = null;
	[SerializeField]
	public UIAtlas _iconAtlas2 = null;

	private GameObject _parentObj = null;
	private UIDragObject _dragObj = null;
	private daPlaceInfo _placeInfo = null;
	private OpenState _curState;
	private GameObject _nextIcon = null;
	/// <summary>
	/// Dark grey tint applied to the sprite in the InfoOnly state.
	/// </summary>
	private readonly Color _disabledColor = new Color(0.353f, 0.353f, 0.353f, 1.0f);

	void Awake()
	{
		// Initialize relies on this UIDragObject being on the sprite's object.
		_dragObj = _sprite.cachedGameObject.GetComponent<UIDragObject>();
		_nextIcon = null;
		_nullEventEffect.SetActive(false);
	}

	public void Initialize(GameObject parent, daPlaceInfo info,
							Transform dragTarget)
	{
		_parentObj = parent;
		_placeInfo = info;
		// In the tutorial the map cannot be dragged from an icon.
		if (SequenceManager.IsTutorial()) {
			_dragObj.enabled = false;
		} else {
			_dragObj.enabled = true;
			_dragObj.target = dragTarget;
		}
		SetLabel(info.name);
		SetLandmarkType(info.icon);
		SetQuestNum(info.notifications);
		if (info.gacha > 0) {
			_nullBar.gameObject.SetActive(true);
		} else {
			_nullBar.gameObject.SetActive(false);
		}

		// Must run after SetLandmarkType and the gacha bar toggle, because it reads the sprite's
		// scale and the bar's active state.
		AdjustPosition();

		OpenState state = OpenState.InfoOnly;
		if (info.enable) {
			state = OpenState.Open;
		}
		SetState(state);
	}

	public void DestroyIcon()
	{
		if (_nextIcon != null) {
			_nextIcon.SetActive(false);
			NGUITools.Destroy(_nextIcon);
			_nextIcon = null;
		}
		_parentObj = null;
		_placeInfo = null;
	}

	/// <summary>
	/// Type 0 hides the sprite, 1 to 17 use the first atlas, and higher types the second. The name
	/// is padded to two digits, e.g. type 5 gives "map_icon_05". MakePixelPerfect resizes the
	/// sprite, which AdjustPosition then measures.
	/// </summary>
	public void SetLandmarkType(int type)
	{
		if (type == 0) {
			_sprite.enabled = false;
		} else {
			_sprite.enabled = true;
			if (type > 17) {
				_sprite.atlas = _iconAtlas2;
			} else {
				_sprite.atlas = _iconAtlas1;
			}
			_sprite.spriteName = string.Format("map_icon_{0:D2}", type);
			_sprite.MakePixelPerfect();
		}
	}

	/// <summary>
	/// The background is 130 wide for up to four characters and grows by the label's x scale per
	/// extra character. E.g. a scale of 20 and 7 characters give 130 + 20 * 3 = 190.
	/// </summary>
	public void SetLabel(string txt)
	{
		_labelName.text = txt;

		// 文字数に応じて背景サイズを調整
		const float BASE_SIZE = 130.0f;
		float baseSize = BASE_SIZE;
		if (4 < txt.Length) {
			baseSize += _labelName.cachedTransform.localScale.x * (txt.Length - 4);
		}
		Vector3 bgScale = _labelBase.cachedTransform.localScale;
		bgScale.x = baseSize;
		_labelBase.cachedTransform.localScale = bgScale;
	}

	public void SetQuestNum(int num)
	{
		// Zero hides the whole counter by deactivating the label's parent.
		if (num == 0) {
			_questNum.cachedTransform.parent.gameObject.SetActive(false);
		} else {
			_questNum.cachedTransform.parent.gameObject.SetActive(true);
			_questNum.text = num.ToString();
		}
	}
	
	public void SetEventEffect()
	{
		_nullEventEffect.SetActive(true);
	}

	public void SetState(OpenState state)
	{
		switch (state) {
		case OpenState.Open:
			_sprite.color = Color.white;
			_labelBase.color = Color.white;
			break;
		case OpenState.InfoOnly:
			_sprite.color = _disabledColor;
			_labelBase.color = Color.gray;
			break;
		}
		_curState = state;
	}

	/// <summary>
	/// An existing marker is reused instead of created again, and it is moved to _nullNext every
	/// time. Naming it needs _placeInfo, so Initialize must come first.
	/// </summary>
	public void SetNextIcon(bool set, GameObject _rootObj)
	{
		if (set) {
			if (_nextIcon == null) {
				GameObject obj = Resources.Load("2D/Prefab/Map/Null_NextIcon") as GameObject;
				_nextIcon = NGUITools.AddChild(_rootObj, obj);
				_nextIcon.name = "NextIcon_" + _placeInfo.areaId + "_" + _placeInfo.placeId;
			} else {
				_nextIcon.SetActive(true);
			}
			_nextIcon.transform.position = _nullNext.position;
		} else {
			if (_nextIcon != null) {
				_nextIcon.SetActive(false);
				NGUITools.Destroy(_nextIcon);
				_nextIcon = null;
			}
		}
	}
	
	public OpenState GetState()
	{
		return _curState;
	}
	
	public int GetID()
	{
		return _placeInfo.placeId;
	}

	public daPlaceInfo GetPlaceInfo()
	{
		return _placeInfo;
	}

	/// <summary>
	/// True only while the next-place marker exists and is active.
	/// </summary>
	public bool IsNextMainPlace()
	{
		return (_nextIcon != null) && _nextIcon.gameObject.activeSelf;
	}
	
	/// <summary>
	/// The icon size is the sprite scale times _nullIcon's scale, and each anchor is offset from
	/// half of it. The icon sits near the top, the counter at top right, the gacha bar at top left
	/// when active, and the next marker 10 below the counter.
	/// </summary>
	void AdjustPosition()
	{
		Vector3 randPos;

		Vector3 scale = _nullIcon.localScale;
		float height = _sprite.cachedTransform.localScale.y * scale.y;
		float width = _sprite.cachedTransform.localScale.x * scale.x;

		float height2 = height / 2.0f;
		float width2 = width / 2.0f;
		
		randPos = _nullIcon.localPosition;
		randPos.y = height2 - 20.0f;	// 隠し設定
		_nullIcon.localPosition = randPos;

		randPos = _nullCounter.localPosition;
		randPos.x = width2 - 10.0f;		// 隠し設定
		randPos.y = height2 + 10.0f;	// 隠し設定
		_nullCounter.localPosition = randPos;
		
		if (_nullBar.gameObject.activeSelf) {
			randPos = _nullBar.localPosition;
			randPos.x = -width2 + 10.0f;	// 隠し設定
			randPos.y = height2 + 10.0f;	// 隠し設定
			_nullBar.localPosition = randPos;
		}

		randPos = _nullNext.localPosition;
		randPos.y = _nullCounter.localPosition.y - 10.0f;	// 隠し設定
		_nullNext.localPosition = randPos;
	}

	void Tap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// DontRequireReceiver keeps the send from raising an error if the parent has no SelectTown
		// handler.
		_parentObj.SendMessage("SelectTown", this, SendMessageOptions.DontRequireReceiver);
	}
}
