/*
 * Holds battle setup in static state: the enemy wave table and the initial main and sub character
 * lineups. SetEnemyList converts incoming EnesetList and EnemyInfo objects into the EnesetListS
 * and EnemyInfoS mirrors, whose values are each held in a ParamS_int and used through its Value
 * property, and resets startWave. The two lineup lists start null; the CheckDefault methods fill
 * them with four fixed character IDs, and only the element and whole-list getters call them, so
 * counts and membership tests report empty until a list is set or defaulted.
 */
using UnityEngine;
using System.Collections.Generic;

using MemShuffle;

public class BattleDataManager : ScriptableObject
{
	/// <summary>
	/// Mirror of EnemyInfo: FromObject copies an EnemyInfo in and makeEnemyInfo builds a fresh
	/// EnemyInfo back out, field for field.
	/// </summary>
	public class EnemyInfoS
	{
		private ParamS_int _eneid      = new ParamS_int(0);
		private ParamS_int _wait       = new ParamS_int(0);
		private ParamS_int _px         = new ParamS_int(0);
		private ParamS_int _pz         = new ParamS_int(0);
		private ParamS_int _advent     = new ParamS_int(0);
		private ParamS_int _hp         = new ParamS_int(0);
		private ParamS_int _attack     = new ParamS_int(0);
		private ParamS_int _hpCrnt     = new ParamS_int(0);
		private ParamS_int _hpMax      = new ParamS_int(0);
		private ParamS_int _enemyIdx   = new ParamS_int(0);
		private ParamS_int _treasure   = new ParamS_int(0);
		private ParamS_int _generateIdx= new ParamS_int(0);
		private ParamS_int _warningInfo= new ParamS_int(0);

		public int    eneid       { get{ return _eneid.Value;     } set{ _eneid.Value     = value; } }
		public int    wait        { get{ return _wait.Value;      } set{ _wait.Value      = value; } }
		public int    px          { get{ return _px.Value;        } set{ _px.Value        = value; } }
		public int    pz          { get{ return _pz.Value;        } set{ _pz.Value        = value; } }
		public int    advent      { get{ return _advent.Value;    } set{ _advent.Value    = value; } }
		public int    hp          { get{ return _hp.Value;        } set{ _hp.Value        = value; } }
		public int    attack      { get{ return _attack.Value;    } set{ _attack.Value    = value; } }
		public int    hpCrnt      { get{ return _hpCrnt.Value;    } set{ _hpCrnt.Value    = value; } }
		public int    hpMax       { get{ return _hpMax.Value;     } set{ _hpMax.Value     = value; } }
		public int    enemyIdx    { get{ return _enemyIdx.Value;  } set{ _enemyIdx.Value  = value; } }
		/// <summary>
		/// The treasure value is stored as its integer and cast back to TreasureType on read.
		/// </summary>
		public TreasureType    treasure        { get{ return (TreasureType)_treasure.Value; } set{ _treasure.Value = (int)value; } }
		public int    generateIdx { get{ return _generateIdx.Value; } set{ _generateIdx.Value = value; } }
		/// <summary>
		/// True is stored as 3 and false as 0; any nonzero value reads back as true, so the bool
		/// survives the round trip.
		/// </summary>
		public bool   warningInfo { get{ return (_warningInfo.Value != 0) ? true : false; } set{ _warningInfo.Value = value ? 3 : 0; } }

		public void FromObject(EnemyInfo info)
		{
			eneid       = info.eneid     ;
			wait        = info.wait      ;
			px          = info.px        ;
			pz          = info.pz        ;
			advent      = info.advent    ;
			hp          = info.hp        ;
			attack      = info.attack    ;
			hpCrnt      = info.hpCrnt    ;
			hpMax       = info.hpMax     ;
			enemyIdx    = info.enemyIdx  ;
			treasure    = info.treasure   ;
			generateIdx = info.generateIdx;
			warningInfo = info.warningInfo;
		}

		public EnemyInfo makeEnemyInfo()
		{
			return new EnemyInfo {
				eneid       = this.eneid       ,
				wait        = this.wait        ,
				px          = this.px          ,
				pz          = this.pz          ,
				advent      = this.advent      ,
				hp          = this.hp          ,
				attack      = this.attack      ,
				hpCrnt      = this.hpCrnt      ,
				hpMax       = this.hpMax       ,
				enemyIdx    = this.enemyIdx    ,
				treasure    = this.treasure     ,
				generateIdx = this.generateIdx ,
				warningInfo = this.warningInfo 
			};
		}
	}
	
