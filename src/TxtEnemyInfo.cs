/*
 * Animates a floating text label. SetEnemyInfoTxt sets the text and colour and resets the scale
 * and motion type. Show places the label 30 units below the given point and starts the _dispTime
 * countdown. Update moves it according to _moveType, fades it, and destroys the object when the
 * countdown ends; it skips paused battles and stays idle while the counter is not positive.
 */
using System;
using UnityEngine;

/// <summary>
/// ダメージ表示クラス
/// </summary>
public class TxtEnemyInfo : MonoBehaviour
{
    public UILabel _damageTxt;	// ダメージのテキスト
	public float _dispTime;		// 表示時間
    private Transform _myTrans;	// 自身のトランスフォーム
    private Vector3 _textPos;	// テキストの位置
    private float _textY;		// テキストの上昇速度
	private float _counter;		// 時間カウンタ
    private float _scale;		// テキストの大きさ
	private eMoveType _moveType;// 表示の動きの種類
	
	// ========================================
	// public

	/// <summary>
	/// 動きの種類
	/// </summary>
	public enum eMoveType
	{
		Normal,		// 上昇して消える
		Weak,		// 急に大きくなる
		Protect,	// 急に小さくなる
		Jump,		// その場でジャンプ
		NoMove,		// 動かない
	}
    
	void Awake()
	{
		_myTrans = transform;
		_textPos = _myTrans.localPosition;
		_textY = 0.0f;
		_counter = 0.0f;
		_scale = 1.0f;
		_moveType = eMoveType.Normal;
	}
	
	void Update ()
	{
		// ポーズ中は無視
		if (BattleManager.Get().IsPause())
		{
			return;
		}
		
		if (_counter > 0.0f)
		{
			// 動き
			switch(_moveType)
			{
			case eMoveType.Normal:
				// The speed grows each frame and is added to the position, so the rise
				// accelerates.
				_textY += Time.deltaTime * 5.0f * _scale;
				_textPos.y += _textY;
				_myTrans.localPosition = _textPos;
				break;
			case eMoveType.Weak:
				// Grows the scale by 10 per second up to 2 times _scale and jitters the position
				// up to 5 units either way.
				float dS = _scale * Mathf.Min(_myTrans.localScale.x + 10.0f * Time.deltaTime, 2.0f);
				this._myTrans.localScale = new Vector3(dS, dS, dS);
				float fD = 5.0f;
				this._myTrans.localPosition = new Vector3(_textPos.x + UnityEngine.Random.Range(-fD, fD),
				                                    _textPos.y + UnityEngine.Random.Range(-fD, fD), _textPos.z);
				break;
			case eMoveType.Protect:
				float dA = _scale * Mathf.Max(_myTrans.localScale.x - 10.0f * Time.deltaTime, 0.75f);
				this._myTrans.localScale = new Vector3(dA, dA, dA);
				float fA = 2.0f;
				this._myTrans.localPosition = new Vector3(_textPos.x + UnityEngine.Random.Range(-fA, fA),
				                                    _textPos.y + UnityEngine.Random.Range(-fA, fA), _textPos.z);
				break;
			case eMoveType.Jump:
				// ofHight runs from 0 to 1 over the first 70% of _dispTime, tracing one sine arch
				// that peaks at 20 * _scale. For example, _dispTime 1 and counter 0.65 give 0.5
				// and a 20-unit lift.
				float ofHight = (_dispTime - _counter) / (_dispTime - _dispTime*0.3f);
				if (ofHight < 0.0f)
				{
					ofHight = 0.0f;
				}
				else if (ofHight > 1.0f)
				{
					ofHight = 1.0f;
				}
				float ofY = _scale * 20.0f * Mathf.Sin((Mathf.PI / 180.0f) * ofHight * 180.0f);
				Vector3 posOf = _textPos;
				posOf.y += ofY;
				_myTrans.localPosition = posOf;
				
				// ofScale reaches 1 after the first 20% of _dispTime, so the Y scale eases from 0
				// up to _scale along a quarter sine.
				float ofScale = (_dispTime - _counter) / (_dispTime - _dispTime*0.8f);
				if (ofScale < 0.0f)
				{
					ofScale = 0.0f;
				}
				else if (ofScale > 1.0f)
				{
					ofScale = 1.0f;
				}
				float ofDiezY = _scale * Mathf.Sin((Mathf.PI / 180.0f) * ofScale * 90.0f);
				Vector3 diezOf = _myTrans.localScale;
				diezOf.y = ofDiezY;
				_myTrans.localScale = diezOf;
				break;
			case eMoveType.NoMove:
				_myTrans.localPosition = _textPos;
				break;
			}
			
			// アルファ計算
			Color col = _damageTxt.color;
			// Alpha is (counter + 0.2) / _dispTime; with _dispTime 1 it is 1.2 at the start and
			// 0.7 at counter 0.5.
			col.a = (_counter + 0.2f) / _dispTime;
			_damageTxt.color = col;
			
			// カウンタ減算
			_counter -= Time.deltaTime;
			if (_counter <= 0.0f)
			{
				// オブジェクト破棄
				Destroy(this.gameObject);
			}
		}
	}
	
	/// <summary>
	/// 敵情報に合わせてテキストをセットする
	/// </summary>
	public void SetEnemyInfoTxt(string name, Color col)
	{
		_damageTxt.text = name;
		_damageTxt.color = col;
		_scale = 1.0f;
		_moveType = eMoveType.Normal;
	}

	/// <summary>
	/// 敵情報表示開始
	/// </summary>
	/// <param name="pos">表示位置</param>
	public void Show(Vector3 pos)
	{
		_textPos = pos;
		_textPos.y -= 30.0f;
		_textPos.z = -1.0f;
		_myTrans.localPosition = _textPos;
		// Uses the current _scale, so SetEnemyInfoTxt must run before Show.
		_myTrans.localScale = new Vector3(_scale, _scale, _scale);
		
		_textY = 0.0f;
		_counter = _dispTime;
		gameObject.SetActive(true);
		
		if (_moveType == eMoveType.Protect)
		{
			// 吸収ダメージの場合は少し上へ
			_textY = 2.0f;
		}
	}
}
