/*
 * Turns a total experience value into a level and a progress fraction, treating exp as per-level
 * amounts summed in order.
 */
using UnityEngine;

public class LevelInfoParameter
{
	public int[] exp;

	//--------------------------------------
	// 現在のexp値からレベルを取得
	//--------------------------------------
	public int GetCurrentLevel( int curExp )
	{
		// With exp = {0, 100, 200}: 50 gives level 1, 150 gives 2, and 300 or more gives
		// exp.Length, which is 3.
		int expNext = exp[0];
		for( int i = 1; i < exp.Length; i++ )
		{
			expNext += exp[i];
			if( curExp < expNext )
			{
				return i;
			}
		}
		return exp.Length;
	}

	//--------------------------------------
	// 現在のexp値からexpレートを取得
	//--------------------------------------
	public float GetExpRate( int curExp )
	{
		int expCur = exp[0];
		for( int i = 1; i < exp.Length; i++ )
		{
			int expNext = expCur + exp[i];
			if( curExp < expNext )
			{
				// With the same table, 150 gives (150 - 100) / 200 = 0.25; past the last sum the
				// result is 1.
				return (float)(curExp - expCur) / (float)exp[i];
			}
			expCur = expNext;
		}
		return 1.0f;
	}
}
