using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One fighter on the battle field. Each frame it updates its abilities and states, then uses its
/// skill, heals, attacks the enemy in reach or moves: enemies walk toward the player side (high
/// x), players hold their place or close in on enemies within Constants.WARRIOR_RADIUS. The hit
/// itself (AttackTo, AttackOther, Heal) works from the numbers BattleParam computes.
/// </summary>
public class CharaBehavior : MonoBehaviour
{
	internal eCharaType _type;
	internal BattleParam _param;
	internal Vector3 _startPos;
	internal Vector3 _moveTarget;
	internal Transform _bodyTransform;
	internal Transform _weaponTransform1;
	internal Transform _weaponTransform2;
	internal Animation charaAnim;
	internal bool _animPhisics;
	internal CharaMaterial _charaMat;
	internal CharaStatus _charaStatus;
	internal StatusGage _statusGage;
	internal int _index;
	internal bool _isActive;
	internal List<chUtils.Pair<CharaBehavior, float>> _nearEnemyList = new List<chUtils.Pair<CharaBehavior, float>>();
	internal CharaBehavior _AbilityHuntTarget;
	internal CharaBehavior _PreAbilityHuntTarget;
	internal StatusMessage.eStatusType _AbilityHuntStatusType;
	internal bool isSkillAction;

	/// <summary>
	/// Seconds a skill action lasts, during which the fighter does nothing else.
	/// </summary>
	private const float SKILL_ACTION_TIME = 1.0f;
	/// <summary>
	/// Seconds between attacks when the data gives none.
	/// </summary>
	private const float DEFAULT_ATTACK_TIME = 1.0f;

	private Transform _myTransform;
	private eCharaState _state = eCharaState.Wait;
	private eBehaviorMode _mode = eBehaviorMode.Wait;
	private float _attackTimer;
	private float _healTimer;
	private float _skillTimer;
	private float _actionTimer;
	private float _poisonTimer;
	private Dictionary<int, int> _huntAttacked = new Dictionary<int, int>();

	public Transform cachedTransform { get { return _myTransform != null ? _myTransform : transform; } }

	/// <summary>
	/// The point effects and field changes centre on: the "Scope" child when there is one.
	/// </summary>
	internal Transform ScopeObject
	{
		get
		{
			Transform scope = cachedTransform.FindChild( "Scope" );
			return ( scope != null ) ? scope : cachedTransform;
		}
	}

	void Awake()
	{
		_myTransform = transform;
	}

	/// <summary>
	/// Called once the factory has set the type, parameters and body.
	/// </summary>
	public void Initialize()
	{
		_myTransform = transform;
		_charaStatus = new CharaStatus();
		_param.myCharaBehavior = this;
		_param.charaStat = _charaStatus;
		_statusGage = InterfaceManager.CreateStatusGage();
		_statusGage.Initialize( HpPercent(), GroundManager.GetOffsetMarker(), GroundManager.GetOffsetEffectBack(), 1.0f, _type, _param.isHelper, _param.isFriend, _param.isSPHelper );
		gameObject.AddComponent<CharaMarker>();
		_isActive = true;
		_state = eCharaState.Wait;
		_mode = eBehaviorMode.Wait;
		_skillTimer = _param.firstautoSkill;
	}

