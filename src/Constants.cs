/*
 * Gathers battle tuning numbers, lookup tables and small static helpers into one class that holds
 * no per-instance state. Flag enums are used as bit indices: the Add/Get helpers set or test bit
 * (1 << value) in an int or long word, and the get…FlagString methods walk such a word bit by bit
 * to turn it back into enum names for display. Skill and target classifiers are plain switches
 * that return true for a fixed set of enum members and false for everything else. The one mutable
 * shared value is WARRIOR_RADIUS; everything else is const or static readonly.
 */
using System.Text;

public class Constants
{
	/// <summary>
	/// ATTACK_FLAG_MAX is the cut-off getAttackFlagString applies: set bits at index 38 or above
	/// are skipped when names are printed.
	/// </summary>
	public const int ATTACK_FLAG_DEFAULT_MAX	= 31;
	public const int ATTACK_FLAG_MAX	= 38;
	/// <summary>
	/// getEffectFlagString loops at least this many times, even when the effect word is zero.
	/// </summary>
	public const int EFFECT_FLAG_MAX	= 5;

	public const int MAX_CHARACTER_NUM = 8;
	public const int MAX_CHARACTER_COST = 8;
	public const int MAX_FIELD_CHARA_NUM = 4;
	public const int MAX_SUB_CHARA_NUM = 2;
	public const int MAX_MANA_FOR_SKILL = 7;
	/// <summary>
	/// Equals the length of SKILLCHAIN_TABLE and SKILLCHAIN_TABLE_SUBRATE (five entries each).
	/// </summary>
	public const int MAX_SKILL_CHAIN = 5;

	public const float SKILL_CHAIN_TIME = 15f;

	public const float COLLISION_SCALEPOINT	= 0.8f;
	public const float COLLISION_SCALELIMIT	= 0.5f;
	public const float COLLISION_MAX	= 1.3f;

	public const float BATTLE_SPEED_FAST	= 2.0f;
	/// <summary>
	/// Unlike its neighbours this is a writable static, so any code can change it at run time. It
	/// starts at MIN_WARRIOR_RADIUS (1.8). Using a const that is declared further down is legal
	/// here because consts are resolved at compile time.
	/// </summary>
	public	static	float	WARRIOR_RADIUS	= MIN_WARRIOR_RADIUS;
	public	const	float	FIND_NEAR_THRES	= 1.4f;
	public	const	float	FIND_LINE		= 100f;
	public	const	float	CRITICAL_RATE	= 1.5f;
	public	const	float	MIN_WARRIOR_RADIUS	= 1.8f;
	public	const	float	MAX_WARRIOR_RADIUS	= 10.8f;
	public	const	float	HEALER_RATE		= 0.4f;
	public	const	float	HEALER_RATE2		= 0.3f;
	public	const	float	HEALER_RADIUS	= 3.5f;
	public	const	float	HEALER_TIME		= 4f;
	public	const	float	LONGER_RATE		= 0.5f;
	public	const	float	BERSERK_TIME	= 30f;
	public	const	float	GUARD_RATE		= 0.4f;
	public	const	float	NEAR_ATTACK_RATE		= 0.6f;
	public	const	float	NEAR_BODY_RATE		= 0.5f;
	public	const	float	FREEZE_STOP_TIME		= 10f;
	public	const	float	FREEZE_DMG_RATE		= 1.3f;
	public	const	float	POISON_DMG_RATE		= 0.05f;
	public	const	int		POISON_DMG_NUM		= 15;
	public	const	float	POISON_DMG_TIME		= 4.2f;	// 4.2↑
	public	const	float	CRACKUP_DMG_RATE		= 0.05f;
	public	const	int		CRACKUP_DMG_NUM		= 15;
	public	const	float	CRACKUP_DMG_TIME		= 4.2f;	// 4.2↑
	public	const	float	SLOW_ATK_RATE		= 0.5f;
	public	const	float	SLOW_ATK_TIME		= 60f;
	public	const	float	BONE_TIME		= 30f;
	public	const	float	BONE_ATK_RATE		= 0.5f;
	public	const	float	BONE_DMG_RATE		= 1.5f;
	public	const	float	BLIND_TIME		= 60f;
	public	const	float	BLIND_MISS_RATE		= 0.6f;

	public	const	float	SKILL_ATK_MAX	= 2f;
	public	const	float	SKILL_WLK_MAX	= 2f;

