using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

namespace APIClass {
  /// <summary>
  /// 同意
  /// </summary>
  public class Friend_Agree{
    [NumberKeys]
    public class Nickname : ApiResponseData{
      public bool is_default;//sample : false [required]["type":"boolean"]
      public string str;//sample : 預設名稱 [required]["type":"string"]
      /// <summary>
      /// sn_id is a string here while its schema note says object, and the sample is empty.
      /// </summary>
      public string sn_id;//sample :  [required]["type":"object"]
    }
    [NumberKeys]
    [StringKeys]
    public class Friend_List_Data : ApiTemplate{
      public Friend_Agree.Nickname nickname;// [required]["type":"object"]
      public int level;//sample : 11 [required]["type":"int"]
      public int vip_level;//sample : 7 [required]["type":"int"]
      public int last_login;//sample : 1490879863 [required]["type":"int"]
      /// <summary>
      /// The daily gift flags pair with the list-level limits is_gift_max_today and
      /// gift_last_count_today.
      /// </summary>
      public bool is_can_ap_gift_today;//sample : false [required]["type":"boolean"]
      public bool is_can_ap_receive_today;//sample : false [required]["type":"boolean"]
      public string leader_unit;//sample : LE10001 [required]["type":"string"]
      public int leader_unit_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_quality_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_star_lv;//sample : 1 [required]["type":"int"]
    }
    public Dict<Friend_Agree.Friend_List_Data> friend_list_data;//required
    public bool is_gift_max_today;//sample : false [required]["type":"boolean"]
    public bool is_receive_max_today;//sample : false [required]["type":"boolean"]
    /// <summary>
    /// The remaining counts for today are sent alongside the max flags, so both may need to stay in
    /// step.
    /// </summary>
    public int gift_last_count_today;//sample : 10 [required]["type":"int"]
    public int receive_last_count_today;//sample : 10 [required]["type":"int"]
    public int friend_max_count;//sample : 10 [required]["type":"int"]
    public int friend_count;//sample : 10 [required]["type":"int"]
  }

  /// <summary>
  /// 全部同意
  /// </summary>
  public class Friend_Agree_All{
    [NumberKeys]
    public class Nickname : ApiResponseData{
      public bool is_default;//sample : false [required]["type":"boolean"]
      public string str;//sample : str [required]["type":"string"]
      public string sn_id;//sample :  [required]["type":"object"]
    }
    [NumberKeys]
    [StringKeys]
    public class Friend_List_Data : ApiTemplate{
      public Friend_Agree_All.Nickname nickname;// [required]["type":"object"]
      public int level;//sample : 1 [required]["type":"int"]
      public int vip_level;//sample : 1 [required]["type":"int"]
      public int last_login;//sample : 1490750000 [required]["type":"int"]
      public bool is_can_ap_gift_today;//sample : false [required]["type":"boolean"]
      public bool is_can_ap_receive_today;//sample : false [required]["type":"boolean"]
    }
    public Dict<Friend_Agree_All.Friend_List_Data> friend_list_data;//required
    public bool is_gift_max_today;//sample : false [required]["type":"boolean"]
    public bool is_receive_max_today;//sample : false [required]["type":"boolean"]
    public int gift_last_count_today;//sample : 10 [required]["type":"int"]
    public int receive_last_count_today;//sample : 10 [required]["type":"int"]
    public int friend_max_count;//sample : 10 [required]["type":"int"]
    public int friend_count;//sample : 10 [required]["type":"int"]
  }

  /// <summary>
  /// 要求列表
  /// </summary>
  public class Friend_Agree_List{
    [NumberKeys]
    public class Nickname : ApiResponseData{
      public bool is_default;//sample : false [required]["type":"boolean"]
      public string str;//sample : 1490879826str [required]["type":"string"]
      public string sn_id;//sample :  [required]["type":"object"]
    }
    [NumberKeys]
    [StringKeys]
    public class Friend_List_Data : ApiTemplate{
      public Friend_Agree_List.Nickname nickname;// [required]["type":"object"]
      public int level;//sample : 1 [required]["type":"int"]
      public int vip_level;//sample : 7 [required]["type":"int"]
      public int last_login;//sample : 1490750000 [required]["type":"int"]
      /// <summary>
      /// is_new has no sample; it is a required bool.
      /// </summary>
      public bool is_new;//required
      public string leader_unit;//sample : LE10001 [required]["type":"string"]
      public int leader_unit_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_quality_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_star_lv;//sample : 1 [required]["type":"int"]
    }
    public Dict<Friend_Agree_List.Friend_List_Data> friend_list_data;//required
  }

  /// <summary>
  /// 全部贈送
  /// </summary>
  public class Friend_Giftap_All{
    /// <summary>
    /// The list holds only the uids where the gift succeeded, so others must be treated as failed
    /// or skipped.
    /// </summary>
    public string[] success_uid_list;// [required]["type":"array"]
  }

