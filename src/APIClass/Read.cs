/*
 * Declares plain field-only classes that API replies for cave, dungeon, event and collection calls
 * are read into. Each call gets one outer class, with nested classes for the entries it repeats.
 * Callers fetch a filled instance and walk its arrays or Dict<T> members. The mission screens, for
 * example, turn each reward entry's reward_id, reward_type, quantity and reward_lv into an
 * ItemInfo. None of these classes has any logic, so changing a field's name or type changes the
 * shape that every reader of that class sees.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

namespace APIClass
{
    using System.Collections.Generic;
    using CodeStage.AntiCheat.ObscuredTypes;
    using ElneRo;
    using static ElneRo.ApiGenerator;

    #pragma warning disable 414
    /// <summary>
    /// Like every array and collection field in this file, collect_reward_receive has no
    /// initializer, so it stays null until something assigns it; readers should expect null as well
    /// as empty.
    /// </summary>
    public class System_Collect_Info
    {
        public string[] collect_reward_receive;
    }
    public class Ab_Version
    {
        public int ab_version;
    }
    /// <summary>
    /// buff_list uses the standard Dictionary&lt;string, int&gt;, while enemy_list uses the
    /// project's Dict&lt;T&gt;, so code written to walk one cannot be reused unchanged for the
    /// other.
    /// </summary>
    public class Cave_Current
    {
        public int today_floor;
        public int today_last_fight_count;
        public int today_last_reset_count;
        public bool is_can_buy_reset_count;
        public int today_vip_buy_reset_count;
        public int max_floor;
        public Dictionary<string, int> buff_list;
        public Dict<Enemy_List> enemy_list;
        /// <summary>
        /// Entry types stored in a Dict&lt;T&gt; in this file derive from ApiTemplate, while entry
        /// types held in arrays derive from ApiResponseData; a new nested type should follow
        /// whichever kind of container holds it.
        /// </summary>
        public class Enemy_List : ApiTemplate
        {
            public int last_fight_count;
            public int expired_at;
        }
    }
    public class Cave_Fight_End
    {
        public Dictionary<string, int> get_buff_list;
    }
    /// <summary>
    /// Ordinary and special loot arrive as two separate arrays that share one element type.
    /// </summary>
    public class Cave_Fight_Start
    {
        public Reward_Data[] cave_loot;
        public Reward_Data[] cave_special_loot;
        public class Reward_Data : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    /// <summary>
    /// This class has the same shape as Cave_Fight_Start, but its nested Reward_Data is a distinct
    /// type, so one class's entries cannot be passed where the other's are expected without copying
    /// field by field.
    /// </summary>
    public class Cave_Special_Fight_Start
    {
        public Reward_Data[] cave_loot;
        public Reward_Data[] cave_special_loot;
        public class Reward_Data : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    /// <summary>
    /// Rewards are nested twice here: each keyed Receive_Data entry holds its own reward array, so
    /// gathering every reward means visiting each entry and then each element of its array.
    /// </summary>
    public class Cave_Sweep
    {
        public Dict<Receive_Data> receive_list;
        public class Receive_Data : ApiTemplate
        {
            public Reward_Data[] reward_list;
        }
        public class Reward_Data : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    public class Dungeon_Fight_Start
    {
        public Reward_Data[] dungeon_loot;
        public class Reward_Data : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    /// <summary>
    /// This reward element has no reward_lv, unlike the one in Dungeon_Fight_Start, so conversion
    /// code that reads reward_lv cannot be copied here unchanged.
    /// </summary>
    public class Dungeon_Fight_Victory
    {
        public Reward_Data[] bonus_loot;
        public class Reward_Data : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
        }
    }
    /// <summary>
    /// Unlike the rest of this file, the fight count and every per-stage field use CodeStage's
    /// ObscuredInt and ObscuredString instead of int and string, so readers handle those types when
    /// reading the values.
    /// </summary>
    public class Dungeon_List
    {
        public ObscuredInt today_last_fight_count;
        public Dict<DungeonList_Data> stage_list;
        public class DungeonList_Data : ApiTemplate
        {
            public ObscuredString stage_id;
            public ObscuredString enemy_group;
            public ObscuredString boss_tag_img;
            public ObscuredInt got_star;
            public ObscuredInt state;
        }
    }
    /// <summary>
    /// The two arrays have separate element classes with identical fields (type, id and quantity,
    /// but no level), so the two kinds of loot cannot share one array without conversion.
    /// </summary>
    public class Dungeon_Sweep
    {
        public Dungeon_Fight_Data[] dungeon_loot;
        public Bonus_Loot_Data[] bonus_loot;
        public class Dungeon_Fight_Data : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
        }
        public class Bonus_Loot_Data : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
        }
    }
    public class Event_Activity_Lv_Receive
    {
        public Receive_List[] receive_list;
        public class Receive_List : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    public class Event_Activity_Vip_Lv_Receive
    {
        public Receive_List[] receive_list;
        public class Receive_List : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    public class Event_Ap_Receive
    {
        public int ap;
    }
    public class Event_Check_Activity_Event
    {
        public bool is_display;
    }
    public class Event_Continuous_Trade_Receive
    {
        public Receive_List[] receive_list;
        public class Receive_List : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    public class Event_Dau_Reclaim
    {
        public Receive_List[] receive_list;
        public class Receive_List : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    public class Event_Dau_Sign_In
    {
        public Receive_List[] receive_list;
        public class Receive_List : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    /// <summary>
    /// This is a third reward element without reward_lv, like those in the two dungeon victory and
    /// sweep classes.
    /// </summary>
    public class Event_Exchange_Receive
    {
        public Receive_List[] receive_list;
        public class Receive_List : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
        }
    }
    /// <summary>
    /// Status appears at two levels: received_status covers the whole reply, and receiving_status
    /// belongs to each Dict entry, so display code must read the one that matches what it shows.
    /// </summary>
    public class Event_First_Reward_List
    {
        public int received_status;
        public int activity_id;
        public Dict<First_Activity_Data> first_activity_data;
        public class First_Activity_Data : ApiTemplate
        {
            public bool is_default;
            public int buy_quartz;
            public string img_url;
            public string top_text;
            public string title_text;
            public string description;
            public string help;
            public string detail_char_id;
            public int receiving_status;
            public string product_id;
            public string product_serial_number;
            public Reward_List[] reward_list;
            public class Reward_List : ApiResponseData
            {
                public int reward_type;
                public string reward_id;
                public int quantity;
                public int reward_lv;
            }
        }
    }
    /// <summary>
    /// Left and right sides each carry a role, a text, a product id and a serial number. The nested
    /// First_Activity_Data shares its name with the one in Event_First_Reward_List, but it is a
    /// separate type with no image, text or product fields.
    /// </summary>
    public class Event_First_Transaction
    {
        public int received_status;
        public string icon;
        public string icon_text;
        public string img_url;
        public string title;
        public string left_role;
        public string left_text;
        public string right_role;
        public string right_text;
        public string help;
        public int activity_id;
        public string bubble_text;
        public string left_product_id;
        public string left_product_serial_number;
        public string right_product_id;
        public string right_product_serial_number;
        public Dict<First_Activity_Data> first_activity_data;
        public class First_Activity_Data : ApiTemplate
        {
            public bool is_default;
            public int buy_quartz;
            public int receiving_status;
            public Reward_List[] reward_list;
            public class Reward_List : ApiResponseData
            {
                public int reward_type;
                public string reward_id;
                public int quantity;
                public int reward_lv;
            }
        }
    }
    public class Event_First_Transaction_Receive
    {
        public Receive_List[] receive_list;
        public class Receive_List : ApiResponseData
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }
    }
    /// <summary>
    /// activity_name and activity_id are two independent arrays, and nothing in this type ties
    /// their lengths or orders together.
    /// </summary>
    public class Event_Get_Activity_List
    {
        public Dict<Activity_Data> activity_data;
        public class Activity_Data : ApiTemplate
        {
            public int activity_type;
            public string[] activity_name;
            public string[] activity_id;
        }
    }
    /// <summary>
    /// The nested class named List is this file's own entry type, stored in a Dict&lt;List&gt;; it
    /// is not the generic collection.
    /// </summary>
    public class Event_Get_Activity_Lv_List
    {
        public string help;
        public Dict<List> list;
        public class List : ApiTemplate
        {
            public int lv;
            public string img;
            public int receiving_status;
            public Reward_List[] reward_list;
            public class Reward_List : ApiResponseData
            {
                public int reward_type;
                public string reward_id;
                public int quantity;
                public int reward_lv;
            }
        }
    }
    /// <summary>
    /// sum_payable and viplv are ints while quartz is a string, so doing arithmetic with quartz
    /// requires parsing it first; is_opened is a flag separate from end_at.
    /// </summary>
    public class Event_Get_Activity_Vip_Lv_List
    {
        public string title;
        public int sum_payable;
        public string quartz;
        public int viplv;
        public string help;
        public string img_url;
        public int end_at;
        public bool is_opened;
        public Dict<List> list;
        public class List : ApiTemplate
        {
            public int lv;
            public int receiving_status;
            public Reward_List[] reward_list;
            public class Reward_List : ApiResponseData
            {
                public int reward_type;
                public string reward_id;
                public int quantity;
                public int reward_lv;
            }
        }
    }
    /// <summary>
    /// Each entry's start_at and end_at are long, while activity_end_at is int, so storing an entry
    /// time into an int field needs an explicit cast.
    /// </summary>
    public class Event_Get_Ap_List
    {
        public string title;
        public string talk_text;
        public string help;
        public int[] reclaim_quartz;
        public int reclaim_count;
        public int activity_end_at;
        public Dict<Reward_List> reward_list;
        public class Reward_List : ApiTemplate
        {
            public string text;
            public long start_at;
            public long end_at;
            public int status;
        }
    }
    /// <summary>
    /// Rewards sit three levels deep here: a list entry, then that entry's Dict&lt;Day&gt;, then
    /// each day's reward array. amount and day are top-level values held beside them.
    /// </summary>
    public class Event_Get_Continuous_Trade_List
    {
        public string title;
        public string help;
        public int[] amount;
        public int day;
        public Dict<List> list;
        public class List : ApiTemplate
        {
            public bool spot;
            public Dict<Day> day;
            public class Day : ApiTemplate
            {
                public int receiving_status;
                public Reward_List[] reward_list;
                public class Reward_List : ApiResponseData
                {
                    public int reward_type;
                    public string reward_id;
                    public int quantity;
                    public int reward_lv;
                }
            }
        }
    }
    #pragma warning restore 414
}
