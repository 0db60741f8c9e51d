/*
 * Drives one row of a mission list. Initialize or InitRepetMission fills the row's labels,
 * sprites, progress bar, detail text and deadline from a normal or repeat mission digest, and the
 * ClearState picks how the row looks. A private ItemState machine then runs the animations:
 * SetReady hides the panel behind a dummy, BringIn grows the dummy (Open), TweenDummyEnd moves to
 * SlideIn so SlideIn can spring the panel in, and TweenRootEnd settles it in Stay. Dismiss springs
 * the panel out and shrinks the dummy through Close to EffectEnd. In Stay, Update swaps the panel
 * for the dummy off screen and asks the parent to refresh once the deadline passes.
 */
using UnityEngine;
using System;

public class MissionListItem : MonoBehaviour {

	// ----------------------------------------------- enum.

	public enum ClearState : int {
		Active = 0,
		Cleared,
		Finished,

		Max,
	};

	/// <summary>
	/// Animation phase of the row. Update, the tween-end handlers and the parent's Is* queries all
	/// read it; InitItem resets it to Stay.
	/// </summary>
	enum ItemState : int {
		Open = 0,
		SlideIn,
		Stay,
		Effect,
		EffectEnd,
		Close,
		SlideOut,
		Disabled,
		NewItem,

		Max,
	};

	// ----------------------------------------------- public var.

	public SpringPosition	_itemRoot;		// パネル。
	public GameObject	_nullEffect;	// クリア時のエフェクト。
	public GameObject	_dummyObj;

	public UIButton		_btnItem;	// パネル全体のタップを取る。
	public UIButtonOffset _btnOffset;	// 押したときの演出。
	public UIButtonTween	_btnTween;	// 詳細の表示切り替え。

	public UISprite		_base;		// 背景のスプライト。
	public UISprite		_icon;		// 左のアイコン。
	public UISprite		_rewardIcon;	// 右の報酬アイコン。

	public UILabel		_title;		// タイトルテキスト。
	public UILabel		_subId;		// 番号テキスト。
	public UILabel		_success;	// 進捗テキスト。
	public UILabel[]	_detail;	//詳細テキスト。

	public UILabel		_clearItemName;	// クリア時の表示名。

	public GameObject	_nullSubId;
	public GameObject	_nullClearMsg;

	public GameObject	_nullProgressBar;
	public Transform	_progressBar;
	public GameObject	_nullInfoIcon;


	public GameObject    _nullTimeInfo;
	public UILabel       _txtTimeLimit;

	public UIButton      _btnGo;

	public Transform _detailWindow;


	// ----------------------------------------------- private var.

	const float _maxTitleWidth = 360.0f;
	const float _maxProgressScale = 335f;

	const string _baseNormal = "mission_buttonPlate_03";
	const string _baseClear = "mission_buttonPlate_04";

	const string _iconFlag  = "mission_icon_flag02";
	const string _iconClown = "mission_icon_crown02";

	const string _iconDaily  = "mission_icon_flag03";
	const string _iconWeekly = "mission_icon_flag04";



	/// <summary>
	/// Spring start for SlideIn and spring target for Dismiss, in the item root's local space; the
	/// resting position is Vector3.zero.
	/// </summary>
	Vector3 _inPos  = new Vector3(-700,0,0);
	Vector3 _outPos = new Vector3(750,0,0);

	Color _lightGray = new Color(0.63f,0.63f,0.63f,1);

	/// <summary>
	/// Height of the detail window with at most one linked quest; each extra linked quest adds one
	/// detail line's scale.y to it.
	/// </summary>
	float _minDetailWindowSizeY = 80f;


	/// <summary>
	/// At most one of these two digests is set at a time, because each initializer nulls the other;
	/// the getters and GetMissionId check _missionData first.
	/// </summary>
	MissionDigest        _missionData;
	RepeatMissionDigest  _repMissionData;
	Transform            _myTrans;

	UITweener	_tweenTarget;
	TweenScale	_dummyTween;
	
	ParticleSystem	_particle;

	PanelMissionBase _parentPanel;

	ItemState	_state;

