using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

namespace APIClass {
  /// <summary>
  /// 刪除
  /// </summary>
  public class Mail_Delete{
    [NumberKeys]
    public class Receive_List : ApiResponseData{
      public int reward_type;//sample : 1 [required]["type":"int"]
      /// <summary>
      /// reward_id is an int in this delete reply but a string in every other reward type.
      /// </summary>
      public int reward_id;//sample : 1 [required]["type":"int"]
      public int quantity;//sample : 1 [required]["type":"int"]
    }
    public Mail_Delete.Receive_List[] receive_list;// [required]["type":"array"]
    /// <summary>
    /// These are the ids of mails whose attachments were collected as part of the delete.
    /// </summary>
    public int[] receive_mail_id;// [required]["type":"array"]
  }
 
  /// <summary>
  /// 郵件明細
  /// </summary>
  public class Mail_Detail{
    [NumberKeys]
    public class Attachment : ApiResponseData{
      /// <summary>
      /// Mail attachments allow reward types 1 to 5, more than any event reward.
      /// </summary>
      public int reward_type;//sample : 1 [required]["enum":["1","2","3","4","5"],"type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["type":"int"]
    }
    public int mail_id;//sample : 1 [required]["type":"int"]
    public string sender;//sample : 1 [required]["type":"string"]
    public string sender_nickname;//required
    public int mail_type;//sample : 2 [required]["type":"int"]
    public string subject;//sample : 主題範例 [required]["type":"string"]
    public string content;//sample : 內容範例 speak. My friend! content is dLorem ipsum dolor sit amet, consectetur adipiscing elit. U [required]["type":"string"]
    public int state;//sample : 1 [required]["enum":["0","1"],"type":"int"]
    /// <summary>
    /// The field name vaild_at is misspelled but must match the server key; the sample of 0
    /// suggests it may be unset.
    /// </summary>
    public int vaild_at;//sample : 0 [required]["type":"int"]
    public int expired_at;//sample : 1490801100 [required]["type":"int"]
    public int updated_at;//sample : 1490783300 [required]["type":"int"]
    public int created_at;//sample : 1490783300 [required]["type":"int"]
    public Mail_Detail.Attachment[] attachment;// [required]["type":"array"]
    /// <summary>
    /// These parameter arrays fill the subject and content text; in the list reply subject_param is
    /// a single string instead.
    /// </summary>
    public string[] subject_param;// [required]["type":"array"]
    public string[] content_param;// [required]["type":"array"]
  }
 
  /// <summary>
  /// 郵件列表
  /// </summary>
  public class Mail_List{
    [NumberKeys]
    public class Mail_List_Data : ApiTemplate{
      public int mail_type;//sample : 1 [required]["type":"int"]
      public string sender;//sample :  [required]["type":"string"]
      public string subject;//sample : 範例主題 [required]["type":"string"]
      public string subject_param;//sample :  [required]["type":"string"]
      public int state;//sample : 0 [required]["type":"int"]
      /// <summary>
      /// is_attach lets the list show attachments without fetching the detail.
      /// </summary>
      public bool is_attach;//sample : false [required]["type":"boolean"]
      public int expired_at;//sample : 1490805358 [required]["type":"int"]
      public int created_at;//sample : 1490783300 [required]["type":"int"]
    }
    public Dict<Mail_List.Mail_List_Data> mail_list_data;//required
  }

  /// <summary>
  /// 領取
  /// </summary>
  public class Mail_Receive{
    [NumberKeys]
    public class Receive_List : ApiResponseData{
      public int reward_type;//sample : 1 [required]["type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["type":"int"]
    }
    public Mail_Receive.Receive_List[] receive_list;// [required]["type":"array"]
    public int[] receive_mail_id;// [required]["type":"array"]
  }

  /// <summary>
  /// 全領取
  /// </summary>
  public class Mail_Receiveall{
    [NumberKeys]
    public class Receive_List : ApiResponseData{
      public int reward_type;//sample : 1 [required]["type":"int"]
      public string reward_id;//sample : 1 [required]["type":"string"]
      public int quantity;//sample : 1 [required]["type":"int"]
      public int reward_lv;//sample : 1 [required]["type":"int"]
    }
    public Mail_Receiveall.Receive_List[] receive_list;// [required]["type":"array"]
    public int[] receive_mail_id;// [required]["type":"array"]
  }
}