	/// <summary>
	/// Mirror of one EnesetList: sequence number, boss flag (stored as 2 or 0, read as nonzero) and
	/// its enemies.
	/// </summary>
	public class EnesetListS
	{
		private ParamS_int  _seq  = new ParamS_int(0);
		private ParamS_int  _boss = new ParamS_int(0);

        public int seq  { get{ return _seq.Value;     } set{ _seq.Value = value;  } }
		public bool boss { get{ return (_boss.Value!=0) ? true : false; } set{ _boss.Value = value ? 2 : 0;  } }

		public EnemyInfoS[]	enemy;

		public void FromObject(EnesetList eneset)
		{
			this.seq   = eneset.seq;
			this.boss  = eneset.boss;
			// When the source has no enemies (null or zero length), enemy keeps its previous
			// value, which is null on a new instance, so readers must check it.
			if( eneset.enemy != null && eneset.enemy.Length>0 )
			{	
				int MaxNum = eneset.enemy.Length;
				this.enemy = new EnemyInfoS[MaxNum];
				
				for( int id = 0; id < eneset.enemy.Length; id++ )
				{
					EnemyInfo tmpEnemy = eneset.enemy[id];
					
					this.enemy[id] = new EnemyInfoS();
					this.enemy[id].FromObject(tmpEnemy);
				}
			}
		}
	}
	
	
	public static int startWave { get; set; }

	//--------------------------------------
	// 静的メソッド
	//--------------------------------------
	public static void CheckDefaultMain()
	{
		// Only a null list gets the defaults; an existing list, even an empty one, is left alone.
		if ( _initialMainCharaList == null )
		{
			_initialMainCharaList = new List<int>( 4 );
			_initialMainCharaList.Add( (int)CharaID.NPC_MAN );
			_initialMainCharaList.Add( (int)CharaID.NPC_FEMALE );
			_initialMainCharaList.Add( (int)CharaID.NPC_GUNNER );
			_initialMainCharaList.Add( (int)CharaID.NPC_ARCHER );
		}
	}

	public static void CheckDefaultSub()
	{
		if ( _initialSubCharaList == null )
		{
			_initialSubCharaList = new List<int>( 4 );
			_initialSubCharaList.Add( (int)CharaID.NPC_MAGICIAN );
			_initialSubCharaList.Add( (int)CharaID.NPC_CROWN );
			_initialSubCharaList.Add( (int)CharaID.NPC_GUARD );
			_initialSubCharaList.Add( (int)CharaID.NPC_MAN_02 );
		}
	}
	
	/// <summary>
	/// Replaces the whole enemy table, converting each EnesetList into a new EnesetListS in the
	/// same order; list must not be null, since its Length is read.
	/// </summary>
	public static void SetEnemyList( int enesetID, EnesetList[] list )
	{
		_enesetID = enesetID;

 		// 敵リストのデータ
		int MaxNum = list.Length;
		_enesetList = new EnesetListS[MaxNum];
		for( int id=0; id < list.Length; id++)
		{
			EnesetList tmpEneset = list[id];
			
			_enesetList[id] = new EnesetListS();
			_enesetList[id].FromObject(tmpEneset);
		}
		startWave = 0;	//始まりのウエーブ
		
	}
	
	/// <summary>
	/// Returns the stored array itself, not a copy, and null before the first SetEnemyList.
	/// </summary>
	public static EnesetListS[] GetEnemyList()
	{
		return _enesetList;
	}


	//--------------------------------------------------------------
	// パラメーター取得、構築
	//--------------------------------------------------------------

	// 静的メンバ変数
	private static List<int> _initialMainCharaList = null;


	//--------------------------------------
	// 初期編成メイン
	//--------------------------------------

	// 初期編成キャラを配列でリストに格納する
	public static void SetInitialMainChara( int[] charaList, int size )
	{
		if ( _initialMainCharaList == null )
		{
			_initialMainCharaList = new List<int>( 4 );
		}
		// Any previous lineup is discarded, then exactly the first size entries of charaList are
		// copied, so a size beyond charaList.Length throws.
		_initialMainCharaList.Clear();

		for( int id=0; id < size; id++ )
		{
			_initialMainCharaList.Add( charaList[id] );
		}
	}

