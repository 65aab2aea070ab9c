namespace ENUM
{
    /// <summary>
    /// Kind of an item's get-way source: 1 stage, else the key of Item_Data.get_way.
    /// </summary>
    public enum GetWayType
    {
        Stage = 1,
        Shop = 2,
        Gacha = 3,
        Challenge = 4,
        Event = 5,
    }

    /// <summary>
    /// Id of a Challenge get-way source.
    /// </summary>
    public enum GetWayChallengeType
    {
        Arena = 1,
        Tower = 2,
        Explore = 3,
        Cave = 4,
    }

    /// <summary>
    /// Id of an Event get-way source.
    /// </summary>
    public enum GetWayEventType
    {
        Vip = 1,
        FirstPurchase = 2,
        Event = 3,
    }
}
