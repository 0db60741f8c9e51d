/*
 * On each left click, casts a ray from the main camera out to 50 units and keeps at most one
 * picked character, sending OnCharaPicked to a newly hit one and OnCharaUnpicked to the one picked
 * before.
 */
using UnityEngine;

public class CharacterPicker : MonoBehaviour {
	
	//Chara GameObject
	public GameObject _pickedObj;

	void Update () {
	
		if(Input.GetMouseButtonDown(0)){

			//pickしていたCharaを取得
			CharaBehavior _pickedChara = _pickedObj ? _pickedObj.GetComponentInChildren<CharaBehavior>() : null;
			
			//ピック判定用
			Ray _ray = new Ray();
			RaycastHit _hit = new RaycastHit();

			//カメラからRayを飛ばす
			_ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			//マウスクリック先にキャラがいれば判定
			if(Physics.Raycast(_ray, out _hit, 50)){

				//Pick candidate
				GameObject _obj = _hit.collider.gameObject;

				//candidate判定
				if(_obj){

					// A hit whose object has no CharaBehavior in its children changes nothing, so
					// the earlier pick stays.
					CharaBehavior _chara = _obj.GetComponentInChildren<CharaBehavior>();
					if(_chara){

						//すでにほかのcharaをpickしてたらそちらをunpick
						if(_pickedObj && _pickedChara){
							// The unpick message goes out before the pick, so clicking the
							// character that is already picked sends it both, in that order.
							_pickedChara.SendMessage("OnCharaUnpicked");
						}

						//pickしたcharaを更新
						_chara.SendMessage("OnCharaPicked");
						_pickedObj = _obj;
					}
				}
			}
			//何もないところをクリックした場合
			else{

				//すでにほかのcharaをpickしてたらそちらをunpick
				if(_pickedObj && _pickedChara){
					_pickedChara.SendMessage("OnCharaUnpicked");
				}
			
				_pickedObj = null;
			}
		}

	}
}
