using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy side of a battle: the waves of BattleDataManager.GetEnemyList(), spawned one wave
/// at a time (each enemy after its wait, in seconds, at its cell px,pz), the boss wave, and the
/// treasure and mana an enemy leaves when it falls.
/// </summary>
public class EnemyManager : MonoBehaviour
{
	static private EnemyManager _instance = null;

	private BattleDataManager.EnesetListS[] _waves;
	private int _wave = -1;
	private float _waveTime;
	private List<BattleDataManager.EnemyInfoS> _pending = new List<BattleDataManager.EnemyInfoS>();
	private List<CharaBehavior> _enemies = new List<CharaBehavior>();
	private Dictionary<CharaBehavior, TreasureType> _treasure = new Dictionary<CharaBehavior, TreasureType>();
	private int _treasureNum;
	private int _created;

	internal bool isBattleDrama = false;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if( _instance == this )
			_instance = null;
	}

	static public EnemyManager Get()
	{
		return _instance;
	}

	internal List<CharaBehavior> enemies { get { return _enemies; } }

	internal int waveNum { get { return ( _waves != null ) ? _waves.Length : 0; } }

	internal int currentWave { get { return _wave; } }

	internal void SetWaves( BattleDataManager.EnesetListS[] waves )
	{
		_waves = waves;
		_wave = -1;
	}

	/// <summary>
	/// Queues every enemy model of every wave for loading.
	/// </summary>
	internal void LoadEnemies()
	{
		if( _waves == null )
			return;
		foreach( BattleDataManager.EnesetListS wave in _waves )
		{
			if( wave.enemy == null )
				continue;
			foreach( BattleDataManager.EnemyInfoS e in wave.enemy )
				CharacterFactory.LoadCharacter( e.eneid, -1, true, eCharaType.ENEMY, false );
		}
	}

	/// <summary>
	/// The boss sits in the current wave.
	/// </summary>
	public bool IsBossMode()
	{
		return _waves != null && _wave >= 0 && _wave < _waves.Length && _waves[_wave].boss;
	}

	public bool isBossWave_BossDead()
	{
		return IsBossMode() && IsWaveClear();
	}

	/// <summary>
	/// Field warnings are placed from the ground size, which is known only now.
	/// </summary>
	public void adjustWarning()
	{
	}

	internal int FieldJobType
	{
		get
		{
			int flag = 0;
			for( int i = 0; i < _enemies.Count; i++ )
			{
				if( _enemies[i]._isActive && _enemies[i].IsAlive() )
					flag = Constants.AddJobFlag( flag, _enemies[i]._param.jobType );
			}
			return flag;
		}
	}

	internal bool IsWaveClear()
	{
		if( _pending.Count > 0 )
			return false;
		for( int i = 0; i < _enemies.Count; i++ )
		{
			if( _enemies[i].IsAlive() )
				return false;
		}
		return true;
	}

	internal bool IsAllClear()
	{
		return _waves == null || ( _wave >= _waves.Length - 1 && IsWaveClear() );
	}

	/// <summary>
	/// Starts the next wave; false when none is left.
	/// </summary>
	internal bool NextWave()
	{
		if( _waves == null || _wave + 1 >= _waves.Length )
			return false;
		_wave++;
		_waveTime = 0f;
		_pending.Clear();
		if( _waves[_wave].enemy != null )
			_pending.AddRange( _waves[_wave].enemy );
		PanelBattleGUI gui = InterfaceManager.Get().GetBattleGUI();
		gui.SetWaveNum( _wave + 1, _waves.Length );
		if( _waves[_wave].boss )
		{
			gui.SetBossWarning();
			gui.SetPilicaHelp( DataManager.battle.rule != null && DataManager.battle.rule.p_help );
		}
		return true;
	}

	/// <summary>
	/// Spawns the enemies whose wait has passed, and moves to the next wave when this one is
	/// cleared.
	/// </summary>
	internal void UpdateWave( float deltaTime )
	{
		if( _waves == null || _wave < 0 )
			return;
		_waveTime += deltaTime;
		for( int i = 0; i < _pending.Count; )
		{
			if( _pending[i].wait <= _waveTime )
			{
				Spawn( _pending[i] );
				_pending.RemoveAt( i );
			}
			else
			{
				i++;
			}
		}
		if( IsWaveClear() )
			NextWave();
	}

	private void Spawn( BattleDataManager.EnemyInfoS info )
	{
		EnemyInfo ei = info.makeEnemyInfo();
		BattleParam param = new BattleParam();
		param.CreateEnemy( ei );
		// px counts cells from the player's end toward the enemy side (low x): groundWidth is just
		// off the field's enemy edge.
		int x = Mathf.Clamp( GroundManager.groundWidth - 1 - info.px, -1, GroundManager.groundWidth - 1 );
		GameObject obj = CharacterFactory.CreateCharacterByParam( eCharaType.ENEMY, param, "Enemy" + _created, x, info.pz );
		obj.transform.parent = transform;
		CharaBehavior chara = obj.GetComponent<CharaBehavior>();
		chara._index = _created++;
		_enemies.Add( chara );
		if( info.treasure != TreasureType.None )
			_treasure[chara] = info.treasure;
	}

	/// <summary>
	/// A fallen enemy leaves a gem of its killer's job element and, when it carries one, its
	/// treasure.
	/// </summary>
	internal void OnEnemyDead( CharaBehavior enemy, CharaBehavior killer )
	{
		if( killer != null && killer._type == eCharaType.PLAYER )
		{
			ELEMENT_TYPE mana = Constants.GetJobMana( killer._param.jobType );
			InterfaceManager.Get().GetManaGagePanel().ProduceManaFromField( ManaIcon.transELEMENT_TYPE_FLAG( mana ), enemy.cachedTransform.position );
		}
		TreasureType type;
		if( _treasure.TryGetValue( enemy, out type ) )
		{
			PanelBattleGUI gui = InterfaceManager.Get().GetBattleGUI();
			int posNo = Mathf.Min( _treasureNum++, gui._treasurePos.Length - 1 );
			gui.ProduceTreasureBox( posNo, enemy.cachedTransform.position, type, enemy._param.isRaidBoss );
			_treasure.Remove( enemy );
		}
		enemy.gameObject.SetActive( false );
	}
}
