/*
 * Holds an int lng_number and a Dict of Lng_Data entries. Each entry has string id and item_id
 * fields plus int lv, lng_using, unit_id and space fields.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Get_Lng_List
    {
        
        public class Lng_Data :  ApiTemplate
        {
            public string id; 
            public string item_id; 
            public int lv; 
            public int lng_using; 
            public int unit_id; 
            public int space; 
        }
        public int lng_number;
        public Dict<Lng_Data> lng_data;
        
    }
}
