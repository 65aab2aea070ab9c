/*
 * Holds a Dict of List entries. Each entry has its own nested Nickname, plus a leader unit, a
 * level and a last-login value.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Blacklist
    {
        
        public class List :  ApiTemplate
        {
            public Nickname nickname; 
            /// <summary>
            /// leader_unit is a string here, while Player_Me.User_Data keeps leader_unit as an int.
            /// </summary>
            public string leader_unit; 
            public int level; 
            public int last_login; 
            
            public class Nickname : ApiResponseData
            {
                public bool is_default; 
                public string str; 
                public string sn_id; 
            }
        }
        public Dict<List> list;
        
    }
}
