using UnityEngine;

/// <summary>
/// 共用全域常數Enum(業務相關)
/// </summary>
namespace ENUM
{
    /// <summary>
    /// 背包清除選項
    /// </summary>
    public enum ITEM_ABANDON_TYPE
    {
        /// <summary>
        /// None is -1, so the default 0 is not a member. Decompose and Use follow Sell as 2 and 3.
        /// </summary>
        None = -1,
        Sell = 1,
        Decompose,
        Use,
    }

    /// <summary>
    /// 商店類型(前後端共用)
    /// </summary>
    public enum SHOP_STORE_TYPE
    {
        Normal = 1, //一般
        HonorGold = 2, //榮譽(金)
        HonorSilver = 3, //榮譽(銀)
        Guild = 4, //公會
        Equip = 5, //裝備
        Travel = 6, //人脈
    }

    /// <summary>
    /// 郵件種類
    /// </summary>
    public enum MAIL_TYPE
    {
        System = 1, //系統郵件
        GM = 3, //GM
    }

    /// <summary>
    /// 郵件狀態
    /// </summary>
    public enum MAIL_STATUS
    {
        New = 0, //新
        Read = 1, //已讀
        Receieve = 2, //已領取
        Delete = 3, //已刪除
    }
    /// <summary>
    /// 物品一搓規格類型
    /// </summary>
    public enum ItemOneSlotType
    {
        /// <summary>
        /// Starts at 2, and its values 2 and 3 match Item and Currency in MAIL_ATTACHMENT_TYPE.
        /// </summary>
        Item = 2,
        Currency = 3,
        Exp = 4,
        Ap = 5,
        /// <summary>
        /// Other names of Item used by some reward screens, and Character with the value of
        /// MAIL_ATTACHMENT_TYPE.Character.
        /// </summary>
        REWARD = Item,
        ITEM = Item,
        EQUIP = Item,
        CONVERT_ITEM = Item,
        Character = 1,
    }

    /// <summary>
    /// 郵件附件類型
    /// </summary>
    public enum MAIL_ATTACHMENT_TYPE
    {
        Character = 1, //夥伴
        Item = 2, //道具
        Currency = 3, //貨幣
    }
}