	public	const	float	SKILL_DEF_MIN	= 0.5f;
	public	const	float	SKILL_ATK_MIN	= 0.5f;
	public	const	float	SKILL_WLK_MIN	= 0.5f;

	public	const	float	SKILL_DEF_MAX	= 2f;

	public	const	float	LIFE_WARNING	= 0.2f;
	public	const	float	DOWN_TIME		= 4f;
	public	const	float	WEAK_RATE		= 2f;
	public	const	float	RETURN_TIME		= 1f;
	public	const	float	WALL_COL_RADIUS	= 0.3f;
	public	const	float	MOTION_FADE_TIME	= 0.5f;
	public	const	float	SILENT_TIME	= 30f;
	public	const	float	MINIMUM_TIME	= 20f;
	public	const	float	MAXIMUM_TIME	= 20f;

	/// <summary>
	/// Multipliers stored by position, growing from 1.0 to 1.5 over five entries. An index of 5 or
	/// more throws IndexOutOfRangeException.
	/// </summary>
	public static readonly float[] SKILLCHAIN_TABLE = {
		1.0f,
		1.1f,
		1.2f,
		1.3f,
		1.5f,
	};
	/// <summary>
	/// Each entry equals the SKILLCHAIN_TABLE entry at the same index minus 1.0. For example, index
	/// 4 gives 1.5 - 1.0 = 0.5, so the two tables must be edited together.
	/// </summary>
	public static readonly float[] SKILLCHAIN_TABLE_SUBRATE = {
		0.0f,
		0.1f,
		0.2f,
		0.3f,
		0.5f,
	};

	public	const	float	BULLET_DAMAGES_RATE	= 2f;

	/// <summary>
	/// Enum.GetValues is evaluated once, when the class is first initialised. It returns the
	/// members sorted by underlying value, so loops over this array need not call reflection each
	/// time.
	/// </summary>
	public static readonly ABILITY_TYPE[] ABILITY_TYPE_ENUM_ARRAY = (ABILITY_TYPE[])System.Enum.GetValues(typeof(ABILITY_TYPE));

	// 差分位置ベクトルの最大値
	public	const	float	POSITION_DIFF_THRES	= 0.02f;
	// 差分位置ベクトルの戻し率
	public	const	float	POSITION_DIFF_RETURN	= 0.5f;

	/// <summary>
	/// A 64-bit shift is used so that flag indices up to 63 fit. For example, val 0 with flag index
	/// 3 returns 8. ORing an already-set flag leaves val unchanged.
	/// </summary>
	public static long AddAttackFlag(long val, ATTACK_FLAG flag)
	{
		return val | (1L << (int)flag);
	}
	
	/// <summary>
	/// True when the bit at the flag's index is set in val. Other bits have no effect on the
	/// result.
	/// </summary>
	public static bool GetAttackFlag(long val, ATTACK_FLAG flag)
	{
		return ((val & (1L << (int)flag)) != 0);
	}

	//---------
	// 属性（？）部分マスク用
	//---------
	public static readonly long	sAttackFlagWeaponMask	= (1 << (int)ATTACK_FLAG.WEAPON_SWORD)
														| (1 << (int)ATTACK_FLAG.WEAPON_AXE)
														| (1 << (int)ATTACK_FLAG.WEAPON_MACE)
														| (1 << (int)ATTACK_FLAG.WEAPON_BOW)
														| (1 << (int)ATTACK_FLAG.WEAPON_GUN)
														| (1 << (int)ATTACK_FLAG.WEAPON_RIFLE)
														| (1 << (int)ATTACK_FLAG.WEAPON_EVIL)
														| (1 << (int)ATTACK_FLAG.WEAPON_HOLY)
														| (1 << (int)ATTACK_FLAG.WEAPON_FIST);
	/// <summary>
	/// Stored as a literal rather than built from named ATTACK_FLAG members. Adding or renumbering
	/// enum members therefore does not update it.
	/// </summary>
	public static readonly long sAttackFlagBadStatusMask = 850168L;

	public static long MaskAttackFlagWeapon(long val)
	{
		// Keeps only the weapon bits. A value with no weapon flag set returns 0.
		long workFlag	= val & sAttackFlagWeaponMask;
		return	workFlag;
	}

