/// <summary>
/// Integer-backed enums that name game data codes: ability kinds, action and attack flags, battle,
/// banner, card, casino and conquest types. Every member has an explicit value, so the numbers, not
/// the declaration order, are what get stored or compared. Some enums end with a MAX member that
/// counts the members before it. Some give one value several names, and Enum.ToString on such a
/// value may return any one of those names.
/// </summary>
public enum ABILITY_TYPE : int
{
    NONE = 0,
    LowHP = 1,
    FullHP = 2,
    BossBattle = 3,
    WaveUp = 4,
    TargetCID = 5,
    TargetCategory = 6,
    TargetStage = 7,
    Always = 8,
    Bullet = 9,
    CriticalFlag = 10,
    ExtraFlag = 11,
    ExtraGuard = 12,
    Fire = 13,
    Ice = 14,
    Resist = 15,
    WaveHeal = 16,
    Heal = 17,
    Backup = 18,
    StrengthHealer = 19,
    StrengthJob = 20,
    StealHP = 21,
    KillUp = 22,
    Counter = 23,
    Revenge = 24,
    HighGuard = 25,
    ManaGet = 26,
    ManaLot = 27,
    ManaHunter = 28,
    ExtraChainRate = 29,
    WaveHealAll = 30,
    WaveHealOne = 31,
    FlagKiller = 32,
    HighCritical = 33,
    FlagUp = 34,
    PartyUp = 35,
    HighHP = 36,
    InFighter = 37,
    ArtsFlag = 38,
    LowStatus = 39,
    LowPush = 40,
    ResistWeakRate = 41,
    Invisible = 42,
    TargetEneset = 43,
    TargetRaidID = 44,
    ArtsHealFlag = 45,
    Concentration = 46,
    UnionJob = 47,
    ReflectionBullet = 48,
    Division = 49,
    Mutate = 50,
    CriticalRate = 51,
    FastAttack = 52,
    SpCostdown = 53,
    SuperArmor = 54,
    BugManaAttack = 55,
    Position = 56,
    HitNormal = 57,
    Guts = 58,
    HitNormalPlus = 59,
    DeadPlus = 60,
    Shortcut = 61,
    ManaAttack = 62,
    FlagDefense = 63,
    WaveSupport = 64,
    WaveSupportAll = 65,
    GuardUp = 66,
    HeroOne = 67,
    Hunt = 68,
    CharaCount = 69,
    AutoMotion = 70,
    KillUpPlus = 71,
    RengeHealer = 72,
    AttackMutate = 73,
    MutateAutoskill = 74,
    StrengthWeapon = 75,
    StrengthHome = 76,
    StateCount = 77,
    StateCountHeal = 78,
    FlagAdvance = 79,
    HoldMana = 80,
    ManaPower = 81,
    WaveHealTarget = 82,
    FlagAdvancePlus = 83,
    RaidIDPlus = 84,
    ChargeAttack = 85,
    MultiMana = 86,
    ManaArtsFlag = 87,
    ManaArtsHealFlag = 88,
    /// <summary>
    /// Values jump from 88 to 100 here. A loop over a numeric range never reaches these members,
    /// and casting an int from 89 to 99 gives an unnamed value.
    /// </summary>
    Gold = 100,
    Treasure = 101,
    Experience = 102,
    WalkPoint = 103,
    EventPointUp = 104,
    ToubatsuID = 105,
}

/// <summary>
/// Members run from 0 to 12 with no gaps, so MAX (13) equals their count and can size an array
/// indexed by this enum.
/// </summary>
public enum ACTION_FLAG : int
{
    HITSTOP = 0,
    DEFPHYSICS = 1,
    DEFMAGIC = 2,
    KNOCKBACK = 3,
    WARRIOR = 4,
    MULTIHITGURD = 5,
    SKILLREPEAT = 6,
    SHORTSHOT = 7,
    NOTBONE = 8,
    NORMALSHADOW = 9,
    BREAKINWALL = 10,
    BREAKOUTWALL = 11,
    NOBERSERK = 12,
    MAX = 13,
}

/// <summary>
/// Values run from 0 to 37 with no gaps, and unlike ACTION_FLAG and BATTLE_TYPE there is no MAX
/// member to mark the count.
/// </summary>
public enum ATTACK_FLAG : int
{
    MULTIHIT = 0,
    FIRE = 1,
    ICE = 2,
    PARALYSIS = 3,
    DOWN = 4,
    FREEZE = 5,
    POISON = 6,
    SLOW = 7,
    INVISIBLE = 8,
    MOTION = 9,
    ISMAGIC = 10,
    BONE = 11,
    BLIND = 12,
    SILENT = 13,
    CURSE = 14,
    CRACKUP = 15,
    CANCEL = 16,
    GUARD_BREAK = 17,
    MINIMUM = 18,
    MAXIMUM = 19,
    SHOT_THROUGH = 20,
    SHIELD_BREAK = 21,
    WEAPON_SWORD = 22,
    WEAPON_AXE = 23,
    WEAPON_MACE = 24,
    WEAPON_BOW = 25,
    WEAPON_EVIL = 26,
    WEAPON_HOLY = 27,
    WEAPON_FIST = 28,
    WEAPON_GUN = 29,
    WEAPON_RIFLE = 30,
    ISBULLET = 31,
    IGNOREWALL = 32,
    ISPOISON = 33,
    ISAIRSTRIKE = 34,
    ISREFLECTION_BULLET = 35,
    ISCRACKUP = 36,
    ISMAGICCIRCLE = 37,
}

