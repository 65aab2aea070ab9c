/*
 * Fills one gacha banner page from a Gacha_List_Data record: title and gradient colors, the pull
 * buttons, the reception-item count, a daily or free pull counter, a banner image and a countdown
 * to the end time. SetInfo is the entry point; it stores the record and gachaIndex, then calls the
 * helpers, which all read gachaData. Once gachaData is set, Update re-runs CheckLimitTime every
 * frame so the countdown keeps moving. Banner sprites are cached per URL in mSpriteDic, and
 * alreadyLoad keeps the same URL from being requested twice.
 */
using static APIClass.Gacha_List;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SubCategory;

public class GachaView : MonoBehaviour {

  public GameObject amount_obj;
  public GameObject itemCount_obj;
  public GameObject rewardList_btn;
  public GameObject oneGacha_btn;
  public GameObject tenGacha_btn;
  public GameObject help_btn;

  public Image banner_Image;
  public Image loading_Image;

  public Text title_text;
  public Text timeTitle_text;
  public Text time_text;

  /// <summary>
  /// Null until SetInfo runs; Update skips the countdown while it is null.
  /// </summary>
  private Gacha_List_Data gachaData;
  private int gachaIndex;

  private readonly string whiteColor = "<color=#FFFFFFFF>";
  private readonly string redColor = "<color=#FF3000FF>";
  private readonly string endColor = "</color>";

  /// <summary>
  /// URLs whose download was already started, so later calls for the same banner do not start
  /// another request.
  /// </summary>
  private List<string> alreadyLoad = new List<string>();
  private Dictionary<string, Sprite> mSpriteDic = new Dictionary<string, Sprite>();

  private void Start() {
    EventListener.Get(rewardList_btn).onClick = OnClickFunction;
    EventListener.Get(help_btn).onClick = OnClickFunction;
  }

  private void Update() {
    if (gachaData != null) {
      CheckLimitTime();
    }
  }

  public void SetInfo(Gacha_List_Data data, int _gachaIndex) {

    // The help button is shown only when the login data has system_guard set; OnClickFunction
    // checks the same flag again.
    help_btn.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().system_guard);
    gachaData = data;
    gachaIndex = _gachaIndex;


    title_text.text = Localization.GetString(data.title);
    title_text.GetComponent<GradientColor>().firstColor = Utility.HexToColor(data.title_color_1);
    title_text.GetComponent<GradientColor>().m_SecondColor = Utility.HexToColor(data.title_color_2);

    Utility.GetComponent<Text>(rewardList_btn, "Btn_Text").text = Localization.GetString("023000005");


    // With two or more gacha entries, entry 0 goes to the one-pull button and entry 1 to the
    // ten-pull button. With a single entry only the ten-pull button is shown, and it gets entry 0.
    if (gachaData.gachas.Length >= 2) {
      oneGacha_btn.SetActive(true);
      tenGacha_btn.SetActive(true);
      oneGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(gachaData, 0, gachaIndex);
      tenGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(gachaData, 1, gachaIndex);
    } else {
      oneGacha_btn.SetActive(false);
      tenGacha_btn.SetActive(true);
      tenGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(gachaData, 0, gachaIndex);
    }

