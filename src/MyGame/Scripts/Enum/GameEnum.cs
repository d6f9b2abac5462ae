//游戏中的枚举
public enum LevelName
{
    /// <summary>
    /// The members are numbered from 0, so Level1 has the value 0 and Level26 has the value 25.
    /// </summary>
    Level1,
    Level2,
    Level3,
    Level4,
    Level5,
    Level6,
    Level7,
    Level8,
    Level9,
    Level10,
    Level11,
    Level12,
    Level13,
    Level14,
    Level15,
    Level16,
    Level17,
    Level18,
    Level19,
    Level20,
    Level21,
    Level22,
    Level23,
    Level24,
    Level25,
    Level26,
}

public enum WindowName
{
    /// <summary>
    /// BagPopBase uses Window_Bag as the key when it fetches the bag window from WindowManager.
    /// </summary>
    Window_Start,
    Window_Bag,
    Window_Result,
    Window_Pause,
    Window_Hint,
    Window_CW,
    Window_Setting,
    Window_Achieve,
    Window_Store,
    Window_Tip,
    Window_Help,
}

//音效名,与音频片段同名
public enum SoundName
{
    /// <summary>
    /// bgm_main is the only member that is not an effect_ sound. Renaming a member breaks the match
    /// with its clip's name.
    /// </summary>
    bgm_main,
    effect_Allcrash,
    effect_Alldoor,
    effect_Allguard1,
    effect_Allguard2,
    effect_Allthank,
    effect_L10bell,
    effect_L10bingDong,
    effect_L10fall,
    effect_L11chicken,
    effect_L11feng,
    effect_L11jump,
    effect_L11out,
    effect_L12fire,
    effect_L12sohappy,
    effect_L12song,
    effect_L13equip,
    effect_L13stick,
    effect_L13strick,
    effect_L13transform,
    effect_L14mofa,
    effect_L14paper,
    effect_L15bone,
    effect_L15light,
    effect_L15paoXiao,
    effect_L15zhengZha,
    effect_L16cook,
    effect_L16heng,
    effect_L17clamb,
    effect_L18boom,
    effect_L18buDaGong,
    effect_L18huaiXiao,
    effect_L18lock,
    effect_L19fly,
    effect_L19tu,
    effect_L1fall,
    effect_L1xiadao,
    effect_L20boom,
    effect_L20thief,
    effect_L20time,
    effect_L20wuo,
    effect_L21click,
    effect_L21recharge,
    effect_L21trip,
    effect_L22cry,
    effect_L22magnet,
    effect_L23money,
    effect_L23monkey,
    effect_L23poweron,
    effect_L24dispel,
    effect_L24invincible,
    effect_L24peristele,
    effect_L25good,
    effect_L26sword,
    effect_L2bird,
    effect_L2clock,
    effect_L2laugh,
    effect_L2pa,
    effect_L3bell,
    effect_L3machine,
    effect_L3xuanYun,
    effect_L3yiWen,
    effect_L4dog,
    effect_L4liuHan,
    effect_L5elevator,
    effect_L5inflate,
    effect_L6so,
    effect_L6staffcry,
    effect_L7water,
    effect_L8dianLiu,
    effect_L8heng,
    effect_L8kick,
    effect_L8wave,
    effect_L9handclap,
    effect_L9xuSheng,
    effect_L9zhenDong,
    effect_ambulance,
    effect_defen,
    effect_failed,
    effect_gameclick,
    effect_success,
    effect_timeOver,
    effect_uiclick,
    effect_whistle,
}

//多语言ID,数值即GameData_Language中的行Key
public enum LanguageID
{
    /// <summary>
    /// The values run without gaps from 100 to 116. A new ID needs the exact number of its row key.
    /// </summary>
    BtnStart = 100,
    BtnLevel = 101,
    BtnMoreGame = 102,
    TxtAchieve = 103,
    TxtAchieveNotGet = 104,
    TxtAppraise = 105,
    TxtFailed1 = 106,
    TxtFailed2 = 107,
    TxtFailed3 = 108,
    TxtLackAD = 109,
    TxtLackNet = 110,
    TxtPurchaseFailed = 111,
    TxtPurchaseSuccess = 112,
    TxtRestoreFailed = 113,
    TxtRestoreSuccess = 114,
    TxtSuccess1 = 115,
    TxtWatchAD = 116,
}

//语言类型,数值即语言行中的列
public enum LanguageType
{
    /// <summary>
    /// The values start at 1, so column 0 of a language row belongs to no language.
    /// </summary>
    ChineseSimplified = 1,
    English = 2,
    Korean = 3,
    Japanese = 4,
}

public enum DataFile
{
    /// <summary>
    /// Items is the only data file listed here.
    /// </summary>
    Items,
}

//道具类型,数值存于道具配置
public enum ItemType
{
    /// <summary>
    /// The values are explicit, so reordering the members does not change what the numbers stored
    /// in the item config mean.
    /// </summary>
    Normal = 0,
    Drag = 1,
    BagPop = 2,
}

public enum ProductName
{
    /// <summary>
    /// Window_Store takes these names in declaration order to fill its price texts by position.
    /// Reordering the members moves prices between texts.
    /// </summary>
    dontlate_getanswer,
    dontlate_removead,
}

public enum AssetBundleNames
{
    /// <summary>
    /// AssetBundleManager uses each name as the bundle's file name under StreamingAssets, so it
    /// must match the file on disk exactly, including case.
    /// </summary>
    prefabs,
    sounds,
    textures,
    gamedatas,
    clound,
    sketch,
    house,
}
