/*
 * Holds a Dict of Arena_List_Data entries plus five int arena values: close time, current and max
 * rank, remaining count and bought count.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Ranking_Realtime_List
    {
        
        public class Arena_List_Data :  ApiTemplate
        {
            public Nickname nickname; 
            public int team_power; 
            public Leader_Unit leader_unit; 
            /// <summary>
            /// rank is a string, while arena_rank below is an int, so comparing the two needs
            /// parsing first.
            /// </summary>
            public string rank; 
            public int level; 
        }
        /// <summary>
        /// Carries lv, quality_lv and star_lv, more than the Player_Arena_Ranking_List Leader_Unit.
        /// </summary>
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
