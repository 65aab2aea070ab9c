/*
 * Wraps one Vip_Status object with five int counters: buying ap, gold, sp and elite stages, and
 * refreshing the shop.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Vip_Status
    {
        
        public class Vip_Status :  ApiResponseData
        {
            public int buy_ap_count; 
            public int buy_gold_count; 
            public int buy_sp_count; 
            public int buy_elite_stage_count; 
            public int refresh_shop_count; 
        }
        public Vip_Status vip_status;
        
    }
}
