/*
 * Carries two ints, arena_remaining_count and buy_arena_count, and nothing else.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Ranking_Realtime_Challengebuy
    {
        public int arena_remaining_count; 
        public int buy_arena_count; 
    }
}
