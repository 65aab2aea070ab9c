/*
 * Carries two ints, favorite_lv and favorite_exp, and nothing more.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Unit_Intimacy_Up
    {
        public int favorite_lv; 
        public int favorite_exp; 
    }
}
