/*
 * Declares the character master tables as data only: the outer class has one Dict< > field per
 * table, each nested class gives the shape of one entry, and there are no methods. Stats, ids and
 * file names are mostly CodeStage Anti-Cheat obscured types, which keep the value encoded in
 * memory and convert implicitly to and from int, float and string. Text, voice lines and picture
 * layout values are plain String and Single. Every type stored in a Dict< > derives from
 * ApiTemplate, and several entries nest further Dict< > or Dictionary tables whose keys are named
 * in the trailing comments.
 */
using System;
using ElneRo;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Master_Data_Char
    {
        /// <summary>
        /// No field has an initializer, so each table keeps its default value until it is assigned
        /// from outside this class.
        /// </summary>
        public Dict< Character_Data > character_data;
        public Dict< Char_Intimacy_Data > char_intimacy_data;
        public Dict< Char_Info_Data > char_info_data;
        public Dict< Char_Skill_Data > char_skill_data;
        public Dict< Char_Equip_Data > char_equip_data;
        public Dict< Skill_Data > skill_data;
        public Dict< Effect_Data > effect_data;
        public Dict< Fate_Data > fate_data;
        public Dict< Char_Fate_Data > char_fate_data;
        public Dict< Role_Ambiguous_Value_Data > role_ambiguous_value_data;
        public Dict< Practice_Data > practice_data;
        public Dict< Soul_Elc_Data > soul_elc_data;
        public Dict< Soul_Star_Data > soul_star_data;
        public Dict< Soul_Quench_Data > soul_quench_data;
        
        /////////////////// <class> /////////////////// 
        
        public class Character_Data : ApiTemplate
        {
            public ObscuredString name;
            public ObscuredInt career;
            public ObscuredInt range;
            public ObscuredString frag;
            public ObscuredInt talent;
            public ObscuredInt rarity;
            public ObscuredInt frag_replace;
            /// <summary>
            /// The nine base stats from hp to dodge_rate each have a matching _grow field below.
            /// The first five (hp, p_atk, p_def, m_atk, m_def) also have a _grow_star field.
            /// </summary>
            public ObscuredFloat hp;
            public ObscuredFloat p_atk;
            public ObscuredFloat p_def;
            public ObscuredFloat m_atk;
            public ObscuredFloat m_def;
            public ObscuredFloat crit_rate;
            public ObscuredFloat crit_resist_rate;
            public ObscuredFloat hit_rate;
            public ObscuredFloat dodge_rate;
            /// <summary>
            /// motto and intro are plain String, while name and model_id are ObscuredString, so
            /// only the latter two are kept encoded in memory.
            /// </summary>
            public String motto;
            public String intro;
            public ObscuredFloat hp_grow;
            public ObscuredFloat p_atk_grow;
            public ObscuredFloat p_def_grow;
            public ObscuredFloat m_atk_grow;
            public ObscuredFloat m_def_grow;
            /// <summary>
            /// call_frag is an ObscuredFloat, frag is an ObscuredString and frag_replace is an
            /// ObscuredInt, so each of the three frag fields converts to a different plain type
            /// when read.
            /// </summary>
            public ObscuredFloat call_frag;
            public ObscuredFloat crit_rate_grow;
            public ObscuredFloat crit_resist_rate_grow;
            public ObscuredFloat hit_rate_grow;
            public ObscuredFloat dodge_rate_grow;
            public ObscuredFloat hp_grow_star;
            public ObscuredFloat p_atk_grow_star;
            public ObscuredFloat p_def_grow_star;
            public ObscuredFloat m_atk_grow_star;
            public ObscuredFloat m_def_grow_star;
            public ObscuredInt attribute_type;
            public String battle_voice_1;
            public String battle_voice_2;
            public String battle_voice_3;
            public ObscuredString model_id;
            public String battle_voice_4;
            public ObscuredFloat class_rate;
            /// <summary>
            /// The picture_ and collect_ layout values are plain Single (float) rather than
            /// obscured like the stat fields, so they sit in memory as ordinary floats.
            /// </summary>
            public Single picture_big_x;
            public Single picture_big_y;
            public Single picture_small_x;
            public Single picture_small_y;
            public Single picture_big_scale_xy;
            public Single picture_small_scale_xy;
            public Single picture_rotation;
            public ObscuredInt char_open;
            public ObscuredFloat adjustment_rate;
            public Single collect_x;
            public Single collect_y;
            public Single collect_size_x;
            public Single collect_size_y;
            public Single collect_rotaion;
        }
        /// <summary>
        /// Text and voice fields come in numbered pairs, with each text field right before its
        /// voice field. gift 1 to 3, motto 1 to 2 and battle 1 to 3 are single strings, while
        /// quality 1 to 4 are string arrays.
        /// </summary>
        public class Char_Intimacy_Data : ApiTemplate
        {
            public String[] material_list;
            public String gift_word_1;
            public String gift_voice_1;
            public String gift_word_2;
            public String gift_voice_2;
            public String gift_word_3;
            public String gift_voice_3;
            public String[] quality_1;
            public String[] quality_voice_1;
            public String[] quality_2;
            public String[] quality_voice_2;
            public String[] quality_3;
            public String[] quality_voice_3;
            public String[] quality_4;
            public String[] quality_voice_4;
            public String motto_word_1;
            public String motto_voice_1;
            public String motto_word_2;
            public String motto_voice_2;
            public String battle_word_1;
            public String battle_voice_1;
            public String battle_word_2;
            public String battle_voice_2;
            public String battle_word_3;
            public String battle_voice_3;
        }
        /// <summary>
        /// Every field is plain String, including height, weight and age, so numeric-looking values
        /// arrive as text and must be parsed before any arithmetic.
        /// </summary>
        public class Char_Info_Data : ApiTemplate
        {
            public String height;
            public String weight;
            public String bwh;
            public String age;
            public String disposition;
            public String position;
            public String cv;
            public String info_1;
            public String info_2;
            public String[] whisper;
        }
        public class Char_Skill_Data : ApiTemplate
        {
            public Dict< Skill_List > skill_list;        /* key = skill_slot */
            
            /////////////////// <class> /////////////////// 
            
        
            public class Skill_List : ApiTemplate
            {
                /// <summary>
                /// skill_id, action and event_name are single values for the whole slot, while the
                /// four Dict&lt; &gt; tables below hold one entry per skill_index.
                /// </summary>
                public ObscuredString skill_id;
                public ObscuredString action;
                public ObscuredString[] event_name;
                public Dict< Bone_Name > bone_name;                                   /* key = skill_index */
                public Dict< Spine_Name > spine_name;                                 /* key = skill_index */
                public Dict< Attack_Particle > attack_particle;                       /* key = skill_index */
                public Dict< Attack_Sound > attack_sound;                             /* key = skill_index */
                /// <summary>
                /// hit_particle and hit_sound are one value per slot, unlike attack_particle and
                /// attack_sound, which vary by skill_index.
                /// </summary>
                public ObscuredString hit_particle;
                public ObscuredString hit_sound;
            }
            /// <summary>
            /// Spine_Name and Attack_Particle both carry a projectile_type, while Bone_Name and
            /// Attack_Sound hold only a file name.
            /// </summary>
            public class Spine_Name : ApiTemplate
            {
                public ObscuredString filename;
                public ObscuredFloat speed;
                public ObscuredInt projectile_type;
            }
            public class Bone_Name : ApiTemplate
            {
                public ObscuredString filename;
            }
            public class Attack_Particle : ApiTemplate
            {
                public ObscuredString filename;
                public ObscuredInt projectile_type;
                /// <summary>
                /// hit and sequence are separate float arrays, and nothing here ties their lengths
                /// together, so check each one before indexing.
                /// </summary>
                public ObscuredFloat[] hit;
                public ObscuredFloat[] sequence;
            }
            public class Attack_Sound : ApiTemplate
            {
                public ObscuredString filename;
            }
        }
        /// <summary>
        /// The twelve fields form six pairs: each slot (weapon, clothes, artifact_a, artifact_b,
        /// medal, seal) is followed by its _awake variant.
        /// </summary>
        public class Char_Equip_Data : ApiTemplate
        {
            public ObscuredString weapon;
            public ObscuredString weapon_awake;
            public ObscuredString clothes;
            public ObscuredString clothes_awake;
            public ObscuredString artifact_a;
            public ObscuredString artifact_a_awake;
            public ObscuredString artifact_b;
            public ObscuredString artifact_b_awake;
            public ObscuredString medal;
            public ObscuredString medal_awake;
            public ObscuredString seal;
            public ObscuredString seal_awake;
        }
        public class Skill_Data : ApiTemplate
        {
            public ObscuredString skill_id;
            public ObscuredString name;
            public ObscuredInt skill_type;
            public ObscuredString skill_icon;
            public ObscuredString description_1;
            public ObscuredString description_2;
            public ObscuredInt run_index;
            /// <summary>
            /// Four groups follow the same pattern of condition, status ids, values and effect ids:
            /// skill_, effect_, passive_ and add_passive_. skill_value is a single int, whereas the
            /// other three groups hold value arrays.
            /// </summary>
            public ObscuredInt skill_condition;
            public ObscuredString[] skill_status_id;
            public ObscuredInt skill_value;
            public ObscuredString[] skill_effect_id;
            public ObscuredInt effect_condition;
            public ObscuredString[] effect_status_id;
            public ObscuredInt[] effect_value;
            public ObscuredString[] effect_id;
            public ObscuredInt effect_timing;
            public ObscuredInt passive_condition;
            public ObscuredString[] passive_status_id;
            public ObscuredInt[] passive_value;
            public ObscuredString[] passive_effect_id;
            public ObscuredString target_type_text;
            public ObscuredString target_count_text;
            public ObscuredInt add_passive_condition;
            public ObscuredString[] add_passive_status_id;
            public ObscuredInt[] add_passive_value;
            public ObscuredString[] add_passive_effect_id;
            /// <summary>
            /// The skill_desc_ arrays are plain Int32[] rather than obscured, and they come as type
            /// and effectid pairs for descriptions 1 and 2.
            /// </summary>
            public Int32[] skill_desc_type_1;
            public Int32[] skill_desc_effectid_1;
            public Int32[] skill_desc_type_2;
            public Int32[] skill_desc_effectid_2;
        }
        public class Effect_Data : ApiTemplate
        {
            public ObscuredString effect_resource;
            public ObscuredInt skill_type;
            public ObscuredInt skill_atttribute_type;
            public ObscuredInt target_faction;
            public ObscuredInt target_type;
            public ObscuredInt target_value_type;
            public ObscuredInt value_sorting;
            public ObscuredInt target_count;
            public ObscuredInt skill_cd;
            public ObscuredInt cost_type;
            public ObscuredFloat skill_cost;
            /// <summary>
            /// parameter_a to parameter_e sit together, but parameter_f and parameter_g come after
            /// the status arrays, so the seven parameters are not contiguous in declaration order.
            /// </summary>
            public ObscuredFloat parameter_a;
            public ObscuredFloat parameter_b;
            public ObscuredFloat parameter_c;
            public ObscuredFloat parameter_d;
            public ObscuredFloat parameter_e;
            public ObscuredInt strike_count;
            public ObscuredInt repel_distance;
            public ObscuredString[] status;
            public ObscuredString[] status_target;
            public ObscuredFloat parameter_f;
            public ObscuredFloat parameter_g;
            public ObscuredInt move_type;
            public ObscuredInt value_type;
        }
        public class Fate_Data : ApiTemplate
        {
            /// <summary>
            /// Every fate field is a plain type. prop_value is a float declared beside the int
            /// property.
            /// </summary>
            public Int32 type;
            public String name;
            public String description;
            public Int32 property;
            public Single prop_value;
            public String[] para_list;
        }
        public class Char_Fate_Data : ApiTemplate
        {
            public String name;
            public String[] fates;
        }
        public class Role_Ambiguous_Value_Data : ApiTemplate
        {
            /// <summary>
            /// Each scheme maps to a jagged array whose rows are separate Single[] arrays, so row
            /// lengths can differ. Reading degree[s][2][0] needs degree[s].Length of at least 3 and
            /// degree[s][2].Length of at least 1.
            /// </summary>
            public System.Collections.Generic.Dictionary<String, Single[][]> degree;    /* key = scheme */
        }
        public class Practice_Data : ApiTemplate
        {
            public Dict< Value_Type > value_type;        /* key = practice type */
            
            /////////////////// <class> /////////////////// 
            
        
            public class Value_Type : ApiTemplate
            {
                /// <summary>
                /// Both values are plain types rather than obscured, unlike most of the character
                /// stats.
                /// </summary>
                public Single lv_value_addition;
                public Int32 lingling_consumption;
            }
        }
        public class Soul_Elc_Data : ApiTemplate
        {
            public Dict< Soul_Data > soul_data;        /* key = grid */
        }
        public class Soul_Data : ApiTemplate
        {
            public Int32 value_type;
            public Single value_addition;
        }
        public class Soul_Star_Data : ApiTemplate
        {
            /// <summary>
            /// Keys are String, so a star count is looked up as text, for example star_value["3"],
            /// and not by an int.
            /// </summary>
            public System.Collections.Generic.Dictionary<String, Single[]> star_value;    /* key = star */
        }
        public class Soul_Quench_Data : ApiTemplate
        {
            public Dict< Data_List > data_list;        /* key = soul type */
        }
        public class Data_List : ApiTemplate
        {
            public String[] eng_quench;
            public Int32 value_type;
            /// <summary>
            /// value_addition and star_value_addition are String-keyed float maps, each with its
            /// own int type field beside it. A number key such as 2 must be passed as "2".
            /// </summary>
            public System.Collections.Generic.Dictionary<String, Single> value_addition;    /* key = number */
            public Int32 star_value_type;
            public System.Collections.Generic.Dictionary<String, Single> star_value_addition;    /* key = number */
        }
    }
}
