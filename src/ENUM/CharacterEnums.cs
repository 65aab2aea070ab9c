namespace ENUM
{
    /// <summary>
    /// Quality colour, cast from quality_disp_data.equip_frame and from a frame rarity that starts
    /// at 1.
    /// </summary>
    public enum CharacterQuality
    {
        White = 1,
        Green,
        Blue,
        Purple,
        Orange,
        Red,
        Golden,
    }

    /// <summary>
    /// The master talent value of a character, rising from N to UR.
    /// </summary>
    public enum CharacterTalent
    {
        N = 11,
        R,
        SR,
        SSR,
        UR,
    }

    /// <summary>
    /// What DataManager.GetCharCareerType makes of a character's career: careers up to
    /// CONST.MAGIC_CAREER_END_INDEX are PHYSICAL (0), the rest MAGIC. STRENGTH is the physical
    /// side in the crit and hit checks of SkillManager.
    /// </summary>
    public enum CharCareerType
    {
        PHYSICAL = 0,
        MAGIC = 1,
        STRENGTH = PHYSICAL,
    }

    /// <summary>
    /// Which character picture GameManager.SetCharTexture loads.
    /// </summary>
    public enum CharDisplayType
    {
        wide,
        narrow,
    }

    /// <summary>
    /// Keys of DataManager's base stat table; Attack stands for the physical or magical attack of
    /// the character's career.
    /// </summary>
    public enum CharacterStatType
    {
        HP,
        P_Attack,
        M_Attack,
        P_Def,
        M_Def,
        Attack,
    }

    /// <summary>
    /// Skill slot number in a "sk_" + id + "_" + slot skill key.
    /// </summary>
    public enum CharacterSkill
    {
    }

    /// <summary>
    /// Field type of CLASS.Character.
    /// </summary>
    public enum CharacterType
    {
    }

    /// <summary>
    /// Field type of CLASS.Character.
    /// </summary>
    public enum AttackType
    {
    }

    /// <summary>
    /// Field type of CLASS.Effect.
    /// </summary>
    public enum EffectType
    {
    }

    /// <summary>
    /// Enemy type of an enemy group entry (Enemy_List.type); a boss gets the boss HP bar.
    /// </summary>
    public enum CharType
    {
        Boss = 1,
    }

    /// <summary>
    /// Sort keys of the unit list, the numbers DataManager.SortUnitByType switches on: 1 party
    /// members first, 2 power, 3 talent, 4 level, 5 star, 6 quality.
    /// </summary>
    public enum SortUnitType
    {
        Using = 1,
        Power = 2,
        Rarity = 3,
        Level = 4,
        Quality = 5,
        Quantity = 6,
    }
}
