/*
 * Builds one tappable area marker on a map: Initialize places it, then runs SetIcon, SetLabel,
 * SetQuestNum and SetCap in that order, since the later steps read the sprite scale SetIcon sets
 * and the _areaInfo Initialize stores. SetCap decides whether the area can be entered and records
 * _isOpen, which gates SetNextIcon and IsAreaOpen; a tap reports this object to the parent through
 * a SelectArea message.
 */
using UnityEngine;

public class AreaIcon : MonoBehaviour
{
	public UIButton _btnIcon;

	public UISprite _sprite;

	public UILabel _labelName;

	public UILabel _questNum;

	public Transform _nullName;

	public Transform _nullCounter;

	public Transform _nullNext;

	public UIAtlas _iconAtlas1;

	public UIAtlas _iconAtlas2;

	private readonly Color _disabledColor = new Color(0.35f, 0.35f, 0.35f, 1f);

	private readonly int _desolateLandAreaID = 951;

	private daAreaInfo _areaInfo;

	private GameObject _parentObj;

	private GameObject _nextIcon;

	private bool _isOpen;

	private void Awake()
	{
		this._nextIcon = null;
		this._areaInfo = null;
		this._isOpen = false;
	}

	public void Initialize(GameObject parent, daAreaInfo info)
	{
		this._parentObj = parent;
		this._areaInfo = info;
		Vector3 localPosition = base.transform.localPosition;
		localPosition.x = info.xpos;
		localPosition.y = info.ypos;
		base.transform.localPosition = localPosition;
		this.SetIcon(info.icon);
		this.SetLabel(info.name);
		this.SetQuestNum(info.icon, info.notifications);
		this.SetCap(info);
	}

	public void Destroy()
	{
		// Deactivating first hides the marker at once, since NGUITools.Destroy removes the object
		// only at the end of the frame.
		base.gameObject.SetActive(false);
		NGUITools.Destroy(base.gameObject);
	}

	private void Update()
	{
	}

	public void SetIcon(int type)
	{
		if (type == 0)
		{
			this._sprite.enabled = false;
			return;
		}
		this._sprite.enabled = true;
		// Types above 17 use the second atlas; type 5 becomes sprite map_icon_05 in the first
		// atlas.
		if (type > 17)
		{
			this._sprite.atlas = this._iconAtlas2;
		}
		else
		{
			this._sprite.atlas = this._iconAtlas1;
		}
		this._sprite.spriteName = string.Format("map_icon_{0:D2}", type);
		this._sprite.MakePixelPerfect();
		// MakePixelPerfect makes the scale equal the sprite's pixel size, and the collider takes
		// that size. The collider is 30 taller with its centre 15 lower, so its top edge stays put
		// and the hit area reaches 30 below the sprite (height 100 spans +50 down to -80).
		Transform cachedTransform = this._sprite.cachedTransform;
		BoxCollider boxCollider = (BoxCollider)this._btnIcon.gameObject.collider;
		Vector3 colliderSize = boxCollider.size;
		colliderSize.x = cachedTransform.localScale.x;
		colliderSize.y = cachedTransform.localScale.y + 30f;
		boxCollider.size = colliderSize;
		Vector3 colliderCenter = boxCollider.center;
		colliderCenter.x = 0f;
		colliderCenter.y = -15f;
		boxCollider.center = colliderCenter;
		if (this._areaInfo.areaId == this._desolateLandAreaID)
		{
			Vector3 localPosition = this._sprite.transform.localPosition;
			localPosition.y -= 36f;
			this._sprite.transform.localPosition = localPosition;
		}
	}

	public void SetLabel(string txt)
	{
		this._labelName.text = txt;
		Vector3 localPosition = this._nullName.localPosition;
		// Name anchor goes to the sprite's bottom edge, e.g. y = -50 for a 100-high sprite.
		localPosition.y = -1f * (this._sprite.cachedTransform.localScale.y / 2f);
		this._nullName.localPosition = localPosition;
	}

