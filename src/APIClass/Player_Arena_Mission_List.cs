/*
 * Uses the same two-level layout as Mission_List, a Dict of Refresh_Type entries each holding a
 * Dict of Mission_Data. It adds four int arena counters, but its nested types are separate from
 * Mission_List's.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Arena_Mission_List
    {
        
        public class Refresh_Type :  ApiTemplate
        {
            public Dict<Mission_Data> mission_data; 
            
            public class Mission_Data : ApiTemplate
            {
                public int mission_value; 
                public int status; 
            }
        }
        public Dict<Refresh_Type> refresh_type;
        public int arena_rank; 
        public int arena_max_rank; 
        public int arena_remaining_count; 
        public int buy_arena_count; 
    }
}
