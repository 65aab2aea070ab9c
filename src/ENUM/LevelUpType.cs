/*
 * Four upgrade kinds, LB and star for characters and for equipment, numbered 0 to 3.
 */
using UnityEngine;

namespace ENUM
{
    public enum LevelUpType
    {
        //夥伴
        CharacterLB,
        CharacterStar,
        //裝備
        EquipLB,
        EquipStar,
    }
}
