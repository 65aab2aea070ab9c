/*
 * Gathers many game tables as public fields of one Master_Data_Seldom object. Most are Dict<T>
 * fields whose row class is nested below; a few are plain string-keyed Dictionary maps. Every
 * nested row class derives from ApiTemplate except Vip_Pack, an array element type that derives
 * from ApiResponseData. There are no methods or initialisers, so each field keeps its default
 * until outside code assigns it, and all lookups happen in that outside code. The numeric fields
 * of the character, skill, equipment and guardian tables use the CodeStage ObscuredTypes wrappers.
 * Shop, VIP, cave, explore and display tables keep plain int, float and string fields.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;
namespace APIClass
{
    /// <summary>
    /// The row classes are nested in this container, so code outside must name them in qualified
    /// form, such as Master_Data_Seldom.Equip_Data.
    /// </summary>
    public class Master_Data_Seldom
    {
        /// <summary>
        /// Each Dict&lt;T&gt; field holds rows of the row class T declared below; how rows are
        /// keyed and found is up to the Dict type itself.
        /// </summary>
        public Dict<Formula_Table_Data>              formula_table_data             ;
        /// <summary>
        /// Pk_Reward_Data rows carry their own Dict of Rank_Data bands, so reading a band takes two
        /// lookups: first the reward row, then the band inside it.
        /// </summary>
        public Dict<Pk_Reward_Data>                  pk_reward_data                 ;
        public Dict<Char_Voice_Info_Data>            char_voice_info_data           ;
        public Dict<Intimacy_Lv_Data>                intimacy_lv_data               ;
        public Dict<Quality_Disp_Data>               quality_disp_data              ;
        public Dict<Map_Reward_Data>                 map_reward_data                ;
        public Dict<Vip_Pack_Data>                   vip_pack_data                  ;
        public Dict<Vip_Info_Data>                   vip_info_data                  ;
        public Dict<Vip_Data>                        vip_data                       ;
        public Dict<Char_Rarity_Data>                char_rarity_data               ;
        public Dict<Char_Quality_Data>               char_quality_data              ;
        public Dict<Char_Level_Data>                 char_level_data                ;
        public Dict<Status_Data>                     status_data                    ;
        public Dict<Skill_Level_Data>                skill_level_data               ;
        public Dict<Equip_Rarity_Data>               equip_rarity_data              ;
        public Dict<Equip_Quality_Data>              equip_quality_data             ;
        public Dict<Equip_Level_Data>                equip_level_data               ;
        public Dict<Equip_Data>                      equip_data                     ;
        public Dict<Guardian_Lv_Data>                guardian_lv_data               ;
        public Dict<Soul_Weapon_Data>                soul_weapon_data               ;
        /// <summary>
        /// soul_weapon_number_data and soul_number_data share the Soul_Number_Data shape (user_lv,
        /// paid_quartz) but are separate tables; filling one leaves the other unset.
        /// </summary>
        public Dict<Soul_Number_Data>                soul_weapon_number_data        ;
        public Dict<Soul_Number_Data>                soul_number_data               ;
        public Dict<Attributes_Data>                 attributes_data                ;
        public Dict<Power_Table_Data>                power_table_data               ;
        public Dict<Skill_Power_Table_Data>          skill_power_table_data         ;
        public Dict<Cave_Data>                       cave_data                      ;
        public Dict<Cave_Buff_Data>                  cave_buff_data                 ;
        /// <summary>
        /// Unlike the Dict fields, shop_discount_data, energy_charge_data and
        /// explore_timereward_data are plain Dictionary maps with string keys. Discounts map to
        /// strings and the other two map to ints. The indexer throws KeyNotFoundException on a
        /// missing key, so callers that cannot be sure of a key should use TryGetValue.
        /// </summary>
        public Dictionary<string, string>            shop_discount_data             ;
        public Dict<Money_Charge_Data>               money_charge_data              ;
        public Dictionary<string, int>               energy_charge_data             ;
        /// <summary>
        /// Explore rows nest their difficulty tiers inside them; level costs and time rewards are
        /// kept in the two separate tables beside this one.
        /// </summary>
        public Dict<Explore_Data>                    explore_data                   ;      
        public Dict<Explore_Level_Data>              explore_level_data             ;      
        public Dictionary<string, int>               explore_timereward_data        ;      
        public Dict<Practice_Star_Data>              practice_star_data             ;

        // Unique Classes
        // =====================================================================
        // =====================================================================
        public class Formula_Table_Data : ApiTemplate
        {
            public float                             formula_value;
        }

        public class Pk_Reward_Data : ApiTemplate
        {
            public Dict<Rank_Data>                   rank_data;

            /// <summary>
            /// One band of a PK reward: a string reward_id with int rank_max and rank_min bounds.
            /// The class enforces no order between the two bounds.
            /// </summary>
            public class Rank_Data : ApiTemplate
            {
                public string                        reward_id;
                public int                           rank_max;
                public int                           rank_min; 
            }
        }


        public class Char_Voice_Info_Data : ApiTemplate
        {
            public Dict<Voice_Data>                  voice_data;

            /// <summary>
            /// Each voice entry holds three string fields, text_id, target_word_field and
            /// target_voice_field, and nothing more.
            /// </summary>
            public class Voice_Data : ApiTemplate
            {
                public string                        text_id;
                public string                        target_word_field;
                public string                        target_voice_field;
            }
        }

        /// <summary>
        /// exp and grade are ints, with grade_name as the display string for the grade.
        /// </summary>
        public class Intimacy_Lv_Data : ApiTemplate
        {
            public int                               exp;
            public int                               grade;
            public string                            grade_name;
        }

        /// <summary>
        /// color is kept as a string, so any conversion to a colour value happens wherever it is
        /// read; equip_frame and quality_star are ints.
        /// </summary>
        public class Quality_Disp_Data : ApiTemplate
        {
            public string                            quality_tag;
            public string                            color;
            public int                               equip_frame;
            public int                               quality_star;
        }

        /// <summary>
        /// All ids, words and button keys in this row are strings, including previous_area;
        /// reward_star, reward_level and reward_quality are ints.
        /// </summary>
        public class Map_Reward_Data : ApiTemplate
        {
            public string                            area_id;
            public string                            model_id;
            public string                            lobby_word;
            public string                            title_word;
            public string                            content_word;
            public int                               reward_star;
            public int                               reward_level;
            public int                               reward_quality;
            public string                            reward_btn;
            public string                            previous_area;
        }

        /// <summary>
        /// vip_pack is an array rather than a Dict, so its items keep the order they were stored in
        /// and are reached by index. v_func_id is a second, independent string array, and o_price
        /// sits beside price as a separate int.
        /// </summary>
        public class Vip_Pack_Data : ApiTemplate
        {
            public int                               o_price;
            public int                               price;
            public Vip_Pack[]                        vip_pack;
            public string[]                          v_func_id;

            /// <summary>
            /// This array element derives from ApiResponseData rather than ApiTemplate. Each item
            /// is an int type code, a string id and an int quantity.
            /// </summary>
            public class Vip_Pack : ApiResponseData
            {
                public int                           type;
                public string                        id; 
                public int                           quantity; 
            }
        }

        public class Vip_Info_Data : ApiTemplate
        {
            public string                            id;
            public string                            text;
            public string                            param_id;
        }

        /// <summary>
        /// One row of VIP values. Counts, cooldowns and bonuses are ints, while the unlocks
        /// stage_sweep_10, elite_sweep_3, arena_skip_battle and char_lv_btn are bools and read
        /// false when unset.
        /// </summary>
        public class Vip_Data : ApiTemplate
        {
            public string                            promote_text;
            public int                               next_exp;
            public int                               vip_package_count;
            public int                               ap_buy_count;
            public int                               gold_buy_count;
            public int                               shop_refresh_count;
            public int                               friend_count;
            public int                               sp_cd_time;
            public int                               sp_buy_count;
            public int                               sp_max;
            public bool                              stage_sweep_10;
            public int                               elite_refresh_count;
            public bool                              elite_sweep_3;
            public int                               gold_stage_count;
            public int                               arena_point_guaranteed;
            public int                               arena_cd_time;
            public int                               arena_challenge_count;
            public bool                              arena_skip_battle;
            public int                               tower_point_bonus;
            public int                               mine_bonus;
            public int                               cave_count;
            public bool                              char_lv_btn;
        }

        /// <summary>
        /// ObscuredInt and ObscuredFloat hold their values in encoded form and convert implicitly
        /// to and from int and float. Arithmetic on these fields therefore reads like plain
        /// numbers, with each read decoding the value.
        /// </summary>
        public class Char_Rarity_Data : ApiTemplate
        {
            public ObscuredInt                       frag_cost;
            public ObscuredInt                       gold_cost;
            public ObscuredInt                       quality_limit;
            public ObscuredFloat                     hp_grow;
            public ObscuredFloat                     p_atk_grow;
            public ObscuredFloat                     p_def_grow;
            public ObscuredFloat                     m_atk_grow;
            public ObscuredFloat                     m_def_grow;
        }

        /// <summary>
        /// material maps a string key to an int count and is a plain Dictionary, sitting beside the
        /// obscured costs, level limit and growth values.
        /// </summary>
        public class Char_Quality_Data : ApiTemplate
        {
            public ObscuredInt                       gold_cost;
            public ObscuredInt                       breath_cost;
            public Dictionary<string, int>           material;
            public ObscuredInt                       lv_limit;
            public ObscuredFloat                     hp_grow;
            public ObscuredFloat                     p_atk_grow;
            public ObscuredFloat                     p_def_grow;
            public ObscuredFloat                     m_atk_grow;
            public ObscuredFloat                     m_def_grow;
        }

        /// <summary>
        /// Four talent values are stored as separate numbered fields, so any code reading them
        /// picks a field by name; another slot would need another field.
        /// </summary>
        public class Char_Level_Data : ApiTemplate
        {
            public ObscuredInt                       talent_11;
            public ObscuredInt                       talent_12;
            public ObscuredInt                       talent_13;
            public ObscuredInt                       talent_14;
        }

        /// <summary>
        /// Display data for one status: the name, effect, icon, tip, change and gradient colours
        /// are strings, while status_type and status_count are ints.
        /// </summary>
        public class Status_Data : ApiTemplate
        {
            public string                            status_name;
            public int                               status_type;
            public string                            status_effect;
            public string                            status_icon;
            public string                            buff_tip; 
            public string                            status_change; 
            public string                            status_effect_ere;
            public int                               status_count;
            public string                            gradient_top;
            public string                            gradient_bot;
        }

        /// <summary>
        /// There is one gold cost per skill slot, from gold_cost_sk0 to gold_cost_sk4, so the five
        /// slots are reached by field name, not by index.
        /// </summary>
        public class Skill_Level_Data : ApiTemplate
        {
            public ObscuredInt                       gold_cost_sk0;
            public ObscuredInt                       gold_cost_sk1;
            public ObscuredInt                       gold_cost_sk2;
            public ObscuredInt                       gold_cost_sk3;
            public ObscuredInt                       gold_cost_sk4;
        }

        /// <summary>
        /// Costs are ObscuredInt, and the three coefficients and eight growth values are
        /// ObscuredFloat. The same eight growth fields, flat and rate forms for attack, defence and
        /// hp, recur in Equip_Quality_Data and Equip_Data.
        /// </summary>
        public class Equip_Rarity_Data : ApiTemplate
        {
            public ObscuredInt                       stone_cost;
            public ObscuredInt                       w_material_cost;
            public ObscuredInt                       ts_material_cost;
            public ObscuredInt                       quartz_cost;
            public ObscuredFloat                     cmn_coef;
            public ObscuredFloat                     token_coef;
            public ObscuredFloat                     seal_coef;
            public ObscuredFloat                     p_atk_grow;
            public ObscuredFloat                     m_atk_grow;
            public ObscuredFloat                     hp_grow;
            public ObscuredFloat                     p_def_grow;
            public ObscuredFloat                     m_def_grow;
            public ObscuredFloat                     p_atk_rate_grow;
            public ObscuredFloat                     m_atk_rate_grow;
            public ObscuredFloat                     hp_rate_grow;
        }

        /// <summary>
        /// materials is a plain string-to-int Dictionary, shaped like Char_Quality_Data.material
        /// but stored under a plural name.
        /// </summary>
        public class Equip_Quality_Data : ApiTemplate
        {
            public ObscuredInt                       max_lv;
            public ObscuredInt                       gold_consumpt         ;
            public ObscuredInt                       honor_gold            ;
            public ObscuredInt                       honor_silver          ;
            public Dictionary<string, int>           materials             ;
            public ObscuredFloat                     p_atk_grow            ;
            public ObscuredFloat                     m_atk_grow            ;
            public ObscuredFloat                     hp_grow               ;
            public ObscuredFloat                     p_def_grow            ;
            public ObscuredFloat                     m_def_grow            ;
            public ObscuredFloat                     p_atk_rate_grow       ;
            public ObscuredFloat                     m_atk_rate_grow       ;
            public ObscuredFloat                     hp_rate_grow          ;
        }

        /// <summary>
        /// Each row holds three ObscuredInt values: a gold cost, medal_exp and seal_exp.
        /// </summary>
        public class Equip_Level_Data : ApiTemplate
        {
            public ObscuredInt                       gold_cost;
            public ObscuredInt                       medal_exp;
            public ObscuredInt                       seal_exp;
        }

        /// <summary>
        /// Even name, icon_resource and rarity_material are ObscuredString here, so they convert
        /// implicitly to string when read. equip_type and value_type are ObscuredInt codes, and
        /// default_value is an ObscuredFloat.
        /// </summary>
        public class Equip_Data : ApiTemplate
        {
            public ObscuredString                    name;
            public ObscuredString                    icon_resource;
            public ObscuredInt                       equip_type;
            public ObscuredInt                       value_type;
            public ObscuredFloat                     default_value;
            public ObscuredString                    rarity_material;
            public ObscuredFloat                     p_atk_grow            ;
            public ObscuredFloat                     m_atk_grow            ;
            public ObscuredFloat                     hp_grow               ;
            public ObscuredFloat                     p_def_grow            ;
            public ObscuredFloat                     m_def_grow            ;
            public ObscuredFloat                     p_atk_rate_grow       ;
            public ObscuredFloat                     m_atk_rate_grow       ;
            public ObscuredFloat                     hp_rate_grow          ;
        }

        /// <summary>
        /// The gold cost, three material counts and flat stats (hp, p_atk, m_atk, p_def, m_def) are
        /// ObscuredInt. Every rate, penetration and the combined pm_atk and pm_def values are
        /// ObscuredFloat.
        /// </summary>
        public class Guardian_Lv_Data : ApiTemplate
        {
            public ObscuredInt                          cost_gold                 ;
            public ObscuredInt                          material_1                ;
            public ObscuredInt                          material_2                ;
            public ObscuredInt                          material_3                ;
            public ObscuredInt                          hp                        ;
            public ObscuredInt                          p_atk                     ;
            public ObscuredInt                          m_atk                     ;
            public ObscuredInt                          p_def                     ;
            public ObscuredInt                          m_def                     ;
            public ObscuredFloat                        crit_rate                 ;
            public ObscuredFloat                        crit_resist_rate          ;
            public ObscuredFloat                        hit_rate                  ;
            public ObscuredFloat                        dodge_rate                ;
            public ObscuredFloat                        heal_rate                 ;
            public ObscuredFloat                        healed_rate               ;
            public ObscuredFloat                        p_dmg_reduction_rate      ;
            public ObscuredFloat                        m_dmg_reduction_rate      ;
            public ObscuredFloat                        all_dmg_reduction_rate    ;
            public ObscuredFloat                        crit_dmg_rate             ;
            public ObscuredFloat                        crit_dmg_reduction_rate   ;
            public ObscuredFloat                        shield_rate               ;
            public ObscuredFloat                        penetration               ;
            public ObscuredFloat                        cd_reduction_rate         ;
            public ObscuredFloat                        energy_regen_rate         ;
            public ObscuredFloat                        reflect_dmg_reduction_rate;
            public ObscuredFloat                        hp_rate                   ;
            public ObscuredFloat                        max_hp_regen_rate         ;
            public ObscuredFloat                        p_atk_rate                ;
            public ObscuredFloat                        m_atk_rate                ;
            public ObscuredFloat                        p_def_rate                ;
            public ObscuredFloat                        m_def_rate                ;
            public ObscuredFloat                        pm_atk_rate               ;
            public ObscuredFloat                        pm_def_rate               ;
            public ObscuredFloat                        pm_atk                    ;
            public ObscuredFloat                        pm_def                    ;
            public ObscuredFloat                        all_dmg_rate              ;
            public ObscuredFloat                        p_dmg_rate                ;
            public ObscuredFloat                        m_dmg_rate                ;
        }

        /// <summary>
        /// value_type is a single int per row, while value_addition maps string keys to float
        /// amounts, so one row can carry several additions.
        /// </summary>
        public class Soul_Weapon_Data : ApiTemplate
        {
            public int                               value_type;
            public Dictionary<string, float>         value_addition;
        }

        /// <summary>
        /// Two int values per row, user_lv and paid_quartz; this shape is shared by two tables in
        /// the container.
        /// </summary>
        public class Soul_Number_Data : ApiTemplate
        {
            public int                               user_lv;
            public int                               paid_quartz;
        }

        /// <summary>
        /// target_attribute and bonus_value are both plain ints.
        /// </summary>
        public class Attributes_Data : ApiTemplate
        {
            public int                               target_attribute;
            public int                               bonus_value;
        }

        /// <summary>
        /// Pairs an int power with an int skill_power in each row.
        /// </summary>
        public class Skill_Power_Table_Data : ApiTemplate
        {
            public int                               power;
            public int                               skill_power;
        }

        /// <summary>
        /// Each cave row links a stage, a reward and a special reward by string id. It also holds
        /// int role and condition codes with their values, plus text descriptions for each.
        /// </summary>
        public class Cave_Data : ApiTemplate
        {
            public string                            stage_id;
            public string                            reward_id;
            public string                            special_reward_id;
            public int                               role_type;
            public int                               role_value1; 
            public int                               role_value2; 
            public int                               condition_type;
            public int                               condition_value;
            public string                            role_info;
            public string                            condition_info; 
        }

        /// <summary>
        /// Display strings only: buff name, info text and status icon.
        /// </summary>
        public class Cave_Buff_Data : ApiTemplate
        {
            public string                            buff_name;
            public string                            buff_info;
            public string                            status_icon;
        }
        /// <summary>
        /// cost_dia and money are plain ints, not obscured like the character and equipment tables.
        /// </summary>
        public class Money_Charge_Data : ApiTemplate
        {
            public int                               cost_dia;
            public int                               money;
        }

        /// <summary>
        /// difficulty_type nests the tiers in a Dict. Both the row and each tier have their own
        /// place_img, so a tier can carry its own image beside the row's.
        /// </summary>
        public class Explore_Data : ApiTemplate
        {
            public string                            name                ;
            public string                            blessing_name       ;
            public string                            blessing_img        ;
            public int                               act_lv              ;
            public int                               act_quartz_cost     ;
            public string                            place_img           ;
            public Dict<Difficulty_Type>             difficulty_type     ;

            public class Difficulty_Type : ApiTemplate
            {
                public int                           power_limit         ;
                public string                        place_img           ;
                public string                        reward_id           ;
            }
        }

        /// <summary>
        /// item_cost, quartz_cost and addition_value are plain ints per level row.
        /// </summary>
        public class Explore_Level_Data : ApiTemplate
        {
            public int                               item_cost   ;
            public int                               quartz_cost ;
            public int                               addition_value;
        }

        /// <summary>
        /// Here value_addition is a single float, unlike Soul_Weapon_Data, where the same name is a
        /// string-to-float map.
        /// </summary>
        public class Practice_Star_Data : ApiTemplate
        {
            public int                               practice_stars;
            public int                               value_type;
            public float                             value_addition;
        }

        /// <summary>
        /// This class is declared after the field that uses it, which C# allows since member order
        /// does not matter; power is a float, while value_power is an int.
        /// </summary>
        public class Power_Table_Data : ApiTemplate
        {
            public int                               value_type;
            public int                               value_power;
            public float                             power;
        }
    }
}
