/*
 * Holds two Dicts that share the Server_List_Data entry type, one for the server list and one for
 * the last login.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Server_List
    {
        
        public class Server_List_Data :  ApiTemplate
        {
            public string server_name; 
            public string desc_text_status; 
            public string desc_text_color; 
            public int server_status; 
            public string maintain_message; 
            /// <summary>
            /// The three time fields are doubles, unlike the int or long times elsewhere.
            /// </summary>
            public double start_time; 
            public double end_time; 
            public double create_time; 
            public string api_url; 
            public string photon_app_id; 
        }
        public Dict<Server_List_Data> server_list_data;
        public Dict<Server_List_Data> server_last_login;
        
    }
}
