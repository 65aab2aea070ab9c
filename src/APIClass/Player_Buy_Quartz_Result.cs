/*
 * Carries only one flag, is_first_topup, as a bool.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Buy_Quartz_Result
    {
        public bool is_first_topup; 
    }
}
