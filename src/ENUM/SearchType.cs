/*
 * Search filters numbered 0 to 3, with ALL as the default value.
 */
using UnityEngine;

namespace ENUM
{
    public enum SearchType
    {
        ALL = 0,
        NAME,
        SELF, 
        APPLICATION
    }
}
