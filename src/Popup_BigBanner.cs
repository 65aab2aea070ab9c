using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First popup of the lobby's first-entry chain: today's big banners (System_Get_Banner type 1,
/// kept by DataManager), one after another. Ticking the skip toggle keeps the banners shown from
/// coming back today. Closing the last banner hands the chain back to GameLobby_Main.
/// </summary>
public class Popup_BigBanner : GamePanel
{
    public GameObject close_btn;
    public Image banner_Image;
    public Toggle skipToday_Toggle;

    private List<string> bannerIds = new List<string>();
    private int index;

    private void Awake()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        bannerIds = new List<string>(DataManager.Instance.GetTodayNeedToShowbigBannerIdList());
        index = 0;
        skipToday_Toggle.isOn = false;
        ShowBanner();
        base.In();
    }

    private void ShowBanner()
    {
        APIClass.System_Get_Banner.Banner_Data banner = DataManager.Instance.GetBigBannerData().banner_data.GetData(bannerIds[index]);
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(banner.url, banner_Image, true);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn != close_btn)
        {
            return;
        }
        AudioManager.Instance.PlayEffect("sys_ui_clo");

        index++;
        if (index < bannerIds.Count)
        {
            ShowBanner();
            return;
        }

        if (skipToday_Toggle.isOn)
        {
            SaveSkippedToday();
        }
        PanelManager.Instance.ClosePopPanel(PopPanelType.BigBanner);
        PanelManager.Instance.GetPanelScript<GameLobby_Main>(GamePanelType.GameLobby, PanelType.Main).CheckNextPopupQueue();
    }

    /// <summary>
    /// Stores today's day and the skipped ids, the keys DataManager.CheckSaveBigBannerId reads;
    /// ids skipped earlier today stay in the list.
    /// </summary>
    private void SaveSkippedToday()
    {
        string dayKey = CONST.Player_Perfs_Key_SkipBigBanner + CONST.Player_Uid;
        string idsKey = CONST.Player_Perfs_Key_BigBannerIds + CONST.Player_Uid;

        List<string> skipped = new List<string>();
        if (ObscuredPrefs.HasKey(dayKey) && ObscuredPrefs.GetInt(dayKey) == DateTime.Now.Day)
        {
            skipped = ObscuredPrefs.GetString(idsKey).Split(',').ToList();
        }
        skipped = skipped.Union(bannerIds).ToList();

        ObscuredPrefs.SetInt(dayKey, DateTime.Now.Day);
        ObscuredPrefs.SetString(idsKey, string.Join(",", skipped.ToArray()));
    }
}
