using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

namespace APIClass {
  /// <summary>
  /// 取得累計消費列表
  /// </summary>
  public class Event_Get_Cost_Reward_List{
    /// <summary>
    /// The NumberKeys attribute marks this type for the generator's numeric-key handling; keep it
    /// on every nested data class so parsing matches the server reply.
    /// </summary>
    [NumberKeys]
    public class Single_Cost_Activity_Data : ApiResponseData {
      /// <summary>
      /// The sample value fits a Unix timestamp in seconds; int holds seconds only up to early
      /// 2038.
      /// </summary>
      public int activity_end_at;//sample : 1493020799 [required]["type":"int"]
      public string activity_img_url;//sample : qwealjfleqjslsdf [required]["type":"string"]
      public string help;//sample : Help. My friend! [required]["type":"string"]
      public string banner_title;//sample : 累計消費100 [required]["type":"string"]
      [NumberKeys]
      public class Activity_Reward_List : ApiTemplate{
        public string name;//sample : 累計2000 [required]["type":"string"]
        public int amount;//sample : 2000 [required]["type":"int"]
        /// <summary>
        /// Values 0, 1 and 2 mean not reached, reached and already claimed; the enum in the schema
        /// note lists them as strings.
        /// </summary>
        public int receiving_status;//sample : 0 [required]["enum":["未達成 = 0", "已達成 = 1", "已領取 = 2"],"type":"int"]
        [NumberKeys]
        public class Reward_List : ApiResponseData{
          /// <summary>
          /// The schema allows only 1 or 2 here, while turntable and consume replies allow up to 4,
          /// so don't share a reward enum across these types.
          /// </summary>
          public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
          public string reward_id;//sample : 1 [required]["type":"string"]
          public int quantity;//sample : 1 [required]["type":"int"]
          public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
        }
        /// <summary>
        /// Nested type names are fully qualified because every event repeats the same short names
        /// such as Reward_List and Activity_Reward_List.
        /// </summary>
        public Single_Cost_Activity_Data.Activity_Reward_List.Reward_List[] reward_list;//required
      }
      /// <summary>
      /// Dict comes from the generator library; each entry is an ApiTemplate keyed by the reply's
      /// own keys.
      /// </summary>
      public Dict<Single_Cost_Activity_Data.Activity_Reward_List> activity_reward_list;//required
    }
    public Event_Get_Cost_Reward_List.Single_Cost_Activity_Data single_cost_activity_data;//required
  }

  /// <summary>
  /// 取得活動登入獎列表
  /// </summary>
  public class Event_Get_Dau_Reward_List{
    [NumberKeys]
    public class Dau_Activity_Data : ApiResponseData {
      public string activity_img_url;//sample : favcajdkfa [required]["type":"string"]
      public string activity_name;//[required]["type":"string"]
      public string help;//sample : Help. My friend! [required]["type":"string"]
      public string banner_title;//sample : [VIP1] 超強加碼! [required]["type":"string"]
      public string banner_hint;//sample : 快快衝等級，派蒙的禮物等你來拿! [required]["type":"string"]
      /// <summary>
      /// The sample of 0 suggests a count of paid reclaims; it is kept as an int.
      /// </summary>
      public int buy_reclaim_count;//sample : 0 [required]["type":"int"]
      [NumberKeys]
      public class Activity_Reward_List : ApiTemplate{
        public int vip_lv;//sample : 1 [required]["type":"int"]
        public int receiving_status;//sample : 0 [required]["type":"int"]
        [NumberKeys]
        public class Reward_List : ApiResponseData{
          public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
          public string reward_id;//sample : 1 [required]["type":"string"]
          public int quantity;//sample : 1 [required]["type":"int"]
          public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
          /// <summary>
          /// reward_sp appears only in some reward lists; adding it to others needs a matching
          /// server field.
          /// </summary>
          public bool reward_sp;//sample : false [required]["type":"boolean"]
        }
        public Dau_Activity_Data.Activity_Reward_List.Reward_List[] reward_list;//required
      }
      public Dict<Dau_Activity_Data.Activity_Reward_List> activity_reward_list;//required
      public int activity_end_at;//sample : 1493365200 [required]["type":"int"]
    }
    public Event_Get_Dau_Reward_List.Dau_Activity_Data dau_activity_data;//required
  }

