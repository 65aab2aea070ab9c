/*
 * Holds a dojo_list_data array of entries. Each entry has a uid, an int rank, a Nickname, team
 * power, a Leader_Unit with only unit_id, a battle result and a battle time.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Ranking_Realtime_Dojo
    {
        
        public class Dojo_List_Data :  ApiResponseData
        {
            public string uid; 
            /// <summary>
            /// rank is an int here, unlike the string rank in the arena list classes.
            /// </summary>
            public int rank; 
            public Nickname nickname; 
            public int team_power; 
            public Leader_Unit leader_unit; 
            public int battle_result; 
            public int battle_at; 
        }
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public class Leader_Unit :  ApiResponseData
        {
            public string unit_id; 
        }
        public Dojo_List_Data[] dojo_list_data;
        
    }
}
