/*
 * Lists the special stages of one type (Coin, Exp or Challenge) and shows how many attempts remain
 * today. SetInfo picks the type, In loads background and music and requests the dungeon list, and
 * OnDungeon_List builds one pooled SPStage_OneSlot per stage, writes the remaining/max text, then
 * preloads assets before base.In shows the panel. OnIn scrolls to the bottom and starts each
 * slot's spine, and OnOut returns the slots to the pool. UpdateCount lowers the remaining count by
 * one and redraws the text without a new request.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SPStage_Main : GamePanel
{
    public RawImage bg_RawImage;
    public GameObject stageOneSlot_obj;
    public GameObject tip_obj;
    public GameObject limit_obj;
    public ScrollRect stageList_scrol;
    public GameObject info_btn;

    private readonly string STAGE_ITEM_TAG = "STAGE_ITEM";
    private List<GameObject> stageList = new List<GameObject>();
    private ENUM.StageType stageType = ENUM.StageType.Coin;

    private void Start()
    {
        EventListener.Get(info_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg",bg_RawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");
        MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_List(CheckType(), OnDungeon_List);
    }

    protected override void OnIn()
    {
        // A normalized position of 0 is the bottom of the ScrollRect.
        stageList_scrol.verticalNormalizedPosition = 0;

        for (int i = 0; i < stageList.Count; i++)
        {
            stageList[i].GetComponent<SPStage_OneSlot>().PlaySpine();
        }
    }

    /// <summary>
    /// _data[0] must be an ENUM.StageType and must be set before In, because In sends the type to
    /// Dungeon_List; if it is never set the type stays Coin.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        stageType = (ENUM.StageType)_data[0];
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ITEM_TAG, stageList);
        bg_RawImage.texture = null;
    }

    #region Function

    /// <summary>
    /// Maps the type to the API's number: Coin gives 1, Exp gives 2, and Challenge or any other
    /// value gives 3.
    /// </summary>
    private int CheckType()
    {
        if (stageType == ENUM.StageType.Coin) return 1;
        else if (stageType == ENUM.StageType.Exp) return 2;
        else return 3;
    }

    private void CreateStage()
    {
        // Old slots go back to the pool first, so a repeated list response rebuilds the list
        // rather than appending to it.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ITEM_TAG, stageList);

        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.Count; i++)
        {
            GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAGE_ITEM_TAG, stageOneSlot_obj, stageList);
            // Each slot gets its stage_list key by index; SPStage_OneSlot parses that key as the
            // difficulty number.
            string _key = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.GetKeyByIndex(i);
            _obj.GetComponent<SPStage_OneSlot>().SetStageInfo(stageType, _key);
            _obj.SetActive(true);
        }
    }

    public ENUM.StageType GetStageType()
    {
        return stageType;
    }

    public void UpdateCount()
    {
        APIClass.Dungeon_List dungeonList = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List();
        dungeonList.today_last_fight_count--;
        // Coin takes gold_stage_count from the VIP row for the player's vip_level, while Exp and
        // Challenge use challenge_count; with 2 left and a max of 5 the text reads "2 / 5".
        int maxTimes = stageType == ENUM.StageType.Coin ? MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData( MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).gold_stage_count : (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.challenge_count;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(limit_obj, Localization.GetString("027000011"), (int)MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().today_last_fight_count + " / " + maxTimes);
    }

    /// <summary>
    /// Only the last slot's index shows the panel; with four slots, ListIn(3) calls base.In and
    /// indexes 0 to 2 do nothing.
    /// </summary>
    public void ListIn(int index)
    {
        if (index == stageList.Count - 1) base.In();
    }
    #endregion

    #region Event Handler

    private void OnDungeon_List(bool isSuccess, int errorCode, object user_data)
    {
        // On failure nothing is built and base.In is not called, so the panel stays hidden.
        if (isSuccess)
        {
            CreateStage();
            tip_obj.SetActive(stageType == ENUM.StageType.Challenge);

            int maxTimes = stageType == ENUM.StageType.Coin ? MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).gold_stage_count : (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.challenge_count;
            MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(limit_obj, Localization.GetString("027000011"), (int)MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().today_last_fight_count + " / " + maxTimes);

            if (tip_obj.activeSelf) Utility.GetComponent<Text>(tip_obj, "Tip_Text").text = Localization.GetString("027000004");
            // base.In waits until the preload finishes and the lobby music has started.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true, false);
                base.In();
            }, true, false, 0d);
        }
    }

    /// <summary>
    /// Each type shows its own information message key; a type other than the three shows nothing
    /// after the click sound.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == info_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (stageType == ENUM.StageType.Coin)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "027000009");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
            else if (stageType == ENUM.StageType.Exp)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "027000010");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
            else if (stageType == ENUM.StageType.Challenge)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "027000003");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
    }
    #endregion
}
