namespace ENUM
{
    /// <summary>
    /// One member per screen, in the order of CONST.PanelInfoDict, which maps each to its prefab
    /// parts. No code relies on the numbers.
    /// </summary>
    public enum GamePanelType
    {
        Loading,
        Title,
        GameLobby,
        Forging,
        Party,
        PartyUnitInfo,
        PartyUnitSelect,
        Stage,
        Bag,
        GachaInfo,
        GachaShow,
        Shop,
        Equip,
        IAP,
        Mail,
        Gameplay,
        Mission,
        Leaderboard,
        Soul,
        PracticeMenu,
        Practice,
        Guardian,
        TravelShop,
        Arena,
        SoulWeapon,
        Guild,
        Improve,
        SPStage,
        FieldExploration,
        ExploreChoiceDifficulty,
        Cave,
        Event,
        SignIn,
        FirstPurchase,
        EventIAP,
        Collection,
        EventStage,
    }
}
