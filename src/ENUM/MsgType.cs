/*
 * Three message kinds with explicit values 0 to 2; Common is the default.
 */
using UnityEngine;

namespace ENUM
{
    public enum MsgType
    {
        Common = 0,
        Toast = 1,
        Other = 2
    }
}
