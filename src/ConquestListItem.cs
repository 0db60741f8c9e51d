/*
 * Draws one conquest map base as an NGUI list item and keeps it in step with the shared conquest
 * data. InitConquestItem must run first: it stores the parent, the data record and the collider,
 * then paints the state label, the icons and the effect roots once. From then on Update looks the
 * base up again by base_id every frame and repaints it through UpdateConquestItem. That same
 * repaint also drives the timed smash sequence started by setSmashedEffect and the appear tweens
 * queued by startAppearAnim. Taps reach the parent object through SendMessage calls made in
 * Execute.
 */
using UnityEngine;

public class ConquestListItem : MonoBehaviour {
	readonly string _homeIcon = "conq_icon_camp";
	readonly string _idlePlate = "conq_box01c";
	readonly string _enemyPlate = "conq_box01c";

	readonly Color _colorBlue = new Color(0.314f, 0.176f, 1.0f, 1.0f);
	readonly Color _colorRed = new Color(1.0f, 0.098f, 0.784f, 1.0f);
	readonly Color _txtColOutline = new Color(0.047f, 0f, 0.54f, 1f);
	readonly Color _txtCol = new Color(0.85f, 0.86f, 0.95f, 1f);

	public UISprite _baseSprite;
	public UILabel _txtState;
	public UISprite _baloon;
	public UISlicedSprite _baseState;

	public GameObject _nullHomeLabel;
	public TweenPosition _appearAnimPos;
	public TweenScale _appearEnemyAnimScale;
	public TweenScale _appearBossAnimScale;
	/// <summary>
	/// Set by FinishFadeIn or setBattleEffect. At dusk it gates the night effect, and in daytime it
	/// gates the engagement effect for TurnEnd, Night and Charge bases.
	/// </summary>
	private bool isDispEffect;

	/// <summary>
	/// Record for this base. InitConquestItem stores the caller's object and UpdateConquestItem
	/// replaces it with the one Update fetches; both rewrite its status field in place.
	/// </summary>
	public ConquestParam _conquestInfo;

	public GameObject _iconRoot;	//指している先はアイコンの大元のオブジェクト、そこにGeoComplexというstencilBuffer?が入っている
	public GameObject _BossIcon;
	public GameObject _EnemyIcon;
	public GameObject _FlagIcon;

	public UISlicedSprite _BossBody;
	public UISlicedSprite _BossHead;
	public UISlicedSprite _Zako00;
	public UISlicedSprite _Zako01;
	public UISlicedSprite _Zako02;
	public UISlicedSprite _Flag;
	public UILabel _txtField;
	public UILabel _txtFieldShadow;
	public UISlicedSprite _namePlate;

	public GameObject _battleEffectRoot;

	public ParticleSystem _battleEffect;
	public ParticleSystem _battleEffectHit;
	public UnityEngine.Material effectSmoke;


	public GameObject _nightEffect;


	/// <summary>
	/// Receiver of the SendMessage calls made in Execute.
	/// </summary>
	private GameObject _parentObj;
	private MapTextureManager _texManager;

	private string _iconTexName;
	private bool _setIcon;
	private bool _isHome;
	/// <summary>
	/// Fetched in InitConquestItem, so setButtonEnable depends on that call having run.
	/// </summary>
	private BoxCollider _coli;
	/// <summary>
	/// _isSmashEffect marks the smash sequence as running. _endSmashEffect is only ever set to
	/// true, so the sequence runs at most once per item, and _isSmashSE limits the clear sound to a
	/// single play.
	/// </summary>
	bool _isSmashEffect;
	bool _endSmashEffect;
	bool _isSmashSE;
	/// <summary>
	/// _smashEffectCounter measures the total sequence time, while _eraseEffectCounter restarts
	/// each time it passes _eraceTime.
	/// </summary>
	float _smashEffectCounter;
	float _eraseEffectCounter;
	readonly int _smashedTime = 1;	//秒指定(整数)
	readonly float _eraceTime = 0.09f;	//秒指定
	readonly float _smashedSETime = 0.5f;	//秒指定
	/// <summary>
	/// Set by startAppearAnim and consumed by the next UpdateConquestItem call.
	/// </summary>
	bool _isStartAppear;
	//***********************************
	//基本処理
	void Awake(){
		isDispEffect = false;
		_setIcon = false;
		_isHome = false;
		_isSmashEffect = false;
		_endSmashEffect = false;
		_isStartAppear = false;
		_isSmashSE = false;
	}

