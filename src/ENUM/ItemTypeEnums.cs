namespace ENUM
{
    /// <summary>
    /// Master item type codes (Master_Data_Daily.Item_Data.type): 3 is a character fragment, 4 a
    /// soul and 6 a soul weapon, the two kinds that carry a star or a level. Callers test for
    /// those two in pairs under several names; each pair is one 4 and one 6.
    /// </summary>
    public enum ItemType
    {
        Guardian = 4,
        Clother = 4,
        WishBox = 4,
        Skill = 4,
        PetMeatStone = 4,
        State = 4,
        Supply = 4,
        ConsumptionItem2 = 4,
        Partner = 4,
        Money = 4,

        Equip = 6,
        EquipmentRandomBox = 6,
        MysteryBox = 6,
        Gift = 6,
        Treasure = 6,
        Snack = 6,
        ConsumptionItem = 6,
        Memory = 6,
        Consumable = 6,
    }

    /// <summary>
    /// The same item type codes as ItemType.
    /// </summary>
    public enum ITEM_TYPE
    {
        ARMOR = 4,
        WEAPON = 6,
    }

    /// <summary>
    /// The same item type codes as ItemType, for gacha rewards.
    /// </summary>
    public enum GACHA_ITEM_TYPE
    {
        AVATAR = 4,
        WEAPON = 6,
    }

    /// <summary>
    /// The same item type codes as ItemType, for giftbox rewards.
    /// </summary>
    public enum OwnedItemType
    {
        Normal = 4,
        CardvPvP = 6,
    }

    /// <summary>
    /// The same item type codes as ItemType, as plain ints because callers compare them with
    /// DataManager.GetItemType without a cast.
    /// </summary>
    public static class ItemCategoryDetailType
    {
        public const int MATERIAL_UPGRADE_SAOLPIT = 4;
        public const int ENHCANCE_ITEM = 6;
    }

    /// <summary>
    /// reward_type of a reward entry, with the values of ItemOneSlotType.Item and Currency.
    /// </summary>
    public enum RewardType
    {
        item = 2,
        currency = 3,
    }

    /// <summary>
    /// Bag tabs. A tab's value is the item type it shows; All (0) shows types 0 to 3. The tabs
    /// array of Bag_Main is indexed by these values.
    /// </summary>
    public enum BAG_TAB_TYPE
    {
        All = 0,
        Item = 1,
        Material = 2,
        Fragment = 3,
    }
}
