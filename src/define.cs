/*
 * Declares the game-wide enumerations shared by battle, quest, item, user and server-response
 * code. Most are plain lists whose implicit values count up from zero. Many end in a MAX or Max
 * member equal to the number of entries before it. Others are bit masks with one power of two per
 * member, so several can be combined with bitwise OR and tested with AND. A few reserve -1 for
 * None, so their default value is a real member rather than None.
 */
using UnityEngine;

/// <summary>
/// FIRE is 0 implicitly and the rest are set explicitly, so values run 0 to 4 in order.
/// </summary>
public enum EFFECT_FLAG
{
  FIRE,
  ICE = 1,
  POISON = 2,
  SLOW = 3,
  BLIND = 4,
}

/// <summary>
/// MAX is 5, the count of the five colors before it; ELEMENT_TYPE_FLAG holds the matching bit for
/// each index.
/// </summary>
public enum ELEMENT_TYPE
{
  BLUE,
  GREEN,
  PURPLE,
  RED,
  YELLOW,
  MAX,
}

/// <summary>
/// Each member is 1 shifted left by the same-named ELEMENT_TYPE index: RED is index 3, so its flag
/// is 1 &lt;&lt; 3 = 8, and RED with BLUE together is 8 | 1 = 9.
/// </summary>
public enum ELEMENT_TYPE_FLAG
{
  BLUE = 1,
  GREEN = 2,
  PURPLE = 4,
  RED = 8,
  YELLOW = 16, // 0x00000010
}

/// <summary>
/// MAX is 3, the number of entry kinds before it.
/// </summary>
public enum ENEMY_ADVENT_TYPE
{
  WALK,
  FALL,
  DASH,
  MAX,
}

/// <summary>
/// Members are plain numbers rather than an ordered list: Never is 0, Normal 3 and Long 10, while
/// Infinite takes -1 so it cannot equal any non-negative count.
/// </summary>
public enum ErrorRetry
{
  Infinite = -1, // 0xFFFFFFFF
  Never = 0,
  Normal = 3,
  Long = 10, // 0x0000000A
}

public enum FRIENDREQ_MODE
{
  ENCOUNT,
  SEARCH,
  INVITE,
}

public enum FRIEND_OPERATION
{
  ACCEPT,
  RELEASE,
  OFFER,
  REMOVE_OFFER,
}

public enum FeverType
{
  None, // 0x00000000
  Fever, // 0x00000001
  GreatFever, // 0x00000002
}

public enum GACHAMODE
{
  NORMAL,
  STONE,
  PREMIUM,
  TUTORIAL_1,
  TUTORIAL_2,
  TUTORIAL_3,
}

/// <summary>
/// None is 0, so a default value is None; the named kinds run from Human at 1 to Frog at 29.
/// </summary>
public enum GENDER_TYPE
{
  None, // 0x00000000
  Human, // 0x00000001
  Bone, // 0x00000002
  Shadow, // 0x00000003
  Goblin, // 0x00000004
  Treant, // 0x00000005
  Boss, // 0x00000006
  Oni, // 0x00000007
  Lizard, // 0x00000008
  Dragon, // 0x00000009
  Golem, // 0x0000000A
  Giant, // 0x0000000B
  Beast, // 0x0000000C
  Gel, // 0x0000000D
  Ghost, // 0x0000000E
  Sahagin, // 0x0000000F
  Clione, // 0x00000010
  Crab, // 0x00000011
  Kraken, // 0x00000012
  Metal, // 0x00000013
  Butterfly, // 0x00000014
  Bird, // 0x00000015
  Giantbird, // 0x00000016
  Wyvern, // 0x00000017
  Boa, // 0x00000018
  Wolf, // 0x00000019
  Deamon, // 0x0000001A
  Dangan, // 0x0000001B
  Bat, // 0x0000001C
  Frog, // 0x0000001D
}

