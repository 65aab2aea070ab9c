/*
 * stage_loot is a jagged array: each outer element is its own Stage_Loot array, and their lengths
 * may differ. A bool shop_mystic_is_active sits alongside it.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Stage_Sweep
    {
        
        public class Stage_Loot :  ApiResponseData
        {
            public int reward_type; 
            public string reward_id; 
            public int quantity; 
        }
        public Stage_Loot[][] stage_loot;
        public bool shop_mystic_is_active; 
    }
}
