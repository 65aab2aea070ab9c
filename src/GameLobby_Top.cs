/*
 * Drives the lobby's top bar. On In it reads player, party, event and mission data from GameAPI,
 * fills the name, level, exp, VIP, gold, stamina and party power labels, and shows or hides the
 * first-purchase, IAP and event-stage buttons. Every button goes through one click handler, which
 * plays a sound and opens the matching panel or popup, sometimes only after a server call
 * succeeds. main_power is summed during In and zeroed in OnOut, and GameManager's stamina callback
 * is attached in In and cleared in OnOut and OnDisable. While the first-purchase event applies, a
 * DOTween sequence keeps popping the tip bubble in and out.
 */
using DG.Tweening;
using DG.Tweening.Core;
using ElneRo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameLobby_Top : GamePanel
{
    public Text name_Text;
    public Text power_Text;
    /// <summary>
    /// Character ids of the main party. Party "1" from the server replaces this array when it
    /// exists; otherwise the previous array (five zeros at start) is kept.
    /// </summary>
    private int[] main_party = new int[5];
    /// <summary>
    /// Sum of party power. It is only added to in SetPartyPower and only zeroed in OnOut, so its
    /// value after In counts every In since the last OnOut.
    /// </summary>
    private int main_power = 0;
    public Text lv_Text;
    public Text exp_Text;
    public Text vip_Text;
    public Text gold_Text;
    public Text diamond_Text;
    public Text stamina_Text;
    public Text reChargeTime_Text;
    public Animation playerInfoAnimation;
    public GameObject playerInfo_btn;
    public GameObject gold_btn;
    public GameObject diamond_btn;
    public GameObject stamina_btn;
    public GameObject infoClose_btn;
    public GameObject mission_btn;
    public GameObject login_btn;
    [Tooltip("限時方案按鈕")]
    public GameObject firstpay_btn;
    [Tooltip("IAP按鈕")]
    public GameObject iap_btn;
    [Tooltip("上方Top至登入條按鈕")]
    public GameObject top_btn;
    public GameObject reChargeTime_obj;
    public GameObject firstPayTip_obj;
    public Image titleWord_Image;
    public GameObject vipCollider;
    public Image exp_image;
    /// <summary>
    /// Cached Player_Me data. Most refresh methods re-read it from GameAPI before use, so the
    /// labels show the latest fetched values.
    /// </summary>
    APIClass.Player_Me player;

    void Start()
    {
        // Click handlers and localized captions are set once here; the per-show data work happens
        // in In.
        RegisterBtnEvent();
        mission_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000053");
        login_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000004");
        iap_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000070");
        power_Title_Text.text = Localization.GetString("021000017");
        event_stage_button.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000119");
    }

    protected override void OnOut()
    {
        // Resetting the sum here keeps the next In from adding onto the old total.
        main_power = 0;
        GameManager.Instance.onStamina = null;
        // Kill(true) stops the looping tip bubble so it does not keep running after the lobby
        // leaves.
        firstPayTipSequence.Kill(true);
        firstpay_btn.SetActive(false);
        iap_btn.SetActive(false);
        // Alpha drops to zero so these buttons stay invisible on the next show until their icons
        // finish loading and the load callbacks raise alpha back to 1.
        firstpay_btn.transform.SetAlpha(0);
        event_stage_button.SetActive(false);
        event_stage_button.transform.SetAlpha(0, new List<string>() { "Btn_Text" });
    }

    /// <summary>
    /// Every button, including the Plus_Btn child of the gold, diamond and stamina buttons, shares
    /// OnClickFunction, which tells them apart by reference.
    /// </summary>
    void RegisterBtnEvent()
    {
        EventListener.Get(playerInfo_btn).onClick = OnClickFunction;

        EventListener.Get(gold_btn).onClick = OnClickFunction;
        EventListener.Get(diamond_btn).onClick = OnClickFunction;
        EventListener.Get(stamina_btn).onClick = OnClickFunction;

        EventListener.Get(infoClose_btn).onClick = OnClickFunction;

        EventListener.Get(vipCollider).onClick = OnClickFunction;
        EventListener.Get(mission_btn).onClick = OnClickFunction;
        EventListener.Get(login_btn).onClick = OnClickFunction;
        EventListener.Get(firstpay_btn).onClick = OnClickFunction;
        EventListener.Get(top_btn).onClick = OnClickFunction;
        EventListener.Get(iap_btn).onClick = OnClickFunction;

        EventListener.Get(gold_btn.GetGameObject("Plus_Btn")).onClick = OnClickFunction;
        EventListener.Get(diamond_btn.GetGameObject("Plus_Btn")).onClick = OnClickFunction;
        EventListener.Get(stamina_btn.GetGameObject("Plus_Btn")).onClick = OnClickFunction;

        EventListener.Get(event_stage_button).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Order matters here: party power must be summed before SetPlayerInfo writes it to
        // power_Text. isClose is reset so the next ShowUI toggle plays the close animation first.
        GameManager.Instance.onStamina = OnStamina;
        GameManager.Instance.Player_Query_Quartz(null);
        player = GameAPI.Instance.GetPlayer_Me();
        GetPartyPower();
        SetPlayerInfo();
        isClose = false;
        RefreshUI();
        CheckMissionRedPoint();
        CheckSignInRedPoint();
        CheckShowFirstPurchaseButton();
        CheckShowEventStageButton();
        base.In();
    }

    protected override void OnIn()
    {
        // The tip loop starts only when a first-transaction event exists and its received_status
        // is not NotReceived. CheckShowFirstPurchaseButton uses the same test for the button.
        bool isShowFirstPayTip = GameAPI.Instance.GetEvent_First_Transaction() != null && GameAPI.Instance.GetEvent_First_Transaction().received_status != (int)ENUM.ReceivedStatus.NotReceived;
        if (isShowFirstPayTip)
        {
            ShowFirstPayTip();
        }
    }

    void RefreshUI()
    {
        RefreshGoldLabel();
        RefreshStaminaLabel();
        RefreshNickNameLabel();
        RefreshLevelLabel();
        titleWord_Image.sprite = SpriteManager.Instance.LoadSprite("title_lobby");
        titleWord_Image.SetNativeSize();
    }

    void SetPlayerInfo()
    {
        player = GameAPI.Instance.GetPlayer_Me();
        name_Text.text = DataManager.Instance.GetPlayerNickname();
        lv_Text.text = player.user_data.level.ToString();
        vip_Text.text = player.user_data.vip_level.ToString();
        power_Text.text = main_power.ToString();
        // The right side is the exp of the next level's entry in the level table; for example, a
        // level 9 player looks up key "10".
        exp_Text.text = player.user_data.exp.ToString() + " / " + GameAPI.Instance.GetMaster_Data_Sometimes().user_level_data.GetData((player.user_data.level + 1).ToString()).exp; //需要升的等級的經驗值
        // The float cast avoids integer division: exp 50 with next_exp 200 fills 0.25, where int
        // division would give 0.
        exp_image.fillAmount = (float)player.user_data.exp / player.user_data.next_exp;
    }

    void OnStamina(string text)
    {
        // Shows the recharge countdown text that GameManager pushes through onStamina while this
        // panel holds the callback.
        reChargeTime_Text.text = text;
    }

    void OnDisable()
    {
        GameManager.Instance.onStamina = null;
    }

    void GetPartyPower()
    {
        // Example: party {12, 7, 0, 0, 0} where only ids 12 and 7 exist in unit data adds
        // GetPower("12") + GetPower("7") to main_power.
        GetMainParty();
        APIClass.Player_Unit unit_data = GameAPI.Instance.GetPlayer_Unit();
        for (int i = 0; i < main_party.Length; i++)
        {
            SetPartyPower(unit_data, main_party[i].ToString());
        }
    }

    void GetMainParty()
    {
        APIClass.Player_Party data = GameAPI.Instance.GetPlayer_Party();
        // Only party slot "1" is treated as the main party.
        if (data.party_data.ContainsKey("1"))
        {
            main_party = data.party_data["1"];
        }
    }

    void SetPartyPower(APIClass.Player_Unit unit, string key)
    {
        // Ids with no entry in unit data add nothing.
        if (unit.unit_data.data_Dict.ContainsKey(key))
        {
            main_power += CharacterStatManager.Instance.GetPower(key);
        }
    }

    /// <summary>
    /// True after the close animation has played; In resets it to false.
    /// </summary>
    bool isClose = false;
    void ShowUI()
    {//開關 播動畫
        playerInfoAnimation.enabled = true;
        // With isClose false this plays PlayerInfoClose and flips the flag to true, so the next
        // call plays PlayerInfoOpen.
        string animName = isClose ? "PlayerInfoOpen" : "PlayerInfoClose";
        isClose = !isClose;
        playerInfoAnimation.Play(animName, PlayMode.StopAll);//設定成停止所有動畫 避免連續點擊出現錯誤動畫
    }

    /// <summary>
    /// Looping sequence for the first-purchase bubble. Each pass ends by calling ShowFirstPayTip
    /// again, which builds a fresh sequence into this field.
    /// </summary>
    Sequence firstPayTipSequence;
    /// <summary>
    /// 增加第一回合PrependCallback
    /// </summary>
    private void ShowFirstPayTip()
    {
        // The previous sequence is killed before a new one replaces the field.
        firstPayTipSequence.Kill(true);
        firstPayTipSequence = DOTween.Sequence();
        // One pass clears the text and waits 2 s, then scales the bubble up over 0.25 s with
        // OutBack and sets the localized bubble_text. It waits another 2 s, scales back to zero
        // over 0.25 s with InBack and restarts, about 4.5 s per pass.
        firstPayTipSequence.PrependCallback(
            () => { firstPayTip_obj.GetComponent<Text>("Tip_Text").text = string.Empty; }
            ).AppendInterval(2f)
            .Append(firstPayTip_obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
            {
                string lastStage_id = GameAPI.Instance.GetPlayer_Stage().stage_data.GetData(((int)ENUM.StageType.Normal).ToString()).stage.data_Dict.Keys.Last();
                string area_id = GameAPI.Instance.GetMaster_Data_Month().area_data.area_of_stage[lastStage_id];
                firstPayTip_obj.GetComponent<Text>("Tip_Text").text = Localization.GetString(GameAPI.Instance.GetEvent_First_Transaction().bubble_text);
            })
            .AppendInterval(2f).Append(firstPayTip_obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 1), 0.25f).SetEase(Ease.InBack)).AppendCallback(() =>
            {
                ShowFirstPayTip();
            });
    }

    void OnClickFunction(GameObject btn)
    {
        // Clicks are ignored while the info animation plays, so a toggle cannot start
        // mid-animation.
        if (playerInfoAnimation.isPlaying)
            return;

        if (btn == infoClose_btn)
        {
            AudioManager.Instance.PlayEffect("bat_ma_ju");
            ShowUI();
        }
        else if (btn == gold_btn || btn == gold_btn.GetGameObject("Plus_Btn"))
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
        }
        else if (btn == diamond_btn || btn == diamond_btn.GetGameObject("Plus_Btn"))
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Diamond and VIP open the same IAP panel; calling SetPanelInfo before ShowPanel
            // chooses the IAP or Vip type.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }
        else if (btn == stamina_btn || btn == stamina_btn.GetGameObject("Plus_Btn"))
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
        }
        else if (btn == vipCollider)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.Vip);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }
        else if (btn == playerInfo_btn || btn == top_btn)
        {
            APIClass.Login data = GameAPI.Instance.GetLogin();
            GameManager.Instance.ShowPlayerInfoPanel(data.uid);
        }
        else if (btn == mission_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Mission);
        }
        else if (btn == login_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.SignIn);
        }
        else if (btn == firstpay_btn)
        {
            // The panel opens only after the server call succeeds; on failure nothing visible
            // happens.
            GameAPI.Instance.Event_First_Transaction((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    AudioManager.Instance.PlayEffect("sys_ui_con02");
                    PanelManager.Instance.ShowPanel(ENUM.GamePanelType.FirstPurchase);
                }
            });
        }
        else if (btn == iap_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameAPI.Instance.Event_Get_Iap_List((isSuccess, errorCode, userData) =>
            {
                // The event IAP panel opens only if the refreshed list reports is_activity.
                if (isSuccess && GameAPI.Instance.GetEvent_Get_Iap_List().is_activity)
                {
                    PanelManager.Instance.ShowPanel(ENUM.GamePanelType.EventIAP);
                }
            });
        }
        else if (btn == event_stage_button)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            bool isOpen = false;
            // The scan stops at the first event stage whose end_at is still at or after the
            // current timestamp.
            foreach (string stageKey in GameAPI.Instance.GetPlayer_Event_Stage().stage_data.data_Dict.Keys)
            {
                if (Utility.GetTimestamp(DateTime.Now) <= GameAPI.Instance.GetPlayer_Event_Stage().stage_data.GetData(stageKey).end_at)
                {
                    isOpen = true;
                    break;
                }
            }

            if (isOpen) PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ChoiceEventStage);
            else
            {
                // When every stage has ended, the button hides itself and a toast shows instead of
                // the popup.
                event_stage_button.SetActive(false);
                PanelManager.Instance.ShowToastMessage(Localization.GetString("041000120"));
            }
        }
    }

    public void RefreshNickNameLabel()
    {
        name_Text.text = DataManager.Instance.GetPlayerNickname();
    }

    public void RefreshLevelLabel()
    {
        player = GameAPI.Instance.GetPlayer_Me();
        lv_Text.text = player.user_data.level.ToString();
    }

    public void RefreshExpLabel()
    {
        player = GameAPI.Instance.GetPlayer_Me();
        // The text and the fill both use the next level's exp from the level table, so level 9
        // reads key "10".
        int nextExp = GameAPI.Instance.GetMaster_Data_Sometimes().user_level_data.GetData((player.user_data.level + 1).ToString()).exp;
        exp_Text.text = player.user_data.exp.ToString() + " / " + nextExp.ToString(); //需要升的等級的經驗值
        exp_image.fillAmount = (float)player.user_data.exp / nextExp;
    }

    public void RefreshQuartzLabel()
    {
        if (diamond_Text != null)
        {
            diamond_Text.text = DataManager.Instance.GetPlayerTotalQuartz().ToString();
        }
    }

    public void RefreshStaminaLabel()
    {
        player = GameAPI.Instance.GetPlayer_Me();
        // Stamina above the cap shows orange-red, otherwise white. At exactly ap_max it is white
        // and the recharge timer is hidden.
        string colorHex = player.user_data.ap > player.user_data.ap_max ? "#FF4500FF" : "#FFFFFFFF";
        if (stamina_Text != null)
        {
            stamina_Text.text = "<color=" + colorHex + ">" + player.user_data.ap.ToString() + "</color> / " + player.user_data.ap_max.ToString();
        }

        // The recharge timer shows only while stamina is below the cap.
        if (player.user_data.ap < player.user_data.ap_max)
            reChargeTime_obj.SetActive(true);
        else
            reChargeTime_obj.SetActive(false);
    }

    public void RefreshGoldLabel()
    {
        player = GameAPI.Instance.GetPlayer_Me();
        if (gold_Text != null)
        {
            gold_Text.text = player.user_data.gold.ToString();
        }
    }

    /// <summary>
    /// 檢查是否顯示限時方案圖示
    /// </summary>
    private void CheckShowFirstPurchaseButton()
    {
        // The button uses the same received_status test as OnIn's tip loop.
        bool isActive = GameAPI.Instance.GetEvent_First_Transaction() != null && GameAPI.Instance.GetEvent_First_Transaction().received_status != (int)ENUM.ReceivedStatus.NotReceived;
        firstpay_btn.SetActive(isActive);
        if (isActive)
        {
            // Only after the icon loads from the asset bundle is the button made opaque and its
            // caption set, so it does not appear with an empty icon.
            AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetEvent_First_Transaction().icon, firstpay_btn.GetComponent<RawImage>("Btn_RawImage"), false, () =>
            {
                firstpay_btn.transform.SetAlpha(1f); firstpay_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString(GameAPI.Instance.GetEvent_First_Transaction().icon_text);
            });
        }
    }

    public void ShowIapIcon(bool show)
    {
        // SetActive is called only when the state actually changes.
        if (iap_btn.activeSelf != show)
        {
            iap_btn.SetActive(show);
        }
    }

    GameObject missionRedPointObj;

    private void CheckMissionRedPoint()
    {
        // Found each call through the mission button's RedPoint_Image child.
        missionRedPointObj = mission_btn.transform.Find("RedPoint_Image").gameObject;
        // The red point changes only after the mission list request succeeds; on failure it keeps
        // its current state.
        GameAPI.Instance.Mission_List((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                foreach (string refreshType in GameAPI.Instance.GetMission_List().refresh_type.data_Dict.Keys)
                {
                    foreach (string missionId in GameAPI.Instance.GetMission_List().refresh_type.GetData(refreshType).mission_data.data_Dict.Keys)
                    {
                        // The first mission in Clear status shows the red point and returns, so
                        // the hide below runs only when no mission is Clear.
                        if (GameAPI.Instance.GetMission_List().refresh_type.GetData(refreshType).mission_data.GetData(missionId).status == (int)ENUM.MissionStatus.Clear)
                        {
                            if (!missionRedPointObj.activeSelf)
                            {
                                missionRedPointObj.SetActive(true);
                            }
                            return;
                        }
                    }
                }
                if (missionRedPointObj.activeSelf)
                {
                    missionRedPointObj.SetActive(false);
                }
            }
        });
    }

    GameObject signInRedPointObj;

    private void CheckSignInRedPoint()
    {
        signInRedPointObj = login_btn.transform.Find("RedPoint_Image").gameObject;
        // The red point shows while today's sign-in is not done and hides once it is.
        if (GameAPI.Instance.GetEvent_Get_Sign_In_Form().daily_reward_data.today_sign_in)
        {
            if (signInRedPointObj.activeSelf)
            {
                signInRedPointObj.SetActive(false);
            }
        }
        else
        {
            if (!signInRedPointObj.activeSelf)
            {
                signInRedPointObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 活動關卡按鈕
    /// </summary>
    public GameObject event_stage_button;

    private void CheckShowEventStageButton()
    {
        GameAPI.Instance.Player_Event_Stage((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                // Shown whenever at least one event stage exists; whether any is still open is
                // checked on click.
                bool isActive = GameAPI.Instance.GetPlayer_Event_Stage().stage_data.Count > 0;
                event_stage_button.SetActive(isActive);
                if (isActive)
                {
                    AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetPlayer_Event_Stage().lobby_event_stage_icon_name, event_stage_button.GetComponent<RawImage>("Btn_RawImage"), false, () =>
                    {
                        // Alpha returns to 1 once the icon loads, undoing the zero set in OnOut.
                        event_stage_button.transform.SetAlpha(1f, new List<string>() { "Btn_Text" });
                    });
                }
            }
        });
    }

    public void ForceSetStageButton(bool set_btn_active)
    {
        // True maps to full alpha and false to zero, matching the values used by OnOut and the
        // load callback.
        int alphaINT = set_btn_active ? 1 : 0;
        event_stage_button.SetActive(set_btn_active);
        event_stage_button.transform.SetAlpha(alphaINT, new List<string>() { "Btn_Text" });
    }

    public void SetEventStageBtnRedPoint(bool set_active)
    {
        // Assumes the button has a RedPoint_Image child, the same one the other red points use.
        event_stage_button.transform.Find("RedPoint_Image").gameObject.SetActive(set_active);
    }

    public Text power_Title_Text;
}
