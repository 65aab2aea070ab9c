using UnityEngine;

namespace ENUM
{
    public enum Projectile
    {
        Straight = 0, //前方擴散
        Curve = 1, //拋物線
        Grenade = 2, //隨機目標單次
    }

    public enum SkillType
    {
        Projectile = 0, //四方向
        Shield = 1, //護盾
        Spawn = 2, //生成
        Death = 3, //消滅
        Buff = 4, //玩家Buff
        Debuff = 5, //敵人Debuff
        OnHit = 6, //範圍
        OnEnemy = 7, //敵人
    }

    public enum SkillCondition
    {
        /// <summary>
        /// None is 0, so an unset condition reads as None.
        /// </summary>
        None = 0,
        Automatic = 1,
        Proactive = 2,
        Calculated = 3,
    }
}