	// 初期編成キャラの数
	public static int GetInitialMainCharaNum()
	{
		if ( _initialMainCharaList == null ) return 0;

		return _initialMainCharaList.Count;
	}

	// キャラIDを取得
	public static int GetInitialMainChara( int index )
	{
		// On a null list or an out-of-range index this returns 0, and if the list was null it also
		// fills the defaults. Example: with a null list, GetInitialMainChara(0) returns 0, then
		// the next GetInitialMainChara(0) returns the NPC_MAN value.
		if ( (_initialMainCharaList == null) ||		// null?
			 (index < 0) ||							// 範囲外にアクセス
			 (_initialMainCharaList.Count <= index) )
		{
			CheckDefaultMain();

			return 0;
		}

		return _initialMainCharaList[ index ];
	}

	public static int[] GetInitialMainCharaList()
	{
		// Defaults are applied first so the list is never null here; ToArray hands the caller a
		// copy.
		CheckDefaultMain();
		return _initialMainCharaList.ToArray();
	}

	// キャラを追加する
	public void AddMainChara( int id )
	{
		if ( _initialMainCharaList == null )
		{
			_initialMainCharaList = new List<int>();
		}

		// Appends without a duplicate check; these instance methods change the same static list
		// the static getters read.
		_initialMainCharaList.Add( id );
	}

	// キャラを除去する
	public void RemoveMainChara( int id )
	{
		if ( _initialMainCharaList == null ) return;

		// List.Remove drops only the first occurrence and does nothing when id is absent.
		_initialMainCharaList.Remove( id );
	}

	// メインキャラかどうか
	public static bool IsMainCharacter( int id )
	{
		if ( _initialMainCharaList == null ) return false;

		foreach ( int tmpID in _initialMainCharaList )
		{
			if ( tmpID == id ) return true;
		}

		return false;
	}


	//--------------------------------------
	// 初期編成サブ
	//--------------------------------------
	private static List<int> _initialSubCharaList;

	// 初期編成キャラを配列でリストに格納する
	public static void SetInitialSubChara( int[] charaList, int size )
	{
		if ( _initialSubCharaList == null )
		{
			_initialSubCharaList = new List<int>( 4 );
		}
		// Same rules as the main lineup: the list is replaced by the first size entries of
		// charaList.
		_initialSubCharaList.Clear();

		for( int id=0; id < size; id++ )
		{
			_initialSubCharaList.Add( charaList[id] );
		}
	}

	// 初期編成キャラの数
	public static int GetInitialSubCharaNum()
	{
		if ( _initialSubCharaList == null ) return 0;

		return _initialSubCharaList.Count;
	}

	// キャラIDを取得
	public static int GetInitialSubChara( int index )
	{
		// As with the main lineup: 0 for a null list or bad index, with the defaults filled if the
		// list was null.
		if ( (_initialSubCharaList == null) ||		// null?
			 (index < 0) ||							// 範囲外にアクセス
			 (_initialSubCharaList.Count <= index) )
		{
			CheckDefaultSub();
			return 0;
		}

		return _initialSubCharaList[ index ];
	}

	public static int[] GetInitialSubCharaList()
	{
		CheckDefaultSub();
		return _initialSubCharaList.ToArray();
	}

	// キャラを追加する
	public void AddSubChara( int id )
	{
		if ( _initialSubCharaList == null )
		{
			_initialSubCharaList = new List<int>( 4 );
		}

		_initialSubCharaList.Add( id );
	}

	// キャラを除去する
	public void RemoveSubChara( int id )
	{
		if ( _initialSubCharaList == null ) return;

		// Removes only the first matching entry, if any.
		_initialSubCharaList.Remove( id );
	}

	// サブキャラかどうか
	public static bool IsSubCharacter( int id )
	{
		if ( _initialSubCharaList == null ) return false;

		foreach ( int tmpID in _initialSubCharaList )
		{
			if ( tmpID == id ) return true;
		}

		return false;
	}


/* 敵データ */

	//敵テーブル番号
	private static int _enesetID;

	//敵データ
	private static EnesetListS[] _enesetList;
}