    CheckItemCount();
    UpdateLimitGachaCount();
    UpdateBanner(_gachaIndex);
    CheckLimitTime();
  }

  private void CheckItemCount() {
    // The item count is shown only when the record allows a reception item; the icon is loaded
    // from that item's icon_resource into the child named "Item_RawImage".
    if (gachaData.could_use_reception_item) {
      //設定Item數量的物件
      itemCount_obj.SetActive(true);
      itemCount_obj.GetComponent<Text>().text = "x " + MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gachaData.reception_item_id);

      //設定Item的Icon物件
      MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(gachaData.reception_item_id).icon_resource, Utility.GetComponent<RawImage>(itemCount_obj, "Item_RawImage"));
    } else {
      itemCount_obj.SetActive(false);
    }
  }

  private void CheckLimitTime() {
    timeTitle_text.text = Localization.GetString("023000001");
    // An end_time of 0 shows a fixed localized label instead of a countdown.
    if (gachaData.end_time == 0) {
      time_text.text = Localization.GetString("023000031");
    } else {
      CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(gachaData.end_time, true);
      // Once the time is up, the text is not overwritten, so the last countdown string stays on
      // screen.
      if (!timeLeftInfo.timeOut) {
        time_text.text = timeLeftInfo.displayString;
      }
    }
  }

  private void UpdateBanner(int index) {
    // A placeholder frame sprite is set first, so the banner is never blank while the real image
    // is missing.
    banner_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_bg_textframe");

    if (mSpriteDic.ContainsKey(gachaData.inner_bn)) {
      banner_Image.sprite = mSpriteDic[gachaData.inner_bn];
    } else {
      // The spinner rotates -360 degrees per second with linear ease and loops with no end.
      loading_Image.transform.DOLocalRotate(new Vector3(0f, 0f, -360), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

      // The literal string "null" is treated as no banner URL. The URL is added to alreadyLoad
      // right after the request, so a second SetInfo for the same gacha only shows the placeholder
      // until the download fills mSpriteDic.
      if (!alreadyLoad.Contains(gachaData.inner_bn) && gachaData.inner_bn != "null") {
        loading_Image.gameObject.SetActive(true);
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(gachaData.inner_bn, banner_Image, onBannerDownload, mSpriteDic);
        alreadyLoad.Add(gachaData.inner_bn);
      }
    }
  }

  private void onBannerDownload() {
    // If loading_Image can no longer be reached when the download finishes, the error is logged
    // instead of thrown.
    try {
      loading_Image.gameObject.SetActive(false);
    } catch {
      Utility.DebugLog("Banner download complete but gameobject is no found.");
    }
  }

  private void UpdateLimitGachaCount() {
    amount_obj.SetActive(true);

    // The branches are checked in priority order. First come remaining free pulls, or no free
    // pulls left together with no daily limit (0). Next comes a daily limit that is not -1, then
    // friend-point gachas, and last a limit of -1, which hides the counter. Example: free_last 0,
    // limit 3, limit_last 2 fails the first test and shows "2 / 3" with the daily-count title. If
    // no branch matches, amount_obj stays active with its previous text.
    if (gachaData.daily_free_last_count > 0 || (gachaData.daily_free_last_count == 0 && gachaData.daily_limit_count == 0)) {
      SetAmount(gachaData.daily_free_last_count, gachaData.daily_free_count, Localization.GetString("023000006"));
      //免費
    } else if (gachaData.daily_limit_last_count >= 0 && gachaData.daily_limit_count != -1) {
      SetAmount(gachaData.daily_limit_last_count, gachaData.daily_limit_count, Localization.GetString("023000023"));
      //每日次數
    } else if (gachaData.consumption == (int)ConsumeType.Friend) {
      // A limit of 0 makes SetAmount drop the " / max" part, so only the player's friend points
      // are shown.
      SetAmount(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.friend_point, 0, Localization.GetString("023000041"));
      //好友點數
    } else if (gachaData.daily_limit_count == -1) {
      amount_obj.SetActive(false);
      //都沒限制
    }
  }

  private void SetAmount(int last_count, int limit_count, string title) {
    string amount_str = string.Empty;
    string left_color = string.Empty;
    // Example: last 0 and limit 10 give "<color=#FF3000FF>0</color> / 10", red because nothing is
    // left. Last 4 and limit 0 give a white "4" with no suffix.
    string limitStr = limit_count > 0 ? " / " + limit_count : string.Empty;

    left_color = (last_count == 0 ? redColor : whiteColor);
    amount_str = left_color + last_count + endColor + limitStr;

    MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(amount_obj, title, amount_str);
  }

  //物件點擊事件處理
  private void OnClickFunction(GameObject btn) {
    if (btn == rewardList_btn) {
      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

      MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.GachaInfo, gachaData.reward_list);
      MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.GachaInfo);
    } else if (btn == help_btn) {
      if (MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().system_guard) {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, gachaData.gacha_series_id);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
      }
    }
  }
}
