/*
 * Holds a teaminfo_data array of unit entries using CodeStage obscured types. Each entry has the
 * fields of Player_Unit.Unit_Data except share, plus unit_id and an ability dictionary.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Player_User_Teaminfo
    {
        
        public class Teaminfo_Data :  ApiResponseData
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
            public ObscuredInt[][] equip_info;
            public ObscuredString soul_info; 
            public ObscuredString specific_ability_info; 
            /// <summary>
            /// Keys and values are ObscuredString and ObscuredFloat, so reads return the obscured
            /// wrappers, not plain string or float.
            /// </summary>
            public Dictionary<ObscuredString,ObscuredFloat> addition_ability_info;
            public ObscuredString unit_id; 
        }
        public Teaminfo_Data[] teaminfo_data;
        
    }
}
