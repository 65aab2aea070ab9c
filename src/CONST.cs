/*
 * Gathers game-wide settings into one class of static members: storage keys for master and Trans
 * version and data, Player_Perfs_Key and refresh-notification keys, sprite and icon names,
 * gameplay limits, and lookup tables that turn enums or status numbers into colours, sprite names,
 * localization key pairs and UI panel names. The only computed member is Player_Uid, which asks
 * the GameAPI singleton for the login on every read. Many values are static readonly and set once
 * during type initialization. The fields without readonly (the Player_Perfs_Key, refresh and icon
 * strings, areaStartIndex, the string array and every dictionary) are writable statics, so a write
 * anywhere changes what every later reader sees. The two nested enums take their numbers from
 * GameAPI constants and a fixed HTTP status.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Video;
using ElneRo;

/// <summary>
/// All members are static and are reached through the type name, as in CONST.PanelInfoDict; the
/// class holds no per-instance state.
/// </summary>
public class CONST
{
    /// <summary>
    /// Fixed to true by its initializer; as a static readonly field it cannot be reassigned by code
    /// elsewhere, so changing it means editing this line.
    /// </summary>
    public static readonly bool Enable_Debug_Refresh_Notification = true;

    //Info>>把json檔中的key抽出來存檔
    public static readonly string MASTER_VERSION_SOMETIMES = "Master_Version_Sometimes";
    public static readonly string MASTER_VERSION_MONTH = "Master_Version_Month";
    public static readonly string MASTER_VERSION_DAILY = "Master_Version_Daily";
    public static readonly string MASTER_VERSION_IDLE = "Master_Version_Idle";
    public static readonly string MASTER_VERSION_CHAR = "Master_Version_Char";
    public static readonly string MASTER_VERSION_SELDOM = "Master_Version_Seldom";

    public static readonly string TRANS_VERSION = "Trans_Version";


    /// <summary>
    /// The six MASTER_DATA_ keys mirror the six MASTER_VERSION_ suffixes one for one (SOMETIMES,
    /// MONTH, DAILY, IDLE, CHAR, SELDOM), and TRANS_DATA mirrors TRANS_VERSION. Each value is the
    /// field name in mixed case, so the stored key text changes only if the string is edited, not
    /// if the field is renamed.
    /// </summary>
    public static readonly string MASTER_DATA_SOMETIMES = "Master_Data_Sometimes";
    public static readonly string MASTER_DATA_MONTH = "Master_Data_Month";
    public static readonly string MASTER_DATA_DAILY = "Master_Data_Daily";
    public static readonly string MASTER_DATA_IDLE = "Master_Data_Idle";
    public static readonly string MASTER_DATA_CHAR = "Master_Data_Char";
    public static readonly string MASTER_DATA_SELDOM = "Master_Data_Seldom";

    public static readonly string TRANS_DATA = "Trans_Data";

    public static readonly string GAME_BID;
    /// <summary>
    /// Ends with a slash so that a folder name can be appended directly, which BANNER_DOWNLOAD_PATH
    /// relies on.
    /// </summary>
    public static readonly string CDN_DOWNLOAD_PATH = "https://cdn.example/";

    /// <summary>
    /// Computed once from CDN_DOWNLOAD_PATH during type initialization. Static initializers run in
    /// textual order, so if this line moved above CDN_DOWNLOAD_PATH the concatenation would see
    /// null and yield just "Banner/".
    /// </summary>
    public static readonly string BANNER_DOWNLOAD_PATH = CDN_DOWNLOAD_PATH + "Banner/";

    //默認參數
    public static readonly int MAX_RARITY = 6;   //角色最大級別
    public static readonly int MAGIC_CAREER_END_INDEX = 1;   //角色魔力解放序列
    public static readonly int EQUIP_AWAKE_INDEX = 0;   //裝備覺醒
    //Key
    public static string Player_Perfs_Key_friendListTabHasRedPoint = "friendListTabHasRedPoint";
    /// <summary>
    /// From here to NOTIFICATIONON the fields lack readonly, so an assignment from any code changes
    /// the key that every later reader uses.
    /// </summary>
    public static string Player_Perfs_Key_friendListIds = "friendListIds";
    public static string Player_Perfs_Key_friendVerifyTabHasRedPoint = "friendVerifyTabHasRedPoint";
    public static string Player_Perfs_Key_friendVerifyIds = "friendVerifyIds";
    public static string Player_Perfs_Key_SkipBigBanner = "SkipBigBanner";
    public static string Player_Perfs_Key_BigBannerIds = "BigBannerIds";
    /// <summary>
    /// Starting here the key text repeats the field's own name, while the four friend keys and two
    /// banner keys above use shorter values.
    /// </summary>
    public static string Player_Perfs_Key_Shop_Store_Type = "Player_Perfs_Key_Shop_Store_Type";
    public static string Player_Perfs_Key_Auto_Show_SignIn = "Player_Perfs_Key_Auto_Show_SignIn";
    public static string Player_Perfs_Key_Area_Box_Show_Ids = "Player_Perfs_Key_Area_Box_Show_Ids";
    public static string Player_Perfs_Key_Star_Box_Show_Ids = "Player_Perfs_Key_Star_Box_Show_Ids";
    public static string Player_Perfs_Key_Stage_Show_Ids = "Player_Perfs_Key_Stage_Show_Ids";
    public static string Player_Perfs_Key_Show_Stage_Bottom_Hint = "Player_Perfs_Key_Show_Stage_Bottom_Hint";
    /// <summary>
    /// The last-entered keys come as one stage-type key plus separate area-id keys for normal and
    /// elite stages.
    /// </summary>
    public static string Player_Perfs_Key_Last_Entered_Stage_Type = "Player_Perfs_Key_Last_Entered_Stage_Type";
    public static string Player_Perfs_Key_Last_Entered_Normal_AreaId = "Player_Perfs_Key_Last_Entered_Normal_AreaId";
    public static string Player_Perfs_Key_Last_Entered_Elite_AreaId = "Player_Perfs_Key_Last_Entered_Elite_AreaId";
    /// <summary>
    /// Refresh_Notification_Key is the general key; each of the five fields after it holds one
    /// lower-case value name, such as currency or ap_info.
    /// </summary>
    public static string Refresh_Notification_Key = "refresh_notification";
    public static string Refresh_Notification_Key_Currency = "currency";
    public static string Refresh_Notification_Key_Ap = "ap_info";
    public static string Refresh_Notification_Key_Quartz = "quartz";
    public static string Refresh_Notification_Key_Player_Level = "player_level";
    public static string Refresh_Notification_Key_Player_Exp = "player_exp";
    public static string APTIMEKEY = "ApRecoverTime";
    public static string SPTIMEKEY = "SpRecoverTime";
    /// <summary>
    /// These three hold icon sprite names, all starting with icon_, rather than storage keys.
    /// </summary>
    public static string FRAGMENT = "icon_universal";
    public static string SOULFRAGMENT = "icon_soul";
    public static string SOULWEAPON = "icon_weapon";
    public static string NOTIFICATIONON = "push_notification_on";

    //裝備
    public static readonly string EQUIP_FRAGMENT_KEY = "frag_awa";

    //Sprite
    public static readonly string ITEM_FRAME_BASE_SPRITE_NAME = "frame_item";
    public static readonly string EQUIP_FRAME_BASE_SPRITE_NAME = "frame_equipment";
    public static readonly string CHARACTER_FRAME_BASE_SPRITE_NAME = "frame_chr";
    public static readonly string CHARACTER_STAR_SPRITE_NAME = "common_icon_star";

    /// <summary>
    /// For both tab directions the ON sprite ends in 02 and the OFF sprite in 01.
    /// </summary>
    public static readonly string TAB_H_ON_SPRITE_NAME = "common_tab_horizontal02";
    public static readonly string TAB_H_OFF_SPRITE_NAME = "common_tab_horizontal01";
    public static readonly string TAB_V_ON_SPRITE_NAME = "common_tab_vertical02";
    public static readonly string TAB_V_OFF_SPRITE_NAME = "common_tab_vertical01";

    /// <summary>
    /// Each TYPE_ONE name ends in 1 and the matching TYPE_TWO name below ends in 2, across the same
    /// four colours.
    /// </summary>
    public static readonly string COMMON_BUTTON_YELLOW_TYPE_ONE = "common_button_yellow1";
    public static readonly string COMMON_BUTTON_RED_TYPE_ONE = "common_button_red1";
    public static readonly string COMMON_BUTTON_GREEN_TYPE_ONE = "common_button_green1";
    public static readonly string COMMON_BUTTON_BLUE_TYPE_ONE = "common_button_blue1";

    public static readonly string COMMON_BUTTON_YELLOW_TYPE_TWO = "common_button_yellow2";
    public static readonly string COMMON_BUTTON_RED_TYPE_TWO = "common_button_red2";
    public static readonly string COMMON_BUTTON_GREEN_TYPE_TWO = "common_button_green2";
    public static readonly string COMMON_BUTTON_BLUE_TYPE_TWO = "common_button_blue2";
    /// <summary>
    /// Unlike its readonly neighbours this int is writable, and it starts at 1.
    /// </summary>
    public static int areaStartIndex =  1;
    /// <summary>
    /// Of the two star-point sprites, 01 is the light star and 02 the dark one.
    /// </summary>
    public static readonly string LIGHT_STAR_SPRITE_NAME = "story_icon_starpoint01";
    public static readonly string DARK_STAR_SPRITE_NAME = "story_icon_starpoint02";
    /// <summary>
    /// Ends in an underscore, so by itself it is a prefix rather than a full sprite name.
    /// </summary>
    public static readonly string STAGE_RANK_BASE_SPRITE_NAME = "story_icon_scores_";
    /// <summary>
    /// Event and normal stages share a sweep cap of 10, while elite stages have a lower cap of 3.
    /// </summary>
    public static readonly int MAX_EVENT_STAGE_SWEEP_COUNT = 10;
    public static readonly int MAX_NORMAL_STAGE_SWEEP_COUNT = 10;
    public static readonly int MAX_ELITE_STAGE_SWEEP_COUNT = 3;

    /// <summary>
    /// Literal display text in Chinese asking whether to go buy diamonds when there are not enough,
    /// unlike the localization key strings used elsewhere in this class.
    /// </summary>
    public static readonly string GO_TO_BUY_QUARTZ_HINT = "鑽石不足，是否前往購買鑽石";

    /// <summary>
    /// A red and green tag-background pair, separate from the status icons below.
    /// </summary>
    public static readonly string RED_BG_SPRITE_NAME = "sign_tag_red";
    public static readonly string GREEN_BG_SPRITE_NAME = "sign_tag_green";

    /// <summary>
    /// These three status sprites are the values of statusImageDic, each stored under one integer
    /// status.
    /// </summary>
    public static readonly string STATUS_FULL_SPRITE_NAME = "sign_icon_red";
    public static readonly string STATUS_MAINTANCE_SPRITE_NAME = "sign_icon_gray";
    public static readonly string STATUS_SMOOTH_SPRITE_NAME = "sign_icon_green";

    /// <summary>
    /// Three stars per stage; with STAGE_EACH_STAR_WORTH_SCORE at 20, a full set of stars comes to
    /// 3 × 20 = 60 by these two values.
    /// </summary>
    public static readonly int MAX_STAGE_STAR_COUNT = 3;

    /// <summary>
    /// Both the field and the array are writable, so an element can be replaced at run time. Items
    /// are reached by position, so reordering the keys changes which condition each index maps to.
    /// </summary>
    public static string[] stageThreeStarConditionLocalizationKey = {
        "009000029", //三星時間條件
        "009000026", //設有回合數條件
        "009000027"  //回合數條件
    };

    public static readonly string EXPLORE_LV_UP_ITEM_ID = "explore_lvup_item";
    public static readonly string SOUL_MINE_ITME_KEY = "practice_item_1";
    public static readonly int STAGE_EACH_STAR_WORTH_SCORE = 20;

    /// <summary>
    /// Computed on every read rather than stored, so it reflects whatever login GameAPI holds at
    /// that moment.
    /// </summary>
    public static string Player_Uid
    {
        get
        {
            // GetLogin() is called once for the null test and again to read uid. With no login the
            // result is string.Empty rather than null, so callers always get a string they can
            // compare without a null check.
            return MonoBehaviourSingleton<GameAPI>.Instance.GetLogin() == null ? string.Empty : MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid;
        }
    }

    /// <summary>
    /// Maps an integer status to a sprite name: 0 to the gray maintenance icon, 1 to the red full
    /// icon and 2 to the green smooth icon. A number outside 0–2 has no entry, so the indexer
    /// throws KeyNotFoundException where TryGetValue would return false.
    /// </summary>
    public static Dictionary<int, string> statusImageDic = new Dictionary<int, string>
    {
        { 0, STATUS_MAINTANCE_SPRITE_NAME},  //維護中
        { 1, STATUS_FULL_SPRITE_NAME},  //已達上限
        { 2, STATUS_SMOOTH_SPRITE_NAME},  //通順
    };

    //貨幣漸層顏色映射
    public static Dictionary<ENUM.Currency, Color> currencyGradientColorMapDic = new Dictionary<ENUM.Currency, Color> {
      { ENUM.Currency.gold, new Color(1f, 1f, 0.36862746f) },
      { ENUM.Currency.quartz, new Color(0.3764706f, 0.99215686f, 0.9843137f) },
      { ENUM.Currency.honor_gold, new Color(1f, 0.78431374f, 0.30980393f) },
      { ENUM.Currency.honor_silver, new Color(0.69411767f, 0.6627451f, 0.56078434f) },
      { ENUM.Currency.equip_frag_gold, new Color(0.17254902f, 0.6784314f, 0.9411765f) },
      { ENUM.Currency.guild_gold, new Color(1f, 0.41568628f, 0.31764707f) },
      { ENUM.Currency.friend_point, new Color(1f, 0.5019608f, 0.5764706f) },
      { ENUM.Currency.exp_point, new Color(0.63529414f, 1f, 0.45882353f) },
    };

    //貨幣圖片映射
    public static Dictionary<ENUM.Currency, string> currencySpriteMapDic = new Dictionary<ENUM.Currency, string> {
      { ENUM.Currency.gold, "common_icon_coin" },
      { ENUM.Currency.honor_gold, "common_icon_honorg" },
      { ENUM.Currency.honor_silver, "common_icon_honors" },
      { ENUM.Currency.guild_gold, "common_icon_fcoin" },
      { ENUM.Currency.equip_frag_gold, "common_icon_bcoin" },
      { ENUM.Currency.quartz, "common_icon_gem" },
      { ENUM.Currency.friend_point, "common_icon_friend" },
      { ENUM.Currency.exp_point, "common_icon_exp" },
    };

    //FontColor
    public static Dictionary<ENUM.CharacterTalent, Color> characterTalentColorDic = new Dictionary<ENUM.CharacterTalent, Color> {
            { ENUM.CharacterTalent.R, new Color(0.5686275f, 1f, 0.3647059f) },
            { ENUM.CharacterTalent.SR, new Color(0.4f, 0.8784314f, 1f) },
            { ENUM.CharacterTalent.SSR, new Color(0.9607843f, 0.5568628f, 1f) },
            { ENUM.CharacterTalent.UR, new Color(1f, 0.70980394f, 0.3647059f) }
      };

    //quality
    public static Dictionary<ENUM.CharacterQuality, Color> characterQualityDic = new Dictionary<ENUM.CharacterQuality, Color> {
            { ENUM.CharacterQuality.White, Color.white},
            { ENUM.CharacterQuality.Green, new Color(0.5686275f, 1f, 0.3647059f) },
            { ENUM.CharacterQuality.Blue, new Color(0.4f, 0.8784314f, 1f) },
            { ENUM.CharacterQuality.Purple, new Color(0.9607843f, 0.5568628f, 1f) },
            { ENUM.CharacterQuality.Orange, new Color(1f, 0.70980394f, 0.3647059f) },
            { ENUM.CharacterQuality.Red, new Color(1f, 0.41568628f, 0.41568628f) },
            { ENUM.CharacterQuality.Golden, new Color(1f, 0.9098039f, 0.32941177f) },
      };
    //Gradient
    public static Dictionary<ENUM.CharacterQuality, Color[]> characterQualityGradientDic = new Dictionary<ENUM.CharacterQuality, Color[]> {
            { ENUM.CharacterQuality.White, new Color[]{new Color(0.90588236f, 0.9019608f, 0.9019608f), new Color(0.45490196f, 0.45882353f, 0.45882353f) }},
            { ENUM.CharacterQuality.Green, new Color[]{new Color(0.7921569f, 0.99607843f, 0.7254902f), new Color(0.38431373f, 0.8745098f, 0.06666667f) }},
            { ENUM.CharacterQuality.Blue, new Color[]{new Color(0.78431374f, 0.8980392f, 1f), new Color(0.11764706f, 0.5882353f, 1f) }},
            { ENUM.CharacterQuality.Purple, new Color[]{new Color(0.99215686f, 0.8509804f, 1f), new Color(0.94509804f, 0.24705882f, 0.94509804f) }},
            { ENUM.CharacterQuality.Orange, new Color[]{new Color(0.9843137f, 0.8901961f, 0.7411765f), new Color(0.93333334f, 0.5019608f, 0.14901961f) }},
            { ENUM.CharacterQuality.Red, new Color[]{new Color(1f, 0.69411767f, 0.69411767f), new Color(0.83137256f, 0.1882353f, 0.19215687f) }},
            { ENUM.CharacterQuality.Golden, new Color[]{new Color(1f, 0.99215686f, 0.9137255f), new Color(0.9843137f, 0.9372549f, 0.2627451f) }},
      };

    /// <summary>
    /// Holds two colours per equipment quality, keyed by the same CharacterQuality enum as the
    /// character tables. White uses Color.white for both entries. In every other pair the first
    /// colour is higher in each channel than the second; for example, Green runs from (0.22, 0.65,
    /// 0.21) to (0.13, 0.32, 0.07). Colours built with three arguments have alpha 1.
    /// </summary>
    public static Dictionary<ENUM.CharacterQuality, Color[]> equipQualityColor = new Dictionary<ENUM.CharacterQuality, Color[]> {
            { ENUM.CharacterQuality.White, new Color[]{Color.white, Color.white }},
            { ENUM.CharacterQuality.Green, new Color[]{new Color(0.21960784f, 0.654902f, 0.20784314f), new Color(0.13333334f, 0.31764707f, 0.07058824f) }},
            { ENUM.CharacterQuality.Blue, new Color[]{new Color(0.15686275f, 0.69803923f, 0.8352941f), new Color(0.07058824f, 0.23921569f, 0.31764707f) }},
            { ENUM.CharacterQuality.Purple, new Color[]{new Color(0.7921569f, 0.1764706f, 0.78431374f), new Color(0.20784314f, 0.07058824f, 0.31764707f) }},
            { ENUM.CharacterQuality.Orange, new Color[]{new Color(0.87058824f, 0.44313726f, 0.1254902f), new Color(0.32941177f, 0.2f, 0.0627451f) }},
            { ENUM.CharacterQuality.Red, new Color[]{new Color(0.8392157f, 0.08627451f, 0.08627451f), new Color(0.32941177f, 0.0627451f, 0.0627451f) }},
            { ENUM.CharacterQuality.Golden, new Color[]{new Color(0.7882353f, 0.6784314f, 0.078431375f), new Color(0.4f, 0.30588236f, 0.023529412f) }},
    };

    //ShopCell

    public static Dictionary<ENUM.SHOP_STORE_TYPE, ENUM.Currency> shopStoreCurrencyMapDic = new Dictionary<ENUM.SHOP_STORE_TYPE, ENUM.Currency> {
      { ENUM.SHOP_STORE_TYPE.HonorGold, ENUM.Currency.honor_gold },
      { ENUM.SHOP_STORE_TYPE.HonorSilver, ENUM.Currency.honor_silver },
      { ENUM.SHOP_STORE_TYPE.Guild, ENUM.Currency.guild_gold },
      { ENUM.SHOP_STORE_TYPE.Equip, ENUM.Currency.equip_frag_gold },
    };

    //StatStatus
    public static Dictionary<ENUM.StatType, string[]> StatStatusDict = new Dictionary<ENUM.StatType, string[]>
    {
        //第一組為提升 第二組為減少
        { ENUM.StatType.p_atk, new string[]{"201", "202"} },
        { ENUM.StatType.m_atk, new string[]{"203", "204"} },
        { ENUM.StatType.hp, new string[]{"256", "257"} },
        { ENUM.StatType.p_def, new string[]{"205", "206"} },
        { ENUM.StatType.m_def, new string[]{"207", "208"} },
        { ENUM.StatType.crit_rate, new string[]{"209", "210"} },
        { ENUM.StatType.crit_resist_rate, new string[]{"211", "212"} },
        { ENUM.StatType.hit_rate, new string[]{"213", "214"} },
        { ENUM.StatType.dodge_rate, new string[]{"215", "216"} },
        { ENUM.StatType.p_atk_rate, new string[]{"201", "202"} },
        { ENUM.StatType.m_atk_rate, new string[]{"203", "204"} },
        { ENUM.StatType.pm_atk_rate, new string[]{"241", "242"} },
        { ENUM.StatType.pm_def_rate, new string[]{"243", "244"} },
        { ENUM.StatType.p_dmg_reduction_rate, new string[]{"219", "247"} },
        { ENUM.StatType.m_dmg_reduction_rate, new string[]{"220", "248"} },
        { ENUM.StatType.all_dmg_reduction_rate, new string[]{"228", "246"} },
        { ENUM.StatType.heal_rate, new string[]{"217", "218"} },
        { ENUM.StatType.healed_rate, new string[]{"230", "231"} },
        { ENUM.StatType.crit_dmg_rate, new string[]{"252", "253"} },
        { ENUM.StatType.crit_dmg_reduction_rate, new string[]{"229", "251"} },
        { ENUM.StatType.shield_rate, new string[]{"237", "238"} },
        { ENUM.StatType.penetration, new string[]{"224", "254"} },
        { ENUM.StatType.energy_regen_rate, new string[]{"258", "259"} },
        { ENUM.StatType.reflect_dmg_reduction_rate, new string[]{"239", "240"} },
        { ENUM.StatType.all_dmg_rate, new string[]{"227", "245"} },
        { ENUM.StatType.max_hp_regen_rate, new string[]{"232", "233"} },
        { ENUM.StatType.p_dmg_rate, new string[]{"223", "249"} },
        { ENUM.StatType.m_dmg_rate, new string[]{"236", "250"} },
    };

    /// <summary>
    /// Lists, per panel type, the names of its parts, with a _Main name always at index 0. The rest
    /// are shared names such as Equip_Top, Member_Bot or SPStage_Bottom, which
    /// ExploreChoiceDifficulty reuses. The order after index 0 differs between entries: Forging
    /// lists Equip_Top before Member_Bot, and Equip the reverse. Loading, Title, GachaShow,
    /// Gameplay and Collection have a single name, and GameLobby uses its own GameLobby_Bottom and
    /// GameLobby_Top. A panel type not listed here makes the indexer throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<ENUM.GamePanelType, string[]> PanelInfoDict = new Dictionary<ENUM.GamePanelType, string[]>{
            { ENUM.GamePanelType.Loading, new string[]        {"Loading_Main"}},
            { ENUM.GamePanelType.Title, new string[]          {"Title_Main"}},
            { ENUM.GamePanelType.GameLobby, new string[]      {"GameLobby_Main", "GameLobby_Bottom", "GameLobby_Top"} },
            { ENUM.GamePanelType.Forging, new string[]        {"Forging_Main", "Equip_Top", "Member_Bot"} },
            { ENUM.GamePanelType.Party, new string[]          {"Party_Main", "Equip_Top", "Party_Bot"} },
            { ENUM.GamePanelType.PartyUnitInfo, new string[]  {"PartyUnitInfo_Main", "Equip_Top"}},
            { ENUM.GamePanelType.PartyUnitSelect, new string[] { "PartyUnitSelect_Main", "Equip_Top"}},
            { ENUM.GamePanelType.Stage, new string[]          {"Stage_Main", "Stage_Bottom", "Equip_Top"} },
            { ENUM.GamePanelType.Bag, new string[]            {"Bag_Main", "Equip_Top"}},
            { ENUM.GamePanelType.GachaInfo, new string[]      {"GachaInfo_Main", "Equip_Top"} },
            { ENUM.GamePanelType.GachaShow, new string[]      {"GachaShow_Main"}},
            { ENUM.GamePanelType.Shop, new string[]           {"Shop_Main", "Equip_Top"}},
            { ENUM.GamePanelType.Equip, new string[]          {"Equip_Main", "Member_Bot", "Equip_Top"} },
            { ENUM.GamePanelType.IAP, new string[]            {"IAP_Main", "Equip_Top"} },
            { ENUM.GamePanelType.Mail, new string[]           {"Mail_Main", "Equip_Top"}},
            { ENUM.GamePanelType.Gameplay, new string[]       {"Gameplay_Main"} },
            { ENUM.GamePanelType.Mission, new string[]        {"Mission_Main", "Equip_Top"} },
            { ENUM.GamePanelType.Leaderboard, new string[]    {"Leaderboard_Main", "Equip_Top"}},
            { ENUM.GamePanelType.Soul, new string[]           {"Soul_Main", "Equip_Top", "Member_Bot"} },
            { ENUM.GamePanelType.PracticeMenu, new string[]       {"PracticeMenu_Main", "Equip_Top"} },
            { ENUM.GamePanelType.Practice, new string[]       {"Practice_Main", "Equip_Top", "Member_Bot"} },
            { ENUM.GamePanelType.Guardian, new string[]       {"Guardian_Main", "Equip_Top"} },
            { ENUM.GamePanelType.TravelShop, new string[]     { "TravelShop_Main", "Equip_Top" } },
            { ENUM.GamePanelType.Arena, new string[]          { "Arena_Main", "Equip_Top"} },
            { ENUM.GamePanelType.SoulWeapon, new string[]     { "SoulWeapon_Main", "Equip_Top", "Member_Bot" } },
            { ENUM.GamePanelType.Guild, new string[]          { "Guild_Main" , "Equip_Top"} },
            { ENUM.GamePanelType.Improve, new string[]        { "ImproveMenu_Main","Equip_Top"} },
            { ENUM.GamePanelType.SPStage, new string[]        { "SPStage_Main","Equip_Top", "SPStage_Bottom"} },
            { ENUM.GamePanelType.FieldExploration, new string[]         {"FieldExploration_Main", "Equip_Top"} },
            { ENUM.GamePanelType.ExploreChoiceDifficulty, new string[]  {"ExploreChoiceDifficulty_Main", "Equip_Top", "SPStage_Bottom"} },
            { ENUM.GamePanelType.Cave, new string[]                     {"Cave_Main", "Equip_Top"} },
            { ENUM.GamePanelType.Event, new string[]        {"Event_Main", "Equip_Top"} },
            { ENUM.GamePanelType.SignIn, new string[]       {"SignIn_Main", "Equip_Top"} },
            { ENUM.GamePanelType.FirstPurchase, new string[]{"FirstPurchase_Main", "Equip_Top"} },
            { ENUM.GamePanelType.EventIAP, new string[]     {"EventIAP_Main", "Equip_Top"} },
            { ENUM.GamePanelType.Collection, new string[]   {"Collection_Main"}} ,
            { ENUM.GamePanelType.EventStage, new string[]   {"EventStage_Main", "Equip_Top"}} ,
    };

    /// <summary>
    /// Error codes GameAPI reports for a request that failed on the client's side, and the
    /// status the server sends when the app must be updated.
    /// </summary>
    public enum SERVER_ERROR_CODE
    {
        /// <summary>
        /// Enum initializers must be compile-time constants, so each GameAPI.ERROR_CODE_ field used
        /// here has to be a const, and each member's number is whatever GameAPI defines.
        /// </summary>
        NO_NETWORK = GameAPI.ERROR_CODE_NETWORK_NOT_REACHABLE,
        REQUEST_TIMEOUT = GameAPI.ERROR_CODE_TIME_OUT,
        SERVER_REJECT_REQUEST = GameAPI.ERROR_CODE_SERVER_ERROR,
        JSON_PARSE_ERROR = GameAPI.ERROR_CODE_INCORRECTFORMAT,
        CLIENT_VERSION_UPDATE = GameAPI.ERROR_CODE_NEED_UPDATE_APP,
    }

    /// <summary>
    /// Status of a server under maintenance (HTTP 503), which the title screen handles itself.
    /// </summary>
    public enum MAINTENANCE_CODE
    {
        /// <summary>
        /// Use (int)MAINTENANCE_CODE.Title_Maintenance to get 503 for comparison with a raw status
        /// number, since an enum does not convert from int implicitly.
        /// </summary>
        Title_Maintenance = 503,
    }
}
