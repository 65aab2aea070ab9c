/*
 * Carries a receive_list array of reward entries with the same four fields as the other claim
 * responses. The nested Receive_List is still its own separate type.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Mission_Complete
    {
        
        public class Receive_List :  ApiResponseData
        {
            public int reward_type; 
            public string reward_id; 
            public int quantity; 
            public int reward_lv; 
        }
        public Receive_List[] receive_list;
        
    }
}
