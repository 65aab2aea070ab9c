/*
 * Declares the daily master tables as data only: gift box rewards, stages, stage drops and items,
 * each held in an outer Dict< > field typed by a nested entry class. Entry types stored in a Dict<
 * > derive from ApiTemplate. Row types held as single fields or array elements (reward rows, stage
 * conditions, drops and the SSS reward) derive from ApiResponseData. Stage and drop values are
 * largely obscured types, whereas reward rows and item data use plain Int32 and String.
 */
using System;
using ElneRo;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Master_Data_Daily
    {
        /// <summary>
        /// giftbox_reward_data holds Reward_Data entries, so the field name and the entry class
        /// name differ.
        /// </summary>
        public Dict< Reward_Data > giftbox_reward_data;
        public Dict< Stage_Data > stage_data;
        public Dict< Stage_Drop_Data > stage_drop_data;
        public Dict< Item_Data > item_data;
        
        /////////////////// <class> /////////////////// 
        
        public class Reward_Data : ApiTemplate
        {
            public Reward_List_Data[] reward_list;
            public Int32 pickup;
            
            /////////////////// <class> /////////////////// 
            
        
            public class Reward_List_Data : ApiResponseData
            {
                /// <summary>
                /// Reward rows use plain Int32 and String, while Drop_List and SSS_Reward hold a
                /// similar type, id and count trio in obscured types.
                /// </summary>
                public Int32 type;
                public String item_id;
                public Int32 count;
                public Int32 lv;
            }
        }
        public class Stage_Data : ApiTemplate
        {
            public ObscuredInt type;
            public String name;
            public ObscuredInt boss_fram;
            public String boss_tag_img;
            public ObscuredInt sequence;
            public String sub_title;
            public String whisper;
            public String drama_info;
            public String stage_info;
            public String stage_model;
            /// <summary>
            /// conditions is a single nested object. ene_group, primary_item and next_stage are
            /// arrays, but sss_reward is one reward rather than a list.
            /// </summary>
            public Conditions conditions;
            public ObscuredInt time_limit;
            public ObscuredInt waves;
            public ObscuredString[] ene_group;
            public ObscuredInt ap_cost;
            public ObscuredInt gold;
            public ObscuredInt exp;
            public ObscuredString[] primary_item;
            public SSS_Reward sss_reward;
            public String drama_start;
            public String drama_boss;
            public String drama_win;
            public String drama_fail;
            public String boss_info;
            public ObscuredString[] next_stage;
            public ObscuredString stage_buff;
            public ObscuredInt team_exp;
            public String boss_img;
            public ObscuredInt stage_model_amount;
            public String battle_bg_1;
            public String battle_bg_2;
            public String battle_bg_3;
            
            /////////////////// <class> /////////////////// 
            
        
            public class Conditions : ApiResponseData
            {
                public ObscuredString[] stage_clear;
                public ObscuredInt user_lv;
            }
        }
        public class Drop_List : ApiResponseData
        {
            public ObscuredInt type;
            public ObscuredString item_id;
            public ObscuredInt count;
        }
        public class SSS_Reward : ApiResponseData
        {
            public ObscuredInt type;
            public ObscuredString id;
            public ObscuredInt count;
        }
        public class Stage_Drop_Data : ApiTemplate
        {
            /// <summary>
            /// Each drop entry carries its own stage_id field in addition to whatever key it is
            /// stored under.
            /// </summary>
            public ObscuredString stage_id;
            public Drop_List[] drop_list;
            public ObscuredInt pickup;
        }
        public class Item_Data : ApiTemplate
        {
            public String name;
            public Int32 type;
            public Int32 quality;
            public String icon_resource;
            public String plus_img;
            public String function_resource;
            public Int32 abandon;
            public Int32 sale_price;
            public Int32 exp;
            /// <summary>
            /// get_way and stages both map a String key to a String array. The six buy_ prices are
            /// plain Int32 values.
            /// </summary>
            public System.Collections.Generic.Dictionary<String, String[]> get_way;    /* key = get_type */
            public String description_1;
            public String description_2;
            public Int32 buy_gold;
            public Int32 buy_quartz;
            public Int32 buy_honor_gold;
            public Int32 buy_honor_silver;
            public Int32 buy_guild_gold;
            public Int32 buy_equip_frag_gold;
            public Int32 commom_type;
            public Int32 common_value;
            public Int32 priority;
            public Int32 frag_ex_rate;
            public System.Collections.Generic.Dictionary<String, String[]> stages;    /* key = stage_id */
        }
    }
}