/// <summary>
/// Max is 3, the count of helper kinds before it.
/// </summary>
public enum HelperType
{
  NonFriend,
  Friend,
  SpGuest,
  Max,
}

public enum ITEMUSE_TYPE
{
  USE_STONE,
  USE_ITEM,
}

/// <summary>
/// Ordinary items occupy 1 to 19 and special tickets start at 1001, so Max (1013) is one past
/// SP_TICKET_12 and not the number of members; an array indexed directly by these values would need
/// 1013 slots.
/// </summary>
public enum ItemCode
{
  UNDEFINED = 0,
  STAMINA_01 = 1,
  GUTS_01 = 2,
  REVIVAL_01 = 3,
  STAMINA_02 = 4,
  GUTS_02 = 5,
  REVIVAL_02 = 6,
  TICKET_01 = 7,
  TICKET_02 = 8,
  TICKET_03 = 9,
  COIN_01 = 10, // 0x0000000A
  COIN_02 = 11, // 0x0000000B
  COIN_03 = 12, // 0x0000000C
  RING_01 = 13, // 0x0000000D
  STATUE_01 = 14, // 0x0000000E
  COIN_04 = 15, // 0x0000000F
  STAMINA_03 = 16, // 0x00000010
  HORNOR_01 = 17, // 0x00000011
  PIPE_01 = 18, // 0x00000012
  PIPE_02 = 19, // 0x00000013
  SP_TICKET_01 = 1001, // 0x000003E9
  SP_TICKET_02 = 1002, // 0x000003EA
  SP_TICKET_03 = 1003, // 0x000003EB
  SP_TICKET_04 = 1004, // 0x000003EC
  SP_TICKET_05 = 1005, // 0x000003ED
  SP_TICKET_06 = 1006, // 0x000003EE
  SP_TICKET_07 = 1007, // 0x000003EF
  SP_TICKET_08 = 1008, // 0x000003F0
  SP_TICKET_09 = 1009, // 0x000003F1
  SP_TICKET_10 = 1010, // 0x000003F2
  SP_TICKET_11 = 1011, // 0x000003F3
  SP_TICKET_12 = 1012, // 0x000003F4
  Max = 1013, // 0x000003F5
}

/// <summary>
/// MAX is 6, the number of job kinds before it.
/// </summary>
public enum JOB_TYPE
{
  WARRIOR,
  ARCHERY,
  WIZARD,
  HEALER,
  SHIELD,
  ALMIGHTY,
  MAX,
}

public enum LimitBattleType
{
  cost,
  job,
  rarity,
  characost,
  home,
  MAX,
}

/// <summary>
/// specific is an alias of only, both 0, so either name yields the same value; MAX is 3.
/// </summary>
public enum LimitParamType
{
  only,
  under,
  over,
  MAX,
  specific = only,
}

/// <summary>
/// MAX is 10 and counts NONE along with the nine move kinds.
/// </summary>
public enum MOVE_TYPE
{
  NONE,
  WALK,
  AROUND,
  STOP,
  WRAP,
  AVOID,
  WEAK,
  GUARD,
  BOSS,
  BOSS2,
  MAX,
}

/// <summary>
/// NONE is 0 and MAX is 7, so the six areas occupy 1 to 6.
/// </summary>
public enum MapArea
{
  NONE,
  KINGDOM,
  TOWER,
  DESERT,
  ISLAND,
  VOLCANO,
  DARKAREA,
  MAX,
}

public enum MarketInfo
{
  market_ios,
  market_talrorix,
  market_360,
  market_uc,
  market_wandoujia,
  market_anzhi,
  market_91com,
  market_downjoy,
  market_douku,
}

/// <summary>
/// Power-of-two members combine: DisableBase with DisableWeaponEvo is 1 | 4 = 5, and a single bit
/// is tested with (value &amp; flag) != 0.
/// </summary>
public enum MasterFlag
{
  DisableBase = 1,
  DisableMaterial = 2,
  DisableWeaponEvo = 4,
}

