/*
 * Implements an enemy model viewer. CreateEnemyData groups the enemy rows of
 * DataManager.chara.charainfo by gender, and CreateEnemyList makes one list item per group key
 * that indexes _eneGenderName. Picking a group, stepping left or right, or typing an ID sets
 * _curEnemyGender and _curModelIdx, then calls SetModel. SetModel requests the assets and starts
 * WaitLoadResources, which lets SetEnemyModel build, scale and pose the model unless another ID
 * was chosen meanwhile. A drag that begins on the model area spins it with a decaying rotation in
 * Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 敵データを表すクラス
/// </summary>
public class EnemyData
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public EnemyData(int id, int weapon, GENDER_TYPE gender, 
	                 float modelScale, string name)
	{
		_id = id;
		_weaponId = weapon;
		_gender = gender;
		_modelScale = modelScale;
		_name = name;
	}
	
	// キャラID
	public int _id;
	// 武器ID
	public int _weaponId;
	// 性別
	public GENDER_TYPE _gender;
	// モデルスケール
	public float _modelScale;
	// モデル名
	public string _name;	// 外部から読み込まれた時はnullの場合もある
}

/// <summary>
/// 敵の一覧を表示するクラス
/// </summary>
public class PanelEnemyList : MonoBehaviour
{
	public Transform _rootTrans;
	public UIGrid _listRoot;
	public UIButton[] _btnModelChange;
	public UILabel _enemyType;
	public UILabel _enemyNum;
	public UILabel _enemyName;
	public UIInput _enemyId;
	public UIViewport _viewCam;
	public Transform _nullModelTrans;// ビルボード対象
	public Transform _nullModel;

	// ==============================
	// private 変数
	
	// 全ての敵モデルのリスト
	private Dictionary<int, List<EnemyData>> _enemyDataList;
	
	// 2Dカメラ
	private Camera _cam2d;
	
	// 敵モデル
	private GameObject _modelObj;
	
	// 敵のリスト表示
	private List<FilterSelItem> _enemyList;
	
	// 選択中の敵の性別
	private int _curEnemyGender;
	
	// 選択中の敵のモデルのインデックス
	private int _curModelIdx;
	
	// 選択中の性別のモデル数
	private int _totalModelNum;
	
	// 現在表示しているモデルのID
	private int _curEnemyId;
	
	// キャラクター回転のフラグ
	private bool _rotateCharacter;
	
	// 回転量
	private float _rotAngle;
	
	// 回転方向を一時保存
	private int _rotDirection;

	// スクロールバー表示するか
	private bool _hideScrollBar;
	
	// 性別ごとの名前
	private readonly string[] _eneGenderName = {
												"ジャンルなし",
		                                        "人型",			// HUMAN
		                                        "ガイコツ",		// GAIKOTSU
		                                        "シャドウ",		// SHADOW
		                                        "ゴブリン",		// GOBLIN
		                                        "トレント",		// TREANT
		                                        "ボス",			// ENM_BOSS
												"鬼",			// ONI
												"リザード",		// LIZARD
												"ドラゴン",		// DRAGON
												"ゴーレム",		// GOLEM
												"巨人",			// GIANT
												"獣人",			// KPL
												"ゲル",			// GEL
												"幽霊",			// GHOST
												"サハギン",		// SAHAGILIN
												"クリオネ",		// CRIONE
												"カニ",			// CRAB
												"大王イカ",		// GIANTSQUID
		                                        "機械",			// MECHANIC
		                                        "蝶",			// BUTTERFLY
		                                        "鳥",			// BIRD
		                                        "巨大鳥",		// BIGBIRD
		                                        "ワイバーン",	// WYVERN
		                                        "イノシシ",		// BOAR
		                                        "オオカミ",		// WOLF
		                                        "魔神",
		                                        "ダンロンコラボ",		// archenemy
												"コウモリ",		// BAT
												};
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="cam2d">2Dキャラ用のカメラ</param>
	public void Initialize(Camera cam2d)
	{
		_enemyDataList = null;
		_enemyList = new List<FilterSelItem>();
		
		_cam2d = cam2d;
		_viewCam.sourceCamera = cam2d;
		
		_modelObj = null;
		_curEnemyId = -1;
		_rotateCharacter = false;
		_rotAngle = 0.0f;
		_rotDirection = 1;
		
		this._enemyType.text = string.Empty;
		_enemyNum.text = string.Empty;
		_enemyName.text = string.Empty;
		_enemyId.text = string.Empty;
		_enemyId.defaultText = string.Empty;
		// Both model-change buttons stay disabled until a group with models is chosen.
		_btnModelChange[0].isEnabled = false;
		_btnModelChange[1].isEnabled = false;
	}
	
	/// <summary>
	/// 敵リストを作成
	/// </summary>
	public void CreateEnemyList()
	{
		// The grouped data is rebuilt first because the loop below walks its keys.
		CreateEnemyData();
		
		_curEnemyGender = -1;
		_curModelIdx = 0;

		// プレハブをロード
		GameObject itemPrefab = Resources.Load("2D/Prefab/Party/FilterSelectItem") as GameObject;
		
		// 設定値
		int enemyGenderNum = _eneGenderName.Length;
		GameObject instObj = null;
		FilterSelItem item = null;

		// The drag extent follows the root's Y scale, for example 450 * 0.5 = 225 for a half-scale
		// root.
		float itemSize = 450.0f * _rootTrans.localScale.y;
		// Existing items are counted first so that they are reused in key order; only keys beyond
		// that count get a new prefab instance.
		int enemyListNum = _enemyList.Count;
		int loopNum = 0;
		int minIdx = 10000;
		int maxIdx = -1;
		foreach (int egIdx in _enemyDataList.Keys)
		{
			// 不正値のスルー
			if (egIdx < 0 || egIdx >= _eneGenderName.Length)
			{
				// スルー
				continue;
			}
			
			if (loopNum >= enemyListNum)
			{
				// 足りないので生成
				instObj = NGUITools.AddChild(_listRoot.gameObject, itemPrefab);
				item = instObj.GetComponent<FilterSelItem>();
				
				// リストに登録
				_enemyList.Add(item);
			}
			else
			{
				// すでにあるパーツをセットアップ
				item = _enemyList[loopNum];
			}
			
			// 初期化
			item.gameObject.name = string.Format("SelectItem_{0:D4}", egIdx);
			// Binds the item to its group key and names this object and SelectMenu as its target.
			item.Initialize(FilterSelItem.FilterItemType.VoiceFilter, egIdx, _eneGenderName[egIdx]);
			item.SetParentObj(gameObject, "SelectMenu");
			item.SetSelectState(false);
			item.EnableDrag(true, itemSize);
			
			// Tracks extreme group indices for the drag pass below; for keys seen in the order 1,
			// 2, 5, this ends with minIdx 1 and maxIdx 5.
			if (egIdx < minIdx)
			{
				// 最低は無効にする
				minIdx = egIdx;
			}
			else if (egIdx > maxIdx)
			{
				// 最大も無効にする
				maxIdx = egIdx;
			}
			
			loopNum++;
		}
		
		// 余分なものは削除する
		for (int i = enemyListNum-1; i >= loopNum; --i)
		{
			// Hidden before destruction; the slot is then removed from the list.
			_enemyList[i].gameObject.SetActive(false);
			// よろしくない点だが今はこれしかない・・・
			GameObject.DestroyImmediate(_enemyList[i].gameObject);
			// Walking from the end keeps lower indices valid during removal. With 8 items and 5
			// keys, indices 7, 6 and 5 are removed.
			_enemyList.RemoveAt(i);
		}
		
		// ドラッグ処理を再設定
		for (int i = 0; i < _enemyList.Count; i++)
		{
			// loopNum is reused here to hold each item's group index.
			loopNum = _enemyList[i].GetIdx();
			
			// 0と最大件数目以外有効
			if (loopNum == minIdx || loopNum == maxIdx)
			{
				// Items at the tracked minimum and maximum index lose dragging, while every other
				// item keeps the drag set in the first loop.
				_enemyList[i].EnableDrag(false, 0.0f);
			}
		}
		
		_listRoot.repositionNow = true;
	}

	/// <summary>
	/// The drag handlers are attached only while the panel is enabled and are detached in
	/// OnDisable.
	/// </summary>
	void OnEnable()
	{
		// Subscribe to events
		FingerGestures.OnFingerDragBegin += EnemyList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += EnemyList_OnFingerDragMove;
	}
	void OnDisable()
	{
		// Unsubscribe
		FingerGestures.OnFingerDragBegin -= EnemyList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= EnemyList_OnFingerDragMove;
	}
	
	void Update ()
	{
		// The last drag angle decays by 10% per frame and is zeroed once it falls under 0.4.
		// Starting from 10, the model turns 10, 9, 8.1 and so on degrees.
		if (_rotAngle > 0.4f)
		{
			float rot = _rotAngle * _rotDirection;
			_nullModelTrans.Rotate(Vector3.up, rot);
			_rotAngle *= 0.9f;
			
			if (_rotAngle < 0.4f)
			{
				_rotAngle = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// 「OPTION」へ戻る
	/// </summary>
	public void Back()
	{
		if (_modelObj != null)
		{
			_modelObj.animation.Stop();
		}
	}

	/// <summary>
	/// メニュー選択
	/// </summary>
	/// <param name="item">選択された項目のインスタンス</param>
	public void SelectMenu(FilterSelItem item)
	{
		// SelectMenu and SelectInput stop waiting coroutines and release bundles before switching,
		// so a model requested earlier cannot appear after the switch.
		int gIdx = item.GetIdx();
		
		// 同じ場合は無視する
		if (gIdx == _curEnemyGender)
		{
			return;
		}

		// インターバル中のものがあれば無視する
		StopAllCoroutines();
		// 全開放
		AssetBundleManager.Get().ReleaseAll(false);

		// 性別を更新
		_curEnemyGender = gIdx;
		// 最初のモデルにする
		_curModelIdx = 0;
		
		// 名前を変更
		_enemyType.text = _eneGenderName[gIdx];
		
		// 表示するモデルの総数を設定
		_totalModelNum = _enemyDataList[gIdx].Count;

		// ボタンの有効・無効を切り替える
		if (_totalModelNum > 0)
		{
			// With models present, SetModel shows index 0, and SelectRight and SelectLeft then
			// keep the index within 0 to count-1.
			_btnModelChange[0].isEnabled = true;
			_btnModelChange[1].isEnabled = true;

			// モデルを取得
			SetModel();
		}
		else
		{
			// テキスト消す
			_enemyNum.text = string.Empty;
			_enemyId.text = string.Empty;
			_enemyId.defaultText = string.Empty;
			
			_btnModelChange[0].isEnabled = false;
			_btnModelChange[1].isEnabled = false;
		}
	}
	
	// ==============================
	// 以下、プライベート関数
	
	// 敵データの生成
	private void CreateEnemyData()
	{
		// 敵データリスト生成
		if (_enemyDataList == null)
		{
			// On later calls the dictionary is kept but cleared, so a rebuild drops entries from
			// the earlier build.
			_enemyDataList = new Dictionary<int, List<EnemyData>>();
		}
		else
		{
			_enemyDataList.Clear();
		}
		
		// キャラ情報の取得
		charaParameter[] charaInfo = DataManager.chara.charainfo;
		
		// 生成
		int gender = 0;
		// Each group keeps charainfo order. For example, three enemies of gender 4 form a list
		// under key 4 that _curModelIdx indexes 0 to 2.
		for (int i = 0; i < charaInfo.Length; i++)
		{
			// 敵キャラのみ登録
			if (charaInfo[i].is_enemy == false)
			{
				// 次へ
				continue;
			}
			
			// 性別を取得
			gender = charaInfo[i].gender;
			if (!_enemyDataList.ContainsKey(gender))
			{
				// リストなければ生成
				_enemyDataList.Add(gender, new List<EnemyData>());
			}
			
			// 登録
			_enemyDataList[gender].Add(new EnemyData(charaInfo[i].cid, charaInfo[i].weaponid,
											  (GENDER_TYPE)charaInfo[i].gender, charaInfo[i].modelscale,
			                                  charaInfo[i].name));
		}
	}
	
	// モデルの生成
	private void SetModel()
	{
		// Cancels a wait started by an earlier SetModel; stopping by name works because the
		// coroutine is started by the same string.
		StopCoroutine("WaitLoadResources");
		
		// 現在表示しているモデルを削除
		if (_modelObj != null)
		{
			// アクティブにしていた部品が消えなくなっていたので
			// 非アクティブにしてから破棄する
			_modelObj.SetActive(false);
			GameObject.DestroyImmediate(_modelObj);
			// Clearing the reference keeps the drag handlers and Back off the destroyed model
			// until SetEnemyModel assigns a new one.
			_modelObj = null;
		}

		// 範囲外の場合はスルー
		if (_curModelIdx >= _totalModelNum)
		{
			return;
		}
		
		// モデル情報を取得
		EnemyData data = _enemyDataList[_curEnemyGender][_curModelIdx];
		// _curEnemyId is set before loading so that SetEnemyModel can discard the results of
		// superseded requests.
		_curEnemyId =data._id;
		
		// リソースロード依頼
		CharacterFactory.LoadCharacter(_curEnemyId, data._weaponId, false,
										eCharaType.ENEMY, false);

		// ロード終了を待つコルーチン開始
		StartCoroutine("WaitLoadResources", _curEnemyId);
		
		// カウンターの更新
		int index = _curModelIdx + 1;
		// The counter is 1-based, so index 0 of 3 shows 1/3.
		_enemyNum.text = index.ToString() + "/" + _totalModelNum.ToString();
		
		// 名前を表示
		_enemyName.text = data._name;

		// IDを表示
		_enemyId.text = _curEnemyId.ToString();
		_enemyId.defaultText = _curEnemyId.ToString();
	}
	
	/// <summary>
	/// プレイヤーデータのインストール完了待ち
	/// </summary>
	/// <returns>非同期処理用のオブジェクト</returns>
	private IEnumerator WaitLoadResources(int cid)
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		
		// リソースのロード要求終了を待つ
		int loadReqNum = 1;
		// Starting at 1 makes the loop poll at least once. It then polls the pending request count
		// each frame until it reaches 0.
		while (loadReqNum > 0)
		{
			loadReqNum = bundleManager.GetLoadRequestNum();		// ロード中のアセット取得
			yield return null;
		}
		
		// リソースのセットアップ処理を呼ぶ
		SetEnemyModel(cid);
		
		yield return null;
	}
	
	// インストールが終わったキャラクターのモデルをセット
	private void SetEnemyModel(int cid)
	{
		// 別IDの場合はスルー(キャンセル処理)
		if (cid != _curEnemyId)
		{
			return;
		}
		
		EnemyData data = _enemyDataList[_curEnemyGender][_curModelIdx];
		
		// 倉庫にあるモデルを取得する
		int wid = data._weaponId;
		GameObject[] charaObjs = CharacterFactory.CreateCharacter(eCharaType.ENEMY, cid, wid);
		
		// チャラクター配置
		_modelObj = charaObjs[0];
		Transform myTrans = _modelObj.transform;
		
		// 親を設定
		myTrans.parent = _nullModel;
		
		// レイヤーの変更
		int layer = LayerMask.NameToLayer("Player");
		SetLayerRecursively(_modelObj, layer);
		
		// サイズを合わせる
		Vector3 scale = Vector3.one;
		float specScale = data._modelScale;
		
		// 角度調整用
		Renderer render = _modelObj.GetComponentInChildren<Renderer>();
		// Only a SkinnedMeshRenderer found first among the children gets height normalisation. Any
		// other renderer, or none, uses the data's model scale directly.
		if (render is SkinnedMeshRenderer)
		{
			// 一部の敵はメッシュ全体が中心にいかない
			SkinnedMeshRenderer smr = (SkinnedMeshRenderer)render;
			Bounds bounds = smr.bounds;

			// 高さがそろうようにする
			float len = bounds.extents.y * (1.0f / specScale);
			// len is half the bounds height divided by the data's scale, and size maps it to 0.57.
			// For example, extents.y 1.5 with scale 1.5 gives len 1.0 and size 0.57.
			float size = 0.57f / len;
			// Y基準で、高さをそろえる
			scale *= size;
			
			if (scale.x < 0.4f)
			{
				// A tall mesh is clamped so the scale never falls below 0.4; for example, len 2.85
				// gives size 0.2, which is raised to 0.4.
				scale.x = scale.y = scale.z = 0.4f;
			}
		}
		else
		{
			// スキンメッシュでない場合
			scale *= specScale;
		}
		
		myTrans.localScale = scale;
		
		// 位置は強制的に0
		myTrans.localPosition = Vector3.zero;
		
		// モーションをWALKに指定
		_modelObj.animation.CrossFade(eCharaMotionState.MotionWalk.ToString());
	}
	
	// レイヤーを再帰的に設定
	private void SetLayerRecursively(GameObject obj, int layer)
	{
		// Sets this object, then each child, and recurses into any child that has children, so
		// every descendant ends up on the layer.
		obj.layer = layer;
		Transform parent = obj.transform;
		Transform trans = null;
		
		for (int i = 0, max = parent.childCount; i < max; ++i)
		{
			// 次へ
			trans = parent.GetChild(i);
			trans.gameObject.layer = layer;
			if (trans.childCount > 0)
			{
				// 子の処理
				SetLayerRecursively(trans.gameObject, layer);
			}
		}
	}

	/// <summary>
	/// Steps forward within the current group and stops at count-1. With 3 models it moves 0 to 1
	/// to 2, then ignores further presses.
	/// </summary>
	private void SelectRight()
	{
		// 範囲外の場合はスルー
		if (_curModelIdx >= _totalModelNum-1)
		{
			return;
		}
		
		++_curModelIdx;
		
		// モデルを取得
		SetModel();
	}
	
	private void SelectLeft()
	{
		// 範囲外の場合はスルー
		if (_curModelIdx <= 0)
		{
			return;
		}
		
		--_curModelIdx;
		
		// モデルを取得
		SetModel();
	}
	
	private void SelectInput(string input)
	{
		// Unparsable text, or the ID already shown, only restores the field to the current ID.
		int inputNumber = 0;
		bool convRet = Int32.TryParse(input, out inputNumber);
		
		// 入力が不正な場合は入力前に戻す
		if (!convRet || inputNumber == _curEnemyId)
		{
			_enemyId.text = _curEnemyId.ToString();
			return;
		}
		
		// 敵キャラが見つかるかどうか
		bool ret = false;
		// Searches groups in dictionary key order and stops at the first match, so a repeated ID
		// resolves to whichever group comes first.
		foreach (int genderIdx in _enemyDataList.Keys)
		{
			for (int j = 0; j < _enemyDataList[genderIdx].Count; j++)
			{
				// IDが存在すれば
				if (_enemyDataList[genderIdx][j]._id == inputNumber)
				{
					_curEnemyGender = genderIdx;
					_curModelIdx = j;
					ret = true;
					break;
				}
			}
			if (ret)
			{
				break;
			}
		}
		if (!ret)
		{
			// 存在しなかった場合は入力前に戻す
			_enemyId.text = _curEnemyId.ToString();
			return;
		}
		
		// キャラ見つかった場合は

		// 性別を変更
		this._enemyType.text = _eneGenderName[_curEnemyGender];
		// Updates the label and model count for the found group, then cancels loads and releases
		// bundles as SelectMenu does before calling SetModel.
		_totalModelNum = _enemyDataList[_curEnemyGender].Count;
		
		// ボタンの有効化
		_btnModelChange[0].isEnabled = true;
		_btnModelChange[1].isEnabled = true;
		
		// インターバル中のものがあれば無視する
		StopAllCoroutines();
		// 全開放
		AssetBundleManager.Get().ReleaseAll(false);
		
		// モデルを取得
		SetModel();
	}
	
	/// <summary>
	/// A drag arms rotation only if it starts on the collider named Null_ModelPos, as seen through
	/// the 2D camera, while a model is shown.
	/// </summary>
	private void EnemyList_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		if (_cam2d == null || _modelObj == null)
		{
			return;
		}
		
		Ray ray = _cam2d.ScreenPointToRay(fingerPos);
		
		// 物理衝突
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit))
		{
			// モデルデータの表示部分の物理オブジェクトに衝突した場合のみタッチ開始
			if (hit.collider.name == "Null_ModelPos")
			{
				_rotateCharacter = true;
			}
		}
	}
	
	private void EnemyList_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (_cam2d == null || _modelObj == null || _rotateCharacter == false)
		{
			return;
		}
		
		// Only the first move after arming sets the spin. Its delta length becomes the starting
		// angle, and a rightward drag turns negatively. The flag then resets, so each spin needs a
		// new drag.
		_rotAngle = delta.magnitude;
		if (delta.x > 0.0f)
		{
			_rotDirection = -1;
		}
		else
		{
			_rotDirection = 1;
		}
		
		_rotateCharacter = false;
	}
}