	void Update() {

		// Nothing happens until InitConquestItem has supplied a record.
		if(_conquestInfo != null){
			ConquestParam info = DataManager.conquest.findConquestParam(_conquestInfo.base_id);
			if(info != null){
				UpdateConquestItem(info);
			}
			else{
				// When the lookup finds no record for the home item, the prompt text and balloon
				// are shown only while no party form is enabled.
				if(_isHome){
					// Counts the enabled forms over forms.Length entries; with every form disabled
					// the count stays 0 and the prompt appears.
					int cnt = 0;
					for(int i=0; i<DataManager.conquest.forms.Length; ++i){
						if(DataManager.conquest.GetPartyForm(i).isEnable){
							cnt++;
						}
					}
					if(cnt == 0){
						_txtState.gameObject.SetActive(true);
						_baloon.gameObject.SetActive(true);
					}else{
						_txtState.gameObject.SetActive(false);
						_baloon.gameObject.SetActive(false);
					}
				}
			}
		}
	}
	//***********************************
	public void InitConquestItem(MapTextureManager mapTexManager, GameObject parent, ConquestParam info, bool isHome){
		// Update and getBaseID read _conquestInfo and setButtonEnable reads _coli, so this call
		// has to come first.
		_texManager = mapTexManager;
		_parentObj = parent;

		_conquestInfo = info;
		_isHome = isHome;
		_coli = gameObject.GetComponent<BoxCollider>();

		_iconTexName = string.Empty;

		if (_iconTexName.Length <= 0) {
			_setIcon = false;
		} else {
			_setIcon = true;
		}

		// In daytime with the turn still open, leftover states are mapped onto the record itself.
		// Night clears deck_id to -1, TurnEnd becomes Continue and Charge becomes PrepComq, so the
		// switch below shows the restart text rather than the greyed one.
		if(_conquestInfo.turn_end == false && (DataManager.conquest.isDusk() == false)){
			if(_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Night){
				_conquestInfo.deck_id = -1;
			}else{
				if(_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_TurnEnd){
					_conquestInfo.status = (int)ConquestBaseState.ConquestBaseState_Continue;
				}
				else if(_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Charge){
					_conquestInfo.status = (int)ConquestBaseState.ConquestBaseState_PrepComq;
				}
			}
		}

		// A home item only gets the camp sprite and its label; state text, icons and effects are
		// left untouched.
		if(isHome){
			_nullHomeLabel.SetActive(true);
			_baseSprite.spriteName = _homeIcon;
		}else{
			_nullHomeLabel.SetActive(false);
			_baseState.gameObject.SetActive(true);
			
			//state label
			string stateTxt = string.Empty;
			Color stateTxtCol = new Color(1f,1f,1f,0f);	//透明にしない分バグります
			Color stateBaseCol = new Color(0.8f, 0f, 0f);
			stateTxtCol.a = _txtState.color.a;	//+=する場合はif文の中の乗算に要注意
			stateBaseCol.a = _baseState.color.a;
			// States not listed keep the defaults of a red base and white text. Smashed turns the
			// base blue, and TurnEnd, Charge and Night grey both the text and the base. The alpha
			// of each is taken from the widget, so only RGB changes here.
			switch(_conquestInfo.status)
			{
				case (int)ConquestBaseState.ConquestBaseState_Idle:
					stateTxt = "战斗可能！";
					break;
				case (int)ConquestBaseState.ConquestBaseState_Smashed:
					stateTxt = "攻略结束！";
					stateTxtCol.r = 1f;
					stateTxtCol.g = 1f;
					stateTxtCol.b = 1f;

					stateBaseCol.r = 0.1f;
					stateBaseCol.g = 0.4f;
					stateBaseCol.b = 1f;
					break;
				case (int)ConquestBaseState.ConquestBaseState_TurnEnd:
					if (DataManager.conquest.isDusk())
					{
						stateTxt = "休战中";
					}
					else
					{
						stateTxt = "回合结束";
					}
					stateTxtCol.r = 0.7f;
					stateTxtCol.g = 0.7f;
					stateTxtCol.b = 0.7f;
					
					stateBaseCol.r = 0.3f;
					stateBaseCol.g = 0.3f;
					stateBaseCol.b = 0.3f;
					break;
				case (int)ConquestBaseState.ConquestBaseState_Continue:
					//重開処理
					stateTxt = "战斗重开！";
					break;
				case (int)ConquestBaseState.ConquestBaseState_Charge:
					stateTxt = "蓄力中";
					stateTxtCol.r = 0.7f;
					stateTxtCol.g = 0.7f;
					stateTxtCol.b = 0.7f;
					
					stateBaseCol.r = 0.3f;
					stateBaseCol.g = 0.3f;
					stateBaseCol.b = 0.3f;
					break;
				case (int)ConquestBaseState.ConquestBaseState_PrepComq:
					//重開処理
					stateTxt = "战斗重开！";
					break;
				case (int)ConquestBaseState.ConquestBaseState_Night:
					//敵配備完了
					if(DataManager.conquest.isDusk()){
						stateTxt = "休战中";
					}
					else{
						stateTxt = "休战中";
					}
					stateTxtCol.r = 0.7f;
					stateTxtCol.g = 0.7f;
					stateTxtCol.b = 0.7f;
					
					stateBaseCol.r = 0.3f;
					stateBaseCol.g = 0.3f;
					stateBaseCol.b = 0.3f;
					break;
			}
			

			_txtState.text = stateTxt;
			_txtState.color = stateTxtCol;
			_baseState.color = stateBaseCol;
			
			//field label
			_txtField.text = _conquestInfo.town_name;
			_txtFieldShadow.text = _conquestInfo.town_name;

			//NPC表記
			if(_BossIcon != null && _EnemyIcon != null && _FlagIcon != null)
			{
				if(_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Smashed)
				{
					_BossIcon.SetActive(false);
					_EnemyIcon.SetActive(false);
					_FlagIcon.SetActive(true);

					_namePlate.spriteName = _idlePlate;
					if(DataManager.conquest.isDusk())
					{
						// Unlike UpdateConquestItem, which keeps each sprite's current alpha,
						// these colours carry alpha 0, so the flag, plate and field text start
						// invisible.
						Color col = new Color(0.5f,0.5f,0.5f,0f);
						_Flag.color = col;
						_namePlate.color = col;
						_txtField.color = col;
					}
					else
					{
						Color col = new Color(1f,1f,1f,0f);
						_Flag.color = col;
						_namePlate.color = col;
						_txtField.color = col;
					}
				}
				else if(_conquestInfo.formidable_flag == true)
				{
					_BossIcon.SetActive(true);
					_EnemyIcon.SetActive(false);
					_FlagIcon.SetActive(false);

					_namePlate.spriteName = _enemyPlate;

					// Drawn at half brightness when this base has ended its turn or when it is
					// dusk.
					if((_conquestInfo.turn_end == true) || (DataManager.conquest.isDusk()))
					{
						Color col = new Color(0.5f,0.5f,0.5f,0f);
						_BossBody.color = col;
						_BossHead.color = col;
						_namePlate.color = col;
						_txtField.color = col;
					}
					else
					{
						Color col = new Color(1f,1f,1f,0f);
						_BossBody.color = col;
						_BossHead.color = col;
						_namePlate.color = col;
						_txtField.color = col;
					}
				}
				else
				{
					_BossIcon.SetActive(false);
					_EnemyIcon.SetActive(true);
					_FlagIcon.SetActive(false);

					_namePlate.spriteName = _enemyPlate;

					if((_conquestInfo.turn_end == true) || (DataManager.conquest.isDusk()))
					{
						Color col = new Color(0.5f,0.5f,0.5f,0f);
						_Zako00.color = col;
						_Zako01.color = col;
						_Zako02.color = col;
						_namePlate.color = col;
						_txtField.color = col;
					}
					else
					{
						Color col = new Color(1f,1f,1f,0f);
						_Zako00.color = col;
						_Zako01.color = col;
						_Zako02.color = col;
						_namePlate.color = col;
						_txtField.color = col;
					}
				}

				// 夜フラグ
				if(DataManager.conquest.isDusk()){
					
					// At dusk the battle root shows only while a smash is running, and the night
					// effect shows on every unsmashed base once isDispEffect is on.
					if(_isSmashEffect == true){
						//破壊エフェクト
						_battleEffectRoot.SetActive(true);
					}else{
						_battleEffectRoot.SetActive(false);
					}

					if((_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Smashed) && (isDispEffect == true)){
						//夜エフェクト
						_nightEffect.SetActive(true);
					}else{
						_nightEffect.SetActive(false);
					}
				}
				else {	//（夜フラグじゃない昼状態である）
					// In daytime, bases in TurnEnd, Night or Charge show the engagement effect
					// when isDispEffect is set. All other states show the battle root only during
					// a smash, and the night effect is always off.
					if((_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_TurnEnd) && (_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Night) && (_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Charge)){

						if(_isSmashEffect == true){
							//破壊エフェクト
							_battleEffectRoot.SetActive(true);
						}else{
							_battleEffectRoot.SetActive(false);
						}

						_nightEffect.SetActive(false);
					}else{
						if(isDispEffect == true){
							//交戦中エフェクト
							_battleEffectRoot.SetActive(true);
							//夜エフェクト
							_nightEffect.SetActive(false);
						}else{
							_battleEffectRoot.SetActive(false);
							_nightEffect.SetActive(false);
						}
					}
				}
			}

		}
	}