/// <summary>
/// Max is 4; None is 0, so a default status is None.
/// </summary>
public enum MissionStatus
{
  None,
  Challenge,
  Cleared,
  GotReward,
  Max,
}

public enum MissionType
{
  NormalMission,
  EventMission,
  Max,
}

/// <summary>
/// Bit mask like MasterFlag; all three options set gives 1 | 2 | 4 = 7.
/// </summary>
public enum OPTION_FLAGS
{
  NOTIFY_RAID_RESCUE = 1,
  USE_PUSH_NOTIFY = 2,
  NOTIFY_FULL_RECOVER = 4,
}

public enum QuestKind
{
  Place,
  Route,
}

public enum QuestKindPrm
{
  Drama,
  Free,
  Battle,
}

/// <summary>
/// None is -1, so a default or zeroed QuestType is Chara (0), not None; Max is 8, the count of
/// types from Chara to Side.
/// </summary>
public enum QuestType
{
  None = -1, // 0xFFFFFFFF
  Chara = 0,
  Campaign = 1,
  Main = 2,
  Other = 3,
  Free = 4,
  Sub = 5,
  Event = 6,
  Side = 7,
  Max = 8,
}

public enum RES_PROC
{
  REPLACE,
  OVERRIDE,
  APPEND,
  REMOVE,
}

/// <summary>
/// Negative members report failures and zero upward name kinds of data, so a test of value &lt; 0
/// separates errors from data.
/// </summary>
public enum RES_TYPE
{
  TYPE_ERROR = -3, // 0xFFFFFFFD
  PROC_ERROR = -2, // 0xFFFFFFFE
  DATA_ERROR = -1, // 0xFFFFFFFF
  USER_DATA = 0,
  CARD_LIST = 1,
  ITEM_LIST = 2,
  FRIEND_LIST = 3,
  PLACE_LIST = 4,
  MAIN_QUEST_LIST = 5,
  CHARA_QUEST_LIST = 6,
  OTHER_QUEST_LIST = 7,
  HELP_LIST = 8,
  FRIEND_OFFERED_LIST = 9,
  RAID_BOSS_LIST = 10, // 0x0000000A
  GET_CARD_ID = 11, // 0x0000000B
  TMP_DATA = 12, // 0x0000000C
  PRESENT_LIST = 13, // 0x0000000D
  GAME_DATA = 14, // 0x0000000E
  STONE_CNT = 15, // 0x0000000F
  EVENT_PLACE_LIST = 16, // 0x00000010
  EVENT_USER_DATA = 17, // 0x00000011
  RAID_USER_DATA = 18, // 0x00000012
  USER_PARAM = 19, // 0x00000013
  USER_DECK = 20, // 0x00000014
  MISSION_LIST = 21, // 0x00000015
  ROULETTE_LIST = 22, // 0x00000016
  PURCHASE_CHECK = 23, // 0x00000017
  REPEAT_MISSION_LIST = 24, // 0x00000018
  CONQUEST_USER_DATA = 25, // 0x00000019
  CONQUEST_BASE_DATA = 26, // 0x0000001A
  CONQUEST_PARTY_DATA = 27, // 0x0000001B
}

public enum RepeatMissionType
{
  DailyMission,
  WeeklyMission,
  Max,
}

/// <summary>
/// ROULETTE_TYPE_NONE is 0 and ROULETTE_TYPE_MAX is 4, so the three roulette kinds are 1 to 3.
/// </summary>
internal enum RouletteType
{
  ROULETTE_TYPE_NONE,
  ROULETTE_TYPE_GOLD,
  ROULETTE_TYPE_SILVER,
  ROULETTE_TYPE_BRONZE,
  ROULETTE_TYPE_MAX,
}

/// <summary>
/// As in QuestType, None is -1, so the default value is Chapter (0).
/// </summary>
public enum RouteStepType
{
  None = -1, // 0xFFFFFFFF
  Chapter = 0,
  Battle = 1,
  Treasure = 2,
}

