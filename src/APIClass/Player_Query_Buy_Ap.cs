/*
 * Wraps one Buy_Ap_Count object with an int vip_level and an int buy_ap_count.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Query_Buy_Ap
    {
        
        public class Buy_Ap_Count :  ApiResponseData
        {
            public int vip_level; 
            public int buy_ap_count; 
        }
        public Buy_Ap_Count buy_ap_count;
        
    }
}
