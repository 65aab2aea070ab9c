/*
 * Popup that sells a skill point refill for quartz, at a price that rises with each purchase, up
 * to the count allowed by the player's VIP level. In fills the texts from current counts and must
 * run before a purchase, since it also fetches the forging panel the reply handler uses. The buy
 * button checks the allowance, then the quartz balance, then sends the request; on success the
 * reply sets skill points, counts the purchase and refreshes the skill panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using APIClass;

public class Popup_BuySkillPoint : GamePanel {

    private Forging_Main main;
    public Text title_Text;
    public Text message_Text;
    public Text tip_Text;

    public GameObject close_btn;
    public GameObject buy_btn;

    private int playerDiamond;
    private int quartz;
    /// <summary>
    /// Value that skill points are set to after a purchase, not an amount added to them.
    /// </summary>
    private int maxSkillPoint = 20;
    private int diamond_cost = 50;
	
    void Start () 
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
        EventListener.Get(buy_btn).onClick += OnClickFunction;
	}
	
    public override void In()
    {
        if (main == null) { main = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(GamePanelType.Forging, PanelType.Main); }

        title_Text.text = Localization.GetString("016000012");
        message_Text.text = Localization.GetString("015000023", new object[] { GetDiamondCost() });
        tip_Text.text = Localization.GetString("015000039", new object[] { MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_buy_count });

        Utility.GetComponent<Text>(buy_btn, "Text").text = Localization.GetString("016000007");
        Utility.GetComponent<Text>(close_btn, "Text").text = Localization.GetString("016000006");
        base.In();
    }

    /// <summary>
    /// Price of the next purchase: 50 times one more than the count already bought, so 2 bought
    /// gives 150.
    /// </summary>
    int GetDiamondCost()
    {
        return diamond_cost * (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count + 1);
    }


    /// <summary>
    /// Any button other than buy_btn is treated as close.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if (btn == buy_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Refused once the count already bought has reached the VIP allowance.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_buy_count <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000057"), 1);
            }
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() < GetDiamondCost())
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1007"), 1);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Skill_Point(OnPlayerBuySkillPoint);
            }
        }
        else
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopup(PopPanelType.BuySkillPoint);
        }
    }

    void OnPlayerBuySkillPoint(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
             return;
        }
        // Local state is updated from the reply: skill points are set to maxSkillPoint, and the
        // bought count rises, which raises the next GetDiamondCost by 50.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point = maxSkillPoint;
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count++;
        main.charSkillUp.SetInfo();
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopup(PopPanelType.BuySkillPoint);
    }

}
