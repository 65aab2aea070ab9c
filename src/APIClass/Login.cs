using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

namespace APIClass {
  /// <summary>
  /// 登入請求
  /// </summary>
  public class Login {
    public string uid;//[required]["type":"string"]
    public string session;//sample : session_key [required]["type":"string"]
    public string merged_server_id;//sample : 1 [required]["type":"string"]
    public string master_version;//sample : L1.0.0 [required]["type":"string"]
    public string trans_version;//sample :  [required]["type":"string"]
    /// <summary>
    /// system_guard is a required bool with sample true.
    /// </summary>
    public bool system_guard;//sample : true [required]["type":"boolean"]
  }
}