public enum SHA1COMP
{
  SUM_OK,
  SUM_ERROR,
  NOT_INLIST,
}

/// <summary>
/// NONE is -1 and the default is ATTACK_NORMAL; values are explicit, so MAX stays 69, one past
/// MANA_CYCLE, even if lines are reordered.
/// </summary>
public enum SKILL_TYPE
{
  NONE = -1, // 0xFFFFFFFF
  ATTACK_NORMAL = 0,
  ATTACK_REPEAT = 1,
  ATTACK_DASH = 2,
  ATTACK_AREA = 3,
  ATTACK_ALL = 4,
  SHOOT_NORMAL = 5,
  SHOOT_BACK = 6,
  SHOOT_RANDOM = 7,
  CREATE_TRAP = 8,
  CREATE_WALL = 9,
  HEAL_OWN = 10, // 0x0000000A
  HEAL_ALL = 11, // 0x0000000B
  SUPPORT_OWN = 12, // 0x0000000C
  SUPPORT_ALL = 13, // 0x0000000D
  SUPPORT_RANDOM = 14, // 0x0000000E
  SHIELD_OWN = 15, // 0x0000000F
  SHIELD_ALL = 16, // 0x00000010
  GATHER_ENEMY = 17, // 0x00000011
  SUMMON = 18, // 0x00000012
  DAMAGED_ATTACK = 19, // 0x00000013
  DAMAGED_SHOOT = 20, // 0x00000014
  DAMAGED_SUPPORT = 21, // 0x00000015
  ATTACK_FRONT = 22, // 0x00000016
  LOCKED_SUPPORT = 23, // 0x00000017
  LOCKED_CURSE = 24, // 0x00000018
  ADDITION_OWN = 25, // 0x00000019
  ADDITION_ALL = 26, // 0x0000001A
  REGENERATION_ALL = 27, // 0x0000001B
  HEAL_WEAK = 28, // 0x0000001C
  ATTACK_HIGHJUMP = 29, // 0x0000001D
  LOCKED_HEAL = 30, // 0x0000001E
  HEAL_POWER = 31, // 0x0000001F
  HEAL_DEFENSE = 32, // 0x00000020
  FALL_AREA = 33, // 0x00000021
  SHOOT_FRONT = 34, // 0x00000022
  SNIPE_AREA = 35, // 0x00000023
  STEEL_GUARD = 36, // 0x00000024
  SHOOT_CURSE = 37, // 0x00000025
  ATTACK_CURSE = 38, // 0x00000026
  SHOOT_SET = 39, // 0x00000027
  MAGIC_CIRCLE = 40, // 0x00000028
  ATTACK_BREATH = 41, // 0x00000029
  ARMOR_BREAK = 42, // 0x0000002A
  KNUCKLE_RUSH = 43, // 0x0000002B
  SHOOT_REPEAT = 44, // 0x0000002C
  LOCKED_MAGNET = 45, // 0x0000002D
  HEAL_STRENGTH = 46, // 0x0000002E
  SHOOT_SPREAD = 47, // 0x0000002F
  ATTACK_THROW = 48, // 0x00000030
  SHOOT_DOUBLE = 49, // 0x00000031
  SHOOT_HEAL = 50, // 0x00000032
  DAMAGE_AREA = 51, // 0x00000033
  PCOMMAND = 52, // 0x00000034
  BOMB_THROW = 53, // 0x00000035
  DUAL_SPIRAL = 54, // 0x00000036
  SHOOT_LASER = 55, // 0x00000037
  TARGET_CURSE = 56, // 0x00000038
  LOCKED_TARGET_CURSE = 57, // 0x00000039
  SHOOT_TARGET = 58, // 0x0000003A
  MANA_PRESENT = 59, // 0x0000003B
  SUPPORT_TARGET = 60, // 0x0000003C
  SHIELD_TARGET = 61, // 0x0000003D
  LOCKED_SUPPORT_TARGET = 62, // 0x0000003E
  LOCKED_MAGNET_LINE = 63, // 0x0000003F
  REACTIVE_HEAL = 64, // 0x00000040
  SUPPORT_PLUS = 65, // 0x00000041
  FIELD_CHANGE = 66, // 0x00000042
  MAGIC_RANDOM = 67, // 0x00000043
  MANA_CYCLE = 68, // 0x00000044
  MAX = 69, // 0x00000045
}

