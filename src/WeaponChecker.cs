/*
 * A weapon viewer screen. Start copies DataManager.weapon.evolve into a list and shows its first
 * entry. For the selected entry it fills the name, rank, three stat gauges and skill, then
 * requests the card texture and the weapon model and polls in a coroutine until AssetBundleManager
 * has no requests left before applying them. The arrow buttons and the input field change the
 * selection through CancelCurrentLoad, and Update reloads once the cancelled requests have
 * drained. Dragging on the model sets a spin that Update applies and slows down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponChecker : MonoBehaviour {
	//------------------------------------------------------
	//  Internal parameters
	//------------------------------------------------------
	public Camera _cam2d = null;
	
	// Weapon selector
	public UIInput _inputID = null;
	
	// Model
	public Transform _transModel = null;
	public Transform _nullModel = null;
	
	// Card graphic
	public UITexture _cardTex = null;
	
	// Parameter
	public UILabel _weaponName = null;
	public UILabel[] _paraVal;
	public UILabel _spSkill = null;
	public Transform[] _paraGage;
	
	/// <summary>
	/// Gauge x scale is stat × 12; e.g. attackMax 5 gives 60.
	/// </summary>
	private readonly float _gageSize = 12.0f;
	/// <summary>
	/// Indexed by weaponData.rank from 0 to 4; ranks 0 and 1 both show "C".
	/// </summary>
	private readonly string[] _rankTxt = { "C", "C", "B", "A", "S" };
	
	
	private int _curWeaponID = 0;
	/// <summary>
	/// Position in _allWeaponEvo; _curWeaponID holds that entry's evol_dst and is shown in
	/// _inputID.
	/// </summary>
	private int _curIndex = 0;
	private GameObject _modelObj = null;
	/// <summary>
	/// Name of the requested card texture, read back in SetWeaponResources once loading ends.
	/// </summary>
	private string _texName = string.Empty;
	private List<weaponEvolve> _allWeaponEvo;
	
	// Model rotation
	private bool _rotateModel = false;
	/// <summary>
	/// Spin applied per frame; _rotDirection gives its sign.
	/// </summary>
	private float _rotAngle = 0.0f;
	private int _rotDirection = 1;
	
	/// <summary>
	/// True from CancelCurrentLoad until no bundle requests remain.
	/// </summary>
	private bool _isCancelingLoad = false;
	
	/// <summary>
	/// Start
	/// </summary>
	void Start() {
		// Init
		_curWeaponID = 0;
		_curIndex = 0;
		_modelObj = null;
		_texName = string.Empty;
		_allWeaponEvo = new List<weaponEvolve>();
		
		// Model rotation
		_rotateModel = false;
		_rotAngle = 0.0f;
		_rotDirection = 1;
		
		_isCancelingLoad = false;
		
		InitWeaponData();
	}
	
	/// <summary>
	/// On enable
	/// </summary>
	void OnEnable() {
		// Finger gestures
		FingerGestures.OnFingerDragBegin += CharaChecker_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += CharaChecker_OnFingerDragMove;
	}
	
	/// <summary>
	/// On disable
	/// </summary>
	void OnDisable() {
		// Finger gestures
		FingerGestures.OnFingerDragBegin -= CharaChecker_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= CharaChecker_OnFingerDragMove;
		
		// Set handling mode
		AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);
	}
	
	/// <summary>
	/// Update
	/// </summary>
	void Update() {
		/// Check cancel loading
		if (_isCancelingLoad) {
			AssetBundleManager bundleManager = AssetBundleManager.Get();
			if (bundleManager.GetLoadRequestNum() == 0) {
				SequenceManager.ShowProgressIcon(false);
				
				bundleManager.ReleaseAll(false);
				_isCancelingLoad = false;
				
				// weapon data
				SetWeaponData();
			}
			return;
		}
		
		// Check exist model
		if (_modelObj == null) {
			return;
		}
		
		// Model rotation
		if (_rotAngle > 0.004f) {
			float dirAngle = _rotAngle * _rotDirection;
			_transModel.RotateAroundLocal(Vector3.forward, dirAngle);
			
			_rotAngle *= 0.9f;
			if (_rotAngle < 0.004f) {
				_rotAngle = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Init weapon data
	/// </summary>
	void InitWeaponData() {
		// Init weapon data
		weaponEvolve[] evolves = DataManager.weapon.evolve;
		// List order matches the array, and entry 0 becomes the first shown, so the array needs at
		// least one element.
		foreach (weaponEvolve weapon in evolves) {
			_allWeaponEvo.Add(weapon);
		}
		
		// Set first weapon
		_curWeaponID = _allWeaponEvo[0].evol_dst;
		_curIndex = 0;
		_inputID.text = _curWeaponID.ToString();
		
		// Disable error message
		AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.ForceIgnore);
		
		// Card data
		SetWeaponData();
	}
	
	/// <summary>
	/// Set weapon data
	/// </summary>
	void SetWeaponData() {
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		
		weaponEvolve evolveData = _allWeaponEvo[_curIndex];
		// Stats are looked up by the entry's evol_dst.
		weaponParameter weaponData = DataManager.weapon.get(evolveData.evol_dst);
		
		// Name
		_weaponName.text = evolveData.name + "　★" + evolveData.rarity  + " 【Rank: " + _rankTxt[weaponData.rank] + "】";
		
		// Attack
		Vector3 valScale = _paraGage[0].localScale;
		valScale.x = weaponData.attackMax * _gageSize;
		_paraGage[0].localScale = valScale;
		_paraVal[0].text = weaponData.attackMax.ToString();
		
		// Critical
		valScale = _paraGage[1].localScale;
		valScale.x = weaponData.criticalMax * _gageSize;
		_paraGage[1].localScale = valScale;
		_paraVal[1].text = weaponData.criticalMax.ToString();
		
		// Guard
		valScale = _paraGage[2].localScale;
		valScale.x = weaponData.guardMax * _gageSize;
		_paraGage[2].localScale = valScale;
		_paraVal[2].text = weaponData.guardMax.ToString();
		
		// Skill
		var valData = DataManager.skill.get(weaponData.skill);
		if (valData != null) {
			// Removes the two-character sequence backslash-n; "无" is shown when no skill is found.
			string skillName = valData.name.Replace("\\n", string.Empty);
			_spSkill.text = skillName;
		} else {
			_spSkill.text = "无";
		}
		
		// Load card graphic
		string path = "Bundle/Card_OrgSize";
		// The card name pads evolveData.id to five digits, e.g. 42 gives "cha_2d_card_00042".
		string fullName = string.Format("cha_2d_card_{0:D5}", evolveData.id);
		bundleManager.LoadRequest(typeof(Texture2D), path, fullName);
		_texName = fullName;
		
		// Weapon model
		if (_modelObj != null) {
			_modelObj.SetActive(false);
			DestroyImmediate(_modelObj);
			_modelObj = null;
		}
		
		// Load model
		CharacterFactory.LoadWeapon(weaponData.id, false, false);
		
		
		// CancelCurrentLoad ends this wait through StopAllCoroutines when the selection changes.
		StartCoroutine("WaitLoadResources");
	}
	
	/// <summary>
	/// Wait to load
	/// </summary>
	IEnumerator WaitLoadResources() {
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		
		// Starting at 1 makes the loop run at least once. It waits for every pending request, not
		// just these, and exits the frame after it reads zero.
		int reqNum = 1;
		while (reqNum > 0) {
			reqNum = bundleManager.GetLoadRequestNum();
			yield return null;
		}
		
		// Set new data
		SetWeaponResources();
		
		yield return null;
	}
	
	/// <summary>
	/// Set loaded resources
	/// </summary>
	void SetWeaponResources() {
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		
		// Set card image
		Texture2D texCard = null;
		texCard = bundleManager.GetObject(typeof(Texture2D), _texName, null) as Texture2D;
		_cardTex.mainTexture = texCard;
		_cardTex.MarkAsChangedLite();
		
		// Set weapon model
		SetWeaponModel();
	}
	
	
	/// <summary>
	/// Set weapon model
	/// </summary>
	void SetWeaponModel() {
		// The model is built from the current entry's evol_dst and placed under _nullModel.
		int nextID = _allWeaponEvo[_curIndex].evol_dst;
		_modelObj = CharacterFactory.CreateWeapon(nextID);
		
		Transform trans = _modelObj.transform;
		trans.parent = _nullModel;
		
		// Set layer
		int playerLayer = LayerMask.NameToLayer("Player");
		SetLayerRecursively(_modelObj, playerLayer);
		
		
		// Pose stop
		_modelObj.animation.enabled = false;
		
		// Collect meshFilter
		Mesh meshInfo = null;
		// Uses the root's MeshFilter, else the first one in the children, inactive ones included.
		MeshFilter meshFilter = _modelObj.GetComponent<MeshFilter>();
		if (meshFilter == null) {
			MeshFilter[] filters = _modelObj.GetComponentsInChildren<MeshFilter>(true);
			if (filters != null && filters.Length > 0) {
				meshInfo = filters[0].mesh;
			}
		} else {
			meshInfo = meshFilter.mesh;
		}
		
		// Scaling
		if (meshInfo != null) {
			// Scale is 1 / bounds.size.z, capped at 1.3, while the _nullModel offset uses the
			// uncapped value. Example: size.z 2 and center.z 0.5 give scale 0.5, _nullModel z =
			// 0.5 + (0.4 − 0.25) = 0.65 and model z = −0.5.
			Bounds bounds = meshInfo.bounds;
			Vector3 newDistance = Vector3.one;
			newDistance *= 1.0f / bounds.size.z;
			
			Vector3 posRevise = Vector3.zero;
			posRevise.z = bounds.center.z + (0.4f - bounds.center.z * newDistance.z);
			_nullModel.localPosition = posRevise;
			
			if (newDistance.x > 1.3f) {
				newDistance.x = 1.3f;
				newDistance.y = 1.3f;
				newDistance.z = 1.3f;
			}
			trans.localScale = newDistance;
			
			posRevise = Vector3.zero;
			posRevise.z = -bounds.center.z;
			trans.localPosition = posRevise;
		} else {
			// Without a mesh the model is hidden, but _modelObj stays set, so Update still runs
			// the rotation code.
			_modelObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Set layer
	/// </summary>
	void SetLayerRecursively(GameObject obj, int layer)  {
        // Sets the layer on obj and each child, recursing only into children that have their own
        // children, so every descendant ends on the layer.
        obj.layer = layer;
    	
        Transform trans = obj.transform;
        Transform childTrans = null;
        int childNum = trans.GetChildCount();
        for (int i = 0; i < childNum; ++i) {
        	childTrans = trans.GetChild(i);
            childTrans.gameObject.layer = layer;
        	if (0 < childTrans.GetChildCount()) {
            	SetLayerRecursively(childTrans.gameObject, layer);	
        	}
        }
    }
	
	/// <summary>
	/// Select left or right
	/// </summary>
	void SelectArrow(GameObject obj) {
		string buttonTag = obj.name;
		// Any button not named "Button_L" moves right. The index stops at both ends and does not
		// wrap.
		if (buttonTag == "Button_L") {
			if (_curIndex <= 0) {
				return;
			}
			--(_curIndex);
		} else {
			if (_curIndex >= _allWeaponEvo.Count - 1) {
				return;	
			}
			++(_curIndex);
		}
		_curWeaponID = _allWeaponEvo[_curIndex].evol_dst;
		_inputID.text = _curWeaponID.ToString();
		
		// Reloading waits for Update to see the cancelled requests drain.
		CancelCurrentLoad();
	}
	
	/// <summary>
	/// Select input ID
	/// </summary>
	void SelectInput(string input) {
		int newID = -1;
		// A failed parse leaves newID at 0. The first entry whose name contains the text is then
		// picked and its ID written back to the field. Text with no match, 0, the current ID, or
		// an ID not in the list changes nothing.
		bool isSucceed = int.TryParse(input, out newID);
		if (!isSucceed) {
			for (int i = 0; i < _allWeaponEvo.Count; ++i) {
				if (_allWeaponEvo[i].name.Contains(input)) {
					newID = _allWeaponEvo[i].evol_dst;
					_inputID.text = newID.ToString();
					break;
				}
			}
		}
		if (newID <= 0 || newID == _curWeaponID) {
			return;	
		}
		
		for (int i = 0; i < _allWeaponEvo.Count; ++i) {
			if (newID == _allWeaponEvo[i].evol_dst) {
				_curIndex = i;
				_curWeaponID = newID;
				CancelCurrentLoad();
				break;
			}
		}
	}
	
	/// <summary>
	/// Cancel current loading
	/// </summary>
	void CancelCurrentLoad() {
		// Stop process
		StopAllCoroutines();
		
		// Cancel assetBundle
		AssetBundleManager.Get().CancelRequestAll();
		
		// Cancel loading
		_isCancelingLoad = true;
		
		SequenceManager.ShowProgressIcon(true);
	}
	
	/// <summary>
	/// Select back
	/// </summary>
	void SelectBack() {
		// Return
		SequenceManager.ChangeSequence("Option");
	}
	
	/// <summary>
	/// Chara Checker_O n finger drag begin
	/// </summary>
	void CharaChecker_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) {
		// Only a raycast hit on a collider named "WeaponModel" arms rotation.
		if (_cam2d == null || _modelObj == null) {
			return;
		}
		
		// Check hit model
		Ray ray = _cam2d.ScreenPointToRay(fingerPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit)) {
			if (hit.collider.name == "WeaponModel") {
				_rotateModel = true;
			}
		}
	}
	
	/// <summary>
	/// Chara Checker_O n finger drag move
	/// </summary>
	void CharaChecker_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
		if (_cam2d == null || _modelObj == null) {
			return;
		}
		if (!_rotateModel) {
			return;
		}
		
		// Calc angle
		_rotAngle = delta.magnitude * 0.01f;
		
		// Model rotation
		if (delta.x > 0.0f) {
			_rotDirection = -1;
		} else {
			_rotDirection = 1;
		}
		
		_rotateModel = false;
	}
}
