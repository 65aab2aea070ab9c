/*
 * Declares the monthly master tables as data only: story scripts, stories, areas, area and star
 * boxes, and enemy groups. Unlike the other tables, area_data is one Area_Data object rather than
 * a Dict< >. It holds both a stage-to-area String map and the Dict< > of Area entries. Entry types
 * stored in a Dict< > derive from ApiTemplate, while Area_Data and the enemy rows derive from
 * ApiResponseData.
 */
using System;
using ElneRo;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Master_Data_Month
    {
        public Dict< Story_Script_Data > story_script_data;
        public Dict< Story_Data > story_data;
        public Area_Data area_data;
        public Dict< Area_Box_Data > area_box_data;
        public Dict< Star_Box_Data > star_box_data;
        public Dict< Enemy_Group_Data > enemy_group_data;
        
        /////////////////// <class> /////////////////// 
        
        public class Story_Script_Data : ApiTemplate
        {
            /// <summary>
            /// Every script field is a plain Int32 or String, so none of the step data is obscured.
            /// </summary>
            public Int32 script_type;
            public String bgm;
            public String sound;
            public String story_bg_filename;
            public String text;
            public Int32 text_show_type;
            public String text_bg_filename;
            public Int32 char_enter_type;
            public Int32 char_start_moving;
            public Int32 char_end_moving;
            public String model_id_left;
            public String model_id_right;
            public String model_id_mid;
            public Int32 model_mid_mirroring;
            public Int32 speaker_type;
            public String speaker_name;
            public String particle_name;
            public Int32 mood_spine_type;
            public String touch_target;
            public Int32 touch_indicator_position;
            public Int32 transition;
            public String video_filename;
        }
        public class Story_Data : ApiTemplate
        {
            public Dict< Story > story;        /* key = story_type */
            
            /////////////////// <class> /////////////////// 
            
        
            public class Story : ApiTemplate
            {
                public String story_id;
                public String type_para_1;
                public String type_para_2;
                public Int32 priority;
                public String[] script;
                public String story_reward;
            }
        }
        public class Area_Data : ApiResponseData
        {
            public System.Collections.Generic.Dictionary<String, String> area_of_stage;    /* key = stage */
            public Dict< Area > area;                                                      /* key = area */
        }
        public class Area : ApiTemplate
        {
            public String name;
            public String area_img;
            /// <summary>
            /// area_box and stages are two-level String-keyed maps, so reading one value takes both
            /// text keys, for example area_box["1"]["0"]. The indexer throws KeyNotFoundException
            /// if either key is absent, so use TryGetValue where a key may be missing.
            /// </summary>
            public System.Collections.Generic.Dictionary<String, System.Collections.Generic.Dictionary<String, Int32>> area_box;    /* key1 = stars line, key2 = index */
            public String[] star_box;
            public System.Collections.Generic.Dictionary<String, String[]> conditions;                                               /* key = chapter */
            public System.Collections.Generic.Dictionary<String, System.Collections.Generic.Dictionary<String, Int32>> stages;      /* key1 = column line, key2 = difficulty */
            public Int32 group;
            public Int32 chapter;
        }
        public class Area_Box_Data : ApiTemplate
        {
            public String drop_id;
            public String conditions;
        }
        public class Star_Box_Data : ApiTemplate
        {
            public String area_id;
            public Int32 sequence;
            public String drop_id;
            public Int32 star_cost;
        }
        public class Enemy_Group_Data : ApiTemplate
        {
            /// <summary>
            /// enemy_list is a plain array of rows, while battle_value is a single obscured int for
            /// the whole group.
            /// </summary>
            public Enemy_List[] enemy_list;
            public ObscuredInt battle_value;
            
            /////////////////// <class> /////////////////// 
            
        
            public class Enemy_List : ApiResponseData
            {
                public ObscuredString id;
                public ObscuredInt lv;
                public ObscuredInt position;
                public ObscuredInt skill_lv;
                public ObscuredInt type;
                /// <summary>
                /// The keys are ObscuredString rather than String, so lookups rely on
                /// ObscuredString's own equality and hashing. A plain string used as a key converts
                /// implicitly.
                /// </summary>
                public System.Collections.Generic.Dictionary<ObscuredString, ObscuredFloat> adjustment;
            }
        }
    }
}