	int	_worldId;
	int _areaId;
	int _placeId;
	/// <summary>
	/// Deadline compared against DataManager.getServerTime in Update; -1 or any value of 0 or less
	/// means no deadline check.
	/// </summary>
	int	_endTime;

	ClearState	_clearState;

	float	_effectTime;

	/// <summary>
	/// Whether the SlideIn end plays the clear SE; InitItem sets it to true and BringIn overwrites
	/// it.
	/// </summary>
	bool	_playNewItemSE;



	// ----------------------------------------------- method

	// メインプロセスの関数。ここからコールします。

	void Awake() {
		// Starts the cached references as null so CreateParticleEffect builds the particle once
		// and the getters return -1 or null before any initializer runs.
		_particle = null;
		_missionData      = null;
		_repMissionData   = null;
	}


	/// <summary>
	/// State shared by both initializers. It resets the quest-jump target to -1 so OnClickGo does
	/// nothing until a playable quest is found, and clears the deadline. It also puts the row in
	/// Stay with its panel visible at the origin. idx is not read here.
	/// </summary>
	private void InitItem( PanelMissionBase parent, int idx, ClearState state) {

		_myTrans = this.transform;
		
		_parentPanel = parent;
		_clearState = state;

		_worldId = -1;
		_areaId = -1;
		_placeId = -1;

		_playNewItemSE = true;
		_endTime = -1;

		_state = ItemState.Stay;

		if ( _particle != null ) {
			_particle.Stop();
			_particle.gameObject.SetActive(false);
		}

		_tweenTarget = _btnTween.tweenTarget.GetComponent<UITweener>();
		// Plays the detail tween in reverse so its direction starts as Reverse; the Forward checks
		// in SelectItem, CloseDetail and Update depend on this direction.
		_tweenTarget.Play(false);

		

		// パネルを見せる。
		_itemRoot.gameObject.SetActive(true);
		// Keeps the SpringPosition disabled so the panel stays at zero until SlideIn or Dismiss
		// gives it a target and enables it.
		_itemRoot.enabled = false;

		_itemRoot.transform.localPosition = Vector3.zero;
		
		// ダミーを見せる。
		_dummyTween = _dummyObj.GetComponent<TweenScale>();
		_dummyTween.enabled = false;
		_dummyObj.transform.localScale = Vector3.one;

	}


