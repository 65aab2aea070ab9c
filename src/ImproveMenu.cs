/*
 * Runs a menu panel with six entry buttons: gold, exp and fragment challenges, explore, arena and
 * cave. Each button has its own red-point marker. On entry the panel asks GameAPI for the system
 * spot list, loads its background, and labels the buttons once preloading completes. The spot-list
 * reply lights a button's marker only when its spot flag is set and its UI type passes the level
 * check. Leaving the panel hides all markers, and each click opens another panel through
 * PanelManager.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class ImproveMenu : GamePanel
{
    /// <summary>
    /// Each button field is paired with the red-point object that follows it. OnSystem_Spot_List
    /// shows these markers and DisableAllRedPoints hides them.
    /// </summary>
    public GameObject gold_challenge_btn;
    public GameObject gold_challenge_red_point_obj;
    public GameObject exp_challenge_btn;
    public GameObject exp_challenge_red_point_obj;
    public GameObject frag_challenge_btn;
    public GameObject frag_challenge_red_point_obj;
    public GameObject explore_btn;
    public GameObject explore_red_point_obj;
    public GameObject arena_btn;
    public GameObject arena_red_point_obj;
    public GameObject cave_btn;
    public GameObject cave_red_point_obj;
    public RawImage background_rawImage;
	public Text tip_text;

    // Use this for initialization
    public override void In()
    {
        // Red points change only inside this callback, not anywhere else in In.
        GameAPI.Instance.System_Spot_List(OnSystem_Spot_List);
        AssetBundleManager.Instance.LoadBackground("explore_bg", background_rawImage);
        // Button labels, tip text and base.In run only inside the Preload callback, so base entry
        // logic follows the labelling.
        AssetBundleManager.Instance.Preload(delegate ()
        {
            SetButton();
			tip_text.text = Localization.GetString("016000051");
            base.In();
        });
        // This is called right after Preload is requested, so button checks do not wait for the
        // Preload callback.
        SetButtonStatus();
    }

    protected override void OnOut()
    {
        // Hiding every marker on exit means a stale marker from the last visit cannot show before
        // the next spot-list reply.
        DisableAllRedPoints();
    }

    private void DisableAllRedPoints()
    {
        gold_challenge_red_point_obj.SetActive(false);
        exp_challenge_red_point_obj.SetActive(false);
        frag_challenge_red_point_obj.SetActive(false);
        explore_red_point_obj.SetActive(false);
        arena_red_point_obj.SetActive(false);
        cave_red_point_obj.SetActive(false);
    }

    private void OnSystem_Spot_List(bool isSuccess, int errorCode, object userData)
    {
        // On failure nothing changes, so markers stay hidden as OnOut left them.
        if (isSuccess)
        {
            // Both conditions must hold. For example, a true dungeon_coin flag leaves the marker
            // hidden while UIAchieveActiveLv for Gold_Challenge is false.
            gold_challenge_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.dungeon_coin && GameManager.Instance.UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.Gold_Challenge));
            exp_challenge_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.dungeon_exp && GameManager.Instance.UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.Exp_Challenge));
            frag_challenge_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.dungeon_frag && GameManager.Instance.UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.Frag_Challenge));
            explore_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.explore && GameManager.Instance.UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.Explore));
            arena_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.arena && GameManager.Instance.UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.Arena));
            cave_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.cave && GameManager.Instance.UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.Cave));
        }
    }

    private void SetButtonStatus()
    {
        // All six buttons share OnClickFunction, which tells them apart by reference, and all pass
        // the same localization key.
        GameManager.Instance.CheckUIActive(explore_btn, OnClickFunction, ENUM.UI_ACTIVE_TYPE.Explore, "016000076");
        GameManager.Instance.CheckUIActive(cave_btn, OnClickFunction, ENUM.UI_ACTIVE_TYPE.Cave, "016000076");
        GameManager.Instance.CheckUIActive(gold_challenge_btn, OnClickFunction, ENUM.UI_ACTIVE_TYPE.Gold_Challenge, "016000076");
        GameManager.Instance.CheckUIActive(exp_challenge_btn, OnClickFunction, ENUM.UI_ACTIVE_TYPE.Exp_Challenge, "016000076");
        GameManager.Instance.CheckUIActive(frag_challenge_btn, OnClickFunction, ENUM.UI_ACTIVE_TYPE.Frag_Challenge, "016000076");
        GameManager.Instance.CheckUIActive(arena_btn, OnClickFunction, ENUM.UI_ACTIVE_TYPE.Arena, "016000076");
    }

    private void SetButton()
    {
        // Each button prefab must have a Text at child path "main/Btn_Text" for its label.
        Utility.GetComponent<Text>(gold_challenge_btn, "main/Btn_Text").text = Localization.GetString("027000005");
        Utility.GetComponent<Text>(exp_challenge_btn, "main/Btn_Text").text = Localization.GetString("027000007");
        Utility.GetComponent<Text>(frag_challenge_btn, "main/Btn_Text").text = Localization.GetString("027000001");
        Utility.GetComponent<Text>(explore_btn, "main/Btn_Text").text = Localization.GetString("034000011");
        Utility.GetComponent<Text>(arena_btn, "main/Btn_Text").text = Localization.GetString("025000001");
        Utility.GetComponent<Text>(cave_btn, "main/Btn_Text").text = Localization.GetString("031000027");

        // Tip texts sit at a separate child path, "BtnTip_Text", directly under each button.
        Utility.GetComponent<Text>(gold_challenge_btn, "BtnTip_Text").text = Localization.GetString("027000006");
        Utility.GetComponent<Text>(exp_challenge_btn, "BtnTip_Text").text = Localization.GetString("027000008");
        Utility.GetComponent<Text>(frag_challenge_btn, "BtnTip_Text").text = Localization.GetString("027000002");
        Utility.GetComponent<Text>(explore_btn, "BtnTip_Text").text = Localization.GetString("034000012");
        Utility.GetComponent<Text>(arena_btn, "BtnTip_Text").text = Localization.GetString("025000002");
        Utility.GetComponent<Text>(cave_btn, "BtnTip_Text").text = Localization.GetString("031000028");
    }

    private void OnClickFunction(GameObject btn)
    {
        // A button matching none of the six fields falls through every branch and does nothing.
        if (btn == gold_challenge_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The three challenge buttons all open SPStage. They differ only in the StageType
            // given for the Main part (Coin, Exp or Challenge), and all set the Bottom part to
            // SPParty before ShowPanel.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, ENUM.StageType.Coin);
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.SPParty);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.SPStage);
        }
        else if (btn == exp_challenge_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, ENUM.StageType.Exp);
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.SPParty);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.SPStage);
        }
        else if (btn == frag_challenge_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, ENUM.StageType.Challenge);
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.SPParty);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.SPStage);
        }
        else if (btn == explore_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Explore writes SPStage's Bottom info with SelectType.Explore and then shows the
            // FieldExploration panel.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.Explore);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.FieldExploration);
        }
        else if (btn == arena_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Arena and cave open their panels without setting any panel info first.
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Arena);
        }
        else if (btn == cave_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Cave);
        }
    }
}
