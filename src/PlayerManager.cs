using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's side of a battle: the party on the field (with the helper) and its reserve, the
/// skill chain, party-wide ability rates and the experience shown after a win.
/// </summary>
public class PlayerManager : MonoBehaviour
{
	static private PlayerManager _instance = null;

	private List<CharaBehavior> _members = new List<CharaBehavior>();
	private List<CharaBehavior> _chained = new List<CharaBehavior>();
	private float _chainTime;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if( _instance == this )
			_instance = null;
	}

	static public PlayerManager Get()
	{
		return _instance;
	}

	internal List<CharaBehavior> members { get { return _members; } }

	internal void AddMember( CharaBehavior chara )
	{
		_members.Add( chara );
	}

	/// <summary>
	/// Bits (1 &lt;&lt; JOB_TYPE) of the jobs of the living fighters on the field.
	/// </summary>
	internal int FieldJobType
	{
		get
		{
			int flag = 0;
			for( int i = 0; i < _members.Count; i++ )
			{
				if( _members[i]._isActive && _members[i].IsAlive() )
					flag = Constants.AddJobFlag( flag, _members[i]._param.jobType );
			}
			return flag;
		}
	}

	void Update()
	{
		if( _chainTime > 0f )
		{
			_chainTime -= Time.deltaTime;
			if( _chainTime <= 0f )
				_chained.Clear();
		}
	}

	/// <summary>
	/// A skill used within Constants.SKILL_CHAIN_TIME of the last one chains to it.
	/// </summary>
	internal void OnSkill( CharaBehavior chara )
	{
		if( _chainTime <= 0f )
			_chained.Clear();
		if( _chained.Count < Constants.MAX_SKILL_CHAIN )
			_chained.Add( chara );
		_chainTime = Constants.SKILL_CHAIN_TIME;
	}

	/// <summary>
	/// Skill damage rate of the current chain step (Constants.SKILLCHAIN_TABLE).
	/// </summary>
	internal float GetSkillChainRate()
	{
		int step = Mathf.Clamp( _chained.Count - 1, 0, Constants.SKILLCHAIN_TABLE.Length - 1 );
		return Constants.SKILLCHAIN_TABLE[step];
	}

	public float GetSkillChainTime( CharaBehavior chara )
	{
		return isSkillChained( chara ) ? _chainTime : 0f;
	}

	public bool isSkillChained( CharaBehavior chara )
	{
		return _chainTime > 0f && _chained.Contains( chara );
	}

	/// <summary>
	/// Product of one param of the PartyUp abilities of the living members on the field.
	/// </summary>
	private float PartyRate( int paramNo )
	{
		float rate = 1f;
		for( int i = 0; i < _members.Count; i++ )
		{
			CharaBehavior c = _members[i];
			if( !c._isActive || !c.IsAlive() )
				continue;
			List<skillParameter> list = c._param.GetAbilityList( ABILITY_TYPE.PartyUp );
			for( int j = 0; j < list.Count; j++ )
			{
				float v = ( paramNo == 1 ) ? list[j].param1 : ( paramNo == 2 ) ? list[j].param2 : list[j].param3;
				if( v > 0f )
					rate *= v;
			}
		}
		return rate;
	}

	internal float GetAbilityAttack( BattleParam param, CharaBehavior target, bool notCalc, eDamageType damageType )
	{
		return PartyRate( 1 );
	}

	internal float GetAbilityWalkSpeed( BattleParam param )
	{
		return PartyRate( 2 );
	}

	internal float GetAbilityDefence( BattleParam param, CharaBehavior target, bool notCalc, eDamageType damageType )
	{
		return PartyRate( 3 );
	}

	/// <summary>
	/// Shows the experience each party member got over its gauge.
	/// </summary>
	public void SetExperience( daBattleEarning earning )
	{
		for( int i = 0; i < _members.Count; i++ )
		{
			CharaBehavior c = _members[i];
			if( c._isActive && !c._param.isHelper )
				c._statusGage.SetResultText( "EXP +" + earning.chara_exp, new Color( 1f, 0.92f, 0.016f, 1f ), 10.0f, TxtDamage.eMoveType.NoMove, TxtDamage.eIconType.None );
		}
	}

	public void ClearExperience()
	{
		for( int i = 0; i < _members.Count; i++ )
			_members[i]._statusGage.SetResultText( string.Empty, Color.white, 0f, TxtDamage.eMoveType.NoMove, TxtDamage.eIconType.None );
	}

	/// <summary>
	/// The reserve member sub takes the place of the field member target.
	/// </summary>
	public void RequestSwitch( CharaBehavior target, CharaBehavior sub )
	{
		if( target == null || sub == null || sub._isActive )
			return;
		sub._moveTarget = target._moveTarget;
		sub.cachedTransform.position = target.cachedTransform.position;
		sub._isActive = true;
		sub.gameObject.SetActive( true );
		target._isActive = false;
		target.gameObject.SetActive( false );
	}
}
