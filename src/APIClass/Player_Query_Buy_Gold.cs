/*
 * Wraps one Buy_Gold_Count with int buy_gold_count and int first_buy_free fields.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Query_Buy_Gold
    {
        
        public class Buy_Gold_Count :  ApiResponseData
        {
            /// <summary>
            /// vip_level is a string here, unlike the int vip_level in Player_Query_Buy_Ap.
            /// </summary>
            public string vip_level; 
            public int buy_gold_count; 
            public int first_buy_free; 
        }
        public Buy_Gold_Count buy_gold_count;
        
    }
}