	public void Initialize( PanelMissionBase parent, int idx, MissionDigest mission, ClearState state)
	{

	
		_missionData = mission;
		_repMissionData = null;

		this.InitItem(parent,idx,state);

		_nullTimeInfo.SetActive(false);

		// SetRewardInfo also sets the reward icon; its return value is the display name used in
		// the reward line and the clear label.
		string rewardName = SetRewardInfo(mission.reward);
		int max = mission.max_num;
		int cur = mission.cur_num;

		switch(_clearState){
		case ClearState.Active:
			// 進行中クエスト。
			_btnItem.enabled = true;
			_btnOffset.enabled = true;
			_btnTween.enabled = true;
			_base.color = Color.white;
			_base.spriteName = _baseNormal;
			_icon.spriteName = _iconFlag;

			_base.MarkAsChangedLite();

			_nullProgressBar.SetActive(true);
			_nullClearMsg.SetActive(false);

			string detail_msg = string.Empty;

			// 関連クエストを取得。
			bool exist_quest_ready = false;
			int link_quest_num = 0;

			// Builds one detail line for each linked quest whose quest, area and place all
			// resolve; ids that fail any lookup add nothing. For example, 3 ids with 2 resolvable
			// give link_quest_num = 2.
			if(mission.quest_id !=null && mission.quest_id.Length >0){
       
				for ( int i=0; i<mission.quest_id.Length; i++ ) {
					
					QuestDigest quest = DataManager.quest.findDigest(mission.quest_id[i] );

					
					if ( quest != null ) {

						// 所属エリア。
						int areaId = quest.area_id;
						
						if ( areaId > 0 ) {


							// エリアを見つける。
							daAreaInfo area = DataManager.map.getAreaInfo(areaId);
							
							if( area != null ){
								
								// エリア内のプレイスを見つける。
								daPlaceInfo place = area.getPlace(quest.place_id);
								
								if(place != null){

									string terget_name = Localization.instance.Get("ID_UI_TARGET_QUEST");

									// Only the first listed quest gets the target label; later
									// lines get fixed padding in its place.
									if(link_quest_num == 0){
										detail_msg += terget_name + quest.name + "\n";
									}else{
										detail_msg += "\u3000\u3000\u3000\u3000\u3000\u3000\u3000" +quest.name + "\n";
									}


									link_quest_num ++;           
									
									// エリアが表示可能で、プレイスが有効な場合。
									bool tentative = ( !area.isCapped && place.enable );

									// Only the first quest that is in an uncapped area, has an
									// enabled place and passes isPlayable sets the jump target;
									// later quests still add text but can't overwrite it.
									if ( tentative && exist_quest_ready == false ) {

										// それが受注可能なプレイス。
										exist_quest_ready = DataManager.quest.isPlayable(quest.quest_id);

										if ( exist_quest_ready ) {
											
											// クエスト情報に飛ばせるボタン。
											_worldId = area.worldId;
											_areaId = areaId;
											_placeId = quest.place_id;

											

										}
									}
								}
							}
						}
					}
				}
			}

			if (rewardName.Length > 0 ){
				detail_msg += StrFormat.Replace(Localization.instance.Get("ID_MSG_REWARD_INFO"), new string[]{rewardName, mission.reward.val.ToString()} );
			}

			// クエスト情報に飛ばせるボタン。
			bool exist_link_info = (link_quest_num > 0);

			_btnGo.gameObject.SetActive(exist_link_info);

			// With linked quests the Go button shows, but it only takes taps (collider) and shows
			// the enabled color when a playable quest was found; the text then goes to _detail[1]
			// instead of _detail[0].
			if(exist_link_info){
				_btnGo.collider.enabled = exist_quest_ready;
				_btnGo.UpdateColor(exist_quest_ready,true);

				_detail[0].cachedGameObject.SetActive(false);
				_detail[1].cachedGameObject.SetActive(true);

				_detail[1].text = detail_msg;



			}else{

				_detail[1].cachedGameObject.SetActive(false);
				_detail[0].cachedGameObject.SetActive(true);

				_detail[0].text = detail_msg;

			}

			Vector3 detail_scale = _detailWindow.localScale;
			
			// Example: 3 linked quests with _detail[1] scale.y 24 give 80 + 24 * 2 = 128.
			if(link_quest_num > 1 ){
				float y_size = _minDetailWindowSizeY;
				y_size += _detail[1].cachedTransform.localScale.y *(link_quest_num-1);
				detail_scale.y = y_size;

			}else{
				detail_scale.y = _minDetailWindowSizeY;
			}

			_detailWindow.localScale = detail_scale;


			if( mission.end_time > 0 ) {
				_endTime = mission.end_time;
			}

			break;

		case ClearState.Cleared:
			// クリアした完了していない時。いま現在は押したときの効果など変わらないが、
			// 背景画像と右側のアイコンだけ変える。
			{
				
				_btnItem.enabled = true;
				_btnOffset.enabled = true;
				_btnTween.enabled = false;

				_base.color = Color.white;
				_base.spriteName = _baseClear;
				_icon.spriteName = _iconClown;


				_base.MarkAsChangedLite();

				_nullProgressBar.SetActive(false);
				_nullClearMsg.SetActive(true);

				_clearItemName.text = rewardName + " x " + mission.reward.val;

				// A cleared but unclaimed mission stays listed for the configured grace period
				// past its end time before Update triggers a refresh.
				if( mission.end_time > 0 ) {
					_endTime = mission.end_time + DataManager.config.mission_grace_period;
				}
			}
			break;

		case ClearState.Finished:
			// 報酬も受け取りきった終了したクエストだと、押したときの演出もないし、
			// 背景らしきものも薄いグレー。
			{
				// Finished rows turn off all three button components, so they get no press effect
				// and no detail toggle.
				_btnItem.enabled = false;
				_btnOffset.enabled = false;
				_btnTween.enabled = false;

				_base.color = _lightGray;
				_base.spriteName = _baseNormal;
				_icon.spriteName = _iconClown;


				_base.MarkAsChangedLite();

				_nullProgressBar.SetActive(false);
				_nullClearMsg.SetActive(true);

				_clearItemName.text = "CLEAR!!";
			}
			break;
		}

		// アイコンに大きさを合わせる。
		_icon.MakePixelPerfect();

		this.SetMissionTitle( mission.title, mission.sub_id);

		// 受領したミッションは受け取ったものとなったあと、一覧から消えるまで
		// 一瞬進捗度が０になる仕様が求められた。

		// クリアしたミッションは成功と明記するように求められた。
		if(_clearState == ClearState.Active){
			// テキストを構成。
			_success.text = StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_PROCESSING"), new string[]{ cur.ToString(), max.ToString() } );

			// At zero progress the bar is hidden instead of scaled to width 0.
			if ( cur == 0 ) {
				_progressBar.gameObject.SetActive(false);
			} else {
				_progressBar.gameObject.SetActive(true);

				// プログレスバーを構成。
				Vector3 progress_scale = _progressBar.localScale;
				
				// The >= check caps overshoot and also handles max of 0 or less without dividing
				// by it; e.g. cur 3, max 4 gives 335 * 0.75 = 251.25.
				if ( cur >= max ) {
					progress_scale.x = _maxProgressScale;
				} else {
					progress_scale.x = _maxProgressScale * ( (float)cur / (float)max ) ;
				}

				_progressBar.localScale = progress_scale;
			}

			// 説明を持っていれば、詳細を見せるボタンを残す。
			bool exist_info = (mission.help != null && mission.help.Length > 0) ;
			// The info icon's active state is later read by SelectItem to decide whether to show
			// help or dismiss it.
			_nullInfoIcon.SetActive( exist_info );

		

		} else {

			_nullInfoIcon.SetActive(false);

			
		}

		// 非アクティブ。
		_dummyObj.SetActive(false);
	}


