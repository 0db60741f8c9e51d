using System.Collections.Generic;

/// <summary>
/// Chooses a boss's special attack pattern.
/// </summary>
public class bhExAttack
{
	/// <summary>
	/// The pattern of highest priority whose HP band (percent of max HP, hpend..hpstart in either
	/// order) holds the boss's HP and whose use limit (0: none) is not reached; null when none.
	/// peek only looks (range display) and does not count a use.
	/// </summary>
	public static BattleBossPattern think_attack( BattleParam param, bool peek, bool ignoreLimit, bool ignoreHp, bool usePriority )
	{
		List<BattleParam.BossPatternCtrl> list = param.getListPattern();
		if( list == null || list.Count == 0 )
			return null;

		float hpRate = ( param.hpMax > 0 ) ? param.hp * 100f / param.hpMax : 0f;
		BattleParam.BossPatternCtrl best = null;
		for( int i = 0; i < list.Count; i++ )
		{
			BattleParam.BossPatternCtrl ctrl = list[i];
			BattleBossPattern p = ctrl._pattern;
			if( !ignoreLimit && p.limit > 0 && ctrl._useNum >= p.limit )
				continue;
			float lo = System.Math.Min( p.hpstart, p.hpend );
			float hi = System.Math.Max( p.hpstart, p.hpend );
			if( !ignoreHp && ( hpRate < lo || hpRate > hi ) )
				continue;
			if( best == null || ( usePriority && p.priority > best._pattern.priority ) )
				best = ctrl;
		}
		if( best == null )
			return null;
		if( !peek )
			best._useNum++;
		return best._pattern;
	}
}
