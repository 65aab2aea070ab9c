/*
 * Entries of an options menu, numbered from 0 in declared order.
 */
using UnityEngine;

namespace ENUM
{
    public enum Option
    {
        GameSetting = 0,
        SelectLanguage,
        ExchangeCode,
        WebLogin,
    }
}
