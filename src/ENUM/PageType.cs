using UnityEngine;

namespace ENUM
{
    public enum PageType
    {
        /// <summary>
        /// Only GuildList is fixed, and Create through Review follow as 1 to 6.
        /// </summary>
        GuildList = 0,
        Create,
        Search,
        Waiting,
        Guild,
        MessageBoard,
        Review,
    }
}
