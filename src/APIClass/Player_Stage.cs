/*
 * Holds a Dict of Stage_Data, each wrapping a Dict of Stage results. A Stage result has a finish
 * flag, an evaluate int array, a max score, an sss_reward flag and two sweep counts.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Stage
    {
        
        public class Stage_Data : ApiTemplate
        {
            
            public class Stage : ApiTemplate
            {
                public bool is_finished; 
                public int[] evaluate; 
                public int max_score; 
                public bool sss_reward; 
                public int sweep_count; 
                public int charge_sweep_count; 
            }
            public Dict<Stage> stage;
        }
        public Dict<Stage_Data> stage_data;
        
    }
}
