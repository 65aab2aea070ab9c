/*
 * Holds a Dict of Stage_Data plus a lobby icon name string. Each Stage_Data has rule and banner
 * strings, an int end_at, and its own Dict of Stage results with an evaluate int array.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Event_Stage
    {
        
        public class Stage_Data : ApiTemplate
        {
            public string rule_trans_key; 
            public string banner_img_url; 
            public int end_at; 
            
            public class Stage : ApiTemplate
            {
                public bool is_finished; 
                public int[] evaluate; 
                public int max_score; 
                public bool sss_reward; 
            }
            public Dict<Stage> stage;
        }
        public string lobby_event_stage_icon_name;
        public Dict<Stage_Data> stage_data;
        
    }
}
