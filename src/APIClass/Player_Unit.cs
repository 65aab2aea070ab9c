/*
 * Holds a Dict of Unit_Data entries. Their numbers and strings use ObscuredInt and ObscuredString
 * from the CodeStage anti-cheat library instead of plain int and string.
 */
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Player_Unit
    {
        
        public class Unit_Data : ApiTemplate
        {
            public ObscuredInt lv; 
            public ObscuredInt exp; 
            public ObscuredInt power; 
            public ObscuredInt quality_lv; 
            public ObscuredInt star_lv; 
            public ObscuredInt favorite_lv; 
            public ObscuredInt favorite_exp; 
            public ObscuredString[] fate;
            public ObscuredInt[] skill_info;
            /// <summary>
            /// equip_info is a jagged array, so each inner ObscuredInt array may have its own
            /// length.
            /// </summary>
            public ObscuredInt[][] equip_info;
            public ObscuredString soul_info; 
            public ObscuredString specific_ability_info; 
            public ObscuredInt share; 
        }
        public Dict<Unit_Data> unit_data;
        
    }
}
