/*
 * Holds a Dict of message_data entries. Each entry has an int corps_id, an int type, a message
 * string, an int create_date and a Nickname.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class System_Corps_Get_Message
    {
        
        public class message_data :  ApiTemplate
        {
            public int corps_id; 
            public int type; 
            public string corps_message; 
            public int create_date; 
            public Nickname nickname; 
        }
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public Dict<message_data> corps_get_message_data;
        
    }
}