	//***********************************
	public void UpdateConquestItem(ConquestParam info){
		// Home items are never repainted here, so they never play the appear tweens either.
		if(_isHome){
			return;
		}

		_conquestInfo = info;
		_iconTexName = string.Empty;

		// Same daytime remap as in InitConquestItem, except that a Night record keeps its deck_id.
		if(_conquestInfo.turn_end == false && (DataManager.conquest.isDusk() == false)){
			if(_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Night){
				if(_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_TurnEnd){
					_conquestInfo.status = (int)ConquestBaseState.ConquestBaseState_Continue;
				}else if(_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Charge){
					_conquestInfo.status = (int)ConquestBaseState.ConquestBaseState_PrepComq;
				}
			}
		}


		//state label
		string stateTxt = string.Empty;
		// This mirrors the switch in InitConquestItem, so any change to texts or colours has to be
		// made in both places.
		Color stateTxtCol = new Color(1f,1f,1f);
		Color stateBaseCol = new Color(0.8f, 0f, 0f);
		stateTxtCol.a = _txtState.color.a;	//+=する場合はif文の中の乗算に要注意
		stateBaseCol.a = _baseState.color.a;
		switch(_conquestInfo.status)
		{
		case (int)ConquestBaseState.ConquestBaseState_Idle:
			stateTxt = "战斗可能！";
			break;
		case (int)ConquestBaseState.ConquestBaseState_Smashed:
			stateTxt = "攻略结束！";
			stateTxtCol.r = 1f;
			stateTxtCol.g = 1f;
			stateTxtCol.b = 1f;
			
			stateBaseCol.r = 0.1f;
			stateBaseCol.g = 0.4f;
			stateBaseCol.b = 1f;
			break;
		case (int)ConquestBaseState.ConquestBaseState_TurnEnd:
			if (DataManager.conquest.isDusk())
			{
				stateTxt = "休战中";
			}
			else
			{
				stateTxt = "回合结束";
			}
			stateTxtCol.r = 0.7f;
			stateTxtCol.g = 0.7f;
			stateTxtCol.b = 0.7f;
			
			stateBaseCol.r = 0.3f;
			stateBaseCol.g = 0.3f;
			stateBaseCol.b = 0.3f;
			break;
		case (int)ConquestBaseState.ConquestBaseState_Continue:
			//重開処理
			stateTxt = "战斗重开！";
			break;
		case (int)ConquestBaseState.ConquestBaseState_Charge:
			stateTxt = "蓄力中";
			stateTxtCol.r = 0.7f;
			stateTxtCol.g = 0.7f;
			stateTxtCol.b = 0.7f;
			
			stateBaseCol.r = 0.3f;
			stateBaseCol.g = 0.3f;
			stateBaseCol.b = 0.3f;
			break;
		case (int)ConquestBaseState.ConquestBaseState_PrepComq:
			//重開処理
			stateTxt = "战斗重开！";
			break;
		case (int)ConquestBaseState.ConquestBaseState_Night:
			//敵配備完了
			if(DataManager.conquest.isDusk()){
				stateTxt = "休战中";
			}
			else{
				stateTxt = "休战中";
			}
			stateTxtCol.r = 0.7f;
			stateTxtCol.g = 0.7f;
			stateTxtCol.b = 0.7f;
			
			stateBaseCol.r = 0.3f;
			stateBaseCol.g = 0.3f;
			stateBaseCol.b = 0.3f;
			break;
		}
		
		
		_txtState.text = stateTxt;
		_txtState.color = stateTxtCol;
		_baseState.color = stateBaseCol;
		
		//field label
		_txtField.text = _conquestInfo.town_name;
		_txtFieldShadow.text = _conquestInfo.town_name;
		
		//NPC表記
		if(_BossIcon != null && _EnemyIcon != null && _FlagIcon != null)
		{
			if(_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Smashed)
			{
				_BossIcon.SetActive(false);
				_EnemyIcon.SetActive(false);
				_FlagIcon.SetActive(true);
				
				_namePlate.spriteName = _idlePlate;
				if(DataManager.conquest.isDusk())
				{
					// Copies the flag's current alpha so that only brightness changes; the plate
					// and field text take the same alpha.
					Color col = new Color(0.5f,0.5f,0.5f);
					col.a = _Flag.color.a;
					_Flag.color = col;
					_namePlate.color = col;
					_txtField.color = col;
				}
				else
				{
					Color col = new Color(1f,1f,1f);
					col.a = _Flag.color.a;
					_Flag.color = col;
					_namePlate.color = col;
					_txtField.color = col;
				}
			}
			else if(_conquestInfo.formidable_flag == true)
			{
				_BossIcon.SetActive(true);
				_EnemyIcon.SetActive(false);
				_FlagIcon.SetActive(false);
				
				_namePlate.spriteName = _enemyPlate;

				if((_conquestInfo.turn_end == true) || (DataManager.conquest.isDusk()))
				{
					Color col = new Color(0.5f,0.5f,0.5f);
					col.a = _BossBody.color.a;
					_BossBody.color = col;
					_BossHead.color = col;
					_namePlate.color = col;
					_txtField.color = col;
				}
				else
				{
					Color col = new Color(1f,1f,1f);
					col.a = _BossBody.color.a;
					_BossBody.color = col;
					_BossHead.color = col;
					_namePlate.color = col;
					_txtField.color = col;
				}
			}
			else
			{
				_BossIcon.SetActive(false);
				_EnemyIcon.SetActive(true);
				_FlagIcon.SetActive(false);
				
				_namePlate.spriteName = _enemyPlate;

				if((_conquestInfo.turn_end == true) || (DataManager.conquest.isDusk()))
				{
					Color col = new Color(0.5f,0.5f,0.5f);
					col.a = _Zako00.color.a;
					_Zako00.color = col;
					_Zako01.color = col;
					_Zako02.color = col;
					_namePlate.color = col;
					_txtField.color = col;
				}
				else
				{
					Color col = new Color(1f,1f,1f);
					col.a = _Zako00.color.a;
					_Zako00.color = col;
					_Zako01.color = col;
					_Zako02.color = col;
					_namePlate.color = col;
					_txtField.color = col;
				}
			}

			// 夜フラグ
			if(DataManager.conquest.isDusk()){
				
				// Smash sequence, advanced once per frame while it is dusk, the base is Smashed
				// and the sequence has not yet ended.
				if((_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Smashed) && (_isSmashEffect == true) && (_endSmashEffect == false)){
					//破壊エフェクト
					if ((int)_smashEffectCounter > _smashedTime) {
						_isSmashEffect = false;
						_endSmashEffect = true;
					}
					// Each time the counter passes 0.09 s, the hit burst stops, the icon hidden by
					// setSmashedEffect is shown again and the counter restarts.
					if(_eraseEffectCounter > _eraceTime){
						if(_battleEffectHit.isPlaying)
						{
							_battleEffectHit.Stop ();
						}
						_iconRoot.SetActive (true);
						_eraseEffectCounter = 0f;
					}
					// The counters advance after the checks, so each check sees the totals from
					// the previous frames.
					_smashEffectCounter += Time.deltaTime;
					_eraseEffectCounter += Time.deltaTime;
					if(_battleEffect.isPlaying)
					{
						// Lowers the particle start alpha by one unit per second of frame time,
						// clamped at 0. Starting from 1.0 it reaches 0 after about one second; the
						// new start colour applies only to particles emitted afterwards.
						if(_battleEffect.startColor.a > 0f)
						{
							Color col = _battleEffect.startColor;
							col.a -= Time.deltaTime;
							if(col.a < 0f)
							{
								col.a = 0f;
							}
							_battleEffect.startColor = col;
						}
					}
					if(_battleEffectHit.isPlaying)
					{
						if(_battleEffectHit.startColor.a > 0f)
						{
							Color col = _battleEffectHit.startColor;
							col.a -= Time.deltaTime;
							if(col.a < 0f)
							{
								col.a = 0f;
							}
							_battleEffectHit.startColor = col;
						}
					}
					_battleEffectRoot.SetActive(true);
				}else{
					_battleEffectRoot.SetActive(false);
				}

				if((_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Smashed) && (isDispEffect == true)){
					//夜エフェクト
					_nightEffect.SetActive(true);
				}else{
					_nightEffect.SetActive(false);
				}
			}
			else {	//（夜フラグじゃない昼状態である）
				if((_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_TurnEnd) && (_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Night) && (_conquestInfo.status != (int)ConquestBaseState.ConquestBaseState_Charge)){
					
					// Daytime copy of the smash sequence, with the clear sound added.
					if((_conquestInfo.status == (int)ConquestBaseState.ConquestBaseState_Smashed) && (_isSmashEffect == true) && (_endSmashEffect == false)){
						//破壊エフェクト
						if ((int)_smashEffectCounter > _smashedTime && _isSmashEffect) {
							_isSmashEffect = false;
							_endSmashEffect = true;
						}
						// Plays SE_KYOTEN_CLEAR on the first frame the counter exceeds 0.5 s.
						// _isSmashSE is never cleared, so the sound does not repeat.
						if(_smashEffectCounter > _smashedSETime && !_isSmashSE)
						{
							SoundManager.GetSePlayer().PlaySE("SE_KYOTEN_CLEAR");
							_isSmashSE = true;
						}
						if(_eraseEffectCounter > _eraceTime){
							if(_battleEffectHit.isPlaying)
							{
								_battleEffectHit.Stop ();
							}
							_iconRoot.SetActive (true);
							_eraseEffectCounter = 0f;
						}
						_smashEffectCounter += Time.deltaTime;
						_eraseEffectCounter += Time.deltaTime;
						if(_battleEffect.isPlaying)
						{
							if(_battleEffect.startColor.a > 0f)
							{
								Color col = _battleEffect.startColor;
								col.a -= Time.deltaTime;
								if(col.a < 0f)
								{
									col.a = 0f;
								}
								_battleEffect.startColor = col;
							}
						}
						if(_battleEffectHit.isPlaying)
						{
							if(_battleEffectHit.startColor.a > 0f)
							{
								Color col = _battleEffectHit.startColor;
								col.a -= Time.deltaTime;
								if(col.a < 0f)
								{
									col.a = 0f;
								}
								_battleEffectHit.startColor = col;
							}
						}
						_battleEffectRoot.SetActive(true);
					}else{
						_battleEffectRoot.SetActive(false);
					}
					
					_nightEffect.SetActive(false);
				}else{
					if(isDispEffect == true){
						//交戦中エフェクト
						_battleEffectRoot.SetActive(true);
						//夜エフェクト
						_nightEffect.SetActive(false);
					}else{
						_battleEffectRoot.SetActive(false);
						_nightEffect.SetActive(false);
					}
				}
			}
			
		}
		//***アニメーション***
		if(_isStartAppear)
		{
			// Play(true) runs the tweens forward: position always, and the boss or minor-enemy
			// scale according to formidable_flag. Clearing the flag afterwards makes this fire
			// once per startAppearAnim call.
			_appearAnimPos.Play(true);
			if(_conquestInfo.formidable_flag == true)
			{
				_appearBossAnimScale.Play(true);
			}
			else
			{
				_appearEnemyAnimScale.Play(true);
			}
			_isStartAppear = false;
		}
	}