public enum BATTLE_TYPE : int
{
    NONE = 0,
    SHORT_ATTACK = 1,
    LONG_ATTACK = 2,
    HEAL = 3,
    EXPLOSION = 4,
    MUTATE = 5,
    MANA_BREAK = 6,
    LONG_MANA_BREAK = 7,
    /// <summary>
    /// MAX is 8 and follows NONE plus seven kinds, so it counts every member before it, NONE
    /// included.
    /// </summary>
    MAX = 8,
}

/// <summary>
/// No underlying type is given, so it is int by default, the same as the enums declared with ":
/// int".
/// </summary>
public enum BBSFlag
{
    bbs_hide = 0,
    bbs_show = 1
}

public enum BBSType : int
{
    url_noneParam = 0,
    url_withParam = 1,
}

public enum BOOK_TYPE : int
{
    MAIN = 0,
    CHAIN = 1,
    COVER = 2,
    EVENT = 3,
    COLLABO = 4,
    FREE = 5,
}

public enum BOSS_ATK_TYPE : int
{
    /// <summary>
    /// Normal is -1, below every clip entry. Max (6) counts only wing_attack01 through
    /// earthquake_attack01, because members 7 to 12 are declared after it.
    /// </summary>
    Normal = -1,
    wing_attack01 = 0,
    tail_attack01 = 1,
    breath_attack_depth01 = 2,
    breath_attack_width01 = 3,
    howling01 = 4,
    earthquake_attack01 = 5,
    Max = 6,
    /// <summary>
    /// The dragon-bone clips that every BOSS-moving character loads; the clip is named after the
    /// member ("l_BOSS_ATK0"), so these names must match the motion files.
    /// </summary>
    BOSS_ATK0 = 7,
    BOSS_ATK1 = 8,
    BOSS_ATK2 = 9,
    BOSS_BLACK_BREATH = 10,
    BOSS_BLUE_BREATH = 11,
    BOSS_RED_BREATH = 12,
}

public enum BannerTab : int
{
    /// <summary>
    /// None is 0, so it is the value a field of this type holds before anything is assigned.
    /// </summary>
    None = 0,
    Event = 1,
    Quest = 2,
}

public enum BannerTarget : int
{
    /// <summary>
    /// Values start at 1. Both (3) equals iOS (1) plus Android (2), although the enum is not marked
    /// as flags.
    /// </summary>
    iOS = 1,
    Android = 2,
    Both = 3,
}

public enum BannerType : int
{
    Unknown = 0,
    Gacha = 1,
    /// <summary>
    /// Shares value 1 with Gacha, so a stored 1 cannot tell the two apart.
    /// </summary>
    PremiumGacha = 1,
    CompMapEvent = 2,
    RaidBoss = 3,
    SpecialQuest = 4,
    ChainQuest = 5,
    Information = 6,
    /// <summary>
    /// Shares value 6 with Information.
    /// </summary>
    InfoApp = 6,
    InfoExt = 7,
    Shop = 8,
    Compose = 9,
    Present = 10,
    SideStory = 11,
    Mission = 12,
    Casino = 13,
    RingShop = 14,
    Conquest = 15,
    ConquestShop = 16,
    MainStory = 17,
    ChainQuestTab = 18,
    SideStoryTab = 19,
    TeleMapEvent = 20,
    Max = 21,
}

public enum BattleMode : int
{
    Quest = 0,
    RaidBoss = 1,
    Conquest = 2,
}

public enum BattleResult : int
{
    LOSE = 0,
    WIN = 1,
    TIMEUP = 2,
}

public enum ButtonActivateState : int
{
    nonActivate = 0,
    activate = 1,
}

public enum CardFlag : int
{
    Normal = 0,
    Encount = 1,
}

public enum CardType : int
{
    Chara = 0,
    /// <summary>
    /// Chara, CHARA and Character are three names for 0, which is also the default value of a
    /// CardType field.
    /// </summary>
    CHARA = 0,
    Character = 0,
    WeaponEvolve = 1,
    WeaponReinforce = 2,
    CharaReinforce = 3,
    CharaLimitBreak = 4,
    WeaponSmelt = 5,
}

public enum CasinoType : int
{
    Normal = 0,
    Preson = 1,
    Max = 2,
}

public enum ConquestBaseState : int
{
    ConquestBaseState_Idle = 0,
    ConquestBaseState_Smashed = 1,
    ConquestBaseState_TurnEnd = 2,
    ConquestBaseState_Night = 3,
    ConquestBaseState_Charge = 4,
    ConquestBaseState_Continue = 5,
    ConquestBaseState_PrepComq = 6,
    /// <summary>
    /// The prefix differs from the other members, but the value 7 counts the seven states 0 to 6
    /// above it.
    /// </summary>
    ConquestStrategyParam_Max = 7,
}

public enum ConquestWarningType : int
{
    ExpeditionParty = 0,
    ExpeditionMember = 1,
    EmptyParty = 2,
    /// <summary>
    /// MAX is 3 and counts the three warning kinds.
    /// </summary>
    MAX = 3,
}
