using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One use of a fighter's skill: its type and parameters (from the fighter's data or a boss
/// skill), the targets it picks, and its effect.
/// </summary>
public class bhSkillUtil
{
	/// <summary>
	/// Width of the area patterns: bit j of an area is column j % AREA_WIDTH, row j / AREA_WIDTH.
	/// </summary>
	public const int AREA_WIDTH = 6;

	internal SKILL_TYPE SkillType;
	internal float skillparam0;
	internal float skillparam1;
	internal float skillparam2;
	internal float skillparam3;
	internal float skillparam4;
	internal float skillparam5;
	internal float skillparam6;
	internal long skillflag;
	internal int iparam0;

	/// <summary>
	/// Null for NONE and for numbers that are no skill type.
	/// </summary>
	public static bhSkillUtil initializeSkillUtil( SKILL_TYPE type )
	{
		if( type <= SKILL_TYPE.NONE || type >= SKILL_TYPE.MAX )
			return null;
		bhSkillUtil util = new bhSkillUtil();
		util.SkillType = type;
		return util;
	}

	public void initialize_param( SKILL_TYPE type, CharaBehavior chara )
	{
		BattleParam p = chara._param;
		SkillType = type;
		skillparam0 = p.skillparam0;
		skillparam1 = p.skillparam1;
		skillparam2 = p.skillparam2;
		skillparam3 = p.skillparam3;
		skillparam4 = p.skillparam4;
		skillparam5 = p.skillparam5;
		skillparam6 = p.skillparam6;
		skillflag = p.skillflag;
		iparam0 = p.iparam0;
	}

	public void initialize_ExAttack( CharaBehavior chara, BattleBossSkill skill )
	{
		initialize_param( (SKILL_TYPE)skill.skillid0, chara );
		skillparam1 = skill.skillparam1;
		skillparam3 = skill.skillparam3;
		skillparam4 = skill.skillparam4;
		skillparam5 = skill.skillparam5;
	}

	/// <summary>
	/// Heal-side skills work on allies, every other skill hits enemies.
	/// </summary>
	internal bool IsHealType()
	{
		string name = SkillType.ToString();
		return name.StartsWith( "HEAL" ) || name.StartsWith( "REGENERATION" ) || name.StartsWith( "SUPPORT" )
			|| name.StartsWith( "SHIELD" ) || name.StartsWith( "ADDITION" ) || name.StartsWith( "LOCKED_HEAL" )
			|| SkillType == SKILL_TYPE.REACTIVE_HEAL || SkillType == SKILL_TYPE.MANA_CYCLE;
	}

	/// <summary>
	/// Area and all-field attacks hit every enemy; other attacks hit the nearest one.
	/// </summary>
	internal bool IsAllTarget()
	{
		switch( SkillType )
		{
		case SKILL_TYPE.ATTACK_ALL:
		case SKILL_TYPE.ATTACK_AREA:
		case SKILL_TYPE.FALL_AREA:
		case SKILL_TYPE.SNIPE_AREA:
		case SKILL_TYPE.DAMAGE_AREA:
		case SKILL_TYPE.SHOOT_RANDOM:
		case SKILL_TYPE.MAGIC_RANDOM:
			return true;
		}
		return IsHealType();
	}

	/// <summary>
	/// Runs the skill: attacks deal skill damage, heal-side skills restore skillparam0 of each
	/// ally's max HP (a fifth when unset).
	/// </summary>
	internal void Execute( CharaBehavior chara )
	{
		if( SkillType == SKILL_TYPE.MANA_CYCLE )
		{
			chara._param.startManaCycle( this );
			return;
		}
		if( IsHealType() )
		{
			List<CharaBehavior> list = BattleManager.Get().GetMemberList( chara._type, true, false, true, true );
			float rate = ( skillparam0 > 0f && skillparam0 <= 1f ) ? skillparam0 : 0.2f;
			for( int i = 0; i < list.Count; i++ )
			{
				list[i].Heal( (int)( list[i]._param.hpMax * rate ), skillflag, true, chara, eDamageType.Skill );
			}
			return;
		}
		List<CharaBehavior> targets = new List<CharaBehavior>();
		if( IsAllTarget() )
		{
			targets.AddRange( BattleManager.Get().GetMemberList( CharaBehavior.Opponent( chara._type ), true, false, true, true ) );
		}
		else
		{
			CharaBehavior target = GetTargetEnemy( chara );
			if( target != null )
				targets.Add( target );
		}
		for( int i = 0; i < targets.Count; i++ )
		{
			chara.AttackTo( targets[i], eDamageType.Skill );
		}
	}

	/// <summary>
	/// The nearest living enemy of chara, or null.
	/// </summary>
	public static CharaBehavior GetTargetEnemy( CharaBehavior chara )
	{
		List<CharaBehavior> list = BattleManager.Get().GetMemberList( CharaBehavior.Opponent( chara._type ), true, false, true, true );
		CharaBehavior best = null;
		float bestDist = float.MaxValue;
		Vector3 pos = chara.cachedTransform.position;
		for( int i = 0; i < list.Count; i++ )
		{
			Vector3 d = list[i].cachedTransform.position - pos;
			d.y = 0f;
			float dist = d.magnitude;
			if( dist < bestDist )
			{
				bestDist = dist;
				best = list[i];
			}
		}
		return best;
	}

	/// <summary>
	/// The field cells an area pattern covers, indexed [z][x]. The pattern is a window of
	/// AREA_WIDTH columns by three rows: column c lies c cells from the fighter toward the enemy
	/// side (lower x), rows are the fighter's row and the rows on either side. Cells outside the
	/// field are dropped.
	/// </summary>
	public static bool[][] makeFieldBitArea( int area, int my_x, int my_z )
	{
		int width = GroundManager.groundWidth;
		int depth = GroundManager.groundDepth;
		bool[][] ret = new bool[depth][];
		for( int z = 0; z < depth; z++ )
			ret[z] = new bool[width];

		for( int j = 0; j < AREA_WIDTH * 3; j++ )
		{
			if( ( area & ( 1 << j ) ) == 0 )
				continue;
			int x = my_x - ( j % AREA_WIDTH );
			int z = my_z + ( j / AREA_WIDTH ) - 1;
			if( x >= 0 && x < width && z >= 0 && z < depth )
				ret[z][x] = true;
		}
		return ret;
	}

	/// <summary>
	/// Keeps the fighters whose job is in jobFlag (0 keeps all).
	/// </summary>
	public static void checkJobFlag( ref List<CharaBehavior> list, int jobFlag )
	{
		if( jobFlag == 0 )
			return;
		list = list.FindAll( c => Constants.GetJobFlag( jobFlag, c._param.jobType ) );
	}

	/// <summary>
	/// Keeps the fighters whose weapon kind is among the weapon bits of weaponFlag (no weapon
	/// bits keeps all).
	/// </summary>
	public static void checkWeaponFlag( ref List<CharaBehavior> list, long weaponFlag )
	{
		long mask = Constants.MaskAttackFlagWeapon( weaponFlag );
		if( mask == 0 )
			return;
		list = list.FindAll( c => ( c._param.weaponTypeAttackFlag & mask ) != 0 );
	}
}
