using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

namespace APIClass {
  /// <summary>
  /// 抽
  /// </summary>
  public class Gacha_Draw{
    /// <summary>
    /// Draw results use ObscuredInt and ObscuredString from Anti-Cheat Toolkit to keep values
    /// encrypted in memory.
    /// </summary>
    [NumberKeys]
    public class Draw_List : ApiResponseData{
      public ObscuredInt reward_type;// [required]["type":"int"]
      public ObscuredString reward_id;// [required]["type":"string"]
      /// <summary>
      /// The field is named reward_qty here, not quantity as in the other reward types.
      /// </summary>
      public ObscuredInt reward_qty;// [required]["type":"int"]
      public ObscuredInt reward_lv;// [required]["type":"int"]
    }
    public Gacha_Draw.Draw_List[] draw_list;// [required]["type":"array"]
    /// <summary>
    /// is_wards is an ObscuredBool; its meaning is not declared in the schema.
    /// </summary>
    public ObscuredBool is_wards;//sample : false [required]["type":"boolean"]
  }

  /// <summary>
  /// 列表
  /// </summary>
  public class Gacha_List{
    [NumberKeys]
    [StringKeys]
    public class Gacha : ApiResponseData{
      public ObscuredString gacha_id;// [required]["type":"string"]
      public ObscuredString text;// [required]["type":"string"]
      public ObscuredString promote_text;// [required]["type":"string"]
      public ObscuredInt cost;// [required]["type":"int"]
      public ObscuredInt style;// [required]["type":"int"]
      public ObscuredInt frequency;// [required]["type":"int"]
      public ObscuredInt state;// [required]["type":"int"]
    }
    [NumberKeys]
    public class Reward_List : ApiResponseData{
      public ObscuredInt sequence;// [required]["type":"int"]
      /// <summary>
      /// This reward uses short names type, id and lv instead of the reward_ prefix.
      /// </summary>
      public ObscuredInt type;// [required]["type":"int"]
      public ObscuredString id;// [required]["type":"string"]
      public ObscuredInt quantity;// [required]["type":"int"]
      public ObscuredInt lv;// [required]["type":"int"]
    }
    [NumberKeys]
    [StringKeys]
    public class Gacha_List_Data : ApiResponseData{
      public ObscuredInt start_time;// [required]["type":"int"]
      public ObscuredInt end_time;// [required]["type":"int"]
      public ObscuredInt allow_10_draw_cost;// [required]["type":"int"]
      /// <summary>
      /// This is a flag stored as an int rather than a bool.
      /// </summary>
      public ObscuredInt is_bg_fix_at_next_draw;// [required]["type":"int"]
      public ObscuredBool could_use_reception_item;//sample : true [required]["type":"boolean"]
      public ObscuredString reception_item_id;// [required]["type":"string"]
      public ObscuredInt reception_amount;// [required]["type":"int"]
      /// <summary>
      /// The remaining and total daily limits are sent together; the remaining count should not
      /// exceed the total.
      /// </summary>
      public ObscuredInt daily_limit_last_count;// [required]["type":"int"]
      public ObscuredInt daily_limit_count;// [required]["type":"int"]
      public ObscuredInt daily_free_last_count;// [required]["type":"int"]
      public ObscuredInt daily_free_count;// [required]["type":"int"]
      public ObscuredInt sequence;// [required]["type":"int"]
      public ObscuredString gacha_series_id;//sample : cf10001 [required]["type":"string"]
      public ObscuredString title;//sample : 心願龍隊 [required]["type":"string"]
      public ObscuredString title_color_1;//sample : #FF0000 [required]["type":"string"]
      public ObscuredString title_color_2;//sample : #008000 [required]["type":"string"]
      public ObscuredInt consumption;// [required]["type":"int"]
      public ObscuredInt price;//sample : 980 [required]["type":"int"]
      public ObscuredString promote_text;//sample : 必須獲得A Ruler誰能與之契約 [required]["type":"string"]
      public ObscuredString cover_img;//sample : cf_10001_cover [required]["type":"string"]
      public ObscuredString inner_bn;//sample : cf_10001_cover [required]["type":"string"]
      /// <summary>
      /// This is the only plain string in the type, not obscured; the sample says unused pools send
      /// an empty string.
      /// </summary>
      public string additional_text;//sample : 這裡通常用來放免責聲明，剩下不用的卡池補空字串 [required]["type":"string"]
      public Gacha_List.Gacha[] gachas;// [required]["type":"array"]
      public Gacha_List.Reward_List[] reward_list;// [required]["type":"array"]
    }
    public Gacha_List.Gacha_List_Data[] gacha_list;// [required]["type":"array"]
  }
}
