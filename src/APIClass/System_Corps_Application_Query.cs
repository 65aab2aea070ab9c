/*
 * Holds a Dict of WaitingList_Data entries. Each entry has an id, a Nickname, levels, unit stats,
 * team power and last login.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class System_Corps_Application_Query
    {
        
        public class WaitingList_Data :  ApiTemplate
        {
            public string id; 
            public Nickname nickname; 
            public int level; 
            public int vip_level; 
            /// <summary>
            /// unit_id is an int here, while the ranking classes keep unit_id as a string.
            /// </summary>
            public int unit_id; 
            public int unit_lv; 
            public int unit_quality_lv; 
            public int unit_star_lv; 
            public int team_power; 
            public int last_login; 
        }
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public Dict<WaitingList_Data> corps_application_query;
        
    }
}
