/*
 * Shows the arena battle report popup. In() requests realtime ranking data and, only when that
 * succeeds, spawns one pooled row per opponent entry before letting the base panel open. OnOut
 * clears each row's result icon and head texture, then returns the rows to the pool. The slider
 * follows the scroll view with the same inverted mapping in both directions, so slider 0 is the
 * top of the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class Popup_ArenaReport : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject reportObj;
    public Text titleText;
    public ScrollRect scrollRect;
    public Slider slider;
	
	/// <summary>
	/// Sprite names for the result icon, loaded through SpriteManager for each row.
	/// </summary>
	private const string WIN_SPRITE_NAME = "common_icon_winner";
    private const string LOSE_SPRITE_NAME = "common_icon_fail";
    private readonly string REPORT_OBJ_TAG = "REPORT_OBJ_TAG";
    private List<GameObject> m_ReportObjList = new List<GameObject>();

    /// <summary>
    /// Top and bottom gradient colors for the result text, one pair for wins and one for losses.
    /// </summary>
    private Color winColorStart = Utility.HexToColor("ff7d02ff");
    private Color winColorEnd = Utility.HexToColor("ffff00ff");
    private Color loseColorStart = Utility.HexToColor("a7a7a7ff");
    private Color loseColorEnd = Utility.HexToColor("f8f8ff");

    /// <summary>
    /// Compared against battle_result; only 1 counts as a win.
    /// </summary>
    private enum BattleResult
    {
        Lose = 0,
        Win = 1,
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }
	
	public override void In()
    {
        GameAPI.Instance.Player_Ranking_Realtime_Dojo((isSuccess, errorCode, userData) =>
        {
            // On failure no rows are built and base.In() is not called, so the popup stays closed.
            if (isSuccess == true)
            {
                CreateReportAndSetInfo();
                base.In();
            }
        }, true, null);
    }

    protected override void OnOut()
    {
        // Drops each row's sprite and head texture before despawning, so inactive pooled rows keep
        // no image references.
        foreach (GameObject copyReportObj in m_ReportObjList)
        {
            Utility.GetComponent<Image>(copyReportObj, "Result/Image").sprite = null;
            Utility.GetComponent<RawImage>(copyReportObj, "Character/CharHead_RawImage").texture = null;
        }
        PoolManager.Instance.DespawnList(REPORT_OBJ_TAG, m_ReportObjList);
    }

    protected override void OnIn()
    {
        scrollRect.verticalNormalizedPosition = 1;
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        scrollRect.onValueChanged.AddListener((a) => ChangeScrollPos());
        slider.onValueChanged.AddListener((a) => ChangeSliderPos());
    }

    public void ChangeScrollPos()
    {
        // Inverted because a scroll position of 1 is the top while the slider starts at 0.
        slider.value = 1 - scrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        scrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("025000008");
        Utility.GetComponent<Text>(reportObj, "Power/Title_Text").text = Localization.GetString("036000033");
        Utility.GetComponent<Text>(reportObj, "Rank/Title_Text").text = Localization.GetString("025000033");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ArenaReport);
        }
    }

    private void CreateReportAndSetInfo()
    {
        // Rows follow the order of dojo_list_data; each clone is named by the opponent's uid.
        foreach (APIClass.Player_Ranking_Realtime_Dojo.Dojo_List_Data combatPlayerData in GameAPI.Instance.GetPlayer_Ranking_Realtime_Dojo().dojo_list_data)
        {
            GameObject reportObjClone = PoolManager.Instance.SpawnInList(REPORT_OBJ_TAG, reportObj, m_ReportObjList);
            reportObjClone.name = combatPlayerData.uid;
            Utility.GetComponent<Text>(reportObjClone, "PlayerName/Text").text = DataManager.Instance.GetNickName(combatPlayerData.nickname);
            Utility.GetComponent<Text>(reportObjClone, "Power/Value_Text").text = combatPlayerData.team_power.ToString();
            Utility.GetComponent<Text>(reportObjClone, "Rank/Value_Text").text = combatPlayerData.rank.ToString();
            // Loads the head image of the opponent's leader unit into the row's RawImage.
            AssetBundleManager.Instance.LoadCharacterHead(combatPlayerData.leader_unit.unit_id, Utility.GetComponent<RawImage>(reportObjClone, "Character/CharHead_RawImage"), false);
            // Any battle_result other than 1, including an unknown code, takes the losing branch.
            if (combatPlayerData.battle_result == (int)BattleResult.Win)
            {
                Utility.GetComponent<Image>(reportObjClone, "Result/Image").sprite = SpriteManager.Instance.LoadSprite(WIN_SPRITE_NAME);
                Utility.GetComponent<Text>(reportObjClone, "Result/Text").text = Localization.GetString("025000011");
                Utility.GetComponent<TextGradient>(reportObjClone, "Result/Text").topColor = winColorStart;
                Utility.GetComponent<TextGradient>(reportObjClone, "Result/Text").bottomColor = winColorEnd;
            }
            else
            {
                Utility.GetComponent<Image>(reportObjClone, "Result/Image").sprite = SpriteManager.Instance.LoadSprite(LOSE_SPRITE_NAME);
                Utility.GetComponent<Text>(reportObjClone, "Result/Text").text = Localization.GetString("025000010");
                Utility.GetComponent<TextGradient>(reportObjClone, "Result/Text").topColor = loseColorStart;
                Utility.GetComponent<TextGradient>(reportObjClone, "Result/Text").bottomColor = loseColorEnd;
            }
            reportObjClone.SetActive(true);
        }
    }
}
