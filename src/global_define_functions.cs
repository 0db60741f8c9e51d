/*
 * Holds the data passed around a battle: item and enemy records, character level snapshots, battle
 * earnings, and battle rules and conditions. Many types come in pairs. One stores its numbers in
 * MemShuffle.ParamS_* wrappers behind plain properties. Its _J twin has ordinary public fields and
 * a ToObject method, which copies those fields into a wrapped instance the caller has already
 * created and recurses into nested _J members. CharaResultInfo.Create builds before and after
 * snapshots from two CardInfo objects, and daBattleEarning collects those snapshots with the other
 * results of a battle.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アイテムデータ
/// </summary>
public class ItemDetail {
	public TreasureType treasure;
	public TreasureKind type;
	public int id;
	public int val;
	public bool isClosed;
	public float fever;
	public float bravely;   

	/// <summary>
	/// 所持限界があるアイテムかどうか？
	/// </summary>
	public bool	isCardType{
		get{ 
			// True for exactly six TreasureKind values: character, chara_rf, weapon_rf, weapon_ev,
			// chara_lb and weapon_sk. Every other kind returns false, so a new kind that should
			// have a holding limit has to be added to this condition.
			if( type		== TreasureKind.character  ||
				type		== TreasureKind.chara_rf   ||
				type		== TreasureKind.weapon_rf  ||
				type		== TreasureKind.weapon_ev  ||
				type		== TreasureKind.chara_lb   ||
				type		== TreasureKind.weapon_sk
			) {
				return true;
			}else{
				return false;
			}
		}
	}
}

/// <summary>
/// 敵データ
/// </summary>
public	class	EnemyInfo{
	public	int					eneid;
	public	int					wait;		//出現時間
	public	int					px;
	public	int					pz;
	public	int					advent;
	public	int					hp;			//敵ＨＰ
	public	int					attack;		//敵の攻撃力
	public	int					hpCrnt;		//現在
	public	int					hpMax;		//最大
	public	int					enemyIdx;	// バトル内で固有の敵ID
	public	TreasureType		treasure;
	public	int					generateIdx;
	public	bool				warningInfo;
}


/// <summary>
/// 敵ウエーブ
/// </summary>
public	class	EnesetList{
	public	int					seq;				//スポーンウエーブ
	public	bool				boss;
	public	EnemyInfo[]			enemy;

}

public class CharaLvInfo
{
	public int lv;          // キャラｌｖ
	public int maxlv;		// キャラのＭＡＸ
	public int atk;
	public int hp;
	/// <summary>
	/// Create fills this as a fraction between 0 and 1 (disp_exp divided by next_exp, clamped), not
	/// as a raw experience amount.
	/// </summary>
	public float expRate;   // 経験値
	public int weaponid;
	public int weaponlv;
	/// <summary>
	/// Stays 0 unless the source card's skillid array has exactly three entries.
	/// </summary>
	public int smeltSkillId;
	public int attackOpt;
	public int criticalOpt;
	public int guardOpt;
}

public class CharaResultInfo
{
	public CharaLvInfo prev;
	public CharaLvInfo now;
	public int expToNext;
	public int successMode;
	public Texture charaTex;
	public int charaID;
	public long cardIdx;
	public QuestDigest newOpenedQuest;

	/// <summary>
	/// cardNow is dereferenced immediately, so it must not be null. cardPrev may be null, which
	/// means there is no earlier state to compare.
	/// </summary>
	public void	Create( CardInfo cardPrev, CardInfo cardNow)
	{
		charaID = cardNow.ID;
		cardIdx = cardNow.idx;
		newOpenedQuest = null;

		//キャラのレベルアップ前のことを保存
		prev = new CharaLvInfo();
		// With no previous card, prev copies cardNow's stats, so before and after are identical.
		// In this branch expRate is 0 and smeltSkillId is left at 0.
		if( cardPrev == null ) {
			prev.lv = cardNow.lv;
			prev.maxlv = cardNow.maxlv_now;
			prev.atk = cardNow.ATK;
			prev.hp = cardNow.HP;
			prev.weaponid = cardNow.weaponid;
			prev.weaponlv = cardNow.weaponlv;
			prev.attackOpt = cardNow.weaponAttack;
			prev.criticalOpt = cardNow.weaponCritical;
			prev.guardOpt = cardNow.weaponGuard;
			prev.expRate = 0;
		} else {
			prev.lv = cardPrev.lv;
			prev.maxlv = cardPrev.maxlv_now;
			prev.atk = cardPrev.ATK;
			prev.hp = cardPrev.HP;
			prev.weaponid = cardPrev.weaponid;
			prev.weaponlv = cardPrev.weaponlv;
			prev.attackOpt = cardPrev.weaponAttack;
			prev.criticalOpt = cardPrev.weaponCritical;
			prev.guardOpt = cardPrev.weaponGuard;
			// The next_exp == 0 guard avoids a float division that would yield Infinity or NaN.
			// Example: disp_exp 30 and next_exp 120 give 0.25; disp_exp 150 gives 1.25, which the
			// check below clamps to 1.
			prev.expRate = (cardPrev.next_exp == 0) ? 0 : ((float)cardPrev.disp_exp / (float)cardPrev.next_exp);
			if (prev.expRate > 1f) {
				prev.expRate = 1f;
			}
			if (cardPrev.skillid != null) {
				// Only a three-entry skill array supplies its third slot as the smelt skill.
				// Arrays of any other length, or a null array, leave the value at 0.
				if (cardPrev.skillid.Length == 3) {
					prev.smeltSkillId = cardPrev.skillid[2];
				}
			}
		}

		//キャラのレベルアップ後のことを保存
		now = new CharaLvInfo();
		now.lv		= cardNow.lv;
		now.maxlv	= cardNow.maxlv_now;
		now.atk		= cardNow.ATK;
		now.hp		= cardNow.HP;
		now.weaponid = cardNow.weaponid;
		now.weaponlv = cardNow.weaponlv;
		now.attackOpt = cardNow.weaponAttack;
		now.criticalOpt = cardNow.weaponCritical;
		now.guardOpt = cardNow.weaponGuard;
		// Same guard and clamp as for prev, so the now bar is also kept between 0 and 1.
		now.expRate = (cardNow.next_exp == 0) ? 0 : ((float)cardNow.disp_exp / (float)cardNow.next_exp);
		if (now.expRate > 1f) {
			now.expRate = 1f;
		}
		// Uses exp, while the rate above uses disp_exp. Example: next_exp 120 and exp 90 give 30.
		// There is no clamp, so the result goes negative if exp exceeds next_exp.
		expToNext   = cardNow.next_exp - cardNow.exp;

		//精錬スキルはLvだと枠がカードと違うので要注意。
		if (cardNow.skillid != null) {
			if (cardNow.skillid.Length == 3) {
				now.smeltSkillId = cardNow.skillid[2];
			}
		}
	}
}

/// <summary>
/// プレイヤ・リザルト・インフォ
/// </summary>
public class PlayerResultInfo
{
	public int exp;
	public int lv;
	public int money;
}

/// <summary>
/// 戦闘結果画面ボーナスフラグ
/// </summary>
public class BattleResultBonus
{
	public bool t;
	public bool d;
	public bool s;
}

/// <summary>
/// ランダムドロップアイテム
/// </summary>
public class RandomDropItem
{
	public string text;
	public int id;
	public int val;
	public TreasureKind type;
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaUpPara
{
	/// <summary>
	/// Each stat sits in a MemShuffle wrapper and is reached only through its matching property, so
	/// callers read and write plain values. All stats start at 0.
	/// </summary>
	private MemShuffle.ParamS_float _atk = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_int _hp = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_float _def = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_float _speed = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_float _skill = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_int _mana = new MemShuffle.ParamS_int(0);
	public float atk { get { return _atk.Value; } set { _atk.Value = value; } }
	public int hp { get { return _hp.Value; } set { _hp.Value = value; } }
	public float def { get { return _def.Value; } set { _def.Value = value; } }
	public float speed { get { return _speed.Value; } set { _speed.Value = value; } }
	public float skill { get { return _skill.Value; } set { _skill.Value = value; } }
	public int mana { get { return _mana.Value; } set { _mana.Value = value; } }
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaUpPara_J
{
	public float atk;
	public int hp;
	public float def;
	public float speed;
	public float skill;
	public int mana;
	/// <summary>
	/// Overwrites every field of an existing obj, so the caller must create obj first.
	/// </summary>
	public void ToObject(BattleDramaUpPara obj)
	{
		obj.atk = atk;
		obj.hp = hp;
		obj.def = def;
		obj.speed = speed;
		obj.skill = skill;
		obj.mana = mana;
	}
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaTarget
{
	/// <summary>
	/// Same wrapped-property pattern as BattleDramaUpPara, with all three values starting at 0.
	/// </summary>
	private MemShuffle.ParamS_int _kind = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _val = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _time = new MemShuffle.ParamS_int(0);
	public int kind { get { return _kind.Value; } set { _kind.Value = value; } }
	public int val { get { return _val.Value; } set { _val.Value = value; } }
	public int time { get { return _time.Value; } set { _time.Value = value; } }
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaTarget_J
{
	public int kind;
	public int val;
	public int time;
	public void ToObject(BattleDramaTarget obj)
	{
		obj.kind = kind;
		obj.val = val;
		obj.time = time;
	}
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaSelect
{
	public BattleDramaUpPara select1;
	public BattleDramaUpPara select2;
	public BattleDramaTarget target;
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaSelect_J
{
	public BattleDramaUpPara_J select1;
	public BattleDramaUpPara_J select2;
	public BattleDramaTarget_J target;
	/// <summary>
	/// A nested object is created only when its source is non-null. A null source leaves obj's
	/// current select1, select2 or target unchanged, unlike the rule converters further down, which
	/// set their nested fields to null first.
	/// </summary>
	public void ToObject(BattleDramaSelect obj)
	{
		if( select1 != null ) {
			obj.select1 = new BattleDramaUpPara();
			select1.ToObject( obj.select1 );
		}
		if( select2 != null ) {
			obj.select2 = new BattleDramaUpPara();
			select2.ToObject( obj.select2 );
		}
		if( target != null ) {
			obj.target = new BattleDramaTarget();
			target.ToObject( obj.target );
		}
	}
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaInfo
{
	public BattleDramaSelect d;
	private MemShuffle.ParamS_int _w = new MemShuffle.ParamS_int(0);
	public int w { get { return _w.Value; } set { _w.Value = value; } }
}

/// <summary>
/// 戦闘ドラマ情報
/// </summary>
public class BattleDramaInfo_J
{
	public int w;
	public BattleDramaSelect_J d;
	/// <summary>
	/// w is always copied. d is rebuilt only when the source has one; otherwise obj.d keeps
	/// whatever it held.
	/// </summary>
	public void ToObject(BattleDramaInfo obj)
	{
		obj.w = w;
		if( d != null ) {
			obj.d = new BattleDramaSelect();
			d.ToObject( obj.d );
		}
	}
}

/// <summary>
/// 戦闘終了時の獲得物集積クラス
/// </summary>
public class daBattleEarning {
	public int	exp;
	public int	chara_exp;
	public int	gold;
	public int	bonus_gold;
	public BattleResultBonus bonus;

	public int prevLv;
	public int nowLv;
	public float prevExpRate;
	public float nowExpRate;
	public int expToNext;
	public int prevMoney;
	public int nowMoney;
	public int prevCost;
	public int nowCost;
	public int prevFriendMax;
	public int nowFriendMax;
	public int prevStamina;
	public int nowStamina;
	public int	recoverAP;
	public RandomDropItem	randomDropItem;

	//キャラ関係の獲得物集積クラス
	public CharaResultInfo[] chara;
	//トレジャー関係の獲得物集積クラス
	public ItemDetail[] treasure;
	//カード関係の獲得物集積クラス
	public CardInfo[] card;
}


/// <summary>
/// 戦闘条件
/// </summary>
public class daBattleCondition {
	/// <summary>
	/// Starts as an empty list, and ToObject clears it and then refills it.
	/// </summary>
	public System.Collections.Generic.List<MemShuffle.ParamS_long> idx = new System.Collections.Generic.List<MemShuffle.ParamS_long>(0);
	private MemShuffle.ParamS_float _attack = new MemShuffle.ParamS_float(0);
	/// <summary>
	/// defphysics, defmagic, critical, movspeed and hp start at 1, while attack and drop start at
	/// 0, so an object that ToObject never fills keeps these values.
	/// </summary>
	private MemShuffle.ParamS_float _defphysics = new MemShuffle.ParamS_float(1f);
	private MemShuffle.ParamS_float _defmagic = new MemShuffle.ParamS_float(1f);
	private MemShuffle.ParamS_float _critical = new MemShuffle.ParamS_float(1f);
	private MemShuffle.ParamS_float _movspeed = new MemShuffle.ParamS_float(1f);
	private MemShuffle.ParamS_float _drop = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_float _hp = new MemShuffle.ParamS_float(1f);
	public float attack { get { return _attack.Value; } set { _attack.Value = value; } }
	public float defphysics { get { return _defphysics.Value; } set { _defphysics.Value = value; } }
	public float defmagic { get { return _defmagic.Value; } set { _defmagic.Value = value; } }
	public float critical { get { return _critical.Value; } set { _critical.Value = value; } }
	public float movspeed { get { return _movspeed.Value; } set { _movspeed.Value = value; } }
	public float drop { get { return _drop.Value; } set { _drop.Value = value; } }
	public float hp { get { return _hp.Value; } set { _hp.Value = value; } }
	public BattleDramaInfo[] battle_drama_param;
}

/// <summary>
/// 戦闘条件
/// </summary>
public class daBattleCondition_J {
	public long[] idx;
	public float attack;
	public float defphysics;
	public float defmagic;
	public float critical;
	public float movspeed;
	public float drop;
	public float hp;
	public BattleDramaInfo_J[] battle_drama_param;
	//　このクラスにてシャッフル対象とする懸念を排除するため、BattleConditionとは別に変換を実装する
	public void ToObject(daBattleCondition obj)
	{
		// Clearing first makes a repeated call replace the list instead of appending to it. Each
		// long gets its own new wrapper. idx is iterated without a check, so the source array must
		// be non-null.
		obj.idx.Clear();
		foreach( long _idx in idx ) {
			MemShuffle.ParamS_long paramS = new MemShuffle.ParamS_long();
			paramS.Value = _idx;
			obj.idx.Add( paramS );
		}
		obj.attack = attack;
		obj.defphysics = defphysics;
		obj.defmagic = defmagic;
		obj.critical = critical;
		obj.movspeed = movspeed;
		obj.drop = drop;
		obj.hp = hp;
		if( battle_drama_param != null ) {
			// Creates one new BattleDramaInfo for each source entry, keeping the same length and
			// order. A null source array leaves obj's previous array in place.
			obj.battle_drama_param = new BattleDramaInfo[ battle_drama_param.Length ];
			for( int i = 0; i < battle_drama_param.Length; ++i ) {
				obj.battle_drama_param[i] = new BattleDramaInfo();
				battle_drama_param[i].ToObject( obj.battle_drama_param[i] );
			}
		}
	}
}

public class daBattleConditions {
	public MemShuffle.ParamS_int[] val;
	/// <summary>
	/// category starts as an empty string, not null.
	/// </summary>
	private MemShuffle.ParamS_string _category = new MemShuffle.ParamS_string(string.Empty);
	public string category { get { return _category.Value; } set { _category.Value = value; } }
}

public class daBattleInforce {
	public daBattleConditions[] conditions;
	private MemShuffle.ParamS_float _attack = new MemShuffle.ParamS_float(0);
	public float attack { get { return _attack.Value; } set { _attack.Value = value; } }
}

public class daBattleSubjugation {
	public daBattleInforce inforce;
	/// <summary>
	/// Starts null, and the wave property reads a null wrapper as 0.
	/// </summary>
	private MemShuffle.ParamS_int _wave;
	public int wave { 
		get {
			if( _wave != null ) {
				return _wave.Value;
			}
			return 0;
		}
		// Storing 0 drops the wrapper to null; a nonzero value updates the existing wrapper or
		// creates one. Example: wave = 3 creates it, wave = 5 updates it, and wave = 0 releases
		// it, after which reading returns 0.
		set {
			//nullを代入するのは微妙な気がするので
			if( value == 0 ) {
				_wave = null;
			} else if( _wave != null ) {
				_wave.Value = value;
			} else if( _wave == null ) {
				_wave = new MemShuffle.ParamS_int(value);
			}
		}
	}
}

public class daBattleRule {
	public daBattleSubjugation subjugation;

	private MemShuffle.ParamS_int _timelimit = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_float _atk_up = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_float _strength = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_int _p_help = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_float _hp_up = new MemShuffle.ParamS_float(0);
	/// <summary>
	/// Starts null, and like _wave it is created only when a nonzero value is stored.
	/// </summary>
	private MemShuffle.ParamS_int _preset_mana; //オンラインマルチの最初に持っているMPスキルの数

	public int timelimit { get { return _timelimit.Value; } set { _timelimit.Value = value; } }
	public float atk_up { get { return _atk_up.Value; } set { _atk_up.Value = value; } }
	public float strength { get { return _strength.Value; } set { _strength.Value = value; } }
	/// <summary>
	/// Stored as an int: true writes 2 and false writes 0, and reading treats any nonzero value as
	/// true.
	/// </summary>
	public bool p_help { get { return _p_help.Value!=0?true:false; } set { _p_help.Value = value?2:0; } }
	public float hp_up { get { return _hp_up.Value; } set { _hp_up.Value = value; } }
	//nullを代入するのは微妙な気がするので
	public int preset_mana {
		// Same mapping as wave: a null wrapper reads as 0, storing 0 discards the wrapper, and any
		// other value updates it or creates it.
		get{ if( _preset_mana != null ) { return _preset_mana.Value; } return 0; }
		set {
			if( value == 0 ) {
				_preset_mana = null;
			} else if( _preset_mana != null ) {
				_preset_mana.Value = value;
			} else if( _preset_mana == null ) {
				_preset_mana = new MemShuffle.ParamS_int( value );
			}
		}
	}
}

public class daBattleConditions_J {
	public int[] val;
	public string category;
	//　このクラスにてシャッフル対象とする懸念を排除するため、BattleConditionsとは別に変換を実装する
	public void ToObject(daBattleConditions obj)
	{
		obj.category = category;
		// Reset to null before filling, so a null or empty source array gives null rather than a
		// zero-length array, and no old entries survive a repeated call.
		obj.val = null;
		if( val != null && val.Length > 0 ) {
			obj.val = new MemShuffle.ParamS_int[ val.Length ];
			for( int i = 0; i < val.Length; i++ ) {
				// Each integer gets its own wrapper, created already holding its value.
				obj.val[i] = new MemShuffle.ParamS_int( val[i] );
			}
		}
	}
}

public class daBattleInforce_J {
	public float attack;
	public daBattleConditions_J[] conditions;
	//　このクラスにてシャッフル対象とする懸念を排除するため、BattleInforceとは別に変換を実装する
	public void ToObject(daBattleInforce obj)
	{
		obj.attack = attack;
		// Same pattern: reset to null, then rebuild only from a non-empty source. Each entry is
		// converted into a freshly created daBattleConditions, so a null element in the source
		// array would be dereferenced.
		obj.conditions = null;
		if( conditions != null && conditions.Length > 0 ) {
			obj.conditions = new daBattleConditions[ conditions.Length ];
			for( int i = 0; i < conditions.Length; i++ ) {
				daBattleConditions_J source = conditions[i];
				obj.conditions[i] = new daBattleConditions();
				source.ToObject( obj.conditions[i] );
			}
		}
	}
}

public class daBattleSubjugation_J {
	public daBattleInforce_J inforce;
	public int wave;
	//　このクラスにてシャッフル対象とする懸念を排除するため、BattleSubjugationとは別に変換を実装する
	public void ToObject(daBattleSubjugation obj)
	{
		// Assigns through the wave property, so a source wave of 0 leaves the wrapper null.
		obj.wave = wave;
		// Cleared first, so a missing source inforce also removes any inforce already on obj.
		obj.inforce = null;
		if( inforce != null ) {
			obj.inforce = new daBattleInforce();
			inforce.ToObject( obj.inforce );
		}
	}
}

public class daBattleRule_J {
	public int timelimit;
	public float atk_up;
	public float strength;
	public bool p_help;
	public float hp_up;
	public daBattleSubjugation_J subjugation;
	public int preset_mana; //オンラインマルチの最初に持っているMPスキルの数
	//　このクラスにてシャッフル対象とする懸念を排除するため、BattleRuleとは別に変換を実装する
	public void ToObject(daBattleRule obj)
	{
		obj.timelimit = timelimit;
		obj.atk_up = atk_up;
		obj.strength = strength;
		// Goes through the p_help property, so true is stored as 2.
		obj.p_help = p_help;
		obj.hp_up = hp_up;
		// subjugation is reset and then rebuilt only when the source has one, so obj never keeps a
		// stale subjugation.
		obj.subjugation = null;
		if( subjugation != null ) {
			obj.subjugation = new daBattleSubjugation();
			subjugation.ToObject( obj.subjugation );
		}
		// Assigned through the preset_mana property, so a value of 0 becomes a null wrapper, and
		// reading it back still gives 0.
		obj.preset_mana = preset_mana;
	}
}
