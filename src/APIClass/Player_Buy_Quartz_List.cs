/*
 * Holds a Dict of Buy_Quartz_List product entries with names, descriptions, images, a product id,
 * quartz amounts and a bonus.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Buy_Quartz_List
    {
        
        public class Buy_Quartz_List :  ApiTemplate
        {
            public int type; 
            public string name; 
            public string description; 
            public string mission_id; 
            /// <summary>
            /// end_time and use_end_time are long, unlike the int time fields in most other classes
            /// here.
            /// </summary>
            public long end_time; 
            public string image; 
            public string product_id; 
            public long use_end_time; 
            public int quartz; 
            public int quartz_bonus; 
        }
        public Dict<Buy_Quartz_List> buy_quartz_list;
        
    }
}
