/*
 * Identifies each popup panel the UI can open, from menus and confirmations to battle, shop, guild
 * and cave results. Values are implicit and run in declared order from Menu = 0 to
 * RelationshipHigherGradeUp = 93, so a member's number depends on every member above it.
 */
using UnityEngine;

namespace ENUM
{
    public enum PopPanelType
    {
        Menu = 0,
        Message,
        UniversalExchange,
        EquipDowngradeConfirm,
        SkillInfo,
        BuySkillPoint,
        LimitBreakSuccess,
        TreasureBoxConfirm,
        //告一段落，上面開始新另。
        ToastMessage,
        CommonMessage,
        EnterStageConfirm,
        StageFinish,
        /// <summary>
        /// 掃蕩界面。
        /// </summary>
        StageRaidChoice,
        StageRaidResult,
        /// <summary>
        /// 物品資訊用。
        /// </summary>
        ItemInfo,
        ItemExchange,
        ShopBuy,
        BuyGold,
        BuyAp,
        VIPTips,

        /// <summary>
        /// Blank lines only group members; GachaInfo still takes 20, one after VIPTips.
        /// </summary>
        GachaInfo,
        GachaConfirm,
        GetNewUnit,
        /// <summary>
        /// 郵件詳細。
        /// </summary>
        MailDetail,
        DeleteFriendConfirm,
        PlayerInfo,
        ChangeName,
        AccountOption,
        WebLogin,
        Coupon,
        ChoiceServer,
        Loading,
        BigBanner,
        SelectUnit,
        AdditionEvent,
        SelectedFriendSupport,
        StageSweepResult,
        /// <summary>
        /// 物品獲得途徑。
        /// </summary>
        ItemGetWay,
        ExchangeConfirm,
        EditorTest,
        Relationship,
        RelationshipGradeUp,
        Guardian,
        CommonObtain,
        ArenaReport,
        SoulSelect,
        SoulCombine,
        Guild,
        SoulExchange,
        ExchangeSoulConfirm,
        SoulWeaponCombine,
        ArenaChallengeReward,
        BattleLose,
        BattleWin,
        SetGuildIcon,
        ApplyGuildLimitSetting,
        GuardianReleaseConfirm,

        /// <summary>
        /// The explore panels take 57 to 59, and the cave panels after them take 60 to 66.
        /// </summary>
        ExploreBlessingLvUpConfirm,
        ReceiveExploreReward,
        SelectExploreTime,

        CaveRewardList,
        CaveSweepResult,
        CaveDrop,
        CaveBuffList,
        CaveStrongEnemy,
        CaveFinish,
        CaveBuffSelect,

        StarUp,
        EquipStarUp,
        VipUp,
        EquipQualityUp,
        GetNewGuardian,
        TurntableReward,

        LargeQuantityBuy,

        LeaderboardPlayerInfo,
        SPStageSweepResult,
        SPStageFinish,
        ArenaBattleResult,
        CommonInfo,
        Options,
        Setting,

        News,
        Information,

        PlayerLevelUp,
        ChapterTip,
        ItemUse,
        Chat,
        GuardianOneKeyLvUpConfirm,
        /// <summary>
        /// None is 88, not 0: a default or zeroed PopPanelType reads as Menu, and the members below
        /// None carry values above it.
        /// </summary>
        None,

        OneKeyLevelUp,
        ChoiceEventStage,

        RelationshipTest,
        RelationshipGradeUp_ByTest,

        /// <summary>
        /// New members belong after this one (93); inserting one anywhere else renumbers every
        /// member below it, e.g. OneKeyLevelUp would move from 89 to 90.
        /// </summary>
        RelationshipHigherGradeUp,

    }
}
