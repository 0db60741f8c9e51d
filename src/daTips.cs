/*
 * Holds tip entries and loads them from parsed JSON, either replacing the list or merging updates
 * into it. daTips_J carries the JSON shape; its ToObject replaces daTips.tipsList, while
 * AddToObject overwrites entries that share an index and appends the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class daTips
{
	public sTipsInfo[] tipsList;

	public void clear()
	{
		tipsList = null;
	}

	public void ToObject(object data)
	{
		// A null parse result leaves the current list in place.
		var list = Json.ToObjectArray<sTipsInfo[]>(data);
		if (list == null)
			return;

		tipsList = list;
	}
}

public class TipsInfo_J
{
	public int index;	// 0オリジン
	public bool raid;
	public bool cover;
	public bool mission;
	public bool fixedhelper;
	public bool casino;
	public bool conquest;
	public bool bigfield;
	public int[] disp_block;
	public int[] eneset;
	public int[] town;
	public int[] area;
	public string text;

	public void ToObject( ref sTipsInfo obj )
	{
		obj.index = index;
		obj.raid = raid;
		obj.cover = cover;
		obj.mission = mission;
		obj.fixedhelper = fixedhelper;
		obj.casino = casino;
		obj.conquest = conquest;
		obj.bigfield = bigfield;
		obj.disp_block = disp_block;
		obj.eneset = eneset;
		obj.town = town;
		obj.area = area;
		obj.text = text;
	}
}

public class daTips_J
{
	public TipsInfo_J[] tips;

	public void ToObject( daTips obj )
	{
		// Null tips leaves the target untouched; otherwise the list is replaced wholesale.
		if( tips == null )
		{
			return;
		}
		obj.tipsList = new sTipsInfo[tips.Length];
		for( int i = 0; i < tips.Length; i++ )
		{
			obj.tipsList[i] = new sTipsInfo();
			tips[i].ToObject( ref obj.tipsList[i] );
		}
	}

	public void AddToObject( daTips obj )
	{
		if( tips == null )
		{
			return;
		}

		if( tips.Length == 0 )
		{
			return;
		}

		if ( obj.tipsList == null )
		{
			obj.tipsList = new sTipsInfo[0];
		}

		// Matches are looked up in the original tipsList but removed from merged, so two incoming
		// tips with one index both stay. Survivors keep their order and incoming tips are
		// appended: old indices 0, 1, 2 plus a new 1 yield 0, 2, 1.
		List<sTipsInfo>	merged = new List<sTipsInfo>( obj.tipsList );

		for( int i = 0; i < tips.Length; i++ )
		{
			int next_index = tips[i].index;

			// リスト内にindexが一致するものがあるなら削除
			for ( int j = 0; j < obj.tipsList.Length; j++ ) {

				if ( next_index == obj.tipsList[j].index )
				{
					merged.Remove( obj.tipsList[j] );
				}

			}

			var info = new sTipsInfo();
			info.index = tips[i].index;
			info.raid = tips[i].raid;
			info.cover = tips[i].cover;
			info.mission = tips[i].mission;
			info.fixedhelper = tips[i].fixedhelper;
			info.casino = tips[i].casino;
			info.conquest = tips[i].conquest;
			info.bigfield = tips[i].bigfield;
			info.disp_block = tips[i].disp_block;
			info.eneset = tips[i].eneset;
			info.town = tips[i].town;
			info.area = tips[i].area;
			info.text = tips[i].text;

			merged.Add ( info );
		}
		obj.tipsList = merged.ToArray ();
	}

}
