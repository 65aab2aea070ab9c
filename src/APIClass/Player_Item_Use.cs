/*
 * Holds a receive_list array of reward entries with an int type, a string id, an int quantity and
 * an int level.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Item_Use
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