	/// <summary>
	/// Repeat-mission version of Initialize: no linked quests, so the Go button is always hidden,
	/// and a time-limit label is shown. The switch has cases for Active and Cleared only.
	/// </summary>
	public void InitRepetMission( PanelMissionBase parent, int idx, RepeatMissionDigest mission, ClearState state )
	{
		
		_missionData = null;
		_repMissionData = mission;

		this.InitItem(parent,idx,state);

		_nullTimeInfo.SetActive(true);

		

		string rewardName = SetRewardInfo(mission.reward);
		int max = mission.max_num;
		int cur = mission.cur_num;

		switch(_clearState){
		case ClearState.Active:
			// 進行中クエスト。
			_btnItem.enabled = true;
			_btnOffset.enabled = true;
			_btnTween.enabled = true;
			_base.color = Color.white;
			_base.spriteName = _baseNormal;
			
			if(mission.type == DataTable.REP_TYPE.TYPE_DAILY){
				_icon.spriteName = _iconDaily;	
			}else{
				_icon.spriteName = _iconWeekly;	
			}

			_base.MarkAsChangedLite();

			_nullProgressBar.SetActive(true);
			_nullClearMsg.SetActive(false);

			string detail_msg = string.Empty;

		
			
			if (rewardName.Length > 0 ){
				detail_msg += StrFormat.Replace(Localization.instance.Get("ID_MSG_REWARD_INFO"), new string[]{rewardName, mission.reward.val.ToString()} );
			}

			// クエスト情報に飛ばせるボタン。
			bool exist_link_info = false;

			_btnGo.gameObject.SetActive(exist_link_info);

			_detail[1].cachedGameObject.SetActive(false);
			_detail[0].cachedGameObject.SetActive(true);

			_detail[0].text = detail_msg;
			
			Vector3 detail_scale = _detailWindow.localScale;
			
			detail_scale.y = _minDetailWindowSizeY;
			_detailWindow.localScale = detail_scale;

			// Unlike Initialize, the deadline is copied even when it is 0 or less; Update ignores
			// such values.
			int end_time = mission.end_time;


			string timeStr = DataManager.getDiffTime( end_time, true );
			_txtTimeLimit.text = "离任务结束为止　" + timeStr;
			
			_endTime = mission.end_time;
			
			break;
			
		case ClearState.Cleared:
			// クリアした完了していない時。いま現在は押したときの効果など変わらないが、
			// 背景画像と右側のアイコンだけ変える。
			{
				
				_btnItem.enabled = true;
				_btnOffset.enabled = true;
				_btnTween.enabled = false;
				
				_base.color = Color.white;
				_base.spriteName = _baseClear;
				_icon.spriteName = _iconClown;
				
				
				_base.MarkAsChangedLite();
				
				_nullProgressBar.SetActive(false);
				_nullClearMsg.SetActive(true);

				_clearItemName.text = rewardName + " x " + mission.reward.val;
				
				int limit_time = mission.limit_time;

				string limitStr = DataManager.getDiffTime( limit_time, true );
				_txtTimeLimit.text = "离受领结束为止　" + limitStr;

				// For a cleared repeat mission the deadline is the claim limit instead of the
				// mission end time.
				_endTime = mission.limit_time;
			}
			break;
			
		
		}
		
		// アイコンに大きさを合わせる。
		_icon.MakePixelPerfect();
		
		this.SetMissionTitle( mission.title, mission.sub_id);
		
		// 受領したミッションは受け取ったものとなったあと、一覧から消えるまで
		// 一瞬進捗度が０になる仕様が求められた。
		
		// クリアしたミッションは成功と明記するように求められた。
	
		if(_clearState == ClearState.Active){
			// テキストを構成。
			_success.text = StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_PROCESSING"), new string[]{ cur.ToString(), max.ToString() } );
			
			if ( cur == 0 ) {
				_progressBar.gameObject.SetActive(false);
			} else {
				_progressBar.gameObject.SetActive(true);
				
				// プログレスバーを構成。
				Vector3 progress_scale = _progressBar.localScale;
				
				if ( cur >= max ) {
					progress_scale.x = _maxProgressScale;
				} else {
					progress_scale.x = _maxProgressScale * ( (float)cur / (float)max ) ;
				}
				
				_progressBar.localScale = progress_scale;
			}
			
			// 説明を持っていれば、詳細を見せるボタンを残す。
			bool exist_info = (mission.help != null && mission.help.Length > 0) ;
			_nullInfoIcon.SetActive( exist_info );
			
			
			
		} else {
			
			_nullInfoIcon.SetActive(false);
			
			
		}
		
		// 非アクティブ。
		_dummyObj.SetActive(false);
	}