/// <summary>
/// NONE is 0 and MAX is 4, so the three ability kinds are 1 to 3.
/// </summary>
public enum SUP_ABILITY_TYPE
{
  NONE,
  SupNoJobAddAbility,
  SupAddAbility,
  SupParamUp,
  MAX,
}

/// <summary>
/// Values are implicit and fall in blocks of 16: the unprefixed set is 0 to 15, and the p, o and a
/// copies start at 16, 32 and 48. So HP_LOW is 1, pHP_LOW is 1 + 16 = 17 and aHP_LOW is 1 + 48 =
/// 49. Inserting a member anywhere shifts every value after it.
/// </summary>
public enum TARGET_TYPE
{
  RANDOM,
  HP_LOW,
  HP_HIGHT,
  HPMAX_LOW,
  HPMAX_HIGHT,
  ATK_LOW,
  ATK_HIGHT,
  LEVEL_LOW,
  LEVEL_HIGHT,
  DISTANCE_LOW,
  DISTANCE_HIGHT,
  APPANAGE_NEAR,
  APPANAGE_FAR,
  APPANAGE_NEAR2,
  APPANAGE_FAR2,
  GROUP_ALL,
  pRANDOM,
  pHP_LOW,
  pHP_HIGHT,
  pHPMAX_LOW,
  pHPMAX_HIGHT,
  pATK_LOW,
  pATK_HIGHT,
  pLEVEL_LOW,
  pLEVEL_HIGHT,
  pDISTANCE_LOW,
  pDISTANCE_HIGHT,
  pAPPANAGE_NEAR,
  pAPPANAGE_FAR,
  pAPPANAGE_NEAR2,
  pAPPANAGE_FAR2,
  pGROUP_ALL,
  oRANDOM,
  oHP_LOW,
  oHP_HIGHT,
  oHPMAX_LOW,
  oHPMAX_HIGHT,
  oATK_LOW,
  oATK_HIGHT,
  oLEVEL_LOW,
  oLEVEL_HIGHT,
  oDISTANCE_LOW,
  oDISTANCE_HIGHT,
  oAPPANAGE_NEAR,
  oAPPANAGE_FAR,
  oAPPANAGE_NEAR2,
  oAPPANAGE_FAR2,
  oGROUP_ALL,
  aRANDOM,
  aHP_LOW,
  aHP_HIGHT,
  aHPMAX_LOW,
  aHPMAX_HIGHT,
  aATK_LOW,
  aATK_HIGHT,
  aLEVEL_LOW,
  aLEVEL_HIGHT,
  aDISTANCE_LOW,
  aDISTANCE_HIGHT,
  aAPPANAGE_NEAR,
  aAPPANAGE_FAR,
  aAPPANAGE_NEAR2,
  aAPPANAGE_FAR2,
  aGROUP_ALL,
  /// <summary>
  /// MYSELF is 64; after it values come in runs of four, ordered unprefixed, p, o, a:
  /// GROUP_ALL_NOMYSELF is 65 to aGROUP_ALL_NOMYSELF at 68, HP_LOWRATE 69 to 72, HP_HIGHTRATE 73 to
  /// 76.
  /// </summary>
  MYSELF,
  GROUP_ALL_NOMYSELF,
  pGROUP_ALL_NOMYSELF,
  oGROUP_ALL_NOMYSELF,
  aGROUP_ALL_NOMYSELF,
  HP_LOWRATE,
  pHP_LOWRATE,
  oHP_LOWRATE,
  aHP_LOWRATE,
  HP_HIGHTRATE,
  pHP_HIGHTRATE,
  oHP_HIGHTRATE,
  aHP_HIGHTRATE,
}

