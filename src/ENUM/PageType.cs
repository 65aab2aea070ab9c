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
        /// <summary>
        /// The guild list page, under the name Guild_View gives it where it offers quick join.
        /// </summary>
        NewGuild = GuildList,
    }
}
