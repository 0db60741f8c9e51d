/*
 * Keeps a serialized table of animation entries, each pairing a registered name with a file, a
 * motion folder, a default wrap mode and a length. setAnimationData appends entries, and the three
 * getters scan the list from the front by name and return the first match.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class AnimationFileData : MonoBehaviour {
	[Serializable]
	public class cData
	{
		public String	_AnimName	= string.Empty;
		public String	_Filename	= string.Empty;
		public String	_MotionPath	= string.Empty;
		public WrapMode _bDefaultWrap;								//!< ラップモード
		public float	_fLength;									//!< 時間の長さ
	}
	
	[UnityEngine.SerializeField]
	private List<cData> _AnimationFileTable = new List<cData>();

	/*! @param	anim_name	アニメーション登録名							*/
	/*! @param	anim_file	animファイル（instantiateで生成するので'bundle://'は不要)*/
	/*! @param	motion_path	モーション配置フォルダ（patchのみ用アップロード後は不要）*/
	public void	setAnimationData( string anim_name, string anim_file, string motion_path, WrapMode wrap, float length )
	{
		cData data = new cData();

		data._AnimName	= anim_name;
		data._Filename	= anim_file;
		data._MotionPath= motion_path;
		data._bDefaultWrap = wrap;
		data._fLength = length;
		
		// Entries are appended without checking the name, so a duplicate name adds a second entry
		// that the lookups never reach.
		_AnimationFileTable.Add( data );
	}

	public cData getAnimationData( string anim_name )
	{
		foreach ( cData data in _AnimationFileTable )
		{
			if( data._AnimName == anim_name ) return data;
		}

		// Returns null when no entry matches, while the two string getters return string.Empty
		// instead.
		return null;
	}

	//! anim file ( name is resource path in BundleManager ) 取得
	public string getAnimationFilename( string anim_name )
	{
		foreach ( cData data in _AnimationFileTable )
		{
			if( data._AnimName == anim_name ) return data._Filename;
		}
		
		return string.Empty;
	}
	
	//! anim file ( name is resource path in BundleManager ) 取得
	public string getAnimationMotionPath( string anim_name )
	{
		foreach ( cData data in _AnimationFileTable )
		{
			if( data._AnimName == anim_name ) return data._MotionPath;
		}
		
		return string.Empty;
	}
	
}
