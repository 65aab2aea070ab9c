/*
 * Carries two ints, favorite_lv and favorite_exp, the same pair as Player_Unit_Intimacy_Up.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Unit_Intimacy_Batch_Up
    {
        public int favorite_lv; 
        public int favorite_exp; 
    }
}
