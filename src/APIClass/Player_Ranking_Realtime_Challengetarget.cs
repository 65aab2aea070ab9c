/*
 * Carries a single int field, drop_count, and nothing else.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Ranking_Realtime_Challengetarget
    {
        public int drop_count; 
    }
}
