/*
 * Wraps one User_Data object holding a player's profile values. These include a nested Nickname,
 * several currencies, level and exp, ap counters and timestamps, skill points, vip values and
 * friend points.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Me
    {
        
        public class User_Data :  ApiResponseData
        {
            /// <summary>
            /// Nickname here resolves to Player_Me.Nickname, the nested class below, and not to the
            /// namespace-level APIClass.Nickname, because C# searches enclosing types first.
            /// </summary>
            public Nickname nickname; 
            public int nickname_free; 
            public string signature; 
            public int leader_unit; 
            public int level; 
            public int exp; 
            public int next_exp; 
            public int gold; 
            public int honor_gold; 
            public int honor_silver; 
            public int ordeal_gold; 
            public int guild_gold; 
            public int equip_frag_gold; 
            public int ap; 
            public int ap_max; 
            public int ap_countdown; 
            public int ap_full_timestamp; 
            public int ap_surplus_timestamp; 
            public int ap_restore_sec; 
            public int skill_point; 
            public int skill_point_countdown; 
            public int vip_level; 
            public int vip_exp; 
            public int purchase_jewel; 
            public bool first_deposit_gift_status; 
            /// <summary>
            /// server_time is the only time value kept as a string; the ap timestamps and
            /// countdowns are ints.
            /// </summary>
            public string server_time; 
            public int friend_point; 
        }
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public User_Data user_data;
        
    }
}
