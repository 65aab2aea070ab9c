/*
 * Declares the same fields and nested types as Player_Ranking_Realtime_List, but as separate
 * classes, so an object of one cannot be assigned to the other.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Refresh_Ranking_Realtime_List
    {
        
        /// <summary>
        /// Entries are keyed in a Dict, and rank inside each entry is a string, unlike the int
        /// arena_rank fields below.
        /// </summary>
        public class Arena_List_Data :  ApiTemplate
        {
            public Nickname nickname; 
            public int team_power; 
            public Leader_Unit leader_unit; 
            public string rank; 
            public int level; 
        }
        public class Leader_Unit :  ApiResponseData
        {
            public string unit_id; 
            public int lv; 
            public int quality_lv; 
            public int star_lv; 
        }
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public Dict<Arena_List_Data> arena_list_data;
        public int arena_close_time; 
        public int arena_rank; 
        public int arena_max_rank; 
        public int arena_remaining_count; 
        public int buy_arena_count; 
    }
}
