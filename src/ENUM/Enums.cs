/*
 * Combat targeting enums: which row a unit prefers, how a target is picked, which side may be hit
 * and how splash spreads, plus treasure box opening.
 */
using UnityEngine;

namespace ENUM
{
    public enum PreferedTargetType
    {
        Front,
        Middle,
        Back,
    }

    public enum TargetType
    {
        Self,
        Near, // Directional			
        Far, // Directional			
        Random, // Directional			
        Value,
        Last,
        Attribute,
        Melee,
        MidRange,
        Range,
        Current,
        Status,
        All,
        HP
    }

    public enum TargetFaction
    {
        /// <summary>
        /// Starts at 1, so a zeroed TargetFaction matches no member.
        /// </summary>
        Enemy = 1,
        Friendly,
        Self,
        Both
    }

    public enum SplashType
    {
        None,
        Line,
        Row,
        All
    }

    public enum TreasureBoxType
    {
        Star = 1,//星星開啟
        Area = 2,//區域開啟
    }
}
