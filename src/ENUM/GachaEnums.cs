namespace ENUM
{
    /// <summary>
    /// state of a gacha draw entry, parsed from the server's number.
    /// </summary>
    public enum GACHA_STATE
    {
        Stop = 0,
        Normal = 1,
        Discount = 2,
        Free = 3,
        UseItem = 4,
    }

    /// <summary>
    /// reward_type of a gacha reward, parsed from the server's number; the values of
    /// MAIL_ATTACHMENT_TYPE.Character and Item.
    /// </summary>
    public enum GACHA_REWARD_TYPE
    {
        Unit = 1,
        Item = 2,
    }

    /// <summary>
    /// Tab of the gacha reward list; a tab shows the slots whose Gacha_OneSlot.Type equals its
    /// value (1 to 3), All shows every slot.
    /// </summary>
    public enum GACHA_TAB_TYPE
    {
        All = 0,
    }
}
