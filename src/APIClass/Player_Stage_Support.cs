/*
 * Holds a Dict of Support_Data entries plus support_friend_point and its maximum as ints. Each
 * entry has a Nickname, levels, power and two bool flags.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Stage_Support
    {
        
        public class Support_Data : ApiTemplate
        {
            public Nickname nickname; 
            public int lv; 
            /// <summary>
            /// leader_unit is a string here, unlike the int leader_unit in Player_Me.
            /// </summary>
            public string leader_unit; 
            public int unit_lv; 
            public int unit_power; 
            public int unit_quality_lv; 
            public int unit_star_lv; 
            public bool is_today_used; 
            public bool is_friend; 
        }
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public Dict<Support_Data> support_data;
        public int support_friend_point; 
        public int max_support_friend_point; 
    }
}