	/// <summary>
	/// Returns the second name from ItemTreasureBox.GetIconName, which the callers use as the
	/// reward's display name, and an empty string for a null reward. The icon shows only when a
	/// first (sprite) name is returned.
	/// </summary>
	private string SetRewardInfo( ItemDetail rewardItem )
	{
		
		// 報酬アイテムに矛盾があるのでエラー。
		if(rewardItem == null) {
			_rewardIcon.enabled = false;
			return string.Empty;
		}
		
		string spriteName = string.Empty;
		string spriteName2 = string.Empty;

		ItemTreasureBox.GetIconName(rewardItem, out spriteName,out spriteName2);

		// For chara_rf rewards the job type name of the reinforce entry is appended in full-width
		// parentheses; with no entry the name is left as is.
		if ( rewardItem.type == TreasureKind.chara_rf ) {
			charaReinParam rein = DataManager.chara.getReinforce( rewardItem.id );

			if ( rein != null ) {
				spriteName2 = spriteName2+ "（" +  ItemTreasureBox._jobTypeName[rein.jobtype]  + "）";
			}
		}

		// スプライトが確かに指定されている場合のみ表示。
		if ( spriteName.Length > 0 ) {
			_rewardIcon.enabled = true;
			_rewardIcon.spriteName = spriteName;
			_rewardIcon.MakePixelPerfect();
		} else {
			_rewardIcon.enabled = false;
		}
		
		return spriteName2;
	
	}
	
