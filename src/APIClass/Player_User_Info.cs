/*
 * Wraps one UserInfo_Data object holding profile values, mostly as ObscuredInt and ObscuredString.
 * It also has a nested Nickname, a unit list and a guild name.
 */
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Player_User_Info
    {
        
        public class Nickname :  ApiResponseData
        {
            public bool is_default; 
            public string str; 
            public string sn_id; 
        }
        public class UserInfo_Data :  ApiResponseData
        {
            /// <summary>
            /// nickname stays a plain Nickname with bool and string fields, so its values are not
            /// obscured like the rest.
            /// </summary>
            public Nickname nickname; 
            public ObscuredString signature; 
            public ObscuredInt level; 
            public ObscuredInt exp; 
            /// <summary>
            /// leader_unit is an ObscuredString here, while unit_list holds ObscuredInt values.
            /// </summary>
            public ObscuredString leader_unit; 
            public ObscuredInt leader_unit_lv; 
            public ObscuredInt leader_unit_quality_lv; 
            public ObscuredInt leader_unit_star_lv; 
            public ObscuredInt login_days; 
            public ObscuredInt[] unit_list;
            public ObscuredInt unit_total_power; 
            public ObscuredString used_team_id; 
            public ObscuredString main_stage; 
            public ObscuredInt rename_cost; 
            public ObscuredInt arena_rank; 
            public ObscuredString guild_name; 
        }
        public UserInfo_Data userinfo_data;
        
    }
}