  /// <summary>
  /// 取得兌換列表
  /// </summary>
  public class Event_Get_Exchange_List{
    [NumberKeys]
    public class Exchange_Activity_Data : ApiResponseData {
      public string activity_img_url;//sample :  [required]["type":"string"]
      public string help;//sample : Help. My friend! [required]["type":"string"]
      [NumberKeys]
      public class Activity_Reward_List : ApiTemplate{
        /// <summary>
        /// limit_lv 0 in the sample reads as no level requirement.
        /// </summary>
        public int limit_lv;//sample : 0 [required]["type":"int"]
        public int limited_count;//sample : 10 [required]["type":"int"]
        /// <summary>
        /// buy_count is compared against limited_count; the sample shows 1 of 10 used.
        /// </summary>
        public int buy_count;//sample : 1 [required]["type":"int"]
        [NumberKeys]
        public class Reward_List : ApiResponseData{
          [NumberKeys]
          public class Reward : ApiResponseData{
            public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
            public string reward_id;//sample : CC10000 [required]["type":"string"]
            public int quantity;//sample : 1 [required]["type":"int"]
            /// <summary>
            /// The schema allows reward_lv 0 in this list, unlike 1 to 3 in most other event
            /// rewards.
            /// </summary>
            public int reward_lv;//sample : 0 [required]["enum":["0","1","2","3"],"type":"int"]
          }
          public Exchange_Activity_Data.Activity_Reward_List.Reward_List.Reward reward;//required
          public int vip_lv;//sample : 0 [required]["type":"int"]
          public int vip_add;//sample : 0 [required]["type":"int"]
        }
        /// <summary>
        /// original_reward_list and exchange_reward_list share one element type that wraps a single
        /// reward plus VIP fields.
        /// </summary>
        public Exchange_Activity_Data.Activity_Reward_List.Reward_List[] original_reward_list;//required
        public Exchange_Activity_Data.Activity_Reward_List.Reward_List[] exchange_reward_list;//required
      }
      public Dict<Exchange_Activity_Data.Activity_Reward_List> activity_reward_list;//required
      /// <summary>
      /// The sample 2000000 is far below the timestamps used elsewhere, so don't use it to test
      /// date handling.
      /// </summary>
      public int activity_end_at;//sample : 2000000 [required]["type":"int"]
    }
    public Event_Get_Exchange_List.Exchange_Activity_Data exchange_activity_data;//required
  }

  /// <summary>
  /// 取得累計消費列表
  /// </summary>
  public class Event_Get_Grand_Total_Comsume_Reward_List{
    [NumberKeys]
    public class Grand_Total_Comsume_Activity_Data : ApiResponseData {
      public int activity_end_at;//sample : 1493020799 [required]["type":"int"]
      public string activity_img_url;//sample : 未知的圖片網址 [required]["type":"string"]
      public int sum_comsume_quantity;//sample : 1000000 [required]["type":"int"]
      public string help;//sample : Help. My friend! [required]["type":"string"]
      public string banner_title;//sample : 累計消費100 [required]["type":"string"]
      [NumberKeys]
      public class Activity_Reward_List : ApiTemplate{
        public string name;//sample : 累計2000 [required]["type":"string"]
        public int amount;//sample : 2000 [required]["type":"int"]
        public int receiving_status;//sample : 0 [required]["enum":["未達成 = 0", "已達成 = 1", "已領取 = 2"],"type":"int"]
        [NumberKeys]
        public class Reward_List : ApiResponseData{
          public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
          public string reward_id;//sample : 1 [required]["type":"string"]
          public int quantity;//sample : 1 [required]["type":"int"]
          public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
        }
        public Grand_Total_Comsume_Activity_Data.Activity_Reward_List.Reward_List[] reward_list;//required
      }
      public Dict<Grand_Total_Comsume_Activity_Data.Activity_Reward_List> activity_reward_list;//required
    }
    public Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data grand_total_comsume_activity_data;//required
  }

