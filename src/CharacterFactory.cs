/*
 * Builds asset requests, scene objects and table checks for battle characters from DataManager
 * rows. Loading and creating are two passes over the same tables. LoadCharacter walks a
 * character's model, weapons, voice, motion list, boss patterns and summoned characters, queueing
 * each asset with AssetBundleManager and returning cLoadRequestData records. CreateCharacter and
 * setAnimations later read the same folder and file names back through GetObject to build the
 * body, attach weapons and register clips, so every name built in one pass has to be rebuilt the
 * same way in the other. CreateCharacterByParam wraps CreateCharacter into a battle object with
 * behaviour, material, collider and facing. CheckValidate repairs bad table rows in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class CharacterFactory : MonoBehaviour
{
	/// <summary>
	/// Record of one queued asset, where _fullPath is _path and _name joined with a slash, exactly
	/// as LoadObject_loadData builds it, and _type is the Unity type that was requested.
	/// </summary>
	public class cLoadRequestData
	{
		public string	_fullPath;
		public Type		_type;
		public string	_path;
		public string	_name;

		public cLoadRequestData( string fullpath, Type type, string path, string name )
		{
			_fullPath = fullpath;
			_type = type;
			_path = path;
			_name = name;
		}
	}




	
	/// <summary>
	/// Copies each record's _fullPath in list order; duplicates are kept, and LoadCharacter can add
	/// the same model or weapon more than once.
	/// </summary>
	public static List<string> getFullPathList( List<cLoadRequestData> list )
	{
		List<string>	names	= new List<string>();
		foreach ( var loadData in list ){
			names.Add( loadData._fullPath );
		}
		return names;
	}
	
	/// <summary>
	/// Entry point by character id that starts a fresh visited-cid list, so summon chains are
	/// walked from scratch on every call. An unknown id gives a null chara, and the overload below
	/// then returns an empty list.
	/// </summary>
	public static List<cLoadRequestData> LoadCharacter(int charaid, int weaponid, bool isCacheable, eCharaType motionType, bool isDownloadOnly )
	{
		charaParameter chara = DataManager.chara.get( charaid );
		
		List< int > loadedCIDList = new List< int >();
		List< cLoadRequestData > list = LoadCharacter( chara, weaponid, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );

		return list;
	}


	/// <summary>
	/// Starts an empty request list but shares the caller's loadedCIDList, so several calls can
	/// skip characters that were already walked.
	/// </summary>
	public static List<cLoadRequestData> LoadCharacter( charaParameter chara, int weaponid, bool isCacheable, eCharaType motionType, bool isDownloadOnly, ref List< int > loadedCIDList )
	{
		List<cLoadRequestData>	list	= new List<cLoadRequestData>();
		List<cLoadRequestData> list2 = LoadCharacter( list, chara, weaponid, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );
		return list2;
	}

	/// <summary>
	/// Appends to nameList and returns that same list. A null chara adds nothing, which lets the
	/// summon lookups below pass ids that may not resolve.
	/// </summary>
	public static List< cLoadRequestData > LoadCharacter( List< cLoadRequestData > nameList, charaParameter chara, int weaponid, bool isCacheable, eCharaType motionType, bool isDownloadOnly, ref List< int > loadedCIDList )
	{
		if(chara != null) {
			// The body model always comes first. A weaponid of -1 means the character's own
			// default weapon, and an unknown weapon id yields null and is skipped.
			nameList.Add( LoadObject_loadData( typeof(GameObject), 		"Bundle/Character",	chara.model_name, isCacheable, isDownloadOnly ) );
			cLoadRequestData loadData = LoadWeapon_loadData( ( weaponid == -1 ) ? chara.weaponid:weaponid, isCacheable, isDownloadOnly );
			if( loadData != null )
				nameList.Add( loadData );
			
			loadData = LoadWeapon_loadData( chara.weaponid2, isCacheable, isDownloadOnly );
			if( loadData != null )
				nameList.Add( loadData );
			
			// Model and weapon requests above are added again for a character that was already
			// walked; everything past this point runs once per cid.
			if( loadedCIDList.Contains( chara.cid ) ) {
				return nameList;
			}
			
			// Voice is requested only when the user voice volume is above zero, so at 0 no
			// AudioClip is queued.
			float vol = SoundManager.GetSePlayer().GetUserVoiceVolume();
			if (vol > 0.0f){
				
				string skillVoice = chara.SkillVoice;
				if ( skillVoice != null ){
					// A stored value of 1, which is also the default when the key is absent, picks
					// Bundle/Voice; any other value picks Bundle/Voice1.
					string voicePath = PlayerPrefs.GetInt("DefaultVoice"+TalrorixPlugin.PlayerPref,1) == 1 ? "Bundle/Voice" : "Bundle/Voice1";
					nameList.Add( LoadObject_loadData( typeof(AudioClip),		voicePath,	skillVoice,	isCacheable,isDownloadOnly ) );
				}
			}
			
			// アニメーション
			daCharaMotion	tbMotion	=	DataManager.motionlist;
			if ( tbMotion == null ) DebugUtils.LogError( "DataManager.motionlist is NULL." );
			
			CharaMotionList	motList	=	tbMotion.Get( chara.motionid );
			if ( motList == null			) DebugUtils.LogError( string.Format( "motList is NULL. motion id:{0}", chara.motionid ) );
			
			// Facing picks both folder and file prefix. For example, a PLAYER with bone type human
			// and wait clip wait01 asks for file r_wait01 in Bundle/Motion/human_r, and an enemy
			// asks for l_wait01 in Bundle/Motion/human_l. setAnimations rebuilds these names, so
			// any change here must be made there as well.
			string motPath	= "Bundle/Motion/" + motList._boneType + ((motionType == eCharaType.PLAYER) ? "_r" : "_l");
			string motHeader = ((motionType == eCharaType.PLAYER) ? "r_" : "l_");
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._wait,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._waitWarn,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._walk,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._walkWarn,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._atk,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._atk2,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._shot,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._shot2,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._guard,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._stun,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._collision,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._dmg_s,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._dmg_l,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._death,	isCacheable,isDownloadOnly ) );
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + motList._win,	isCacheable,isDownloadOnly ) );
            // The special motion is requested even when spmotname is empty, while the charge
            // motion is requested only when it is non-empty.
            nameList.Add( LoadObject_loadData( typeof( AnimationClip ), motPath, motHeader + chara.spmotname, isCacheable, isDownloadOnly ) );
            string chargemotion = chara.chargemotion;
			if ( chargemotion != null && chargemotion.Length > 0 ){
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), motPath,	motHeader + chargemotion,	isCacheable,isDownloadOnly ) );
			}
			
			// プレイヤーの場合は左向きのアニメーションもロードする
			if ( motionType == eCharaType.PLAYER ){
				string lmotPath	 = "Bundle/Motion/" + motList._boneType + "_l";
				string lmotHeader = "l_";
				// Players additionally queue the same clip list from the _l folder with the l_
				// prefix; enemies only ever get the left side.
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._wait,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._waitWarn,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._walk,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._walkWarn,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._atk,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._atk2,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._shot,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._shot2,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._guard,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._stun,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._collision,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._dmg_s,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._dmg_l,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._death,	isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + motList._win,		isCacheable,isDownloadOnly ) );
				nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + chara.spmotname,	isCacheable,isDownloadOnly ) );
				if (chargemotion != null && chargemotion != string.Empty){
					nameList.Add( LoadObject_loadData( typeof(AnimationClip), lmotPath,	lmotHeader + chargemotion,	isCacheable,isDownloadOnly ) );
				}
			}

			// The cid is marked before summons are walked. If A summons B and B summons A, the
			// inner call for A stops at the visited check above instead of recursing forever.
			loadedCIDList.Add( chara.cid );

			// movetype==BOSSの場合、ブレスがあり、ヌルポ回避
			if( chara.movetype == (int)MOVE_TYPE.BOSS ){
				// Dragon clips use the facing folder and prefix with the enum name as the file,
				// e.g. r_BOSS_ATK0 in Bundle/Motion/dragon_r for a player. Only this one side is
				// queued, for players too.
				string bossDragonPath	= "Bundle/Motion/dragon" + ((motionType == eCharaType.PLAYER) ? "_r" : "_l");
				BOSS_ATK_TYPE[] charaStateArray =
				{
				  BOSS_ATK_TYPE.BOSS_ATK0,
				  BOSS_ATK_TYPE.BOSS_ATK1,
				  BOSS_ATK_TYPE.BOSS_ATK2,
				  BOSS_ATK_TYPE.BOSS_BLACK_BREATH,		// black
				  BOSS_ATK_TYPE.BOSS_BLUE_BREATH,		// blue
				  BOSS_ATK_TYPE.BOSS_RED_BREATH,  		// red
				};

				for( int i=0; i<charaStateArray.Length; ++i ){
					nameList.Add( LoadObject_loadData( typeof(AnimationClip), bossDragonPath,	motHeader + charaStateArray[i].ToString(),	isCacheable,isDownloadOnly ) );
				}
			}
			
			// BossがBossを出現させる場合を考えて、ゆるやかにパフォーマンス落とす
			string path = "Bundle/Motion/" + motList._boneType + ((motionType == eCharaType.PLAYER) ? "_r" : "_l");
			// There are nine pattern slots, each expanding to up to seven boss skills; slots
			// holding 0 are skipped at once.
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern0, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern1, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern2, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern3, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern4, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern5, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern6, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern7, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			LoadCharacter_sub_Boss2LoadMotion_pattern( path, motHeader, chara.pattern8, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			// プレイヤーの場合は左向きのアニメーションもロードする
			if ( motionType == eCharaType.PLAYER ){
				string lpath = "Bundle/Motion/" + motList._boneType + "_l";
				string lmotHeader = "l_";
				// These are the left-side copies of the pattern clips for players. Characters
				// summoned through patterns are already in loadedCIDList after the right-side
				// pass, so here they add only their model and weapon requests again.
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern0, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern1, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern2, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern3, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern4, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern5, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern6, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern7, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
				LoadCharacter_sub_Boss2LoadMotion_pattern( lpath, lmotHeader, chara.pattern8, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
			}
			
			// ボスはスキルで他のキャラを出現させる場合があるのでキャラクターもロードする
			if ( chara.skillid != null ){
				// 自由なスキル生成系が発生可能かチェック ( 一人用キャラクターはそもそも出ないはずなのだが。。。）
				if ( chara.is_enemy &&  ( chara.skillid[0] == (int)SKILL_TYPE.SUMMON ) ){
					charaParameter spChara = DataManager.chara.get( (int)chara.skillparam1 );
					charaParameter spChara2 = DataManager.chara.get( (int)chara.skillparam3 );
					charaParameter spChara3 = DataManager.chara.get( (int)chara.skillparam5 );

					if ( spChara != null ) LoadCharacter( nameList, spChara, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );

					if ( spChara2 != null ) LoadCharacter( nameList, spChara2, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );

					if ( spChara3 != null ) LoadCharacter( nameList, spChara3, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );
				}
				
				// ボスがスキルで背景ギミックを生成するパターン( mukade対応 )
                if ( chara.skillid[0] == (int)SKILL_TYPE.FIELD_CHANGE ){
					int groundNo = (int)chara.skillparam4;
					GroundManager.RequestAssetBundle( groundNo );
				}
				
				// skillid[1] 以降はキャラクターの初期技 (パッシブスキル)
				// 技を参照して そこから スキル生成IDを引いて、それが有効ならキャラクターをロードする。
				for( int i = 1; i < chara.skillid.Length; i++ ){
					int skillid = chara.skillid[i];
					skillParameter skillPara = DataManager.skill.get( skillid );
					if ( skillPara == null )continue;
					
					// A Division skill's param0 is a character id, and a negative value means
					// none. An id missing from the table gives a null chara, which the recursive
					// call ignores.
					if ( skillPara.ability == ABILITY_TYPE.Division ){
						// 分身召喚スキル
						int newCID = (int)skillPara.param0;
						if ( newCID >= 0 ){
							charaParameter spChara = DataManager.chara.get( newCID );
							LoadCharacter( nameList, spChara, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );
						}
					}
					
					if ( skillPara.sub == null ) continue;
					
					// Sub-skills are checked for Division only one level deep; their own sub lists
					// are not followed.
					foreach( var subskill in skillPara.sub ) {
						int subskillid = subskill.Value;
						skillParameter subSkillPara = DataManager.skill.get( subskillid );
						if ( subSkillPara == null ) continue;
						
						if ( subSkillPara.ability == ABILITY_TYPE.Division ){
							// 分身召喚スキル
							int newCID = (int)subSkillPara.param0;
							if ( newCID >= 0 ){
								charaParameter spChara = DataManager.chara.get( newCID );
								LoadCharacter( nameList, spChara, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );
							}
						}
					}
				}
			}
		}
		return nameList;
	}
	
	// BossがBossを出現させる場合を考えて、ゆるやかにパフォーマンス落とす
	private static void LoadCharacter_sub_Boss2LoadMotion_pattern( string bossPath, string motionHeader, int pattern, List< cLoadRequestData > nameList , bool isCacheable, bool isDownloadOnly, eCharaType motionType, ref List< int > loadedCIDList )
	{
		// Pattern 0 marks an empty slot, and pattern ids the boss table does not know are skipped
		// as well.
		if ( pattern == 0 ){	return;	}
		
		BattleBossPattern bossPattern = DataManager.bossparameter.getBossPattern( pattern );
		if ( bossPattern == null			) return;
		
		LoadCharacter_sub_Boss2_LoadMotion_skill( bossPath, motionHeader, bossPattern.skillid0, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
		LoadCharacter_sub_Boss2_LoadMotion_skill( bossPath, motionHeader, bossPattern.skillid1, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
		LoadCharacter_sub_Boss2_LoadMotion_skill( bossPath, motionHeader, bossPattern.skillid2, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
		LoadCharacter_sub_Boss2_LoadMotion_skill( bossPath, motionHeader, bossPattern.skillid3, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
		LoadCharacter_sub_Boss2_LoadMotion_skill( bossPath, motionHeader, bossPattern.skillid4, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
		LoadCharacter_sub_Boss2_LoadMotion_skill( bossPath, motionHeader, bossPattern.skillid5, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
		LoadCharacter_sub_Boss2_LoadMotion_skill( bossPath, motionHeader, bossPattern.skillid6, nameList, isCacheable, isDownloadOnly, motionType, ref loadedCIDList );
	}
	
	/// <summary>
	/// Queues this boss skill's special and charge clips under the folder and prefix it is given,
	/// then follows the skill's summon and ground requests like the character-level ones.
	/// motionType is passed down, so summoned characters load with the same facing.
	/// </summary>
	private static void LoadCharacter_sub_Boss2_LoadMotion_skill( string bossPath, string motionHeader, int skill, List< cLoadRequestData > nameList , bool isCacheable, bool isDownloadOnly, eCharaType motionType, ref List< int > loadedCIDList )
	{
		if ( skill == 0 ){	return;	}
		
		BattleBossSkill bossSkill = DataManager.bossparameter.getBosSkill( skill );
		if ( bossSkill == null		) return;
		
        string spmotname	= bossSkill.spmotname;
        string chargemotion	= bossSkill.chargemotion;
		if ( spmotname != null && spmotname.Length > 0 ){
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), bossPath,	motionHeader + spmotname,	isCacheable,isDownloadOnly ) );
		}
		if ( chargemotion != null && chargemotion.Length > 0 ){
			nameList.Add( LoadObject_loadData( typeof(AnimationClip), bossPath,	motionHeader + chargemotion,	isCacheable,isDownloadOnly ) );
		}
		
		// skillid0 is compared against SKILL_TYPE values here, as chara.skillid[0] is above; each
		// summoned character is walked with its default weapon.
		if ( bossSkill.skillid0 == (int)SKILL_TYPE.SUMMON ){
			charaParameter spChara = DataManager.chara.get( (int)bossSkill.skillparam1 );
			charaParameter spChara2 = DataManager.chara.get( (int)bossSkill.skillparam3 );
			charaParameter spChara3 = DataManager.chara.get( (int)bossSkill.skillparam5 );

			if ( spChara != null ) LoadCharacter( nameList, spChara, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );

			if ( spChara2 != null ) LoadCharacter( nameList, spChara2, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );

			if ( spChara3 != null ) LoadCharacter( nameList, spChara3, -1, isCacheable, motionType, isDownloadOnly, ref loadedCIDList );
		}
		
		// ボスがスキルで背景ギミックを生成するパターン( mukade対応 )
		if ( bossSkill.skillid0 == (int)SKILL_TYPE.FIELD_CHANGE ){
			int groundNo = (int)bossSkill.skillparam4;
			GroundManager.RequestAssetBundle( groundNo );
		}
	}

   	/// <summary>
   	/// Makes the same weapon request as LoadWeapon_loadData but returns only the
   	/// Bundle/Weapon/model key, or null for an unknown id.
   	/// </summary>
   	public static string LoadWeapon( int weaponid, bool isCacheable, bool isDownloadOnly)
	{
		weaponParameter weapon = DataManager.weapon.get( weaponid );
		if ( weapon != null ){
			return LoadObject( typeof(GameObject), "Bundle/Weapon", weapon.model, isCacheable, isDownloadOnly );
		}
		return null;
	}
	
   	/// <summary>
   	/// Returns null for an unknown weapon id, and LoadCharacter treats that as no weapon.
   	/// </summary>
   	public static cLoadRequestData LoadWeapon_loadData( int weaponid, bool isCacheable, bool isDownloadOnly)
	{
		weaponParameter weapon = DataManager.weapon.get( weaponid );
		if ( weapon != null ){
			string name = LoadObject( typeof(GameObject), "Bundle/Weapon", weapon.model, isCacheable, isDownloadOnly );
			cLoadRequestData loadData = new cLoadRequestData( name,
														typeof(GameObject),
														"Bundle/Weapon",
														weapon.model );
			return loadData;
		}
		return null;
	}
	
	/// <summary>
	/// With isDownloadOnly the bundle is only downloaded and isCacheable is not passed; otherwise a
	/// load request carries isCacheable. Either way the returned key is folder/name, e.g.
	/// Bundle/Weapon/wpn01.
	/// </summary>
	public static string LoadObject( Type fileType, string filePath, string fileName, bool isCacheable, bool isDownloadOnly)
	{
		if ( isDownloadOnly ){
			AssetBundleManager.Get().DownloadRequest(   fileType, filePath, fileName, AssetBundleManager.ePriority.Normal );
		} else {
			AssetBundleManager.Get().LoadRequest(   fileType, filePath, fileName, AssetBundleManager.ePriority.Normal, isCacheable );
		}
		return (filePath + "/" + fileName);
	}

	/// <summary>
	/// Issues the same request as LoadObject and keeps the key together with its type, folder and
	/// name in one record.
	/// </summary>
	public static cLoadRequestData LoadObject_loadData( Type fileType, string filePath, string fileName, bool isCacheable, bool isDownloadOnly)
	{
		if ( isDownloadOnly ){
			AssetBundleManager.Get().DownloadRequest(   fileType, filePath, fileName, AssetBundleManager.ePriority.Normal );
		} else {
			AssetBundleManager.Get().LoadRequest(   fileType, filePath, fileName, AssetBundleManager.ePriority.Normal, isCacheable );
		}
		cLoadRequestData loadData = new cLoadRequestData( (filePath + "/" + fileName),
													fileType,
													filePath,
													fileName );
		return loadData;
	}
	
	/// <summary>
	/// A download-only prefetch covering every party formation; the request lists LoadCharacter
	/// returns are discarded here.
	/// </summary>
	public static void LoadParty()
	{
		List<long> setIdx = new List<long>();
		
		// パーティー画面に出てるキャラだけロードする
		for( int fomation = 0 ; fomation < DataManager.user.player.PartyFormMax ; ++fomation )
		{
			long[] members = DataManager.user.player.GetParty( fomation );
			if( members == null || members.Length == 0 )
				continue;
			
			for( int memberSlot = 0 ; memberSlot < members.Length ; ++memberSlot )
			{
				CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex( members[memberSlot] );
				
				// Deduplicates by idx, so a card that sits in formations 0 and 2 is requested only
				// once.
				if( cardInfo == null || setIdx.Contains(cardInfo.idx) )
					continue;
				setIdx.Add(cardInfo.idx);
				
				if( cardInfo != null )
				{
					// Downloads with the card's own weapon id, which falls back to the character
					// default when it is -1.
					CharacterFactory.LoadCharacter( cardInfo.ID, cardInfo.weaponid, true, eCharaType.PLAYER, true );
					
					// D5 zero-pads the id to five digits, so ID 42 gives cha_2d_face_00042; the
					// whole-body and icon images use the same padding.
					string fileName = string.Format("cha_2d_face_{0:D5}", cardInfo.ID );
					AssetBundleManager.Get().DownloadRequest( typeof(Texture2D), "Bundle/Trimmed_BustUp", fileName, AssetBundleManager.ePriority.Normal );
					
					fileName = string.Format("cha_2d_whole_{0:D5}", cardInfo.ID );
					AssetBundleManager.Get().DownloadRequest( typeof(Texture2D), "Bundle/Trimmed_Whole", fileName, AssetBundleManager.ePriority.Normal );
					
					fileName = string.Format("cha_2d_icon_{0:D5}", cardInfo.ID );
					AssetBundleManager.Get().DownloadRequest( typeof(Texture2D), "Bundle/Card_Icon", fileName, AssetBundleManager.ePriority.Normal );
				}
			}
		}
	}

	/// <summary>
	/// Registers the clip without recording anything into AnimationFileData.
	/// </summary>
	public static void SetAnimation( Animation anim, string path, string file, string name)
	{
		SetAnimation( anim, path, file, name, null );
	}
	

    // キャラクター本体のアニメーション設定
	public static void SetAnimation( Animation anim, string path, string file, string name, AnimationFileData anim_data )
	{
		// Looks up a clip by file and then folder, and adds it to anim under name, which is the
		// state name and may differ from the file. Only clips that are found are recorded in
		// anim_data, together with their wrap mode and length.
		AnimationClip clip = (AnimationClip)AssetBundleManager.Get().GetObject( typeof(AnimationClip), file, path);
		if (clip != null) {
			anim.AddClip( clip, name);
			if ( anim_data != null )
				anim_data.setAnimationData( name, file, path, clip.wrapMode, clip.length );
		} else {
			DebugUtils.LogError( "[CharacterFactory] **** WARNING!!! AnimationClip ["+name+"] (path:" + path + ")(file:" + file + ") が見つかりません" );
			
			// 参照エラー対策用
			clip = (AnimationClip)Resources.Load( "Motion/dummy" );
			// Adding the dummy under the same name keeps anim[name] valid, which CreateCharacter
			// relies on when it sets the guard speed; anim_data gets no entry for it.
			anim.AddClip( clip, name);
		}
	}
	
	/// <summary>
	/// Each material keeps its own shader name.
	/// </summary>
	public static void resetMaterialValue(GameObject loadObj)
	{
		resetMaterialValue( loadObj, null );
	}
	
    // キャラクターオブジェクトがもつマテリアルを入れ替える
    // 返り値は、最初にリプレイスしたshaderのMaterialインスタンス
	public static Material resetMaterialValue( GameObject loadObj, string shader_name )
	{
		// Stays null when no direct child has a renderer with materials. Only the root's immediate
		// children are visited, not the root itself or any deeper descendants.
		Material ret_mat = null;

		Transform	tr = loadObj.transform;
		Renderer	rend = null;
		
		int			childCount	= tr.childCount;
		for ( int no = 0; no < childCount; no++ ) {
			Transform	child	= tr.GetChild( no );
			rend	= child.GetComponent<Renderer>();
			if ( rend != null ) {
				int	renderMatCnt    = rend.materials.Length;
				Material[] matAry   = new Material[ renderMatCnt ];
				for( int matNo = 0; matNo < renderMatCnt; matNo++ )
				{
					Material cur_mat = rend.materials[ matNo ];

                    // 元のマテリアルと同じ名前のシェーダを探す
					string find_name       = ( shader_name == null ) ? cur_mat.shader.name : shader_name;
					
					// Shader.Find looks the shader up again by name; a name that cannot be found
					// falls back to the current shader.
					Shader new_shader = Shader.Find( find_name );
					if ( new_shader == null ) {
						new_shader = cur_mat.shader;
					}
					
					// The fresh material copies the old one's properties, and its render queue is
					// set explicitly after that copy.
					Material res_mat	= new Material( new_shader );
					res_mat.CopyPropertiesFromMaterial( cur_mat);
					res_mat.renderQueue = cur_mat.renderQueue;
					if ( ret_mat == null ) {
						ret_mat = res_mat;
					}
					matAry[ matNo ]		= res_mat;
				}
				// The whole array is assigned at once, and shadows are turned off on each renderer
				// that was replaced.
				rend.materials			= matAry;
				rend.castShadows		= false;
				rend.receiveShadows		= false;
			}
		}
		
		return ret_mat;
	}
	
	/// <summary>
	/// Returns three slots: body, main weapon and sub weapon. A weapon slot is null when the weapon
	/// id is unknown or the body has no matching attach node. The model is read by model name with
	/// a null folder.
	/// </summary>
	public static GameObject[] CreateCharacter(eCharaType type, int charaid, int weaponid)
	{
		GameObject[] result = new GameObject[3];
		charaParameter chara = DataManager.chara.get( charaid );
		if(chara == null)
			DebugUtils.Assert(chara != null, "[CharacterFactory] chara is null:" + charaid);
		GameObject loadObj = (GameObject)AssetBundleManager.Get().GetObject( typeof(GameObject), chara.model_name, null);
		if(loadObj == null)
			DebugUtils.Assert(loadObj != null, "[CharacterFactory] model is null:" + charaid + ":" + chara.model_name);
		// The instance, not the loaded asset, receives the new materials and the table scale.
		result[0] = (GameObject)(GameObject.Instantiate(loadObj));
		resetMaterialValue(result[0]);
		result[0].transform.localScale = new Vector3(chara.modelscale, chara.modelscale, chara.modelscale);

        // 一応、Animatorを削除しておく
		Animator animtor	= result[0].GetComponent<Animator>();
		if ( animtor != null ) {
			// Removing the Animator leaves the legacy Animation component below as the only thing
			// driving clips.
			GameObject.Destroy( animtor );
		}

        // Animation取得
		Animation anim = result[0].animation;
		if ( anim == null ) {
			anim = result[0].AddComponent<Animation>();
		}
		setAnimations( chara, type, anim, result[0] );
		
        // setAnimations has just added the wait state, falling back to the dummy clip when needed,
        // so Play finds a state by that name.
        string stateName = CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionWait );
        anim.Play( stateName );
		
		stateName	= CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionGuard );
		// The guard state plays at double speed.
		anim[ stateName ].speed = 2.0f;
		
		// A weaponid of -1 picks the character's default main weapon; the sub weapon always comes
		// from the table.
		int mainWeapon	= ( weaponid == -1 ) ? chara.weaponid:weaponid;
		int subWeapon	= chara.weaponid2;
		
        result[1] = CreateWeapon(mainWeapon);
		if(result[1] != null)
		{
			// For players the main weapon goes on the r_weapon_pos node and for enemies on
			// l_weapon_pos; getSubWeaponNode uses the opposite side.
			Transform node = getMainWeaponNode(type, result[0].transform);
			if(node != null)
			{
				Transform objTrans = result[1].transform;
				// Parenting and then resetting the local position, scale and rotation puts the
				// weapon exactly on the node, taking on the node's scale and orientation.
				objTrans.parent		= node;
				objTrans.localPosition	= Vector3.zero;
				objTrans.localScale		= Vector3.one;
				objTrans.localRotation	= Quaternion.identity;
			}
			else
			{
				// Without a node the clone is destroyed and the slot is set to null, so callers
				// see the same result as having no weapon.
				GameObject.Destroy(result[1]);
				result[1] = null;
			}
		}
		
		result[2] = CreateWeapon(subWeapon);
		if(result[2] != null)
		{
			Transform node = getSubWeaponNode(type, result[0].transform);
			if(node != null)
			{
				Transform objTrans		= result[2].transform;
				objTrans.parent			= node;
				objTrans.localPosition	= Vector3.zero;
				objTrans.localScale		= Vector3.one;
				objTrans.localRotation	= Quaternion.identity;
			}
			else
			{
				GameObject.Destroy(result[2]);
				result[2] = null;
			}
		}
		
		return result;
	}

	public static Transform getMainWeaponNode(eCharaType type, Transform trans)
	{
        // The pattern is anchored only at the end and matched ignoring case, so any node name
        // ending in the text matches. For example, Bip_R_Weapon_Pos and bar_weapon_pos both match
        // r_weapon_pos$.
        string match_str = (type == eCharaType.PLAYER) ? "r_weapon_pos$" : "l_weapon_pos$";
		Transform retTrans = getNodeFromName(match_str, trans);
        return retTrans;
	}

	public static Transform getSubWeaponNode(eCharaType type, Transform trans)
	{
        string match_str = (type == eCharaType.PLAYER) ? "l_weapon_pos$" : "r_weapon_pos$";
		Transform retTrans = getNodeFromName( match_str, trans );
        return retTrans;
	}

    // 再帰的に、指定文字列とマッチするtransformを検索する
	public static Transform getNodeFromName(string match_str, Transform trans)
	{
		// The search is depth-first, checking the parent before its children and the children in
		// index order. The first match is returned, so when two nodes match, the one reached
		// earlier in that order wins.
		Transform	retTrans = null;
		bool b = Regex.IsMatch( trans.name, match_str, RegexOptions.IgnoreCase ); // 大文字小文字を無視
		if ( b ) {
			retTrans = trans;
		}

        // 見つからなかったら子供を再帰的に検索
		if ( retTrans == null ) {
			int	childCnt = trans.childCount;
			for ( int childNo = 0; childNo < childCnt; childNo++ ) {
				Transform	srcChild	= trans.GetChild( childNo );
				retTrans	= getNodeFromName( match_str, srcChild );
				if ( retTrans != null ) {
					break;
				}
			}
		}

		return retTrans;
	}

    // キャラクターのアニメーションを設定する
	public static void setAnimations(charaParameter chara, eCharaType type, Animation bodyanim, GameObject bodyObject)
	{
		// An existing AnimationFileData on the body is reused; otherwise one is added.
		AnimationFileData anim_data = bodyObject.GetComponent<AnimationFileData>();
		if ( anim_data == null ) {
			anim_data = bodyObject.AddComponent<AnimationFileData>();
		}
        CharaMotionList motList = DataManager.motionlist.Get(chara.motionid);
        DebugUtils.Assert(motList != null, "[CharacterFactory] Motion List Not Found -> MotionID:" + chara.motionid + ":" + chara.model_name );
        // AlwaysAnimate keeps clips running even while the body is off screen.
        bodyanim.cullingType = AnimationCullingType.AlwaysAnimate;
        // 左右アニメーションを分けて運用する
        string path = "Bundle/Motion/" + motList._boneType + ((type == eCharaType.PLAYER) ? "_r" : "_l");
        string motionHeader =((type == eCharaType.PLAYER) ? "r_" : "l_");


        // Each clip is stored under the state name CharaBehavior uses rather than its file name,
        // e.g. r_wait01 becomes the MotionWait state. Folder and file must match what
        // LoadCharacter queued for the same facing.
        SetAnimation(bodyanim, path, motionHeader+ motList._wait, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionWait), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._waitWarn, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionWaitWarn), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._walk, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionWalk), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._walkWarn, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionWalkWarn), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._atk, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionAttack) , anim_data);
        SetAnimation(bodyanim, path, motionHeader + motList._atk2, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionSpAttack), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._shot, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionShot), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._shot2, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionSpShot), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._guard, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionGuard), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._stun, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionStun), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._collision, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionColliHit), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._dmg_s, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionDamageS), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._dmg_l, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionDamageL), anim_data );
        SetAnimation(bodyanim, path, motionHeader + motList._death, CharaBehavior.getCharaMotionStateName(eCharaMotionState.MotionDead), anim_data );
		SetAnimation( bodyanim, path, motionHeader+motList._win,  CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionWin ), anim_data );
        // The skill state is always added. An empty spmotname leaves the file as just the prefix
        // r_ or l_.
        SetAnimation( bodyanim, path, motionHeader + chara.spmotname, CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionSkill ), anim_data );
		string chargemotion	= chara.chargemotion;
		if ( chargemotion != null && chargemotion.Length > 0 ){
			SetAnimation( bodyanim, path, motionHeader+ chargemotion, CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionSkillAccumulate ), anim_data );
		}

        //  ブレスのために、BOSSであれば竜ブレスアニメーションをロード
		if ( chara.movetype == (int)MOVE_TYPE.BOSS ){
            // Dragon states are registered under the plain enum name, e.g. BOSS_RED_BREATH, while
            // the file name carries the facing prefix.
            string bossDragonPath = "Bundle/Motion/dragon" + ((type == eCharaType.PLAYER) ? "_r" : "_l");
			BOSS_ATK_TYPE[] charaStateArray =
			{
			  BOSS_ATK_TYPE.BOSS_ATK0,
			  BOSS_ATK_TYPE.BOSS_ATK1,
			  BOSS_ATK_TYPE.BOSS_ATK2,
			  BOSS_ATK_TYPE.BOSS_BLACK_BREATH,		// black
			  BOSS_ATK_TYPE.BOSS_BLUE_BREATH,		// blue
			  BOSS_ATK_TYPE.BOSS_RED_BREATH,  		// red
			};

			for( int i = 0; i < charaStateArray.Length; ++i )
			{
				string stateName2 = charaStateArray[ i ].ToString();
				SetAnimation( bodyanim, bossDragonPath, motionHeader + stateName2, stateName2, anim_data );
			}
		}
		
		// BossがBossを出現させる場合を考えて、ゆるやかにパフォーマンス落とす
		string lpath = "Bundle/Motion/" + motList._boneType + ((type == eCharaType.PLAYER) ? "_r" : "_l");
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern0, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern1, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern2, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern3, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern4, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern5, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern6, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern7, anim_data );
		setAnimations_sub_Boss2LoadMotion_pattern( bodyanim, lpath, motionHeader, chara.pattern8, anim_data );
	}
	
	// BossがBossを出現させる場合を考えて、ゆるやかにパフォーマンス落とす
	private static void setAnimations_sub_Boss2LoadMotion_pattern( Animation bodyanim, string bossPath, string motionHeader, int pattern, AnimationFileData anim_data )
	{
		// Follows the same walk as the loader: slot 0 and unknown patterns are skipped, and each
		// of the seven skill slots is passed on.
		if ( pattern == 0 ){	return;	}
		
		BattleBossPattern bossPattern = DataManager.bossparameter.getBossPattern( pattern );
		if ( bossPattern == null		) return;
		
		setAnimations_sub_Boss2LoadMotion_skill( bodyanim, bossPath, motionHeader, bossPattern.skillid0, anim_data );
		setAnimations_sub_Boss2LoadMotion_skill( bodyanim, bossPath, motionHeader, bossPattern.skillid1, anim_data );
		setAnimations_sub_Boss2LoadMotion_skill( bodyanim, bossPath, motionHeader, bossPattern.skillid2, anim_data );
		setAnimations_sub_Boss2LoadMotion_skill( bodyanim, bossPath, motionHeader, bossPattern.skillid3, anim_data );
		setAnimations_sub_Boss2LoadMotion_skill( bodyanim, bossPath, motionHeader, bossPattern.skillid4, anim_data );
		setAnimations_sub_Boss2LoadMotion_skill( bodyanim, bossPath, motionHeader, bossPattern.skillid5, anim_data );
		setAnimations_sub_Boss2LoadMotion_skill( bodyanim, bossPath, motionHeader, bossPattern.skillid6, anim_data );
	}
	
	/// <summary>
	/// Per-skill states are named by skill id, so skill 12 gives the states ExSkill12 and
	/// ExCharge12.
	/// </summary>
	private static void setAnimations_sub_Boss2LoadMotion_skill( Animation bodyanim, string bossPath, string motionHeader, int skill, AnimationFileData anim_data )
	{
		if ( skill == 0 ){	return;	}
		
		BattleBossSkill bossSkill = DataManager.bossparameter.getBosSkill( skill );
		if ( bossSkill == null		) return;

        string spmotname	= bossSkill.spmotname;
        string chargemotion	= bossSkill.chargemotion;
		
		if ( spmotname != null && spmotname.Length > 0 ){
			SetAnimation( bodyanim, bossPath, motionHeader + spmotname, "ExSkill" + skill,	anim_data );
		}
		if ( chargemotion != null && chargemotion.Length > 0 ){
			SetAnimation( bodyanim, bossPath, motionHeader + chargemotion, "ExCharge" + skill,	anim_data );
		}
	}

	/// <summary>
	/// Shadow flags are set on the loaded object's own renderers, not on its children, before
	/// cloning, so the clone carries them. Returns null for an unknown weapon id.
	/// </summary>
	public static GameObject CreateWeapon(int weaponid)
	{
		weaponParameter weapon = DataManager.weapon.get( weaponid );
		if(weapon != null)
		{
			GameObject loadObj = (GameObject)AssetBundleManager.Get().GetObject( typeof(GameObject), weapon.model, null);
			Renderer[]	rends = loadObj.GetComponents< Renderer >();
			if ( rends != null ) {
				foreach ( Renderer	rend in rends ) {
					rend.castShadows	= false;
					rend.receiveShadows	= false;
				}
			}
			return (GameObject)(GameObject.Instantiate(loadObj));
		}
		return null;
	}

    // パラメータからバトル用のキャラクターを生成する
	public static GameObject CreateCharacterByParam(eCharaType type, BattleParam param, string name, int x, int z)
	{
		// The grid cell (x, z) is turned into a ground position, which serves as the spawn point,
		// the start position and the initial move target.
		Vector3 gp = GroundManager.GetPos(x, z);
        GameObject result = GameObject.Instantiate(BattleManager.Get()._CharaPrefab, gp, Quaternion.identity) as GameObject;

		result.name = name;
		
		CharaBehavior chara = result.AddComponent<CharaBehavior>();
		chara._type = type;
        chara._startPos = gp;
        chara._moveTarget = gp;
        chara._param = param;
		
		// Builds body and weapons from param.cid and param.weaponID; charaparts[0] holds the body,
		// and the weapon entries may be null.
		GameObject[] charaparts = CreateCharacter(type, param.cid, param.weaponID);
		
		chara._bodyTransform = charaparts[0].transform;

        // メイン武器を切っているとnull
        chara._weaponTransform1 = (charaparts[1] != null) ? charaparts[1].transform : null;

        // サブ武器を切っているとnull
		chara._weaponTransform2 = (charaparts[2] != null) ? charaparts[2].transform : null;

		charaparts[0].name = "cha_body";
		chara._bodyTransform.parent = result.transform;
		chara._bodyTransform.localPosition = GroundManager.GetOffsetChara();
		// Boss and BOSS2 bodies move to the boss offset and get a wider, flattened Scope child,
		// unless their action flags include NORMALSHADOW.
		if ( (param.moveType == MOVE_TYPE.BOSS) || param.moveType == MOVE_TYPE.BOSS2 ) {
			if ( !Constants.GetActionFlag( param.Aparam, ACTION_FLAG.NORMALSHADOW ) ) {
				chara._bodyTransform.localPosition = GroundManager.GetOffsetBoss();
				Transform	_scope = result.transform.FindChild("Scope");
				_scope.localPosition = new Vector3( -0.4f, 0.002f, - 1.05f );
				_scope.localScale = new Vector3( 4.9f, 0.0f, 1.2f );
			}
		}
		
		chara.charaAnim = charaparts[0].animation;
		
		chara._animPhisics = true;
		
		CharaMotionList motList = DataManager.motionlist.Get(param.getCharaParameter().motionid);
		// CharaMotionEvent is given the bone type from the motion list of param's character, the
		// same list setAnimations used to name its clips.
		CharaMotionEvent motEvent = charaparts[0].AddComponent<CharaMotionEvent>();
		motEvent.Initialize(chara, motList._boneType);

		CharaMaterial charamat = charaparts[0].AddComponent<CharaMaterial>();
		chara._charaMat = charamat;
		charamat.InitDirection(type);

		charaparts[0].tag = "Character";
		if(type == eCharaType.PLAYER)
			charaparts[0].layer = LayerMask.NameToLayer("Player");

        SphereCollider collider = charaparts[0].AddComponent<SphereCollider>();
        collider.isTrigger = true;
        // Collider radius and center are in the scaled body's space, so dividing by the y scale
        // makes the scaled sphere span GetBoundsRadius. A radius of 1.5 on a body scaled by 3
        // becomes 0.5 locally, centred 0.5 up so the sphere's bottom rests at the body origin.
        float radius = charamat.GetBoundsRadius() / chara._bodyTransform.localScale.y;
        collider.center = new Vector3(0, radius, 0);
        collider.radius = radius;

		// The rotations are local and applied in order: a tilt by the basic camera's pitch,
		// another 45 degrees on x, then a yaw of 225 for players or 135 for enemies. Changing the
		// order changes the final facing.
		Quaternion basicRot = CameraManager.getForwardRotationFromBasicCamera();
		chara._bodyTransform.Rotate(Vector3.right, basicRot.eulerAngles.x);
		chara._bodyTransform.Rotate(new Vector3(45,0,0));
		chara._bodyTransform.Rotate(new Vector3(0,(type == eCharaType.PLAYER) ? 225 : 135,0));

		// Initialize runs last, after the body, weapons, animation, motion events, material and
		// collider have all been assigned.
		chara.Initialize();

		return result;
	}

    // 爆弾モデル（キャラクターに張り付くオブジェクト）を作る
	public static GameObject createBombModel( int bom_type )
	{
		// A bom_type of 1 selects the second mine effect; 0 and any other value select the first.
		GameObject ret_obj = null;

		string prefab_res_path;
		switch( bom_type ){
			case 0:
			default:
				prefab_res_path = "Effect/Prefab/BtEffect_SP_Mine_01";
				break;
			case 1:
				prefab_res_path = "Effect/Prefab/BtEffect_SP_Mine_02";
				break;
		}

		// ロード
		GameObject prefab_obj = Resources.Load( prefab_res_path ) as GameObject;
		if ( prefab_obj == null ) {
			return null;
		}

		GameObject model_obj = GameObject.Instantiate( prefab_obj ) as GameObject;
		if ( model_obj == null ) {
			return null;
		}
		model_obj.name = "BombBody";
		Transform	model_tr;
		model_tr				= model_obj.transform;

		// The model sits under an empty BombObj parent, tilted 45 degrees on x and offset to (0,
		// 2, -1.5). The parent can then be placed while that offset stays fixed.
		ret_obj				= new GameObject( "BombObj" );
		if ( ret_obj == null ) {
			return null;
		}
		Transform	ret_tr;
		ret_tr				= ret_obj.transform;
		model_tr.parent					= ret_tr;
		model_tr.localRotation			= Quaternion.Euler( new Vector3( 45, 0, 0 ) );
		model_tr.localPosition			= new Vector3( 0, 1, -0.75f ) * 2.0f;
		
		return ret_obj;
	}
	
	/// <summary>
	/// Checks a table row and repairs each bad field in place. It returns false if any check
	/// failed, but every check still runs, so all problems are logged in one pass.
	/// </summary>
	public static bool CheckValidate(charaParameter cp)
	{
		bool result = true;

		// A job type at or above MAX is reset to 0, and an inihp at or below 0 becomes 1.
		if(cp.jobtype >= (int)JOB_TYPE.MAX)
		{
			DebugUtils.LogError("[charaParameter(" + cp.cid + ":" + cp.name + ")] : JobType Error.");
			result = false;
			cp.jobtype = 0;
		}
		if(cp.inihp <= 0)
		{
			DebugUtils.LogError("[charaParameter(" + cp.cid + ":" + cp.name + ")] : InitHP Error.");
			result = false;
			cp.inihp = 1;
		}
		// Slot 0 is bounded by SKILL_TYPE.MAX, while the later slots are checked against the skill
		// table instead.
		if( cp.skillid[ 0 ] >= (int)SKILL_TYPE.MAX)
		{
			DebugUtils.LogError("[charaParameter(" + cp.cid + ":" + cp.name + ")] : SkillID Error.");
			result = false;
			cp.skillid[0] = (int)ABILITY_TYPE.NONE;
		}
		for(int i=1; i<cp.skillid.Length; ++i)
		{
			skillParameter sp = DataManager.skill.get(cp.skillid[i]);
			if(sp == null)
			{
				DebugUtils.LogError("[charaParameter(" + cp.cid + ":" + cp.name + ")] : SkillID[" + cp.skillid[i] + "] Error.");
				// Unresolved passive skill ids are cleared to 0 rather than removed, so the array
				// length does not change.
				cp.skillid[i] = 0;
				result = false;
			}
		}
		bool isHit = false;
		// IsPlayer decides which side's entries in _BehaviorModeArray can match.
		eCharaType type = cp.IsPlayer() ? eCharaType.PLAYER : eCharaType.ENEMY;
		// Valid only when some entry matches character type, move type and battle type together;
		// otherwise players fall back to NONE and others to WALK, both with SHORT_ATTACK.
		foreach(sBehaviorMode bType in Constants._BehaviorModeArray)
		{
			if(bType._charaType == type && (int)(bType._moveType) == cp.movetype && (int)bType._battleType == cp.battletype)
				isHit = true;
		}
		if(isHit == false)
		{
			DebugUtils.LogError("[charaParameter(" + cp.cid + ":" + cp.name + ")] : Behavior Error. eCharaType:" + type.ToString() + " MOVE_TYPE:" + ((MOVE_TYPE)cp.movetype).ToString() + " BATTLE_TYPE:" + ((BATTLE_TYPE)cp.battletype).ToString() );
			cp.movetype = (type == eCharaType.PLAYER) ? (int)MOVE_TYPE.NONE : (int)MOVE_TYPE.WALK;
			cp.battletype = (int)BATTLE_TYPE.SHORT_ATTACK;
			result = false;
		}
		CharaMotionList motList = DataManager.motionlist.Get(cp.motionid);
		if(motList == null)
		{
			DebugUtils.LogError("[charaParameter(" + cp.cid + ":" + cp.name + ")] : MotionID Error. motion id:" + cp.motionid );
			// An unknown motion id falls back to motion list 1.
			cp.motionid = 1;
			result = false;
		}
		
		string spmotname	= cp.spmotname;
		// An empty special motion name is only reported; unlike the checks above, the field itself
		// is left as it is.
		if ( spmotname == null || spmotname.Length == 0 ) {
			DebugUtils.LogError("[charaParameter(" + cp.cid + ")] : SpMotionName Error." );
			result = false;
		}
		
		return result;
	}
}
