using UnityEngine;

namespace ENUM
{
    public enum StageStatus
    {
        UnFinished = 0,
        Finished,
        Locked,
    }

    public enum StageRank
    {
        /// <summary>
        /// Values run from sss = 0 to c = 5.
        /// </summary>
        sss = 0,
        ss,
        s,
        a,
        b,
        c,
    }

    public enum StageType
    {
        None = 0,
        Main,
        Elite,
        /// <summary>
        /// Values 3 to 5 are skipped, so Exp through Prologue are 7 to 11.
        /// </summary>
        Coin = 6,
        Exp,
        Challenge,
        Arena,
        Cave,
        Prologue,
        /// <summary>
        /// The arena stage ("pk_001") under its other name, and the event stages: the first bonus
        /// map type (bonus_map_type_min), the key of their event in Player_Event_Stage.
        /// </summary>
        PK = Arena,
        Event = 12,
        /// <summary>
        /// The main story, as the key "1" of Player_Stage.stage_data.
        /// </summary>
        Normal = Main,
    }

    public enum StageFrameType
    {
        ItemFrame = 0,
        BossFrame,
        NoFrame,
    }
}
