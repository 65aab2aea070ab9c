/*
 * Holds a Dict of Shop_Type entries plus an int shop_mystic_expired_countdown. Each shop carries a
 * name, an open level, refresh values and two item arrays.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Shop_Info
    {
        
        public class Shop_Type :  ApiTemplate
        {
            public string name; 
            public int open_lv; 
            public Item_List[] item_list; 
            public int refresh_time; 
            public int refresh_count; 
            public bool refresh_free; 
            /// <summary>
            /// Event items sit in their own array with a separate type, so code reading shop stock
            /// must walk both item_list and event_item_list.
            /// </summary>
            public Event_Item_List[] event_item_list; 
            public int event_update_at; 
            public int event_end_time; 
        }
        public class Item_List :  ApiResponseData
        {
            public string item_id; 
            public int item_count; 
            public int currency_type; 
            public int discount; 
            public int price; 
            public int item_stock; 
        }
        /// <summary>
        /// Lacks the discount field of Item_List and adds day_limit and event_limit.
        /// </summary>
        public class Event_Item_List :  ApiResponseData
        {
            public string item_id; 
            public int item_count; 
            public int currency_type; 
            public int price; 
            public int item_stock; 
            public int day_limit; 
            public int event_limit; 
        }
        public Dict<Shop_Type> shop_type;
        public int shop_mystic_expired_countdown; 
    }
}
