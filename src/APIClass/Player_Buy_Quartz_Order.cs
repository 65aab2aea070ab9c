/*
 * Wraps one Buy_Quartz_Order with three string fields, gameorder, product_id and server_number, so
 * server_number is text rather than an int.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Buy_Quartz_Order
    {
        
        public class Buy_Quartz_Order :  ApiResponseData
        {
            public string gameorder; 
            public string product_id; 
            public string server_number; 
        }
        public Buy_Quartz_Order buy_quartz_order;
        
    }
}