public enum TransitionType
{
  None,
  Fade,
  FadeWait,
}

public enum TreasureBoxType
{
  box,
  stone,
  card,
  event_point,
}

public enum TreasureKind
{
  card,
  chara_rf,
  weapon_rf,
  weapon_ev,
  item,
  stone,
  event_point,
  chara_lb,
  gold,
  weapon_sk,
  /// <summary>
  /// character and chara are aliases of card's value 0, so all three names compare equal.
  /// </summary>
  character = card,
  chara = card,
}

/// <summary>
/// None is 0 and Max is 4, so the three tiers are 1 to 3.
/// </summary>
public enum TreasureType
{
  None,
  Normal,
  Silver,
  Gold,
  Max,
}

/// <summary>
/// Bit mask of 22 members, 1 &lt;&lt; 0 through 1 &lt;&lt; 21, so all of them fit in one int;
/// READ_MEET_QUEST with READ_LVUP_QUEST stored together is 1 | 4 = 5.
/// </summary>
public enum USER_FLAGS
{
  READ_MEET_QUEST = 1,
  READ_CHARA_QUEST = 2,
  READ_LVUP_QUEST = 4,
  READ_CHAIN_QUEST = 8,
  READ_RAID_SYSTEM = 16, // 0x00000010
  READ_LIMIT_BREAK = 32, // 0x00000020
  READ_WEAPON_EVOLVE = 64, // 0x00000040
  READ_WEAPON_REINFORCE = 128, // 0x00000080
  READ_CHAIN_COMBO = 256, // 0x00000100
  READ_SHOP_GUIDE = 512, // 0x00000200
  READ_SCENARIO_GUIDE = 1024, // 0x00000400
  READ_USER_LVUP = 2048, // 0x00000800
  READ_NAKAMAP = 4096, // 0x00001000
  READ_FORTUNE_RING = 8192, // 0x00002000
  READ_DATA_DOWNLOAD = 16384, // 0x00004000
  READ_WEAPON_REIN_OVER_100 = 32768, // 0x00008000
  READ_REVIEW_OFFER = 65536, // 0x00010000
  GET_REVIEW_PRESENT = 131072, // 0x00020000
  READ_SUPER_GUTS = 262144, // 0x00040000
  READ_MEET_EVENT = 524288, // 0x00080000
  READ_REVIVAL_ITEM = 1048576, // 0x00100000
  READ_WEAPON_SMELT = 2097152, // 0x00200000
}

public enum WEAK_FLAG
{
  FIRE,
  ICE = 1,
}

public enum WeaponKind
{
  SWORD,
  AXE,
  MACE,
  BOW,
  EVIL,
  HOLY,
  OTHER,
  ALL,
  FIST,
  GUN,
  RIFLE,
  SHIELD,
}

/// <summary>
/// Each Plus member is its base plus 3: Atk_Bonus 1 gives Atk_BonusPlus 4, and Def_Bonus 3 gives 6.
/// Max is 22, one past Delay_Up.
/// </summary>
public enum WeaponParamType
{
  None = 0,
  Atk_Bonus = 1,
  Cri_Bonus = 2,
  Def_Bonus = 3,
  Atk_BonusPlus = 4,
  Cri_BonusPlus = 5,
  Def_BonusPlus = 6,
  Heal_Up = 7,
  HealArea_Up = 8,
  Shield_MaxHp = 9,
  Cont_Atk = 10, // 0x0000000A
  Skill_Bonus = 11, // 0x0000000B
  Move_Up = 12, // 0x0000000C
  Weight_Up = 13, // 0x0000000D
  PhysicalDmg_Down = 14, // 0x0000000E
  MagicalDmg_Down = 15, // 0x0000000F
  BadStatus_Recover = 16, // 0x00000010
  EnemyDef_Down = 17, // 0x00000011
  Wave_Heal = 18, // 0x00000012
  Shield_Bash = 19, // 0x00000013
  ArcherPow_Up = 20, // 0x00000014
  Delay_Up = 21, // 0x00000015
  Max = 22, // 0x00000016
}

