namespace ENUM
{
    /// <summary>
    /// Currency ids of the server. The value is the id in reward_id, currency_type, consumption
    /// and the keys of refresh_notification.currency; the name is the Player_Me.User_Data field
    /// and the "buy_" + name field of Item_Data that hold it (read by reflection).
    /// </summary>
    public enum Currency
    {
        gold = 1,
        quartz = 2,
        honor_gold = 3,
        honor_silver = 4,
        ordeal_gold = 5,
        guild_gold = 6,
        equip_frag_gold = 7,
        friend_point = 8,
        exp_point = 9,
        /// <summary>
        /// Arena reward names of the two honor currencies. They come after the fields they share a
        /// value with, so ToString of that value gives the field name.
        /// </summary>
        GOLD = honor_gold,
        BRONZE_GOLD = honor_silver,
    }
}
