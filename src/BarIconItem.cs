/*
 * Shows one gacha icon in a grid. Initialize picks the icon's sprite from the place's gacha
 * number, decides once whether that gacha is open, and positions the icon. A click on an open icon
 * is passed to the parent object as a SelectBar message carrying this item, and the getters let
 * the parent match the item to an area and a place.
 */
using UnityEngine;

public class BarIconItem : MonoBehaviour {
    public UIButton _btnIcon;

    private Transform _myTrans;

    private UISprite _spriteIcon;
    private daPlaceInfo _placeInfo;

    private bool _isGachaOpen;

    private GameObject _parentObj;

    private void Awake() {
        _myTrans = transform;
        GameObject btnIconGo = _btnIcon.tweenTarget;
        _spriteIcon = btnIconGo.GetComponent<UISprite>();

        _placeInfo = null;
        _isGachaOpen = false;
    }

    private void Update() {		
	}

    public void Initialize(daPlaceInfo placeInfo, GameObject parent, Vector3 pos) {
        _placeInfo = placeInfo;
        _parentObj = parent;
        _isGachaOpen = false;

        // The gacha number is padded to three digits, so gacha 7 asks for GachaTown_007; a name
        // missing from the atlas falls back to GachaTown_000.
        string iconStr = "GachaTown_" + _placeInfo.gacha.ToString("d3");
        if (_spriteIcon.atlas.GetSprite(iconStr) == null) {
            iconStr = "GachaTown_000";
        }

        _spriteIcon.spriteName = iconStr;
        _spriteIcon.MakePixelPerfect();

        daAreaInfo areaInfo = DataManager.map.getAreaInfo(_placeInfo.areaId);
        // The gacha is open only if the area exists, is enabled and is not capped, and the place
        // is also enabled; a closed icon is tinted gray.
        if (areaInfo != null && areaInfo.enable && !areaInfo.isCapped && _placeInfo.enable) {
            _isGachaOpen = true;
        }

        if (!_isGachaOpen) {
            _spriteIcon.color = Color.gray;
        }

        _myTrans.localPosition = pos;        
    }

    public void SetEnable(bool enable) {
        _btnIcon.isEnabled = enable;
        _btnIcon.UpdateColor(enable, true);
    }

    public Vector3 GetIconPositionLocal() {
        return _myTrans.localPosition;
    }

    public bool IsGachaOpen() {
        return _isGachaOpen;
    }

    public int GetAreaID() {
        return _placeInfo.areaId;
    }

    public int GetPlaceID() {
        return _placeInfo.placeId;
    }

    public int GetGachaID() {
        return _placeInfo.gacha;
    }    

    private void OnClickBar() {
        if (!_isGachaOpen) {
            return;
        }
        _parentObj.SendMessage("SelectBar", this, SendMessageOptions.DontRequireReceiver);
    }
}