  /// <summary>
  /// 列表
  /// </summary>
  public class Friend_List{
    [NumberKeys]
    public class Nickname : ApiResponseData{
      public bool is_default;//sample : false [required]["type":"boolean"]
      public string str;//sample : str [required]["type":"string"]
      public string sn_id;//sample :  [required]["type":"object"]
    }
    [NumberKeys]
    [StringKeys]
    public class Friend_List_Data : ApiTemplate{
      public Friend_List.Nickname nickname;// [required]["type":"object"]
      public int level;//sample : 1 [required]["type":"int"]
      public int vip_level;//sample : 1 [required]["type":"int"]
      public int last_login;//sample : 1490750000 [required]["type":"int"]
      public bool is_new;//sample : false [required]["type":"boolean"]
      public string leader_unit;//sample : LE10001 [required]["type":"string"]
      public int leader_unit_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_quality_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_star_lv;//sample : 1 [required]["type":"int"]
      public bool is_can_ap_gift_today;//sample : true [required]["type":"boolean"]
      public bool is_can_ap_receive_today;//sample : false [required]["type":"boolean"]
    }
    public Dict<Friend_List.Friend_List_Data> friend_list_data;//required
    public bool is_gift_max_today;//sample : false [required]["type":"boolean"]
    public bool is_receive_max_today;//sample : false [required]["type":"boolean"]
    public int gift_last_count_today;//sample : 1 [required]["type":"int"]
    public int receive_last_count_today;//sample : 1 [required]["type":"int"]
    public int friend_max_count;//sample : 1 [required]["type":"int"]
    public int friend_count;//sample : 1 [required]["type":"int"]
  }

  /// <summary>
  /// 全部領取
  /// </summary>
  public class Friend_Receiveap_All{
    public string[] success_uid_list;// [required]["type":"array"]
  }

  /// <summary>
  /// 推薦好友名單
  /// </summary>
  public class Friend_Recommend_List{
    [NumberKeys]
    public class Nickname : ApiResponseData{
      public bool is_default;//sample : false [required]["type":"boolean"]
      public string str;//sample : 1490879825str [required]["type":"string"]
      public string sn_id;//sample :  [required]["type":"object"]
    }
    [NumberKeys]
    [StringKeys]
    public class Friend_List_Data : ApiTemplate{
      public Friend_Recommend_List.Nickname nickname;// [required]["type":"object"]
      public int level;//sample : 1 [required]["type":"int"]
      public int vip_level;//sample : 7 [required]["type":"int"]
      public int last_login;//sample : 1490792931 [required]["type":"int"]
      public bool is_new;//required
      public string leader_unit;//sample : LE10001 [required]["type":"string"]
      public int leader_unit_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_quality_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_star_lv;//sample : 1 [required]["type":"int"]
    }
    public Dict<Friend_Recommend_List.Friend_List_Data> friend_list_data;//required
  }

  /// <summary>
  /// 刷新推薦好友名單
  /// </summary>
  public class Friend_Refresh_Recommend{
    [NumberKeys]
    public class Nickname : ApiResponseData{
      public bool is_default;//sample : false [required]["type":"boolean"]
      public string str;//sample : 1490879827str [required]["type":"string"]
      public string sn_id;//sample :  [required]["type":"object"]
    }
    [NumberKeys]
    [StringKeys]
    public class Friend_List_Data : ApiTemplate{
      public Friend_Refresh_Recommend.Nickname nickname;// [required]["type":"object"]
      public int level;//sample : 1 [required]["type":"int"]
      public int vip_level;//sample : 7 [required]["type":"int"]
      public int last_login;//sample : 1490750000 [required]["type":"int"]
      public bool is_new;//required
      public string leader_unit;//sample : LE10001 [required]["type":"string"]
      public int leader_unit_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_quality_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_star_lv;//sample : 1 [required]["type":"int"]
    }
    public Dict<Friend_Refresh_Recommend.Friend_List_Data> friend_list_data;//required
  }

  /// <summary>
  /// 搜尋
  /// </summary>
  public class Friend_Search{
    [NumberKeys]
    public class Nickname : ApiResponseData{
      public bool is_default;//sample : false [required]["type":"boolean"]
      public string str;//sample : 1490879826str [required]["type":"string"]
      public string sn_id;//sample :  [required]["type":"object"]
    }
    [NumberKeys]
    [StringKeys]
    public class Friend_List_Data : ApiTemplate{
      public Friend_Search.Nickname nickname;// [required]["type":"object"]
      public int level;//sample : 1 [required]["type":"int"]
      public int vip_level;//sample : 7 [required]["type":"int"]
      public int last_login;//sample : 1490879826 [required]["type":"int"]
      public bool is_new;//required
      public string leader_unit;//sample : LE10001 [required]["type":"string"]
      public int leader_unit_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_quality_lv;//sample : 1 [required]["type":"int"]
      public int leader_unit_star_lv;//sample : 1 [required]["type":"int"]
    }
    public Dict<Friend_Search.Friend_List_Data> friend_list_data;//required
  }
}
