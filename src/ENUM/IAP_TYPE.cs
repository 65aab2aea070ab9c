using UnityEngine;

namespace ENUM
{
    //購買的種類
    public enum IAP_TYPE
    {
        /// <summary>
        /// Values are explicit, so reordering the members keeps their numbers.
        /// </summary>
        Normal = 1,     //金鑽
        Sales = 2,      //金鑽+爆勝曲
        Month = 3,      //月卡
    }
}
