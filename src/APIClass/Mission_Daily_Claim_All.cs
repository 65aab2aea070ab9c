/*
 * Holds a receive_list array of reward entries. Its nested Receive_List is a distinct type, so it
 * cannot be swapped with other files' identically shaped Receive_List classes.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Mission_Daily_Claim_All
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