  /// <summary>
  /// 取得累計充值列表
  /// </summary>
  public class Event_Get_Grand_Total_Cost_Reward_List{
    [NumberKeys]
    public class Grand_Total_Cost_Activity_Data : ApiResponseData {
      public int activity_end_at;//sample : 1493020799 [required]["type":"int"]
      public string activity_img_url;//sample : qriouoiurqjdfla [required]["type":"string"]
      public int sum_cost_quantity;//sample : 1000000 [required]["type":"int"]
      public string help;//sample : Help. My friend! [required]["type":"string"]
      public string banner_title;//sample : 累計儲值獎勵 [required]["type":"string"]
      [NumberKeys]
      public class Activity_Reward_List : ApiTemplate{
        public string name;//sample : 累計2000 [required]["type":"string"]
        public int amount;//sample : 2000 [required]["type":"int"]
        public int receiving_status;//sample : 0 [required]["enum":["未達成 = 0", "已達成 = 1", "已領取 = 2"],"type":"int"]
        [NumberKeys]
        public class Reward_List : ApiResponseData{
          /// <summary>
          /// This cost reward list has no enum limits in its schema, unlike the consume version.
          /// </summary>
          public int reward_type;//sample : 1 [required]["type":"int"]
          public string reward_id;//sample : 1 [required]["type":"string"]
          public int quantity;//sample : 1 [required]["type":"int"]
          public int reward_lv;//sample : 1 [required]["type":"int"]
        }
        public Grand_Total_Cost_Activity_Data.Activity_Reward_List.Reward_List[] reward_list;//required
      }
      public Dict<Grand_Total_Cost_Activity_Data.Activity_Reward_List> activity_reward_list;//required
    }
    public Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data grand_total_cost_activity_data;//required
  }

  /// <summary>
  /// 取得活動 IAP 列表
  /// </summary>
  public class Event_Get_Iap_List{
    /// <summary>
    /// Both NumberKeys and StringKeys are applied, so this entry type is read under either key
    /// style.
    /// </summary>
    [NumberKeys]
    [StringKeys]
    public class Iap_Activity_Data : ApiTemplate{
      public int activity_id;//sample : 1 [required]["type":"int"]
      /// <summary>
      /// The sample 13241244124 exceeds int range, so a real value that large would not fit this
      /// field.
      /// </summary>
      public int activity_end_at;//sample : 13241244124 [required]["type":"int"]
      public int limited_count;//sample : 100 [required]["type":"int"]
      public int remaining_count;//sample : 1 [required]["type":"int"]
      public int sale_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
      public string activity_name;//sample : ㄎ一ㄅㄆ [required]["type":"string"]
      public string activity_img_url;//sample : 未知圖片網址 [required]["type":"string"]
      public string activity_small_img_url;//required
      public int original_amount;//required
      public int amount;//required
      public string product_id;//required
      [NumberKeys]
      public class Reward_List : ApiResponseData{
        public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
        public string reward_id;//sample : 1 [required]["type":"string"]
        public int quantity;//sample : 1 [required]["type":"int"]
        public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
        public bool reward_sp;//sample : false [required]["type":"boolean"]
      }
      public Iap_Activity_Data.Reward_List[] reward_list;//required
      /// <summary>
      /// id is a string even though the sample is numeric.
      /// </summary>
      public string id;//sample : 1 [required]["type":"string"]
    }
    public bool is_activity;//sample : true [required]["type":"boolean"]
    /// <summary>
    /// Free-form text map with string keys and values; its keys are not fixed by this schema.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> activity_text;//sample :  [required]["type":"object"]
    public Dict<Event_Get_Iap_List.Iap_Activity_Data> iap_activity_data;//required
  }

  /// <summary>
  /// 推播時間
  /// </summary>
  public class Event_Get_Push_At {
    /// <summary>
    /// Push times are long values, unlike the int timestamps elsewhere in this file.
    /// </summary>
    public long[] time;// : [required]["type":"array"]
  }

