namespace ENUM
{
    /// <summary>
    /// Story area kind: the stage type and area group of main and elite stages, and the key of
    /// Player_Stage.stage_data ("1", "2").
    /// </summary>
    public enum AreaType
    {
        Normal = 1,
        Elite = 2,
    }

    /// <summary>
    /// state of a dungeon difficulty (Dungeon_List), as in StageStatus: 1 cleared, 2 locked.
    /// </summary>
    public enum StageDifficultState
    {
        ClearedState = 1,
        CantChallenge = 2,
    }

    /// <summary>
    /// Exploration difficulty_type, the keys "1" to "4" of the difficulty tables.
    /// </summary>
    public enum DIFFICULT
    {
        EASY = 1,
        NORMAL = 2,
        DIFFICULT = 3,
        VERYDIFFICULT = 4,
    }

    public enum FIELD_EXPLORE_AREA_STATUS
    {
        LOCK,
        IDLE,
        EXPLORING,
        EXPLORE_DONE,
    }

    /// <summary>
    /// condition_type of a cave floor; type 1 has no condition value.
    /// </summary>
    public enum CaveConditionType
    {
        CHAR_LV = 1,
    }

    /// <summary>
    /// role_type of a cave floor: which characters its rule names.
    /// </summary>
    public enum RoleType
    {
        Char_White = 1,
        Char_Special = 2,
        Char_Orange = 3,
    }

    /// <summary>
    /// Key of Master_Data_Seldom.pk_reward_data.
    /// </summary>
    public enum ArenaContentType
    {
        ArenaChallenge = 1,
    }

    /// <summary>
    /// State of a star or area treasure box.
    /// </summary>
    public enum BoxOpenType
    {
        CanNotOpen,
        CanOpen,
        Opened,
    }
}
