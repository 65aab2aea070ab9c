/*
 * Mirrors the Player_Get_Lng_List layout with star in place of lv: an int soul_number plus a Dict
 * of Soul_Data entries with string ids and int fields.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Get_Soul_List
    {
        
        public class Soul_Data :  ApiTemplate
        {
            public string id; 
            public string item_id; 
            public int star; 
            public int soul_using; 
            public int unit_id; 
            public int space; 
        }
        public int soul_number;
        public Dict<Soul_Data> soul_data;
        
    }
}
