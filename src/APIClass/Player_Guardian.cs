/*
 * Holds a Dict of Guardian_Data entries, each with four ints for level, in-use, unlock and
 * can-unlock values.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Guardian
    {
        
        public class Guardian_Data :  ApiTemplate
        {
            public int guardian_lv; 
            public int guardian_using; 
            public int guardian_unlock; 
            public int guardian_can_unlock; 
        }
        public Dict<Guardian_Data> guardian_data;
        
    }
}
