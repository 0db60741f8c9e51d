using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "SelectBattle" sequence: builds the field from DataManager.battle (ground, camera, GUI,
/// the party with its helper, the enemy waves of BattleDataManager), runs the battle frame by
/// frame until it is won, lost or timed up, sends the result to the server, shows the result
/// panel, then leaves to "Reward" when cards dropped, else to "Map".
/// </summary>
public class BattleManager : MonoBehaviour
{
	public enum eBattleSeq
	{
		Init,
		Load,
		Battle,
		Win,
		Lose,
		TimeUp,
		WaitServer,
		ResultWin,
		ResultLose,
		Exit,
	}

	public enum eBattleFieldType
	{
		kBattle0306,
		kBattle2,
		kBattle3,
		kBattle4,
		kBattle0507,
		kBattle0508C,
	}

	internal eBattleFieldType _kBattleFieldType = eBattleFieldType.kBattle0306;
	internal GameObject _CharaPrefab;

	static private BattleManager _instance = null;

	private eBattleSeq _seq = eBattleSeq.Init;
	private bool _pause;
	private float _speed = 1.0f;
	private float _fastSpeed = Constants.BATTLE_SPEED_FAST;
	private float _battleTime;
	private bool _overLine;
	private bool _giveUp;
	private int _continueNum;
	private bool _isNPCBattle;
	private CharaBehavior _helper;

	private GroundManager _ground;
	private PlayerManager _playerManager;
	private EnemyManager _enemyManager;
	private InterfaceManager _interfaceManager;
	private PanelResultWin _resultWin;
	private PanelResultLose _resultLose;

	internal bool isNPCBattle { get { return _isNPCBattle; } }

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if( _instance == this )
			_instance = null;
		Time.timeScale = 1.0f;
	}

	static public BattleManager Get()
	{
		return _instance;
	}

	/// <summary>
	/// The mission result of a battle that counts no mission (the tutorial's scripted battles).
	/// </summary>
	static public int[] dummyMissionResult()
	{
		return new int[0];
	}

	public eBattleSeq GetBattleSequence()
	{
		return _seq;
	}

	//------------------------------------------------------------------
	// Pause and speed
	//------------------------------------------------------------------

	public bool IsPause()
	{
		return _pause;
	}

	public void PauseGame( bool pause )
	{
		_pause = pause;
		Time.timeScale = _pause ? 0.0f : _speed;
	}

	public void SetBattleSpeed( float speed )
	{
		_speed = speed;
		if( !_pause )
			Time.timeScale = _speed;
	}

	public void SetBattleFastSpeed()
	{
		SetBattleSpeed( _fastSpeed );
	}

	public float GetFastSpeedValue()
	{
		return _fastSpeed;
	}

	/// <summary>
	/// Sets the fast-play speed; it applies at once while fast play is on.
	/// </summary>
	public void SetFastSpeedValue( float speed )
	{
		_fastSpeed = speed;
		if( DataManager.battle.fastPlay )
			SetBattleSpeed( _fastSpeed );
	}

	//------------------------------------------------------------------
	// Fighters
	//------------------------------------------------------------------

	public List<CharaBehavior> GetAllCharaList()
	{
		List<CharaBehavior> list = new List<CharaBehavior>();
		if( _playerManager != null )
			list.AddRange( _playerManager.members );
		if( _enemyManager != null )
			list.AddRange( _enemyManager.enemies );
		return list;
	}

	public List<CharaBehavior> GetAllCharaList( eCharaType type )
	{
		List<CharaBehavior> list = new List<CharaBehavior>();
		if( type != eCharaType.ENEMY && _playerManager != null )
			list.AddRange( _playerManager.members );
		if( type != eCharaType.PLAYER && _enemyManager != null )
			list.AddRange( _enemyManager.enemies );
		return list;
	}

	/// <summary>
	/// Adds the fighters of type to ret: alive keeps the living; reserve takes the reserve
	/// members off the field, field the members on it; helper takes the helper.
	/// </summary>
	public void GetMemberList( List<CharaBehavior> ret, eCharaType type, bool alive, bool reserve, bool field, bool helper )
	{
		List<CharaBehavior> all = GetAllCharaList( type );
		for( int i = 0; i < all.Count; i++ )
		{
			CharaBehavior c = all[i];
			if( c == null )
				continue;
			if( c._isActive ? !field : !reserve )
				continue;
			if( alive && !c.IsAlive() )
				continue;
			if( !helper && c._param.isHelper )
				continue;
			ret.Add( c );
		}
	}

	public List<CharaBehavior> GetMemberList( eCharaType type, bool alive, bool reserve, bool field, bool helper )
	{
		List<CharaBehavior> ret = new List<CharaBehavior>();
		GetMemberList( ret, type, alive, reserve, field, helper );
		return ret;
	}

	/// <summary>
	/// The living fighters of type on the field, ordered as targetType asks (lowest or highest
	/// HP, max HP, attack, level, distance from self...). asSub tells that the target type means
	/// the whole group, so every one of them is a target. ignore is left out.
	/// </summary>
	public List<CharaBehavior> GetMemberList( eCharaType type, TARGET_TYPE targetType, CharaBehavior self, CharaBehavior ignore, out bool asSub )
	{
		List<CharaBehavior> list = GetMemberList( type, true, false, true, true );
		if( ignore != null )
			list.Remove( ignore );
		string name = targetType.ToString();
		// The p, o and a variants order the same way as the plain one.
		if( name.Length > 1 && char.IsLower( name[0] ) )
			name = name.Substring( 1 );
		asSub = name.StartsWith( "GROUP_ALL" );
		if( name == "MYSELF" )
		{
			list.Clear();
			if( self != null )
				list.Add( self );
			return list;
		}
		if( name.EndsWith( "NOMYSELF" ) )
			list.Remove( self );

		Func<CharaBehavior, float> key = null;
		Vector3 pos = ( self != null ) ? self.cachedTransform.position : Vector3.zero;
		if( name.StartsWith( "HP_LOWRATE" ) || name.StartsWith( "HP_HIGHTRATE" ) )	key = c => c._param.hp * c._param.inv_hpMax;
		else if( name.StartsWith( "HPMAX" ) )		key = c => c._param.hpMax;
		else if( name.StartsWith( "HP" ) )			key = c => c._param.hp;
		else if( name.StartsWith( "ATK" ) )			key = c => c._param.normalAtk;
		else if( name.StartsWith( "LEVEL" ) )		key = c => c._param.lv;
		else if( name.StartsWith( "DISTANCE" ) )	key = c => ( c.cachedTransform.position - pos ).magnitude;
		else if( name.StartsWith( "APPANAGE" ) )	key = c => Mathf.Abs( c.cachedTransform.position.x - pos.x );
		if( key != null )
		{
			bool high = name.Contains( "HIGHT" ) || name.Contains( "FAR" );
			list.Sort( ( x, y ) => high ? key( y ).CompareTo( key( x ) ) : key( x ).CompareTo( key( y ) ) );
		}
		return list;
	}

	/// <summary>
	/// The helper borrowed for this battle, or null.
	/// </summary>
	public CharaBehavior FindHelper()
	{
		return _helper;
	}

	/// <summary>
	/// The friend request after a win can start at once.
	/// </summary>
	public bool IsWaitReqFriend()
	{
		return false;
	}

	public void RequestGiveUp()
	{
		_giveUp = true;
	}

	internal void OnCharaDead( CharaBehavior chara, CharaBehavior killer )
	{
		if( chara._type == eCharaType.ENEMY )
			_enemyManager.OnEnemyDead( chara, killer );
	}

	/// <summary>
	/// An enemy walked past the player's end line: the battle is lost.
	/// </summary>
	internal void OnEnemyOverLine( CharaBehavior enemy )
	{
		if( _seq != eBattleSeq.Battle )
			return;
		_overLine = true;
		_seq = eBattleSeq.Lose;
	}

	//------------------------------------------------------------------
	// The sequence
	//------------------------------------------------------------------

	void Start()
	{
		_kBattleFieldType = GetFieldType();

		GameObject cam = new GameObject( "BattleCamera" );
		cam.transform.parent = transform;
		cam.transform.position = new Vector3( 4.5f, 8.0f, -6.0f );
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraManager>();

		_CharaPrefab = new GameObject( "CharaPrefab" );
		_CharaPrefab.transform.parent = transform;
		GameObject scope = new GameObject( "Scope" );
		scope.transform.parent = _CharaPrefab.transform;

		gameObject.AddComponent<BattleEffectManager>();
		_enemyManager = gameObject.AddComponent<EnemyManager>();
		_playerManager = gameObject.AddComponent<PlayerManager>();
		_interfaceManager = gameObject.AddComponent<InterfaceManager>();

		GameObject ground = new GameObject( "GroundManager" );
		ground.transform.parent = transform;
		_ground = ground.AddComponent<GroundManager>();
		_ground._bgBack.AddComponent<MeshRenderer>();
		_ground._bgBaseColor = Color.white;
		_ground._bgWarnColor = Color.red;
		_ground.RequestAssetBundle();

		_enemyManager.SetWaves( BattleDataManager.GetEnemyList() );
		_enemyManager.LoadEnemies();
		LoadParty();
	}

	/// <summary>
	/// The scene of the quest step's field, as SequenceManager loads it for "SelectBattle".
	/// </summary>
	public static string GetSceneName()
	{
		return GetFieldType().ToString().Substring(1);
	}

	/// <summary>
	/// The layout of the quest step being played (the first before any is reached); the 6 x 3 field when it names none.
	/// </summary>
	private static eBattleFieldType GetFieldType()
	{
		daQuest quest = DataManager.quest;
		if( quest == null || quest.lastPlayedQuest == null )
			return eBattleFieldType.kBattle0306;
		QuestDigest digest = quest.findDigest( quest.lastPlayedQuest.quest_id );
		if( digest == null || digest.field_type == null )
			return eBattleFieldType.kBattle0306;
		int step = Mathf.Max( digest.stepCurrent, 0 );
		if( step >= digest.field_type.Length )
			return eBattleFieldType.kBattle0306;
		int type = digest.field_type[step];
		return Enum.IsDefined( typeof(eBattleFieldType), type ) ? (eBattleFieldType)type : eBattleFieldType.kBattle0306;
	}

	/// <summary>
	/// The cards of the chosen party (main then reserve); none means the starter NPC party.
	/// </summary>
	private List<CardInfo> GetPartyCards( out int mainNum )
	{
		List<CardInfo> cards = new List<CardInfo>();
		mainNum = 0;
		PartyForm form = DataManager.user.player.GetPartyForm( DataManager.battle.partyIdx );
		if( form == null )
			return cards;
		foreach( long idx in form.mainForm )
		{
			CardInfo info = ( idx > 0 ) ? DataManager.user.player.GetCardInfoByIndex( idx ) : null;
			if( info != null )
				cards.Add( info );
		}
		mainNum = cards.Count;
		if( form.subForm != null )
		{
			foreach( long idx in form.subForm )
			{
				CardInfo info = ( idx > 0 ) ? DataManager.user.player.GetCardInfoByIndex( idx ) : null;
				if( info != null )
					cards.Add( info );
			}
		}
		return cards;
	}

	private void LoadParty()
	{
		int mainNum;
		List<CardInfo> cards = GetPartyCards( out mainNum );
		_isNPCBattle = ( cards.Count == 0 );
		if( _isNPCBattle )
		{
			BattleDataManager.CheckDefaultMain();
			foreach( int cid in BattleDataManager.GetInitialMainCharaList() )
				CharacterFactory.LoadCharacter( cid, -1, true, eCharaType.PLAYER, false );
		}
		foreach( CardInfo info in cards )
			CharacterFactory.LoadCharacter( info.ID, info.weaponid, true, eCharaType.PLAYER, false );
		FriendInfo helper = DataManager.battle.selectedHelper;
		if( helper != null && helper.card != null )
			CharacterFactory.LoadCharacter( helper.card.ID, helper.card.weaponid, true, eCharaType.PLAYER, false );
	}

	/// <summary>
	/// Places the party from the player's back column forward, then the helper.
	/// </summary>
	private void CreateParty()
	{
		int mainNum;
		List<CardInfo> cards = GetPartyCards( out mainNum );
		int slot = 0;
		if( _isNPCBattle )
		{
			foreach( int cid in BattleDataManager.GetInitialMainCharaList() )
			{
				BattleParam param = new BattleParam();
				param.CreateByID( cid, true, eCharaType.PLAYER );
				param.PostCharaCreate();
				AddPlayer( param, slot++, true );
			}
		}
		for( int i = 0; i < cards.Count; i++ )
		{
			BattleParam param = new BattleParam();
			CardInfo info = cards[i];
			param.CreatePlayer( info, false, false, info.weaponReserve == null, null );
			bool field = i < mainNum && i < Constants.MAX_FIELD_CHARA_NUM;
			AddPlayer( param, field ? slot++ : -1, field );
		}
		FriendInfo helper = DataManager.battle.selectedHelper;
		if( helper != null && helper.card != null )
		{
			BattleParam param = new BattleParam();
			param.CreatePlayer( helper.card, true, helper.isFriend, helper.card.weaponReserve == null, helper );
			_helper = AddPlayer( param, slot++, true );
		}
	}

	private CharaBehavior AddPlayer( BattleParam param, int slot, bool field )
	{
		int depth = GroundManager.groundDepth;
		int n = Math.Max( slot, 0 );
		int x = GroundManager.groundWidth - 1 - n / depth;
		int z = ( depth - 1 ) - n % depth;
		int index = _playerManager.members.Count;
		GameObject obj = CharacterFactory.CreateCharacterByParam( eCharaType.PLAYER, param, "Chara" + index, x, z );
		obj.transform.parent = transform;
		CharaBehavior chara = obj.GetComponent<CharaBehavior>();
		chara._index = index;
		_playerManager.AddMember( chara );
		if( !field )
		{
			chara._isActive = false;
			obj.SetActive( false );
		}
		return chara;
	}

	void Update()
	{
		switch( _seq )
		{
		case eBattleSeq.Init:
			// The field made in Start (GroundManager...) starts in the next frame: loaded at once, it waits for that.
			_seq = eBattleSeq.Load;
			break;
		case eBattleSeq.Load:
			if( AssetBundleManager.Get().GetLoadRequestNum() > 0 )
				break;
			_ground.Initialize();
			CreateParty();
			_interfaceManager.GetBattleGUI().SetFastBattle();
			_enemyManager.NextWave();
			_battleTime = 0f;
			_seq = eBattleSeq.Battle;
			// The map entered with FadeWait: the field is set, the fade may open.
			SequenceManager.FinishTransition();
			break;

		case eBattleSeq.Battle:
			UpdateBattle();
			break;

		case eBattleSeq.Win:
			SendResult( BattleResult.WIN );
			break;

		case eBattleSeq.TimeUp:
			SendResult( BattleResult.TIMEUP );
			break;

		case eBattleSeq.Lose:
			_resultLose = _interfaceManager.GetBattleGUI().SetPanelResultLose( _overLine, GetRevivalNum(), DataManager.user.player.soulStone,
				DataManager.battle.getBattleMode() == BattleMode.RaidBoss, 0.0f, true );
			_seq = eBattleSeq.ResultLose;
			break;

		case eBattleSeq.ResultWin:
			if( _resultWin != null && _resultWin.IsDone() )
				Leave();
			break;

		case eBattleSeq.ResultLose:
			if( _resultLose == null )
				break;
			if( _resultLose.IsContinue() )
				Continue();
			else if( _resultLose.IsGiveUp() )
				SendResult( BattleResult.LOSE );
			break;
		}
	}

	/// <summary>
	/// The revival items a continue spends before stones.
	/// </summary>
	private static int GetRevivalNum()
	{
		int[] item = DataManager.user.player.item;
		return ( item != null && item.Length > (int)ItemCode.REVIVAL_01 ) ? item[(int)ItemCode.REVIVAL_01] : 0;
	}

	/// <summary>
	/// Ends the battle when the party falls (or gives up), every wave is cleared, or the time
	/// limit of the battle rule passes.
	/// </summary>
	private void UpdateBattle()
	{
		if( _giveUp )
		{
			SendResult( BattleResult.LOSE );
			return;
		}
		if( _pause )
			return;
		_battleTime += Time.deltaTime;
		_enemyManager.UpdateWave( Time.deltaTime );
		if( _seq != eBattleSeq.Battle )
			return;
		if( GetMemberList( eCharaType.PLAYER, true, false, true, true ).Count == 0 )
		{
			_seq = eBattleSeq.Lose;
		}
		else if( _enemyManager.IsAllClear() )
		{
			_seq = eBattleSeq.Win;
		}
		else if( DataManager.battle.rule != null && DataManager.battle.rule.timelimit > 0 && _battleTime >= DataManager.battle.rule.timelimit )
		{
			_seq = eBattleSeq.TimeUp;
		}
	}

	private void SendResult( BattleResult result )
	{
		_seq = eBattleSeq.WaitServer;
		DataManager.accessor.battleResult( ( res, earning ) =>
		{
			if( this == null )
				return;
			if( result == BattleResult.LOSE )
			{
				SequenceManager.ChangeSequence( "Map" );
				_seq = eBattleSeq.Exit;
				return;
			}
			_resultWin = _interfaceManager.GetBattleGUI().SetPanelResultWin( DataManager.battle.earning, result == BattleResult.TIMEUP );
			_seq = eBattleSeq.ResultWin;
		}, result, dummyMissionResult(), _continueNum );
	}

	/// <summary>
	/// The party stands up again with full HP and the battle goes on.
	/// </summary>
	private void Continue()
	{
		_continueNum++;
		_overLine = false;
		Destroy( _resultLose.gameObject );
		_resultLose = null;
		foreach( CharaBehavior c in _playerManager.members )
		{
			if( c._isActive )
				c.Revive();
		}
		// Enemies past the line go back to the field's start.
		foreach( CharaBehavior e in _enemyManager.enemies )
		{
			if( e.IsAlive() && GroundManager.isEnemyOutbound( e.cachedTransform.position ) )
				e.cachedTransform.position = e._startPos;
		}
		_seq = eBattleSeq.Battle;
	}

	/// <summary>
	/// To the reward screen when cards dropped, else back to the map. Outside the tutorial a quest's
	/// first-clear card is queued after them for the town's clear box, which opens the reward screen
	/// on its own list; a list no screen took before (a box left shut) is dropped.
	/// </summary>
	private void Leave()
	{
		_seq = eBattleSeq.Exit;
		daBattleEarning earning = DataManager.battle.earning;
		List<CardInfo> cards = new List<CardInfo>( ( earning == null || earning.card == null ) ? new CardInfo[0] : earning.card );
		ItemDetail reward = ( DataManager.battle.mode == BattleMode.Quest && !SequenceManager.IsTutorial() ) ? DataManager.quest.getLastClearReward() : null;
		CardInfo rewardCard = ( reward != null && reward.isCardType ) ? cards.Find( c => c.ID == reward.id ) : null;
		cards.Remove( rewardCard );
		SeqReward.ClearNewCardList();
		if( cards.Count > 0 )
		{
			SeqReward.CreateNewCardList();
			foreach( CardInfo card in cards )
				SeqReward.AddCardList( card );
		}
		if( rewardCard != null )
		{
			SeqReward.CreateNewCardList();
			SeqReward.AddCardList( rewardCard );
		}
		SequenceManager.ChangeSequence( cards.Count > 0 ? "Reward" : "Map" );
	}
}
