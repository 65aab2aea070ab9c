/*
 * Party kinds starting at 1, and player sides Player, Enemy and Arena numbered 0 to 2.
 */
using UnityEngine;

namespace ENUM
{
    public enum PartyType
    {
        Common = 1,
    }

    public enum PlayerType
    {
        Player = 0,
        Enemy = 1,
        Arena = 2,
    }
}