  /// <summary>
  /// 取得累積購買列表
  /// </summary>
  public class Event_Get_Shop_Sale_List{
    [NumberKeys]
    public class Shop_Activity_Data : ApiResponseData {
      public int activity_end_at;//sample : 1493020799 [required]["type":"int"]
      /// <summary>
      /// The sample here is hint text, not a URL, so the name does not fix the content.
      /// </summary>
      public string activity_img_url;//sample : 今日可購買的次數有限! [required]["type":"string"]
      public string help;//sample : Help. My friend! [required]["type":"string"]
      public string banner_title;//sample : 超值加碼商品 [required]["type":"string"]
      [NumberKeys]
      public class Activity_Reward_List : ApiTemplate{
        public int limited_count;//sample : 10 [required]["type":"int"]
        public int buy_count;//sample : 1 [required]["type":"int"]
        public string name;//sample : 未知名稱 [required]["type":"string"]
        public int original_amount;//sample : 99 [required]["type":"int"]
        public int amount;//sample : 15 [required]["type":"int"]
        [NumberKeys]
        public class Reward_List : ApiResponseData{
          public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
          public string reward_id;//sample : ZU10000 [required]["type":"string"]
          public int quantity;//sample : 1 [required]["type":"int"]
          public int reward_lv;//sample : 0 [required]["enum":["0","1","2","3"],"type":"int"]
        }
        public Shop_Activity_Data.Activity_Reward_List.Reward_List[] reward_list;//required
      }
      public Dict<Shop_Activity_Data.Activity_Reward_List> activity_reward_list;//required
    }
    public Event_Get_Shop_Sale_List.Shop_Activity_Data shop_activity_data;//required
  }

  /// <summary>
  /// 取得簽到請求
  /// </summary>
  public class Event_Get_Sign_In_Form{
    /// <summary>
    /// This class has no NumberKeys attribute, unlike its neighbours.
    /// </summary>
    public class Daily_Reward_Data : ApiResponseData {
      public int now_day;//sample : 1 [required]["type":"int"]
      public int month_sign_in_count;//sample : 0 [required]["type":"int"]
      public bool today_sign_in;//sample : false [required]["type":"boolean"]
      /// <summary>
      /// The field name buy_sign_in_conut is misspelled but must match the server key.
      /// </summary>
      public int buy_sign_in_conut;//sample : 200 [required]["type":"int"]
    }
    public Event_Get_Sign_In_Form.Daily_Reward_Data daily_reward_data;//required
  }

  /// <summary>
  /// 取得簽到獎勵請求
  /// </summary>
  public class Event_Get_Sign_In_Reward {
    [NumberKeys]
    public class Receive_List : ApiResponseData {
      public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
    }
    /// <summary>
    /// This is a single object, not an array like the other receive replies.
    /// </summary>
    public Event_Get_Sign_In_Reward.Receive_List receive_list;//required
  }

  /// <summary>
  /// 輪盤抽獎活動資料
  /// </summary>
  public class Event_Get_Turntable_Data{
    [NumberKeys]
    [StringKeys]
    public class Reward_List : ApiResponseData{
      /// <summary>
      /// The turntable reward type allows 1 to 4 and reward_lv 0 to 3.
      /// </summary>
      public int reward_type;//sample : 1 [required]["enum":["1","2","3","4"],"type":"int"]
      public string reward_id;//sample : HM10000 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 3 [required]["enum":["0","1","2","3"],"type":"int"]
      public bool reward_sp;//sample : false [required]["type":"boolean"]
    }
    public System.Collections.Generic.Dictionary<string, string> activity_text;//sample :  [required]["type":"object"]
    public int activity_end_at;//sample : 1493020799 [required]["type":"int"]
    public int need_quartz;//sample : 5 [required]["type":"int"]
    public Event_Get_Turntable_Data.Reward_List[] reward_list;// : [required]["type":"array"]
    /// <summary>
    /// frequency is a parallel int array; its pairing with reward_list is not enforced here.
    /// </summary>
    public int[] frequency;// : [required]["type":"array"]
  }