public enum WebBrowserMode
{
  web_external,
  web_internal,
}

/// <summary>
/// Numbering starts at 1, so 0, the default value, matches no member; WorldStatus2 follows the same
/// rule.
/// </summary>
public enum WorldStatus1
{
  ws_status_1 = 1,
  ws_status_2 = 2,
  ws_status_3 = 3,
  ws_status_4 = 4,
}

public enum WorldStatus2
{
  ws_status2_1 = 1,
  ws_status2_2 = 2,
  ws_status2_3 = 3,
  ws_status2_4 = 4,
}

/// <summary>
/// MAX is 26, the count of all modes from Base through exRunAway.
/// </summary>
public enum eBehaviorMode
{
  Base,
  Skill,
  MoveToTarget,
  MoveToEnemy,
  MoveToPlayer,
  MoveAlone,
  MoveWrap,
  MoveAvoid,
  MoveWeak,
  MoveGuard,
  AttackNear,
  AttackLine,
  AttackDragon,
  SaveField,
  Heal,
  Explosion,
  SearchLine,
  Wait,
  JumpAttack,
  JumpSkip,
  Mutate,
  ManaBreak,
  ExAttack,
  exAppearRight,
  exResult,
  exRunAway,
  MAX,
}

/// <summary>
/// MotionNone is -1, and Walk and Wait each have a Warn variant, so values drift from eCharaState.
/// Attack is 2 there but MotionAttack is 4, so casting between the two enums does not keep matching
/// names.
/// </summary>
public enum eCharaMotionState
{
  MotionNone = -1, // 0xFFFFFFFF
  MotionWalk = 0,
  MotionWalkWarn = 1,
  MotionWait = 2,
  MotionWaitWarn = 3,
  MotionAttack = 4,
  MotionSpAttack = 5,
  MotionShot = 6,
  MotionSpShot = 7,
  MotionGuard = 8,
  MotionStun = 9,
  MotionColliHit = 10, // 0x0000000A
  MotionDamageS = 11, // 0x0000000B
  MotionDamageL = 12, // 0x0000000C
  MotionDead = 13, // 0x0000000D
  MotionWin = 14, // 0x0000000E
  MotionSkill = 15, // 0x0000000F
  MotionSkillAccumulate = 16, // 0x00000010
  MotionExtra = 17, // 0x00000011
}

/// <summary>
/// None is -1, so a default eCharaState is Walk (0).
/// </summary>
public enum eCharaState
{
  None = -1, // 0xFFFFFFFF
  Walk = 0,
  Wait = 1,
  Attack = 2,
  SpAttack = 3,
  Shot = 4,
  SpShot = 5,
  Guard = 6,
  Stun = 7,
  ColliHit = 8,
  DamageS = 9,
  DamageL = 10, // 0x0000000A
  Dead = 11, // 0x0000000B
  Win = 12, // 0x0000000C
  Skill = 13, // 0x0000000D
  SkillAccumulate = 14, // 0x0000000E
  Extra = 15, // 0x0000000F
}

/// <summary>
/// MAX is 2, the same value as ALL, so it counts only PLAYER and ENEMY.
/// </summary>
public enum eCharaType
{
  PLAYER,
  ENEMY,
  ALL,
  MAX = 2,
}

public enum eDamageType
{
  Normal,
  Skill,
  Critical,
  Guard,
  Counter,
  Force,
  Miss,
}
