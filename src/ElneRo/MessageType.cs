/*
 * Message dialog kinds numbered from Confirm = 0; the others run 1 to 10 in declared order, e.g.
 * RetryApi is 9.
 */
using UnityEngine;

namespace ElneRo
{
    public enum MessageType
    {
        Confirm = 0,

        ExitGame,
        RestartGame,
        GotoBuyQuartz,
        GotoBuyGold,
        ExitGameplay,
        Custom,
        BackPanel,
        Update,
        RetryApi,
        AssetUpdate,
    }
}