  /// <summary>
  /// 取得輪盤列表
  /// </summary>
  public class Event_Get_Turntable_List{
    [NumberKeys]
    public class Reward_List_Data : ApiResponseData{
      public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
    }
    [NumberKeys]
    public class Activity_Reward_List_Data : ApiTemplate{
      /// <summary>
      /// A tier becomes claimable once cumulative_qty reaches this amount; with a sample of 1000000
      /// against 10000 it is reached.
      /// </summary>
      public int need_extraction_qty;//sample : 10000 [required]["type":"int"]
      public int receiving_status;//sample : 0 [required]["type":"int"]
      public Event_Get_Turntable_List.Reward_List_Data[] reward_list;//required
    }
    public int cumulative_qty;//sample : 1000000 [required]["type":"int"]
    public Dict<Event_Get_Turntable_List.Activity_Reward_List_Data> activity_reward_list;//required
  }

  /// <summary>
  /// 累計消費領取獎勵
  /// </summary>
  public class Event_Grand_Total_Comsume_Receive{
    [NumberKeys]
    public class Receive_List : ApiResponseData{
      public int reward_type;//sample : 1 [required]["enum":["1","2","3","4"],"type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
    }
    public Event_Grand_Total_Comsume_Receive.Receive_List[] receive_list;// : [required]["type":"array"]
  }

  /// <summary>
  /// 累計儲值領取獎勵
  /// </summary>
  public class Event_Grand_Total_Cost_Receive{
    [NumberKeys]
    public class Receive_List : ApiResponseData{
      public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["type":"int"]
    }
    public Event_Grand_Total_Cost_Receive.Receive_List[] receive_list;// : [required]["type":"array"]
  }

  /// <summary>
  /// 兌換排行榜
  /// </summary>
  public class Event_List_Of_Awards{
    [NumberKeys]
    public class Awards_List : ApiResponseData{
      public string server_number;//sample : 1 [required]["type":"string"]
      [NumberKeys]
      public class Nickname : ApiResponseData{
        public bool is_default;//sample : false [required]["type":"boolean"]
        public string str;//sample : nick_name [required]["type":"string"]
        /// <summary>
        /// sn_id is an int here but a string in the friend nickname types.
        /// </summary>
        public int sn_id;//sample : 1 [required]["enum":["0","1"],"type":"int"]
      }
      public Event_List_Of_Awards.Awards_List.Nickname nickname;// [required]["type":"object"]
    }
    public Event_List_Of_Awards.Awards_List[] awards_list;//required
  }

  /// <summary>
  /// 領取累積購買獎勵
  /// </summary>
  public class Event_Shop_Sale_Receive {
    [NumberKeys]
    public class Receive_List : ApiResponseData {
      public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
      public string reward_id;//sample : id_str [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
    }
    public Event_Shop_Sale_Receive.Receive_List[] receive_list;// : [required]["type":"array"]
  }

  /// <summary>
  /// 單筆消費返利領取獎勵
  /// </summary>
  public class Event_Single_Cost_Receive{
    [NumberKeys]
    public class Receive_List : ApiResponseData{
      public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
    }
    public Event_Single_Cost_Receive.Receive_List[] receive_list;// : [required]["type":"array"]
  }

  /// <summary>
  /// 取得輪盤抽獎領取之獎勵
  /// </summary>
  public class Event_Turntable_List_Receive{
    [NumberKeys]
    public class Receive_List_Data : ApiResponseData{
      public int reward_type;//sample : 1 [required]["enum":["1","2"],"type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["enum":["1","2","3"],"type":"int"]
    }
    public Event_Turntable_List_Receive.Receive_List_Data[] receive_list;//required
  }

  /// <summary>
  /// 輪盤抽獎
  /// </summary>
  public class Event_Turntable_Lottery{
    /// <summary>
    /// lottery_list holds ints only; their meaning is not declared in this schema.
    /// </summary>
    public int[] lottery_list;// : [required]["type":"array"]
  }
}