	//***********************************
	public void DestroyItem(){
		// Deactivating first hides the item and stops its Update at once, before NGUITools.Destroy
		// removes it.
		gameObject.SetActive(false);
		NGUITools.Destroy(gameObject);
	}

	//***********************************
	public void BringIn(){
		gameObject.SetActive(true);
	}

	//***********************************
	public void Dismiss(){
		gameObject.SetActive(false);
	}

	//***********************************************
	//タッチ処理
	//***********************************************
	void Execute(){
		// The home item sends SelectConquestHome with true. Other items play the touch sound and
		// pass their current record to SelectConquestBattle on the parent's components.
		if(_isHome){
			_parentObj.SendMessage("SelectConquestHome",true);
		}else{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_parentObj.SendMessage("SelectConquestBattle",_conquestInfo);
		}
	}

	//*****************************************************
	//全フェードイン終了時に各拠点へ魔獣エフェクトを出す処理
	//*****************************************************
	public void FinishFadeIn()
	{
		// After the fade-in, every effect gated by isDispEffect is allowed to show.
		isDispEffect = true;
	}

	public void setBattleEffect(bool flag){
		//交戦中エフェクトのオン・オフ関数
		isDispEffect = flag;
	}

	public void setSmashedEffect(bool flag){
		//破壊エフェクトのオン・オフ関数
		if (_isSmashEffect != flag) {
			_isSmashEffect = flag;
			if(flag)
			{
				//演出開始時
				if(_endSmashEffect == false)
				{
					//崩壊せずに飛んだ場合、エフェクトの終了まで、アイコンとエフェクトのバグを回避
					_battleEffectRoot.transform.localScale = new Vector3(1.5f,1.5f,1.0f);
					_iconRoot.SetActive(false);
				}
			}
		}
	}

	public bool isSmashedEffect(){
		//破壊エフェクトの表示状態
		return _isSmashEffect;
	}
	public bool isEndSmashedEffect(){
		//破壊エフェクト終了状態
		return _endSmashEffect;
	}

	public int getBaseID(){
		// Needs the record supplied by InitConquestItem.
		return _conquestInfo.base_id;
	}

	public void setButtonEnable(bool flag){
		// Writes to the collider only when its state actually changes.
		if (_coli.enabled != flag) {
			_coli.enabled = flag;
		}
	}

	//***********************************
	//ゲット系
	//***********************************
	public bool isHome(){
		return _isHome;
	}

	public void startAppearAnim()
	{
		_isStartAppear = true;
	}
}
