/*
 * Gathers a second set of game tables as public fields of one Master_Data_Sometimes object. Most
 * are Dict<T> fields of nested rows deriving from ApiTemplate. Event_Data and
 * Game_Settings_Table_Data are single objects deriving from ApiResponseData, and error_code_data
 * is a plain string-to-int map. Reward lists and feature lists are arrays of ApiResponseData
 * elements, so they keep their stored order. No field has an initialiser or logic, so every field
 * stays at its default until outside code assigns it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;
namespace APIClass
{
    /// <summary>
    /// Row classes are nested in this container, so outside code names them as
    /// Master_Data_Sometimes.Mission_Data and so on.
    /// </summary>
    public class Master_Data_Sometimes
    {
        public Dict<Cmn_Reward_Data>                 cmn_reward_data                 ;
        public Dict<Mission_Data>                    mission_data                    ;
        public Dict<Daily_Reward_Data>               daily_reward_data               ;
        public Dict<Guardian_Data>                   guardian_data                   ;
        public Dict<Stage_Type_Data>                 stage_type_data                 ;
        /// <summary>
        /// error_code_data is a plain Dictionary, so its indexer throws on a missing key;
        /// TryGetValue avoids that.
        /// </summary>
        public Dictionary<string, int>               error_code_data                 ;
        /// <summary>
        /// event_data and game_settings_table_data each hold one object, not a keyed set of rows,
        /// so they are read directly without a key.
        /// </summary>
        public Event_Data                            event_data                      ;
        public Game_Settings_Table_Data              game_settings_table_data        ;
        public Dict<User_Level_Data>                 user_level_data                 ;
        public Dict<UI_Activate_Data>                ui_activate_data                ;

        // Unique Classes
        // =====================================================================
        // =====================================================================
        public class Cmn_Reward_Data : ApiTemplate
        {
            /// <summary>
            /// reward_list is an array, so its entries keep their stored order and one reward row
            /// can hold any number of items.
            /// </summary>
            public Reward_List_Data[]                reward_list;

            /// <summary>
            /// Each reward item is an int type code, a string item_id, an int count and an int lv.
            /// </summary>
            public class Reward_List_Data : ApiResponseData
            {
                public int                           type;
                public string                        item_id;
                public int                           count;
                public int                           lv;
            }
        }

        /// <summary>
        /// order is an int field of its own; any sort by it happens wherever missions are read.
        /// </summary>
        public class Mission_Data : ApiTemplate
        {
            public string                            name;
            public int                               refresh_type;
            public int                               order;
            public bool                              show_volume;
            public int                               threshold;
            public string                            link_to;
            public string                            reward_id;
        }

        public class Daily_Reward_Data : ApiTemplate
        {
            /// <summary>
            /// Each daily reward row nests its days in a Dict&lt;Day&gt;, so a single day is
            /// reached through the row and then its key.
            /// </summary>
            public Dict<Day>                         day;

            public class Day : ApiTemplate 
            {
                public string                        reward_id;
                public int                           vip_lv;
                public int                           vip_add;
                public bool                          show_reward_effect;
                public string                        model_id;
                public string                        char_text;
            }
        }

        /// <summary>
        /// The three touch lines and their voices are numbered field pairs, touch_word_1 to
        /// touch_word_3 and touch_voice_1 to touch_voice_3, so a fourth would need new fields.
        /// </summary>
        public class Guardian_Data : ApiTemplate
        {
            public string                            char_id                ;
            public string                            guardian_skill_id      ;
            public int                               prop_1                 ;
            public int                               prop_2                 ;
            public int                               prop_3                 ;
            public int                               prop_4                 ;
            public string                            guardian_voice         ;
            public string                            lock_item              ;
            public string                            login_word             ;
            public string                            touch_word_1           ;
            public string                            touch_word_2           ;
            public string                            touch_word_3           ;
            public string                            idle_word              ;
            public int                               guardian_lock          ;
            public string                            login_voice            ;
            public string                            touch_voice_1          ;
            public string                            touch_voice_2          ;
            public string                            touch_voice_3          ;
            public string                            idle_voice             ;
        }

        /// <summary>
        /// Every flag here is an ObscuredBool, which converts implicitly to bool when read.
        /// </summary>
        public class Stage_Type_Data : ApiTemplate
        {
            public ObscuredBool                      helper                 ;
            public ObscuredBool                      time_prompt            ;
            public ObscuredBool                      gold_loot              ;
            public ObscuredBool                      item_loot              ;
            public ObscuredBool                      lock_auto              ;
            public ObscuredBool                      lock_guardian          ;
            public ObscuredBool                      skip_prompt            ;
            public ObscuredBool                      accelerator            ;
            public ObscuredBool                      star_ui                ;
        }

        public class Event_Data : ApiResponseData
        {
            /// <summary>
            /// illustration is a Dict of Illustration rows held inside this one event object.
            /// </summary>
            public Dict<Illustration>                illustration;

            public class Illustration : ApiTemplate
            {
                public string                        cmn_reward_id;
                public string                        PatternColor1;
                public string                        BackgroundColor1;
                public string                        PatternColor2;
                public string                        BackgroundColor2;
                /// <summary>
                /// unit_array holds ints and string_array holds strings, two separate arrays with
                /// no pairing stated between them.
                /// </summary>
                public int[]                         unit_array;
                public string[]                      string_array;
            }
        }

        public class Game_Settings_Table_Data : ApiResponseData
        {
            /// <summary>
            /// Every limit and cost here is a single ObscuredInt on one settings object, read
            /// directly with no key.
            /// </summary>
            public ObscuredInt                       gold_coin_max;
            public ObscuredInt                       honorgold_coin_max;
            public ObscuredInt                       honorsilver_coin_max;
            public ObscuredInt                       family_coin_max;
            public ObscuredInt                       equipfrag_coin_max;
            public ObscuredInt                       quartz_coin_max;
            public ObscuredInt                       friend_coin_max;
            public ObscuredInt                       item_amount_max;
            public ObscuredInt                       user_level_max;
            public ObscuredInt                       char_level_max;
            public ObscuredInt                       char_quality_max;
            public ObscuredInt                       char_rarity_max;
            public ObscuredInt                       equip_level_max;
            public ObscuredInt                       equip_quality_max;
            public ObscuredInt                       equip_rarity_max;
            public ObscuredInt                       vip_level_max;
            public ObscuredInt                       practice_level_max;
            public ObscuredInt                       guardian_level_max;
            public ObscuredInt                       role_level_max;
            public ObscuredInt                       ranking_max;
            public ObscuredInt                       tower_floor_max;
            public ObscuredInt                       cave_floor_max;
            public ObscuredInt                       corps_people_max;
            public ObscuredInt                       shop_refresh_cost;
            public ObscuredInt                       pk_times_max;
            public ObscuredInt                       pk_team_number;
            public ObscuredInt                       corps_level_create_init;
            public ObscuredInt                       corps_create_cost;
            public ObscuredInt                       corps_name_change_cost;
            public ObscuredInt                       corps_set_level_max;
            public ObscuredInt                       cave_restart_max;
            public ObscuredInt                       cave_stage_fight_max;
            public ObscuredInt                       cave_comestage_fight_max;
            public ObscuredInt                       cave_comestage_fight_time;
            public ObscuredInt                       cave_restart_cost;
            public ObscuredInt                       challenge_count;
            public ObscuredInt                       soul_weapon_lv_max;
            public ObscuredInt                       soul_weapon_coin_cost;
            public ObscuredInt                       soul_elc_coin_cost;
            public ObscuredInt                       soul_elc_lv_max;
            public ObscuredInt                       char_lv_btn;
            public ObscuredInt                       bonus_map_type_min;
            public ObscuredInt                       bonus_map_type_max;
        }

        public class User_Level_Data : ApiTemplate
        {
            public int                               exp;
            public int                               ap_max;
            public int                               ap_gift;
            /// <summary>
            /// features_list is an array of Features_List, so one level row can list several
            /// features in stored order.
            /// </summary>
            public Features_List[]                   features_list;
            public string                            reward_item_id;
            public float                             reward_icon_scale;
            public string                            reward_name;
            public string                            reward_description;
        }

        /// <summary>
        /// Declared at container level rather than inside User_Level_Data, so it is named
        /// Master_Data_Sometimes.Features_List; it derives from ApiResponseData.
        /// </summary>
        public class Features_List : ApiResponseData
        {
            public string                            icon;
            public float                             icon_scale;
            public string                            name;
            public string                            description;
        }

        /// <summary>
        /// text is a string, while type and act_lv are plain ints.
        /// </summary>
        public class UI_Activate_Data : ApiTemplate
        {
            public string                            text;
            public int                               type;
            public int                               act_lv;
        }
    }
}
