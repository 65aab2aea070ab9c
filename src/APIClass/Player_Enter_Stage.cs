/*
 * Pairs a stage_loot array of loot entries with a support_unit_data object of the top-level
 * Support_Unit_Data type. Each loot entry has three fields and lacks the reward_lv that the claim
 * responses carry.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Enter_Stage
    {
        
        public class Stage_Loot :  ApiResponseData
        {
            public int reward_type; 
            public string reward_id; 
            public int quantity; 
        }
        public Stage_Loot[] stage_loot;
        public Support_Unit_Data support_unit_data;
        
    }
}