	/// <summary>
	/// Shows the sub id row only for a non-empty sub id, then narrows the title horizontally so its
	/// width fits _maxTitleWidth.
	/// </summary>
	private void SetMissionTitle( string title, string subTitle )
	{
			
		// タイトルを設定。
			_title.text = title;

		// 番号があれば番号を振る。
			if ( subTitle != null && subTitle.Length > 0 ) {
				_nullSubId.SetActive(true);
				_subId.text = subTitle;
			} else {
				_nullSubId.SetActive(false);
			}

		// 改行などを考えず、横幅が上限を超えていた場合、縮小する。
		// ２行を超えるテキストはカットすることがあります、
		
		Vector2 printedSize =  _title.font.CalculatePrintedSize(title, true,  UIFont.SymbolStyle.None );
			
			// 現在の大きさ。
			Vector3 scale =  _title.cachedTransform.localScale;
			
			// 実際の大きさ。
			float orig_width = scale.y * printedSize.x;
			
			// 上限を超えたとき。
			if ( orig_width > _maxTitleWidth ) {
				// Example: scale.y 20 and a printed width of 24 give 480 > 360, so scale.x = 20 *
				// 0.75 = 15; shorter titles keep x equal to y.
				scale.x = scale.y * (_maxTitleWidth / orig_width) ;
			} else {
				scale.x = scale.y;
			}
			
			// 計算した大きさを適応する。
			_title.cachedTransform.localScale = scale;
	}


	/// <summary>
	/// Runs per frame but only acts in Stay (visibility culling and deadline), Effect (countdown)
	/// and Open/Close (asks the parent to re-lay out the table while the dummy tween resizes).
	/// </summary>
	void Update() {

		switch(_state) {
			
		case ItemState.Stay:

			{
				// 使ってないエリアは、削除したいので、表示をオフ。
				float pos = _myTrans.position.y;
				float border = _parentPanel.GetListBorderPosY();
				
				if ( _itemRoot.gameObject.activeSelf ) {
					// Outside the band the detail is closed and help dismissed if the tween is
					// Forward, the particle is stopped, and the panel is swapped for the dummy. A
					// position exactly on the border neither hides nor reshows.
					if ( pos > border || pos < -border ) {
						if ( _tweenTarget.direction == AnimationOrTween.Direction.Forward ) {
							_tweenTarget.Toggle();
							_parentPanel.DismissHelp();
						}
						
						if ( _particle != null ) {
							_particle.Stop();
							_particle.gameObject.SetActive(false);
						}
						_itemRoot.gameObject.SetActive(false);
						_dummyObj.SetActive(true);
						
					} else {
						if ( _endTime > 0 ) {
							if ( _endTime < DataManager.getServerTime() ) {
								// Reset to -1 before the refresh so the refresh is requested only
								// once for this deadline.
								_endTime = -1;
								_parentPanel.UpdateMissionList();
							}
						}
					}
				} else if ( pos < border && pos > -border ) {
					_itemRoot.gameObject.SetActive(true);
					_dummyObj.SetActive(false);
				}
			}

			break;

		case ItemState.Effect:

			// _effectTime comes from the parent's SetClearEffect; when it drops below zero,
			// Dismiss starts the slide out.
			_effectTime -= Time.deltaTime;

			if ( _effectTime < 0.0f ) {
				this.Dismiss();
			}

			break;

		case ItemState.Open:
		case ItemState.Close:
			_parentPanel.RepositionTable();
			break;

		}
	}

	/// <summary>
	/// -1 when neither initializer has run.
	/// </summary>
	public int GetMissionId()
	{
		if(_missionData != null){
			return _missionData.id;
		}else if(_repMissionData != null){
			return _repMissionData.id;
		}
		return -1;
	
	}

	// リピートするミッションかどうか。
	public bool IsRepeatMission()
	{
		if(_repMissionData != null){
			return true;
		}

		return false;
	}

	public MissionDigest GetMissionDigest()
	{
		return _missionData;
	}

	public RepeatMissionDigest GetRepMissionDigest()
	{
		return _repMissionData;
	}

	public ItemDetail GetRewardItemDetail()
	{
		if(_missionData != null){
			return _missionData.reward;
		}else if(_repMissionData != null){
			return _repMissionData.reward;
		}
		return null;
	}
	


	public void ResetItem() {
		// Resets the detail tween to its start without playing it.
		_tweenTarget.ResetForward();
	}
	
