/*
 * Shows a popup listing one pooled slot per event stage in the player's event-stage data, and
 * refreshes the lobby's event-stage red point when closed. In() builds the slots before the base
 * transition, OnIn resets and re-enables scrolling, and OnOut returns the tracked slots to the
 * pool. RemoveOneSlotObj despawns a single slot while the lobby is current, and once none remain a
 * message closes all popups and turns off the lobby stage button.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using ENUM;

public class Popup_ChoiceEventStage : GamePanel
{
    public Text titleText;
    public GameObject closeBtnObj;
    public GameObject choiceEventStageObj;
    public ScrollRect scrollRect;

    /// <summary>
    /// Pool tag shared by every spawn and despawn call, so slots return to the pool they came from.
    /// </summary>
    private const string CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG = "CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Slots spawned for the current opening; passed to the pool on spawn and on OnOut, and pruned
    /// by RemoveOneSlotObj.
    /// </summary>
    private List<GameObject> m_ChoiceEventStageOneSlotObjList = new List<GameObject>();

    //------------------------------------------------
    // private method
    //------------------------------------------------
    #region
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    public override void In()
    {
        // Scrolling stays off while slots are created and the panel comes in; OnIn turns it back
        // on after setting the position.
        scrollRect.enabled = false;
        CreateOneSlotObjsAndSetInfo();

        base.In();
    }

    protected override void OnIn()
    {
        // In Unity's normalized vertical position 1 is the top, so the list opens at its first
        // slot.
        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.enabled = true;
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000121");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");

            // Recomputed before the popup closes; it has no effect unless the lobby is the current
            // panel.
            CheckLobbyIconRedPoint();
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceEventStage);
        }
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG, m_ChoiceEventStageOneSlotObjList);
    }

    private void CreateOneSlotObjsAndSetInfo()
    {
        var keys = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.data_Dict.Keys;
        foreach (var key in keys)
        {
            var oneSlot = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG, choiceEventStageObj, m_ChoiceEventStageOneSlotObjList);
            // Each slot receives its event-stage key; slot order follows the dictionary's key
            // enumeration.
            oneSlot.GetComponent<ChoiceEventStage_OneSlot>().SetInfo(key);
            oneSlot.SetActive(true);
        }
    }

    public void RemoveOneSlotObj(GameObject oneSlotObj)
    {
        // Outside the lobby the call does nothing and the slot stays in the list.
        if (MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG, oneSlotObj, true);
            m_ChoiceEventStageOneSlotObjList.Remove(oneSlotObj);

            // Reached only when the slot just removed was the last one.
            if (m_ChoiceEventStageOneSlotObjList.Count == 0)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("3107"), new UnityAction[] { new UnityAction(() => 
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).ForceSetStageButton(false);
                    MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
                }) });   // 挑戦可能なイベントステージはなくなったため終了します。
            }
        }
    }

    private void CheckLobbyIconRedPoint()
    {
        // check stage
        if (MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby)
        {
            // Becomes true at the first star box whose state is CanOpen; the break after each loop
            // exits all three at once.
            bool show = false;
            var keys = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.data_Dict.Keys;
            foreach (var key in keys)
            {
                var cur = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.data_Dict.Keys;
                foreach (var area_key in cur)
                {
                    var area = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(area_key);
                    // An area belongs to the event stage when its group string, loaded with an
                    // empty default, equals the stage key.
                    if (Utility.LoadString(area.group, "") == key)
                    {
                        for (int i = 0; i < area.star_box.Length; ++i)
                        {
                            var box_key = area.star_box[i];
                            var state = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(box_key);
                            if (state == ENUM.BoxOpenType.CanOpen)
                            {
                                show = true;
                                break;
                            }
                        }
                    }

                    if (show)
                        break;
                }

                if (show)
                    break;
            }
            // The result is stored in the shared spot list, then read back for the lobby top
            // panel, which is skipped when its script lookup returns null.
            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.event_stage = show;

            if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top) != null)
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).SetEventStageBtnRedPoint(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.event_stage);
        }
    }
    #endregion
}
