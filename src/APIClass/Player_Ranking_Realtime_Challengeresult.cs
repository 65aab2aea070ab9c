/*
 * Holds two reward arrays, a Target_Player_Data object, and two int ranks, target_rank and
 * arena_rank.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Ranking_Realtime_Challengeresult
    {
        
        /// <summary>
        /// Declares its own nested Leader_Unit and Nickname, so those names inside it resolve to
        /// these types rather than to any namespace-level or sibling class.
        /// </summary>
        public class Target_Player_Data :  ApiResponseData
        {
            public class Leader_Unit :  ApiResponseData
            {
                public int lv; 
                public int quality_lv; 
                public int star_lv; 
                public string unit_id; 
            }
            public class Nickname :  ApiResponseData
            {
                public bool is_default; 
                public string str; 
                public string sn_id; 
            }
            public Nickname nickname; 
            public int team_power; 
            public Leader_Unit leader_unit; 
        }
        public class Reward_List :  ApiResponseData
        {
            public int reward_type; 
            public string reward_id; 
            public int quantity; 
            public int reward_lv; 
        }
        /// <summary>
        /// Has the same four fields as Reward_List but is a separate type, so moving entries
        /// between reward_list and reward_drop_list needs field-by-field copying.
        /// </summary>
        public class Reward_Drop_List :  ApiResponseData
        {
            public int reward_type; 
            public string reward_id; 
            public int quantity; 
            public int reward_lv; 
        }
        public Reward_List[] reward_list;
        public Reward_Drop_List[] reward_drop_list;
        public Target_Player_Data target_player_data;
        public int target_rank; 
        public int arena_rank; 
    }
}