	public void SetQuestNum(int type, int num)
	{
		// A zero count hides the whole badge (the label's parent) rather than showing 0.
		if (num == 0)
		{
			this._questNum.cachedTransform.parent.gameObject.SetActive(false);
		}
		else
		{
			this._questNum.cachedTransform.parent.gameObject.SetActive(true);
			this._questNum.text = num.ToString();
		}
		Vector3 localPosition = this._nullCounter.localPosition;
		// Badge sits a quarter of the sprite height above centre, e.g. 25 for a 100-high sprite.
		localPosition.y = this._sprite.cachedTransform.localScale.y / 4f;
		if (this._areaInfo.areaId == this._desolateLandAreaID)
		{
			localPosition.x -= 10f;
			localPosition.y -= 35f;
		}
		this._nullCounter.localPosition = localPosition;
	}

	public void SetCap(daAreaInfo info)
	{
		bool canEnter = info.enable;
		bool isCapped = info.isCapped;
		Vector3 localScale = this._btnIcon.transform.localScale;
		Color iconColor = Color.white;
		// An unset (negative) or future open time makes a capped area unenterable. A rank above
		// the player's level keeps it enterable but dims it and adds a key icon showing that rank.
		if (canEnter && isCapped)
		{
			if (info.open < 0 || info.open > DataManager.getServerTime())
			{
				canEnter = false;
			}
			else if (info.rank > DataManager.user.player.lv)
			{
				iconColor = this._disabledColor;
				this.SetKeyIcon(info.rank);
			}
		}
		if (canEnter)
		{
			this._nullName.gameObject.SetActive(true);
			this._btnIcon.defaultColor = iconColor;
			if (info.areaId == this._desolateLandAreaID)
			{
				// This resize follows SetLabel and SetQuestNum, whose anchors were placed from the
				// earlier scale.
				this._sprite.transform.localScale = new Vector3(80f, 80f, 1f);
			}
		}
		else
		{
			this._nullName.gameObject.SetActive(false);
			localScale.x = 0.5f;
			localScale.y = 0.5f;
		}
		this._btnIcon.gameObject.collider.enabled = canEnter;
		this._btnIcon.UpdateColor(canEnter, true);
		this._btnIcon.transform.localScale = localScale;
		// Capped areas never count as open, even when enterable, so they get no next marker.
		this._isOpen = (canEnter && !isCapped);
	}

	public void SetNextIcon()
	{
		if (!this._isOpen)
		{
			return;
		}
		this._nextIcon = NGUITools.AddChild(this._nullNext.gameObject, Resources.Load("2D/Prefab/Map/Null_NextIcon") as GameObject);
		this._nextIcon.name = "NextIcon";
		Vector3 localPosition = this._nullNext.localPosition;
		// Anchor goes 70 below the sprite's top edge, e.g. -20 for a 100-high sprite.
		localPosition.y = this._sprite.cachedTransform.localScale.y / 2f - 70f;
		this._nullNext.localPosition = localPosition;
	}

	public bool IsAreaOpen()
	{
		return this._isOpen;
	}

	private void SetKeyIcon(int rank)
	{
		GameObject keyIcon = NGUITools.AddChild(this._btnIcon.gameObject, Resources.Load("2D/Prefab/Map/Null_CapIcon") as GameObject);
		// The first UILabel found, inactive ones included, takes the rank. The key icon sits 5
		// above the sprite's bottom edge, e.g. y = -45 for a sprite at 0 that is 100 high.
		UILabel[] labels = keyIcon.GetComponentsInChildren<UILabel>(true);
		labels[0].text = rank.ToString();
		Vector3 spritePosition = this._sprite.cachedTransform.localPosition;
		Vector3 keyPosition = keyIcon.transform.localPosition;
		keyPosition.x = spritePosition.x;
		keyPosition.y = spritePosition.y - this._sprite.cachedTransform.localScale.y / 2f + 5f;
		keyIcon.transform.localPosition = keyPosition;
	}

	private void Tap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// DontRequireReceiver lets the message go unanswered without an error.
		this._parentObj.SendMessage("SelectArea", base.gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
