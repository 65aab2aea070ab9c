namespace ENUM
{
    /// <summary>
    /// Equipment slot: the row index into a unit's equip_info, and (EquipType)i for i below Count.
    /// Slots below Medal are the normal gear; Medal and Seal are the two accessory slots, also
    /// named Accessories1/2 and, in fate data, Manteau (key 4, the cape) and Accessory.
    /// </summary>
    public enum EquipType
    {
        Weapon = 0,
        Cloth = 1,
        Artifact_A = 2,
        Artifact_B = 3,
        Medal = 4,
        Seal = 5,
        Count = 6,

        Accessories1 = Medal,
        Accessories2 = Seal,
        Manteau = Medal,
        Accessory = Seal,
    }

    /// <summary>
    /// Column of one equip_info row: [0] enhance level, [1] quality, [2] star, [3] exp.
    /// </summary>
    public enum UnitEquipIndex
    {
        lv = 0,
        quality_lv = 1,
        star_lv = 2,
        exp = 3,
    }

    /// <summary>
    /// Tabs of the equipment upgrade screen.
    /// </summary>
    public enum EquipTabType
    {
        Enchant,
        Upgrade,
    }
}