	/// <summary>
	/// 武器攻撃の武器属性を確認する
	/// </summary>
	/// <returns>攻撃属性フラグ</returns>
	/// <param name="wkind">Wkind.</param>
	public static long WeaponKind2AttackFlag(WeaponKind wkind)
	{
		// Stays 0 for any WeaponKind not listed below. Otherwise exactly one weapon bit is set,
		// e.g. WeaponKind.BOW gives only the WEAPON_BOW bit.
		long	atkFlag	= 0;
		switch (wkind) {
		case WeaponKind.SWORD:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_SWORD);	break;
		case WeaponKind.AXE:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_AXE);	break;
		case WeaponKind.MACE:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_MACE);	break;
		case WeaponKind.BOW:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_BOW);	break;
		case WeaponKind.EVIL:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_EVIL);	break;
		case WeaponKind.HOLY:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_HOLY);	break;
		case WeaponKind.FIST:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_FIST);	break;
		case WeaponKind.GUN:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_GUN);	break;
		case WeaponKind.RIFLE:	atkFlag	= AddAttackFlag (atkFlag, ATTACK_FLAG.WEAPON_RIFLE);	break;
		default:				break;
		}
		return atkFlag;
	}

	/// <summary>
	/// Uses a 32-bit shift, and C# masks an int shift count to its low five bits. WEAK_FLAG indices
	/// therefore need to stay below 32 for this test to mean what it says.
	/// </summary>
	public static bool GetWeakFlag(int val, WEAK_FLAG flag)
	{
		return ((val & (1 << (int)flag)) != 0);
	}

	/// <summary>
	/// Same 32-bit rule as GetWeakFlag. EFFECT_FLAG indices need to stay below 32.
	/// </summary>
	public static bool GetEffectFlag(int val, EFFECT_FLAG flag)
	{
		return ((val & (1 << (int)flag)) != 0);
	}

	/// <summary>
	/// Same 64-bit pattern as AddAttackFlag, applied to ACTION_FLAG indices.
	/// </summary>
	public static long AddActionFlag(long val, ACTION_FLAG flag)
	{
		return val | (1L << (int)flag);
	}
	
	public static bool GetActionFlag(long val, ACTION_FLAG flag)
	{
		return ((val & (1L << (int)flag)) != 0);
	}
	
	/// <summary>
	/// Builds a job mask as an int. Combining WARRIOR and HEALER sets both bits, and GetJobFlag
	/// then reports true for either job.
	/// </summary>
	public static int AddJobFlag(int val, JOB_TYPE flag)
	{
		return val | (1 << (int)flag);
	}
	
	public static bool GetJobFlag(int val, JOB_TYPE job)
	{
		return ((val & (1 << (int)job)) != 0);
	}

	/// <summary>
	/// Each entry pairs a character type, a move type and a battle type with an ordered list of
	/// behaviour modes. Lists differ in length (four to seven) and are kept in the order written.
	/// </summary>
	public static readonly sBehaviorMode[] _BehaviorModeArray = {
		new sBehaviorMode () {
			// The first three entries set only _battleType and the mode list. _charaType and
			// _moveType are left at their default values, unlike every later entry, which names
			// ENEMY and a move type.
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.SaveField,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_battleType = BATTLE_TYPE.LONG_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.AttackLine,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_battleType = BATTLE_TYPE.HEAL,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.Heal,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WALK,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveToPlayer,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.STOP,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveAlone,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WRAP,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveWrap,
				eBehaviorMode.MoveToPlayer,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.AVOID,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveAvoid,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.GUARD,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveGuard,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.STOP,
			_battleType = BATTLE_TYPE.LONG_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.AttackLine,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.STOP,
			_battleType = BATTLE_TYPE.HEAL,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveAlone,
				eBehaviorMode.Heal,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.AROUND,
			_battleType = BATTLE_TYPE.LONG_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.SearchLine,
				eBehaviorMode.AttackLine,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WEAK,
			_battleType = BATTLE_TYPE.LONG_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveWeak,
				eBehaviorMode.AttackLine,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WALK,
			_battleType = BATTLE_TYPE.EXPLOSION,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.Explosion,
				eBehaviorMode.MoveToPlayer,
				eBehaviorMode.Wait
			},
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.BOSS,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.AttackDragon,
				eBehaviorMode.MoveToPlayer,
				eBehaviorMode.Wait
			},
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WEAK,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveWeak,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WALK,
			_battleType = BATTLE_TYPE.MUTATE,
			_modeArray = new [] {
				eBehaviorMode.Mutate,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WALK,
			_battleType = BATTLE_TYPE.MANA_BREAK,
			_modeArray = new [] {
				eBehaviorMode.ManaBreak,
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveToPlayer,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.AVOID,
			_battleType = BATTLE_TYPE.MANA_BREAK,
			_modeArray = new [] {
				eBehaviorMode.ManaBreak,
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveAvoid,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.WEAK,
			_battleType = BATTLE_TYPE.MANA_BREAK,
			_modeArray = new [] {
				eBehaviorMode.ManaBreak,
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.MoveWeak,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.STOP,
			_battleType = BATTLE_TYPE.LONG_MANA_BREAK,
			_modeArray = new [] {
				eBehaviorMode.Skill,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToEnemy,
				eBehaviorMode.AttackNear,
				eBehaviorMode.AttackLine,
				eBehaviorMode.Wait,
			}
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.BOSS2,
			_battleType = BATTLE_TYPE.SHORT_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.ExAttack,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToPlayer,
				eBehaviorMode.Wait
			},
		},
		new sBehaviorMode () {
			_charaType = eCharaType.ENEMY,
			_moveType = MOVE_TYPE.BOSS2,
			_battleType = BATTLE_TYPE.LONG_ATTACK,
			_modeArray = new [] {
				eBehaviorMode.ExAttack,
				eBehaviorMode.MoveToTarget,
				eBehaviorMode.MoveToPlayer,
				eBehaviorMode.Wait
			},
		},
	};

	/// <summary>
	/// 指定ダンジョンでのBGM定義
	/// </summary>
	public static readonly sBattleBGM _battleBGMDefault = new sBattleBGM () {
		_mainLoop	= "BGM_BATTLE_01_LOOP",
	};

	/// <summary>
	/// Entries are told apart by _bgmID. Fields an entry does not set keep their defaults, e.g. the
	/// -2 entry sets no track names at all.
	/// </summary>
	public static readonly sBattleBGM[] _battleBGMList = {
		new sBattleBGM () {
			// This entry sets only the id. The entry two below sets no _bgmID, so it keeps the
			// field's default value.
			_bgmID	= -2,
		},
		new sBattleBGM () {
			_bgmID = -1,
			_mainLoop		= "BGM_BATTLE_01_LOOP",
			_bossIntro		= "BGM_BOSS_01_INTRO",
			_bossLoop		= "BGM_BOSS_01_LOOP",
			_raidLoop		= "BGM_BOSS_02",
			_TALoop			= "BGM_CASINO_01",
		},
		new sBattleBGM () {
			_mainLoop		= "BGM_BOSS_03",
		},
		new sBattleBGM () {
			_bgmID = 1,
			_mainLoop		= "BGM_BATTLE_02",
			_bossLoop		= "BGM_BOSS_04",
			_TALoop			= "BGM_CASINO_01",
		},
		new sBattleBGM () {
			_bgmID = 2,
			_mainLoop		= "BGM_BATTLE_TOUBATU_01",
		},
		new sBattleBGM () {
			_bgmID = 3,
			_mainLoop		= "BGM_BOSS_TOUBATU_01",
		},
		new sBattleBGM () {
			_bgmID = 4,
			_mainLoop		= "BGM_BATTLE_5LINE",
		},
		new sBattleBGM () {
			_bgmID = 5,
			_mainLoop		= "BGM_BOSS_02",
		},
		new sBattleBGM () {
			_bgmID = 6,
			_mainLoop		= "BGM_CASINO_01",
		},
	};

	/// <summary>
	/// ジョブにより変化するマナ
	/// </summary>
	/// <param name="jobType">inputJobType.</param>
	public static ELEMENT_TYPE GetJobMana(JOB_TYPE jobType)
	{
		// Starts as BLUE, so any job with no case below, and SHIELD explicitly, returns BLUE.
		ELEMENT_TYPE outputManaType = ELEMENT_TYPE.BLUE;
		switch(jobType)
		{
			case JOB_TYPE.WARRIOR:
				outputManaType = ELEMENT_TYPE.RED;
				break;
			case JOB_TYPE.ARCHERY:
				outputManaType = ELEMENT_TYPE.YELLOW;
				break;
			case JOB_TYPE.WIZARD:
				outputManaType = ELEMENT_TYPE.PURPLE;
				break;
			case JOB_TYPE.HEALER:
				outputManaType = ELEMENT_TYPE.GREEN;
				break;
			case JOB_TYPE.SHIELD:
				outputManaType = ELEMENT_TYPE.BLUE;
				break;
		}
		return outputManaType;
	}
	
	/// <summary>
	/// 指定のスキットタイプが「攻撃」スキルであるか.
	/// </summary>
	/// <param name="skill_type">スキルタイプ.</param>
	/// <returns></returns>
	public static bool isSkillAttackForEnemy(SKILL_TYPE skill_type) {
		// Stays false for every SKILL_TYPE not listed. The cases fall through, so all of the
		// listed members share the single true branch.
		bool ret = false;
		switch( skill_type ) {
		case SKILL_TYPE.SHOOT_NORMAL:
		case SKILL_TYPE.SHOOT_BACK:
		case SKILL_TYPE.SHOOT_RANDOM:
		case SKILL_TYPE.SHOOT_REPEAT:
		case SKILL_TYPE.SHOOT_SPREAD:
		case SKILL_TYPE.SHOOT_DOUBLE:
		case SKILL_TYPE.SHOOT_HEAL:
		case SKILL_TYPE.SHOOT_FRONT:
		case SKILL_TYPE.SHOOT_LASER:
		case SKILL_TYPE.SHOOT_CURSE:
		case SKILL_TYPE.SHOOT_SET:
		case SKILL_TYPE.SHOOT_TARGET:
		case SKILL_TYPE.ATTACK_CURSE:
		case SKILL_TYPE.SNIPE_AREA:
		case SKILL_TYPE.ATTACK_NORMAL:
		case SKILL_TYPE.ATTACK_REPEAT:
		case SKILL_TYPE.ATTACK_DASH:
		case SKILL_TYPE.ATTACK_AREA:
		case SKILL_TYPE.ATTACK_ALL:
		case SKILL_TYPE.KNUCKLE_RUSH:
		case SKILL_TYPE.ARMOR_BREAK:
		case SKILL_TYPE.DAMAGED_ATTACK:
		case SKILL_TYPE.DAMAGED_SHOOT:
		case SKILL_TYPE.ATTACK_FRONT:
		case SKILL_TYPE.ATTACK_BREATH:
		case SKILL_TYPE.ATTACK_THROW:
		case SKILL_TYPE.ATTACK_HIGHJUMP:
		case SKILL_TYPE.DAMAGE_AREA:
		case SKILL_TYPE.FALL_AREA:
		case SKILL_TYPE.BOMB_THROW:
		case SKILL_TYPE.DUAL_SPIRAL:
		case SKILL_TYPE.MANA_PRESENT:
		case SKILL_TYPE.MAGIC_RANDOM:
		case SKILL_TYPE.MAGIC_CIRCLE:
			ret = true;
			break;
		default:
			break;
		}
		return ret;
	}

	/// <summary>
	/// 指定のスキットタイプが「攻撃」スキルであるか.
	/// </summary>
	/// <param name="skill_type">スキルタイプ.</param>
	public static bool isSkillAttack(SKILL_TYPE skill_type)
	{
		// Delegates to isSkillAttackForEnemy, so both methods give the same answer for every skill
		// type, and a change to that list changes this one too.
		bool		ret	= isSkillAttackForEnemy(skill_type);
		return ret;
	}
		
	/// <summary>
	/// 指定のスキットタイプが「その他」スキルであるか.
	/// </summary>
	/// <param name="skill_type">スキルタイプ.</param>
	public static bool isSkillOther(SKILL_TYPE skill_type )
	{
		// Every lock type except LOCKED_HEAL is also in this list. A skill can therefore be true
		// here and in isSkillLockType at once.
		bool ret = false;
		switch( skill_type ) {
		case SKILL_TYPE.LOCKED_CURSE			:
		case SKILL_TYPE.LOCKED_MAGNET_LINE		:
		case SKILL_TYPE.LOCKED_MAGNET			:
		case SKILL_TYPE.LOCKED_SUPPORT			:
		case SKILL_TYPE.SUPPORT_OWN				:
		case SKILL_TYPE.SUPPORT_ALL				:
		case SKILL_TYPE.SUPPORT_RANDOM			:
		case SKILL_TYPE.SHIELD_OWN				:
		case SKILL_TYPE.SHIELD_ALL				:
		case SKILL_TYPE.SHIELD_TARGET			:
		case SKILL_TYPE.CREATE_WALL				:
		case SKILL_TYPE.CREATE_TRAP				:
		case SKILL_TYPE.GATHER_ENEMY			:
		case SKILL_TYPE.SUMMON				:
		case SKILL_TYPE.DAMAGED_SUPPORT		:
		case SKILL_TYPE.MANA_CYCLE			:
		case SKILL_TYPE.PCOMMAND			:
		case SKILL_TYPE.LOCKED_SUPPORT_TARGET:
		case SKILL_TYPE.LOCKED_TARGET_CURSE	:
		case SKILL_TYPE.TARGET_CURSE		:
		case SKILL_TYPE.ADDITION_OWN		:
		case SKILL_TYPE.ADDITION_ALL		:
		case SKILL_TYPE.STEEL_GUARD		:
		case SKILL_TYPE.SUPPORT_TARGET					:	// 対象に対して支援
			ret = true;
			break;
		}
		return ret;
	}

	/// <summary>
	/// 指定のスキットタイプが「回復」スキルであるか.
	/// </summary>
	/// <param name="skill_type">スキルタイプ.</param>
	public static bool isSkillHeal(SKILL_TYPE skill_type )
	{
		// LOCKED_HEAL appears here as well as in isSkillLockType. Between this list and
		// isSkillOther, every lock type is covered.
		bool ret = false;
		switch( skill_type ) {
		case SKILL_TYPE.LOCKED_HEAL					:
		case SKILL_TYPE.HEAL_OWN					:
		case SKILL_TYPE.HEAL_ALL					:
		case SKILL_TYPE.HEAL_STRENGTH				:
		case SKILL_TYPE.HEAL_POWER					:
		case SKILL_TYPE.HEAL_DEFENSE				:
		case SKILL_TYPE.HEAL_WEAK					:
		case SKILL_TYPE.REGENERATION_ALL			:
		case SKILL_TYPE.REACTIVE_HEAL				:
			ret = true;
			break;
		}
		return ret;
	}


	/// <summary>
	/// 指定のスキットタイプが「スキルブロック」スキルであるか.
	/// </summary>
	/// <param name="skill_type">スキルタイプ.</param>
	public static bool isSkillLockType(SKILL_TYPE skill_type )
	{
		// This is the narrowest of the classifiers: every member it accepts is also accepted by
		// isSkillOther or isSkillHeal.
		bool ret = false;
		switch( skill_type ) {
		case SKILL_TYPE.LOCKED_SUPPORT				:
		case SKILL_TYPE.LOCKED_CURSE				:
		case SKILL_TYPE.LOCKED_MAGNET_LINE			:
		case SKILL_TYPE.LOCKED_MAGNET				:
		case SKILL_TYPE.LOCKED_HEAL					:
		case SKILL_TYPE.LOCKED_SUPPORT_TARGET		:
		case SKILL_TYPE.LOCKED_TARGET_CURSE			:
			ret = true;
			break;
		}
		return ret;
	}

	/// <summary>
	/// 注記列を生成.
	/// </summary>
	/// <param name="attack_flag"></param>
	public static string getAttackFlagString(long attack_flag )
	{
		// Names come out from the lowest bit to the highest, each followed by a space, so a
		// non-empty result ends with a trailing space.
		StringBuilder sb = new StringBuilder();
		
		// The word is shifted right one bit per step while idx counts the position, and the loop
		// runs at least 64 steps. For example, 6 (binary 110) appends the names at index 1 and 2
		// and skips index 0.
		for( int idx=0; attack_flag!=0 || idx<64 ; attack_flag>>=1, ++idx ) {
			// Bits at ATTACK_FLAG_MAX (38) or higher are ignored, so only indices 0–37 are named.
			if( (attack_flag&1)!=0 && idx<ATTACK_FLAG_MAX) {
				sb.Append( ((ATTACK_FLAG)idx).ToString() );
				sb.Append( " " );
			}
		}
		
		return sb.ToString();
	}
	
	/// <summary>
	/// 注記列を生成.
	/// </summary>
	/// <param name="job_flag"></param>
	public static string getJobTypeFlagString( int job_flag )
	{
		StringBuilder sb = new StringBuilder();
		
		// Runs at least JOB_TYPE.MAX steps and keeps going while bits remain. No upper index
		// filter is applied here.
		for( int idx=0; job_flag!=0 || idx<(int)JOB_TYPE.MAX ; job_flag>>=1, ++idx ) {
			if( (job_flag&1)!=0 ) {
				// A set bit with no matching JOB_TYPE member is still cast and printed.
				// Enum.ToString then yields the number instead of a name.
				sb.Append( ((JOB_TYPE)idx).ToString() );
				sb.Append( " " );
			}
		}
		
		return sb.ToString();
	}
	
	/// <summary>
	/// 注記列を生成.
	/// </summary>
	/// <param name="weak_flag"></param>
	public static string getWeakFlagString( int weak_flag )
	{
		StringBuilder sb = new StringBuilder();
		
		// Runs at least 32 steps, matching the width of the int word. Each set bit is named
		// through WEAK_FLAG.
		for( int idx=0; weak_flag!=0 || idx<32 ; weak_flag>>=1, ++idx ) {
			if( (weak_flag&1)!=0 ) {
				sb.Append( ((WEAK_FLAG)idx).ToString() );
				sb.Append( " " );
			}
		}
		
		return sb.ToString();
	}
	
	/// <summary>
	/// 注記列を生成.
	/// </summary>
	/// <param name="action_flag"></param>
	public static string getActionFlagString( long action_flag )
	{
		StringBuilder sb = new StringBuilder();
		
		// Runs at least 13 steps, or longer while higher bits remain set.
		for( int idx=0; action_flag!=0 || idx<13 ; action_flag>>=1, ++idx ) {
			if( (action_flag&1)!=0 ) {
				sb.Append( ((ACTION_FLAG)idx).ToString() );
				sb.Append( " " );
			}
		}
		
		return sb.ToString();
	}
	
	/// <summary>
	/// 注記列を生成.
	/// </summary>
	/// <param name="effect_flag"></param>
	public static string getEffectFlagString( int effect_flag )
	{
		StringBuilder sb = new StringBuilder();
		
		// With a zero word the loop still runs EFFECT_FLAG_MAX (5) steps but appends nothing,
		// giving an empty string.
		for( int idx=0; effect_flag!=0 || idx<EFFECT_FLAG_MAX ; effect_flag>>=1, ++idx ) {
			if( (effect_flag&1)!=0 ) {
				sb.Append( ((EFFECT_FLAG)idx).ToString() );
				sb.Append( " " );
			}
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// 注記列を生成.
	/// </summary>
	/// <param name="enum_flag"></param>
	public static string getEnumFlagString< T >( T enum_flag, System.Type enum_type ) where T : System.IFormattable, System.IConvertible, System.IComparable, System.IComparable<T>, System.IEquatable<T>
	{
		StringBuilder sb = new StringBuilder();
		// Only the member count is used, as the minimum number of steps. Names are looked up by
		// bit index, not taken from this array.
		System.Array enum_array = System.Enum.GetValues( enum_type );
		
		// The generic value is checked at run time. Anything other than a boxed int or long falls
		// through both branches and yields an empty string.
		if( enum_flag is int ) {
			int val = System.Convert.ToInt32(enum_flag);
			for( int idx=0; val!=0 || idx<enum_array.Length ; val>>=1, ++idx ) {
				if( (val&1)!=0 ) {
					// Enum.GetName returns null for an index with no member, and appending a null
					// string adds nothing. Such a bit therefore leaves only the space.
					sb.Append( System.Enum.GetName(enum_type, idx) );
					sb.Append( " " );
				}
			}
		}
		else if( enum_flag is long ) {
			// Same walk as the int branch, but on a 64-bit word, so bit positions up to 63 are
			// reachable.
			long val = System.Convert.ToInt64(enum_flag);
			for( int idx=0; val!=0 || idx<enum_array.Length ; val>>=1, ++idx ) {
				if( (val&1)!=0 ) {
					sb.Append( System.Enum.GetName(enum_type, idx) );
					sb.Append( " " );
				}
			}
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// ランダムに対象を選ぶタイプかどうか.
	/// </summary>
	public static bool isRandomTargetType( TARGET_TYPE type )
	{
		// True only for the four listed random variants. Every other TARGET_TYPE returns false.
		bool ret = false;
		switch( type ) {
		case TARGET_TYPE.RANDOM:
		case TARGET_TYPE.pRANDOM:
		case TARGET_TYPE.oRANDOM:
		case TARGET_TYPE.aRANDOM:
			ret = true;
			break;
		}
		return ret;
	}
};
