/*
 * Carries one bool field, shop_mystic_is_active, and nothing else.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Stage_Victory
    {
        public bool shop_mystic_is_active; 
    }
}
