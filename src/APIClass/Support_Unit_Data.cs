/*
 * Declares a top-level unit record with CodeStage obscured fields, used as the support_unit_data
 * field type in Player_Enter_Stage.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Support_Unit_Data :  ApiResponseData
    {
        public ObscuredString unit_id; 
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
        public Dictionary<ObscuredString,ObscuredFloat> addition_ability_info;
        /// <summary>
        /// Has both share and addition_ability_info, whereas Player_Unit.Unit_Data and
        /// Player_User_Teaminfo.Teaminfo_Data each carry only one of them.
        /// </summary>
        public ObscuredInt share; 
    }
}
