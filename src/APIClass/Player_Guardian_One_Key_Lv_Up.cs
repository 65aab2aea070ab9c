/*
 * Carries one int field, final_guardian_lv, and nothing else.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Guardian_One_Key_Lv_Up
    {
        public int final_guardian_lv; 
    }
}
