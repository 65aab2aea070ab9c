using UnityEngine;

namespace ENUM
{
    /// <summary>
    /// Every value is set by hand and the numbers skip, for example 4, then 10 and 11. No member is
    /// 0, so a default value matches none. LobbyPractice and Practice share one description but
    /// differ in value.
    /// </summary>
    public enum UI_ACTIVE_TYPE
    {
        /// <summary>
        /// 練功場
        /// </summary>
        LobbyPractice = 4, 
        /// <summary>
        /// 靈壓
        /// </summary>
        Medal = 10,
        /// <summary>
        /// 狩靈
        /// </summary>
        Seal = 11, 
        /// <summary>
        /// 練功場
        /// </summary>
        Practice = 19,
        /// <summary>
        /// 花之祭壇
        /// </summary>
        Soul = 20,
        /// <summary>
        /// 霓虹之塔
        /// </summary>
        Soul_Weapon = 22,
        /// <summary>
        /// 封靈殿
        /// </summary>
        Explore = 24,
        /// <summary>
        /// 再生洞窟
        /// </summary>
        Cave = 25,
        /// <summary>
        /// 黃金封靈礦坑
        /// </summary>
        Gold_Challenge= 26,
        /// <summary>
        /// 靈壓試煉
        /// </summary>
        Exp_Challenge = 27,
        /// <summary>
        /// 狩靈之境
        /// </summary>
        Frag_Challenge = 28,
        /// <summary>
        /// 競技場
        /// </summary>
        Arena = 29,
    }
}