	public void CloseDetail() {
		// Toggles only when the direction is Forward, so repeated calls do not toggle it back.
		if ( _tweenTarget.direction == AnimationOrTween.Direction.Forward ) {
			_tweenTarget.Toggle();
		}
	}




	/// <summary>
	/// Deactivates first so the object is hidden at once, before NGUITools.Destroy removes it.
	/// </summary>
	public void DestroyItem() {
		gameObject.SetActive(false);
		NGUITools.Destroy(gameObject);
	}

	public void SetClearEffect() {
		
	
		SoundManager.GetSePlayer().PlaySE("SE_MISSION_CLEAR");

		Vector3 pos = _myTrans.position;
		pos.z = 0.0f;
		
		// The parent places the clear effect at the row's world position with z flattened to 0,
		// and returns how long Update should wait before Dismiss.
		float time = _parentPanel.SetClearEffect(pos);
		
		_state = ItemState.Effect;
		
		_effectTime = time;
		
	}


	// Animation の終わりを取る。
	public bool IsEffectEnd() {
		return ( _state == ItemState.Close || 	_state == ItemState.EffectEnd );
	}




	/// <summary>
	/// Requires _dummyTween, which InitItem sets up; TweenDummyEnd later moves Open to SlideIn.
	/// </summary>
	public void BringIn(bool playSE) {
		_playNewItemSE = playSE;
		_state = ItemState.Open;
		_dummyTween.Play(true);
	}


	/// <summary>
	/// The spring moves the panel to _outPos; TweenRootEnd then sees SlideOut and starts the dummy
	/// shrink.
	/// </summary>
	public void Dismiss() {
		_state = ItemState.SlideOut;
		_dummyObj.SetActive(true);
		_itemRoot.target = _outPos;
		_itemRoot.enabled = true;
	}



	// 画面表示を消す。
	public void SetReady() {
		// Creates or resets the particle here; TweenRootEnd needs it when a SlideIn ends, so
		// SetReady must run before SlideIn.
		this.CreateParticleEffect();
		_state = ItemState.NewItem;
		_dummyObj.SetActive(true);
		_itemRoot.gameObject.SetActive(false);
		_dummyObj.SetActive(true);
		_dummyObj.transform.localScale = Vector3.one;
		_dummyTween.enabled = true;
		_dummyTween.ResetForward();
	}


	public bool IsNewItem() {
		return ( _state == ItemState.NewItem );
	}
	public bool IsItemOut() {
		return ( _state == ItemState.Disabled );
	}
	public bool IsItemReady() {
		return ( _state == ItemState.Stay );
	}

	public bool IsReadyToSlideIn() {
		return ( _state == ItemState.SlideIn );
	}

	/// <summary>
	/// Does nothing unless TweenDummyEnd has already moved the row to SlideIn; the panel then
	/// starts at _inPos and springs to zero.
	/// </summary>
	public void SlideIn() {

		if ( _state != ItemState.SlideIn ) {
			return;
		}

		_dummyObj.SetActive(false);
		_itemRoot.gameObject.SetActive(true);

		_itemRoot.transform.localPosition = _inPos;
		_itemRoot.target = Vector3.zero;
		_itemRoot.enabled = true;
	}
	

	/// <summary>
	/// After ResetForward and Play(true) the direction is Forward, so the SelectItem call takes its
	/// open branch.
	/// </summary>
	public void ShowItem() {

		// パネル本体が Hide されている場合は、見える状態にする。
		if ( _tweenTarget.gameObject.activeSelf == false ) {
			_tweenTarget.gameObject.SetActive(true);
		}
		_tweenTarget.ResetForward();
		_tweenTarget.Play(true);

		this.SelectItem();
	}





