/*
 * Animates a floating text label in battle. Show places it 30 units below the given point, sets
 * its scale, starts _counter at _dispTime and activates it; each unpaused frame Update moves or
 * scales it by _moveType, fades it, counts down and destroys the object when time runs out.
 */
using UnityEngine;

public class TxtSkillInfo : MonoBehaviour
{
	// インスペクタからセット
	public UILabel _skillInfoTxt;

	//--------------------------------------------------------------
	// 表示時間
	//--------------------------------------------------------------
	public float _dispTime;					// 表示時間

	//--------------------------------------------------------------
	// 内部パラメーター
	//--------------------------------------------------------------
	Transform _myTrans;
	Vector3 _textPos;
	float _textY;
	float _counter;
	float _scale;
	eMoveType _moveType;

	// 移動パターン
	public enum eMoveType
	{
		Normal,			// 通常
		Weak,			// 効果いまいち
		Protect,		// 半減
		Jump,			// 化け等
		NoMove,			// 移動なし
	}

	//--------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------

	// インスペクタからセットされたものを初期化
	void Awake()
	{
		_myTrans = transform;
		_textPos = _myTrans.localPosition;
		_textY = 0.0f;
		_counter = 0.0f;
		_scale = 1.0f;
		_moveType = eMoveType.Normal;
	}

	// Update is called once per frame
	void Update () {
		if ( BattleManager.Get().IsPause() ) return;

		// _counter is 0 after Awake, so nothing animates until Show starts it.
		if ( _counter > 0.0f )
		{
			switch( _moveType )
			{
			case eMoveType.Normal:						// 通常
				// _textY acts as a speed that grows each frame and is added to the height, so the
				// rise speeds up.
				_textY += Time.deltaTime * 5.0f * _scale;
				_textPos.y += _textY;
				_myTrans.localPosition = _textPos;
				break;
			case eMoveType.Weak:						// 効果いまいち
				// Grows toward twice the size at 10 per second and shakes within 5 units of the
				// base point; Protect below shrinks toward 0.75 and shakes within 2.
				float scale = _scale * Mathf.Min( _myTrans.localScale.x + 10.0f * Time.deltaTime, 2.0f );
				_myTrans.localScale = new Vector3( scale, scale, scale );
				float pos = 5.0f;
				_myTrans.localPosition = new Vector3( _textPos.x + Random.Range(-pos, pos), _textPos.y + Random.Range(-pos, pos), _textPos.z );
				break;
			case eMoveType.Protect:						// 半減
				float scale2 = _scale * Mathf.Max( _myTrans.localScale.x - 10.0f * Time.deltaTime, 0.75f );
				_myTrans.localScale = new Vector3( scale2, scale2, scale2 );
				float pos2 = 2.0f;
				_myTrans.localPosition = new Vector3( _textPos.x + Random.Range(-pos2, pos2), _textPos.y + Random.Range(-pos2, pos2), _textPos.z );
				break;
			case eMoveType.Jump:						// 化け等
				// jumpX runs from 0 to 1 over the first 70% of _dispTime, so the arc sin(jumpX
				// times 180 degrees) times 20 times _scale peaks at 35% and is back at the base at
				// 70%.
				float jumpX = ( _dispTime - _counter ) / ( _dispTime - _dispTime * 0.3f );
				if( jumpX <  0.0f ) jumpX = 0.0f;
				if( jumpX >  1.0f ) jumpX = 1.0f;
				float addY = _scale * 20.0f * Mathf.Sin( Mathf.PI / 180.0f * jumpX * 180.0f );
				Vector3 jumpPos = _textPos;
				jumpPos.y += addY;
				_myTrans.localPosition = jumpPos;

				// The y scale rises from 0 to _scale along sin(sclY times 90 degrees) during the
				// first 20% of _dispTime.
				float sclY = ( _dispTime - _counter ) / ( _dispTime - _dispTime * 0.8f );
				if( sclY <  0.0f ) sclY = 0.0f;
				if( sclY >  1.0f ) sclY = 1.0f;
				float scaleY = _scale * Mathf.Sin( Mathf.PI / 180.0f * sclY * 90.0f );
				Vector3 localScale = _myTrans.localScale;
				localScale.y = scaleY;
				_myTrans.localScale = localScale;

				break;
			case eMoveType.NoMove:						// 移動なし
				_myTrans.localPosition = _textPos;
				break;
			}

			Color col = _skillInfoTxt.color;
			// Alpha falls with the remaining time; with _dispTime 1, a _counter of 0.3 gives 0.5.
			col.a = ( _counter + 0.2f ) / _dispTime;
			_skillInfoTxt.color = col;

			_counter -= Time.deltaTime;
			if( _counter <= 0.0f )				// 秒数を超えたら削除
			{
				Destroy( this.gameObject );
			}
		}//表示中
	}//Update()


	public void InitSkillInfo()
	{
		// Resets colour, scale and move type, which Show and Update then use.
		_skillInfoTxt.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		_scale = 1.0f;
		_moveType = eMoveType.Normal;
	}


	/*
	 * テキスト情報セット
	 *
	 * @param	txt
	 */ 
	public void SetSkillInfo(string txt)
	{
		_skillInfoTxt.text = txt;
	}//SetSkillInfo()


	/*
	 * ポジション情報取得
	 */ 
	public void Show(Vector3 pos)
	{
		_textPos = pos;
		_textPos.y -= 30.0f;
		_textPos.z = -1.0f;
		_myTrans.localPosition = _textPos;
		_myTrans.localScale = new Vector3( _scale, _scale, _scale );
		_textY = 0.0f;
		_counter = _dispTime;

		gameObject.SetActive( true );

		if( _moveType == eMoveType.Protect )	// 半減
		{
			_textY = 2.0f;
		}
	}//Show()
}
