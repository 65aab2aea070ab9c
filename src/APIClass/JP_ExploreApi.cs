using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

namespace APIClass {
  /// <summary>
  /// 探索 取得獎勵
  /// </summary>
  public class Explore_Explore_Receive_Award{
    [NumberKeys]
    public class Receive_List : ApiResponseData{
      /// <summary>
      /// Explore rewards carry no reward_lv field.
      /// </summary>
      public int reward_type;//sample : 1 [required]["type":"int"]
      public string reward_id;//sample : name_id [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
    }
    public Explore_Explore_Receive_Award.Receive_List[] receive_list;// : [required]["type":"array"]
  }

  /// <summary>
  /// 取得探索列表
  /// </summary>
  public class Explore_Get_Explore_List{
    [NumberKeys]
    public class Explore_Data : ApiTemplate{
      /// <summary>
      /// map_unlock is 0 or 1, stored as int rather than bool.
      /// </summary>
      public int map_unlock;//sample : 1 [required]["enum":["0","1"],"type":"int"]
      public int map_lv;//sample : 3 [required]["type":"int"]
      public int difficulty_type;//sample : 1 [required]["type":"int"]
      public int end_at;//sample : 1493364811 [required]["type":"int"]
      public string[] unit_id_list;// : [required]["type":"array"]
    }
    public Dict<Explore_Get_Explore_List.Explore_Data> explore_data;//required
    /// <summary>
    /// A top-level unit_id_list sits beside the per-map lists of the same name.
    /// </summary>
    public string[] unit_id_list;// : [required]["type":"array"]
  }
}