	private void CreateParticleEffect() {

		if ( _particle == null ) {
			// Loads the prefab and adds it under _nullEffect only the first time; later calls
			// reuse the same particle and just stop and hide it.
			GameObject particleObj = NGUITools.AddChild( _nullEffect, Resources.Load("2D/Prefab/Map/Effect_MissionBox_kira") as GameObject);
			_particle = particleObj.GetComponent<ParticleSystem>();
		}
		
		_particle.Stop();
		_particle.gameObject.SetActive(false);
	
	}



	
	/// <summary>
	/// Ignores taps while PanelQuickInfo.onShow is false and on Finished rows. Cleared rows request
	/// the reward; Active rows toggle their detail through SelectItem.
	/// </summary>
	void OnSelectItem() {
		if(!PanelQuickInfo.onShow){
			//他のパネルが展開中なら反応しない
			return;
		}

		// 報酬も受け取り済みなら、何もしない。
		if ( _clearState == ClearState.Finished ) {
			return;
		}
	
		// 共通のSE。

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// 報酬受け取り前状態なら、報酬受け取りを試みる。
		if ( _clearState == ClearState.Cleared) {
			
			_parentPanel.RecieveReward(this);
		} else {
			
			this.SelectItem();
		}
	}
	
	void SelectItem() {
		
		// 選択状態情報を作る。
		bool doOpen = false;

		// A Forward detail tween counts as opening: help is shown if the info icon is active,
		// otherwise dismissed. The parent gets the result through OnSelectMission.
		if ( _tweenTarget.direction == AnimationOrTween.Direction.Forward ) {
			doOpen = true;

			// 情報ボタンがある場合は表示。
			if ( _nullInfoIcon.activeSelf ) {

				if(_missionData != null){
					_parentPanel.OnTapHelp(_missionData.help);
				}else if(_repMissionData != null){
					_parentPanel.OnTapHelp(_repMissionData.help);
				}
			} else {
				_parentPanel.DismissHelp();
			}
		} else {
			_parentPanel.DismissHelp();
		}

		_parentPanel.OnSelectMission(this,doOpen);

	}





	// 次の曜日が来る時（今以外かもしれないの）
	
	// day 日付
	// wantDayOfWeek  どの曜日
	private static DateTime GetNearestDayOfWeek(DateTime day, DayOfWeek wantDayOfWeek)
	{
		// Always gives 1 to 7 days ahead, never the same day; e.g. Monday (1) wanting Wednesday
		// (3): (6 - 1 + 3) % 7 + 1 = 2, and Monday wanting Monday gives 7.
		int gaptmp = ((6 - (int)day.DayOfWeek + (int)wantDayOfWeek) % 7) + 1;
		return day.AddDays(gaptmp);
	}

	void OnClickGo()
	{
		if(!PanelQuickInfo.onShow){
			//他のパネルが展開中なら反応しない
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		if(_parentPanel != null){

			// Both ids are -1 from InitItem unless a playable linked quest was found, so rows
			// without one don't jump. The mission id is stored in the static field before the
			// parent is called.
			if(_areaId > 0 && _placeId >= 0){
				PanelMissionBase._selectedQuestMission = GetMissionId();

				_parentPanel.OnClickGo(_worldId,_areaId,_placeId );

			}
		}
	}




	// それぞれの動作の終わりを取る。
	private void TweenRootEnd() {
		// Called when the panel's spring ends: a SlideIn end starts the particle and settles in
		// Stay. A SlideOut end hides the panel and plays the dummy tween backward toward Close and
		// EffectEnd.
		switch ( _state ) {
			
		case ItemState.SlideIn:
            {
				if (_playNewItemSE) { 
					SoundManager.GetSePlayer().PlaySE("SE_MISSION_CLEAR");
				}

				_particle.gameObject.SetActive(true);
				_particle.Play();
				_dummyObj.SetActive(false);
            }
			_state = ItemState.Stay;
			break;

		case ItemState.SlideOut:
			_itemRoot.gameObject.SetActive(false);
			_state = ItemState.Close;
			_dummyObj.SetActive(true);
			_dummyTween.enabled = true;
			_dummyTween.ResetForward(false);
			_dummyTween.Play(false);
			break;
		}
	}

	private void TweenDummyEnd() {
		// End of the dummy tween: Close becomes EffectEnd (IsEffectEnd stays true) and Open
		// becomes SlideIn. The table is re-laid out in every state, since the dummy's size has
		// changed.
		switch ( _state ) {
		case ItemState.Close:
			_state = ItemState.EffectEnd;
			break;
		case ItemState.Open:
			_state = ItemState.SlideIn;
			break;
		}
		_parentPanel.RepositionTable();
	}



}
