/*
 * Holds a Dict of Arena_List_Data entries, each pointing to a Nickname and a Leader_Unit declared
 * beside it in the same outer class.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Arena_Ranking_List
    {
        
        public class Arena_List_Data :  ApiTemplate
        {
            public Nickname nickname; 
            public int team_power; 
            public Leader_Unit leader_unit; 
            /// <summary>
            /// rank is a string, so sorting entries by it as-is compares text, and "10" lands
            /// before "9".
            /// </summary>
            public string rank; 
        }
        public class Leader_Unit :  ApiResponseData
        {
            public string unit_id; 
            public int quality_lv; 
        }
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public Dict<Arena_List_Data> arena_list_data;
        
    }
}
