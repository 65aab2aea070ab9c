/*
 * Carries two ints, sweep_count and charge_sweep_count, with the same names as fields in
 * Player_Stage.Stage.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Stage_Charge_Sweep_Count
    {
        public int sweep_count; 
        public int charge_sweep_count; 
    }
}