	internal static eCharaType Opponent( eCharaType type )
	{
		return ( type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
	}

	public static string getCharaMotionStateName( eCharaMotionState state )
	{
		return state.ToString();
	}

	public bool IsAlive()
	{
		return _param != null && _param.hp > 0 && _state != eCharaState.Dead;
	}

	public int GroundX()
	{
		return GroundManager.GetGroundX( cachedTransform.position.x );
	}

	public int GroundZ()
	{
		return GroundManager.GetGroundZ( cachedTransform.position.z );
	}

	public eCharaState GetState()
	{
		return _state;
	}

	public eBehaviorMode GetBehaviorMode()
	{
		return _mode;
	}

	/// <summary>
	/// How often this fighter was hit by attackers hunting under key.
	/// </summary>
	public int countHuntAttacked( int key )
	{
		int num;
		return _huntAttacked.TryGetValue( key, out num ) ? num : 0;
	}

	private int HpPercent()
	{
		return Mathf.FloorToInt( 100.0f * ( _param.hp * _param.inv_hpMax ) );
	}

	void OnCharaPicked()
	{
		if( _type == eCharaType.PLAYER && InterfaceManager.Get() != null )
			InterfaceManager.Get()._dragMarker.SelectPlayerCharacter( this );
	}

	void OnCharaUnpicked()
	{
		CharaMarker marker = GetComponent<CharaMarker>();
		if( marker != null )
			marker.SetBlink( false );
	}

	//------------------------------------------------------------------
	// The hit
	//------------------------------------------------------------------

	/// <summary>
	/// Damage that comes from no fighter (poison, the mana cycle's cost): taken as it is.
	/// </summary>
	public static void AttackOther( eDamageType type, CharaBehavior target, int damage, float knockBack, long attackFlag )
	{
		if( target == null || !target.IsAlive() )
			return;
		target.TakeDamage( null, damage, type, attackFlag );
	}

	/// <summary>
	/// This fighter hits target: its attack (normal or skill, plus a tenth of the weapon attack)
	/// times its ability attack rate, critical x Constants.CRITICAL_RATE, times the target's
	/// ability defence rate and its physical or magic defence rate, doubled on a weakness; a
	/// guard cuts it to Constants.GUARD_RATE less a tenth of the guard bonus. At least 1.
	/// </summary>
	internal void AttackTo( CharaBehavior target, eDamageType type )
	{
		if( target == null || !target.IsAlive() )
			return;
		long flag;
		int damage = CalcDamage( this, target, ref type, out flag );
		if( type == eDamageType.Miss )
		{
			target._statusGage.SetResultText( "Miss", Color.white, 0.5f, TxtDamage.eMoveType.Up, TxtDamage.eIconType.None );
			return;
		}
		_param.incAttackNum( type );
		List<skillParameter> hunts = _param.GetAbilityList( ABILITY_TYPE.Hunt );
		for( int i = 0; i < hunts.Count; i++ )
		{
			int key = hunts[i].iParam0;
			target._huntAttacked[key] = target.countHuntAttacked( key ) + 1;
		}
		target.TakeDamage( this, damage, type, flag );
	}

	internal static int CalcDamage( CharaBehavior attacker, CharaBehavior target, ref eDamageType type, out long flag )
	{
		BattleParam a = attacker._param;
		BattleParam d = target._param;
		flag = a.attackFlag | a.weaponFlag | ( ( type == eDamageType.Skill ) ? a.skillflag | a.getAbilityAttackFlagSkill() : a.getAbilityAttackFlagNormal() );

		if( attacker._charaStatus.isBlind() && Random.Range( 0f, 1f ) < Constants.BLIND_MISS_RATE )
		{
			type = eDamageType.Miss;
			return 0;
		}
		if( type == eDamageType.Normal && Random.Range( 0f, 1f ) < a.criticalRate )
			type = eDamageType.Critical;

		float atk = ( type == eDamageType.Skill ) ? a.skillAtk * ( 1f + a.weaponSkillAtk ) : a.normalAtk;
		atk += a.weaponAtk * 0.1f;
		atk *= a.GetAbilityAttack( attacker._type, target, false, type );
		if( type == eDamageType.Critical )
			atk *= Constants.CRITICAL_RATE;
		if( type == eDamageType.Skill && attacker._type == eCharaType.PLAYER )
			atk *= PlayerManager.Get().GetSkillChainRate();
		if( attacker._charaStatus.isBone() )
			atk *= Constants.BONE_ATK_RATE;

		float rate = d.GetAbilityDefence( target._type, attacker, false, type );
		float def = Constants.GetAttackFlag( flag, ATTACK_FLAG.ISMAGIC ) ? d.defmagic : d.defphysics;
		if( def > 0f )
			rate *= def;
		if( ( Constants.GetAttackFlag( flag, ATTACK_FLAG.FIRE ) && Constants.GetWeakFlag( d.weakFlag, WEAK_FLAG.FIRE ) )
		||	( Constants.GetAttackFlag( flag, ATTACK_FLAG.ICE ) && Constants.GetWeakFlag( d.weakFlag, WEAK_FLAG.ICE ) ) )
			rate *= Constants.WEAK_RATE;
		if( target._charaStatus.isBone() )
			rate *= Constants.BONE_DMG_RATE;
		if( target._charaStatus.isStop() )
			rate *= Constants.FREEZE_DMG_RATE;

		float damage = atk * rate;
		if( type != eDamageType.Skill && !target._charaStatus.isStop() && Random.Range( 0f, 1f ) < d.guardRate )
		{
			type = eDamageType.Guard;
			damage = damage * Constants.GUARD_RATE - d.guardBonus * 0.1f;
			d.incGuardNum( attacker, eGuardType.kGuard );
		}
		return Mathf.Max( 1, (int)damage );
	}

	/// <summary>
	/// Takes damage and the bad states its flag carries; at 0 HP the fighter dies.
	/// </summary>
	internal void TakeDamage( CharaBehavior attacker, int damage, eDamageType type, long flag )
	{
		if( _charaStatus.isSteelGuard() && type != eDamageType.Force )
			damage = 0;
		_param.hp = Mathf.Max( 0, _param.hp - damage );
		_statusGage.SetHP( HpPercent() );
		_statusGage.SetResultText( damage.ToString(), ( type == eDamageType.Critical ) ? Color.red : Color.white, 0.5f, TxtDamage.eMoveType.Up, TxtDamage.eIconType.None );
		if( attacker != null )
			ApplyBadState( flag );
		if( _param.hp <= 0 )
			Die( attacker );
	}

	private void ApplyBadState( long flag )
	{
		if( ( flag & Constants.sAttackFlagBadStatusMask ) == 0 )
			return;
		SetStateByFlag( flag, ATTACK_FLAG.FREEZE, CharaStatus.eState.Stop, Constants.FREEZE_STOP_TIME );
		SetStateByFlag( flag, ATTACK_FLAG.POISON, CharaStatus.eState.Poison, Constants.POISON_DMG_TIME * Constants.POISON_DMG_NUM );
		SetStateByFlag( flag, ATTACK_FLAG.SLOW, CharaStatus.eState.Slow, Constants.SLOW_ATK_TIME );
		SetStateByFlag( flag, ATTACK_FLAG.BONE, CharaStatus.eState.Bone, Constants.BONE_TIME );
		SetStateByFlag( flag, ATTACK_FLAG.BLIND, CharaStatus.eState.Blind, Constants.BLIND_TIME );
		SetStateByFlag( flag, ATTACK_FLAG.SILENT, CharaStatus.eState.Silent, Constants.SILENT_TIME );
		SetStateByFlag( flag, ATTACK_FLAG.DOWN, CharaStatus.eState.Down, Constants.DOWN_TIME );
		SetStateByFlag( flag, ATTACK_FLAG.CRACKUP, CharaStatus.eState.Crackup, Constants.CRACKUP_DMG_TIME * Constants.CRACKUP_DMG_NUM );
	}

	private void SetStateByFlag( long flag, ATTACK_FLAG atk, CharaStatus.eState state, float time )
	{
		if( Constants.GetAttackFlag( flag, atk ) )
			_charaStatus.SetState( state, time );
	}

	private void Die( CharaBehavior killer )
	{
		_state = eCharaState.Dead;
		_mode = eBehaviorMode.Wait;
		isSkillAction = false;
		_charaStatus.ClearAll();
		if( killer != null && killer._type != _type )
			killer._param.deathEnemy( this );
		BattleManager.Get().OnCharaDead( this, killer );
	}

	/// <summary>
	/// Heals up to max HP; the dead are not healed.
	/// </summary>
	public void Heal( int heal, long flag, bool showText, CharaBehavior healer, eDamageType type )
	{
		if( !IsAlive() || heal <= 0 )
			return;
		_param.hp = Mathf.Min( _param.hpMax, _param.hp + heal );
		_statusGage.SetHP( HpPercent() );
		if( showText )
			_statusGage.SetResultText( "+" + heal, new Color( 0f, 1f, 0f, 1f ), 0.5f, TxtDamage.eMoveType.Up, TxtDamage.eIconType.None );
	}

	/// <summary>
	/// Back on the field with full HP (continue after a lost battle).
	/// </summary>
	internal void Revive()
	{
		_param.hp = _param.hpMax;
		_state = eCharaState.Wait;
		_charaStatus.ClearAll();
		_statusGage.SetHP( 100 );
		cachedTransform.position = _moveTarget;
		gameObject.SetActive( true );
	}

	//------------------------------------------------------------------
	// Each frame
	//------------------------------------------------------------------

	void Update()
	{
		if( !_isActive || !IsAlive() )
			return;
		BattleManager bm = BattleManager.Get();
		if( bm == null || bm.GetBattleSequence() != BattleManager.eBattleSeq.Battle )
			return;
		float dt = Time.deltaTime;
		if( dt <= 0f )
			return;

		_param.UpdateParam();
		if( !IsAlive() )
			return;
		_charaStatus.Update( dt );
		UpdatePoison( dt );
		if( !IsAlive() )
			return;

		if( isSkillAction )
		{
			_actionTimer -= dt;
			if( _actionTimer <= 0f )
			{
				isSkillAction = false;
				_state = eCharaState.Wait;
			}
			return;
		}
		if( _charaStatus.isStop() || _charaStatus.isDown() )
		{
			_state = eCharaState.Stun;
			return;
		}

		UpdateNearEnemyList();
		if( UpdateSkill( dt ) )
			return;
		if( _param.battleType == BATTLE_TYPE.HEAL && UpdateHeal( dt ) )
			return;

		CharaBehavior target = bhSkillUtil.GetTargetEnemy( this );
		if( target != null && InReach( target ) )
		{
			_mode = ( _param.battleType == BATTLE_TYPE.LONG_ATTACK ) ? eBehaviorMode.AttackLine : eBehaviorMode.AttackNear;
			_state = eCharaState.Attack;
			float interval = ( _param.attackSpeed > 0f ) ? _param.attackSpeed : DEFAULT_ATTACK_TIME;
			_attackTimer += _charaStatus.isSlow() ? dt * Constants.SLOW_ATK_RATE : dt;
			if( _attackTimer >= interval )
			{
				_attackTimer -= interval;
				AttackTo( target, eDamageType.Normal );
			}
			return;
		}
		_attackTimer = 0f;
		Move( dt, target );
	}

	private void UpdatePoison( float dt )
	{
		if( !_charaStatus.isPoison() && !_charaStatus.isCrackup() )
		{
			_poisonTimer = 0f;
			return;
		}
		_poisonTimer += dt;
		if( _poisonTimer >= Constants.POISON_DMG_TIME )
		{
			_poisonTimer -= Constants.POISON_DMG_TIME;
			AttackOther( eDamageType.Force, this, Mathf.Max( 1, (int)( _param.hpMax * Constants.POISON_DMG_RATE ) ), 0f, 0L );
		}
	}

	/// <summary>
	/// The enemies within Constants.FIND_NEAR_THRES cells, nearest first.
	/// </summary>
	private void UpdateNearEnemyList()
	{
		_nearEnemyList.Clear();
		List<CharaBehavior> list = BattleManager.Get().GetMemberList( Opponent( _type ), true, false, true, true );
		Vector3 pos = cachedTransform.position;
		for( int i = 0; i < list.Count; i++ )
		{
			Vector3 d = list[i].cachedTransform.position - pos;
			d.y = 0f;
			float dist = d.magnitude;
			if( dist <= Constants.FIND_NEAR_THRES * GroundManager.boxWidth )
				_nearEnemyList.Add( new chUtils.Pair<CharaBehavior, float>( list[i], dist ) );
		}
		_nearEnemyList.Sort( ( x, y ) => x.Value.CompareTo( y.Value ) );
	}

	/// <summary>
	/// Players use their skill in auto battle when the gauge holds its cost; enemies every
	/// autoSkill seconds (the first after firstautoSkill).
	/// </summary>
	private bool UpdateSkill( float dt )
	{
		if( _charaStatus.isSilent() )
			return false;
		bool use = false;
		if( _type == eCharaType.PLAYER )
		{
			if( ( !_param.isHelper || _param.isFriend ) && DataManager.battle.autoBattle && bhSkillUtil.GetTargetEnemy( this ) != null )
				use = InterfaceManager.Get().GetManaGagePanel().UseMana( this );
		}
		else if( _param.autoSkill > 0f )
		{
			_skillTimer -= dt;
			if( _skillTimer <= 0f )
			{
				_skillTimer = _param.autoSkill;
				use = true;
			}
		}
		if( !use )
			return false;
		return UseSkill();
	}

	/// <summary>
	/// Runs the fighter's skill now (a boss's special pattern first, when it has one).
	/// </summary>
	internal bool UseSkill()
	{
		bhSkillUtil util = null;
		BattleBossPattern ex = bhExAttack.think_attack( _param, false, false, false, true );
		if( ex != null )
		{
			List<BattleBossSkill> skills = ex.getListBattleBossSkill();
			for( int i = 0; i < skills.Count && util == null; i++ )
			{
				if( skills[i] == null )
					continue;
				util = bhSkillUtil.initializeSkillUtil( (SKILL_TYPE)skills[i].skillid0 );
				if( util != null )
					util.initialize_ExAttack( this, skills[i] );
			}
		}
		if( util == null )
		{
			util = bhSkillUtil.initializeSkillUtil( (SKILL_TYPE)_param.atvSkillID );
			if( util == null )
				return false;
			util.initialize_param( util.SkillType, this );
		}
		isSkillAction = true;
		_actionTimer = SKILL_ACTION_TIME;
		_state = eCharaState.Skill;
		_mode = eBehaviorMode.Skill;
		if( _type == eCharaType.PLAYER )
			PlayerManager.Get().OnSkill( this );
		util.Execute( this );
		return true;
	}

	/// <summary>
	/// A healer heals the weakest wounded ally within its heal radius every
	/// Constants.HEALER_TIME / heal speed seconds, by Constants.HEALER_RATE of its attack plus
	/// the weapon heal, times the heal rate.
	/// </summary>
	private bool UpdateHeal( float dt )
	{
		BattleParam.sHealerParam hp = _param.getHealerParam();
		List<CharaBehavior> list = BattleManager.Get().GetMemberList( _type, true, false, true, true );
		CharaBehavior weak = null;
		Vector3 pos = cachedTransform.position;
		for( int i = 0; i < list.Count; i++ )
		{
			CharaBehavior c = list[i];
			if( c._param.hp >= c._param.hpMax )
				continue;
			Vector3 d = c.cachedTransform.position - pos;
			d.y = 0f;
			if( d.magnitude > hp._healRadius )
				continue;
			if( weak == null || c._param.hp * c._param.inv_hpMax < weak._param.hp * weak._param.inv_hpMax )
				weak = c;
		}
		if( weak == null )
		{
			_healTimer = 0f;
			return false;
		}
		_mode = eBehaviorMode.Heal;
		_state = eCharaState.Wait;
		_healTimer += dt;
		float interval = Constants.HEALER_TIME / ( ( hp._healSpeed > 0f ) ? hp._healSpeed : 1f );
		if( _healTimer >= interval )
		{
			_healTimer -= interval;
			int heal = (int)( ( _param.normalAtk * Constants.HEALER_RATE + _param.weaponHeal ) * hp._healRate );
			weak.Heal( Mathf.Max( 1, heal ), hp._healFlag, true, this, eDamageType.Normal );
		}
		return true;
	}

	/// <summary>
	/// Long attackers reach the whole row ahead; others the attack radius plus the target's
	/// body.
	/// </summary>
	private bool InReach( CharaBehavior target )
	{
		Vector3 pos = cachedTransform.position;
		Vector3 tpos = target.cachedTransform.position;
		if( _param.battleType == BATTLE_TYPE.LONG_ATTACK || _param.battleType == BATTLE_TYPE.LONG_MANA_BREAK )
		{
			bool ahead = ( _type == eCharaType.PLAYER ) ? tpos.x <= pos.x : tpos.x >= pos.x;
			if( ahead && Mathf.Abs( tpos.z - pos.z ) < GroundManager.boxDepth * 0.5f && Mathf.Abs( tpos.x - pos.x ) <= Constants.FIND_LINE )
				return true;
		}
		Vector3 d = tpos - pos;
		d.y = 0f;
		float reach = Mathf.Max( _param.attackRadius * _param.statusAtkRadius, GroundManager.boxWidth * Constants.NEAR_ATTACK_RATE )
					+ target._param.bodyRadius * Constants.NEAR_BODY_RATE;
		return d.magnitude <= reach;
	}

	/// <summary>
	/// Enemies walk toward the player side along their row; a player closes in on an enemy
	/// within Constants.WARRIOR_RADIUS (short attackers only), else walks back to its place.
	/// </summary>
	private void Move( float dt, CharaBehavior target )
	{
		float speed = ( _param.moveSpeed > 0f ) ? _param.moveSpeed : 1f;
		speed *= _param.GetAbilityWalkSpeed( _type ) * _param.getAbilityMoveRate();
		if( _charaStatus.isSlow() )
			speed *= Constants.SLOW_ATK_RATE;
		Vector3 pos = cachedTransform.position;
		Vector3 dest;
		if( _type == eCharaType.ENEMY )
		{
			dest = pos + new Vector3( 1f, 0f, 0f );
			_mode = eBehaviorMode.MoveToPlayer;
		}
		else if( target != null && _param.battleType == BATTLE_TYPE.SHORT_ATTACK
			&& ( target.cachedTransform.position - _moveTarget ).magnitude <= Constants.WARRIOR_RADIUS * GroundManager.boxWidth )
		{
			dest = target.cachedTransform.position;
			_mode = eBehaviorMode.MoveToEnemy;
		}
		else
		{
			dest = _moveTarget;
			_mode = eBehaviorMode.MoveToTarget;
		}
		Vector3 d = dest - pos;
		d.y = 0f;
		float dist = d.magnitude;
		if( dist < 0.01f )
		{
			_state = eCharaState.Wait;
			_mode = eBehaviorMode.Wait;
			return;
		}
		_state = eCharaState.Walk;
		float step = Mathf.Min( dist, speed * dt );
		pos += d * ( step / dist );
		cachedTransform.position = pos;
		if( _type == eCharaType.ENEMY && GroundManager.isEnemyOutbound( pos ) )
			BattleManager.Get().OnEnemyOverLine( this );
	}
}
