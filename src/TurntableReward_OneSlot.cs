/*
 * Shows one turntable reward tier: its pooled reward items, the required count, and a claim button
 * whose visibility, stamp and mask follow the tier's receiving status. SetInfo must be called
 * first, because it stores the ids and data that the item builder and the click handler use.
 * Clicking the button sends the receive request. On success, the returned items become ItemInfo
 * entries and a stamp animation plays, ending with a particle, a sound and the common obtain
 * display for those items. Reset restores the starting look and returns the pooled items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using CLASS;
using APIClass;
using DG.Tweening;


/// <summary>
/// 小骨轉盤 單格獎勵
/// </summary>
public class TurntableReward_OneSlot : MonoBehaviour,IReset {

    #region 參數
    /// <summary>
    /// Pool tag under which this slot's reward items are spawned and despawned.
    /// </summary>
    private readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG";

    public GameObject rewardOneSlot_obj;
    public GameObject geted_obj;
    public GameObject get_btn;
    public Image mask_image;
    public Text countTip_text;
    public Text tip_text;
    public Text count_text;
    public float getScaleSpeed;
    public float getAlphaSpeed;

    private List<GameObject> rewardList = new List<GameObject>();
    /// <summary>
    /// Running stamp tween; it is killed before a new one starts, so two sequences never drive the
    /// stamp at the same time.
    /// </summary>
    private Sequence getSequence;

    private Event_Get_Turntable_List.Activity_Reward_List_Data reward_data;
    private string rewardAID = string.Empty;
    private string activeID = string.Empty;
    /// <summary>
    /// Filled by the receive callback and shown by the animation's final callback.
    /// </summary>
    private ItemInfo[] itemInfoList;
    #endregion
    private void Start()
    {
        EventListenerScroll.Get(get_btn).onClick += OnClickFunction;
    }

    public void SetInfo(string active_id, string aid, Event_Get_Turntable_List.Activity_Reward_List_Data data){
        activeID = active_id;
        rewardAID = aid;
        reward_data = data;

        countTip_text.text = Localization.GetString("041000030");
        tip_text.text = Localization.GetString("041000031");
        // need_extraction_qty is shown as the required count beside the two localized labels.
        count_text.text = reward_data.need_extraction_qty.ToString();

        SetButtonState();
        CreateReward();

    }

    private void CreateReward()
    {
        // Returning the old items first keeps a repeated SetInfo from stacking reward items.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);

        for(int i = 0;i < reward_data.reward_list.Length; i++)
        {
            Event_Get_Turntable_List.Reward_List_Data rewardData = reward_data.reward_list[i];
            GameObject rewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);

            // Only reward_type 2 gets long-press details. Items of type 6 or 4 also pass reward_lv
            // to SetInfo.
            if (rewardData.reward_type == 2)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == 6 || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == 4)
                {
                    rewardObj.GetComponent<Item_OneSlot2>().SetInfo(rewardData.reward_id, (int)rewardData.quantity, (int)rewardData.reward_lv, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardObj.GetComponent<Item_OneSlot2>().SetInfo(rewardData.reward_id, (int)rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                rewardObj.GetComponent<Item_OneSlot2>().SetInfo(rewardData.reward_id, (int)rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type);
            }
            rewardObj.SetActive(true);
        }
    }

    private void SetButtonState()
    {
        // The button shows only at status 1, and the mask only at status 0. Status 3 shows the
        // stamp at its final scale and full alpha. Other statuses leave the stamp as it was.
        get_btn.SetActive(reward_data.receiving_status == 1);
        if (reward_data.receiving_status == 3)
        {
            geted_obj.transform.localScale = new Vector3(1, 1, 0);
            geted_obj.transform.SetAlpha(1);
        }
        mask_image.gameObject.SetActive(reward_data.receiving_status == 0);
    }

    private void SetItemInfoList(int index, Event_Turntable_List_Receive.Receive_List_Data data)
    {
        // itemInfoList must already be sized; the receive callback allocates it before calling
        // this.
        itemInfoList[index] = new ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, (int)data.quantity, (int)data.reward_lv);
    }

    #region 動畫

    private void GetAnimation()
    {
        float alpha = 0;
        get_btn.SetActive(false);
        getSequence.Kill();
        // The stamp starts at double size and fully transparent, then shrinks to 1 while it fades
        // in.
        geted_obj.transform.localScale = new Vector3(2, 2, 0);
        geted_obj.transform.SetAlpha(0);
        ParticleSystem particle = MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GetTurntableList>(ENUM.PopPanelType.TurntableReward).GetParticle();
        // The popup's particle is moved under the stamp and centred on it.
        particle.transform.SetParent(geted_obj.transform);
        particle.transform.localPosition = Vector3.zero;
        getSequence = DOTween.Sequence();
        // Join runs the alpha tween alongside the scale tween, and AppendCallback fires after both
        // end. With getScaleSpeed 0.3 and getAlphaSpeed 0.5, it fires at 0.5 s.
        getSequence.Append(geted_obj.transform.DOScale(Vector3.one, getScaleSpeed).SetEase(Ease.InBack))
                   .Join(DOTween.To(() => alpha, x => alpha = x, 1, getAlphaSpeed).OnUpdate(() => {
                       geted_obj.transform.SetAlpha(alpha);
                   }))
                   .AppendCallback(() => {
                       particle.Play();
                       MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su02");
                       MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoList);
                   });
    }
    #endregion

    #region API
    private void OnEvent_Turntable_List_Receive(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
        {
            // The array is sized to the length of receive_list, so an empty list gives an empty
            // array. On failure nothing is built or animated.
            itemInfoList = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_List_Receive().receive_list.Length];
            for (int i = 0; i < itemInfoList.Length; i++)
            {
                SetItemInfoList(i, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_List_Receive().receive_list[i]);
            }
            GetAnimation();
        }
    }
    #endregion
    #region Function

    public void Reset()
    {
        // Puts back the state that GetAnimation starts from: button shown, stamp at double scale
        // and transparent, mask hidden.
        get_btn.SetActive(true);
        geted_obj.transform.localScale = new Vector3(2, 2, 0);
        geted_obj.transform.SetAlpha(0);
        mask_image.gameObject.SetActive(false);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }

    #endregion
    #region 按鈕事件

    private void OnClickFunction(GameObject btn)
	{
        if (btn == get_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The result arrives in OnEvent_Turntable_List_Receive, which starts the animation
            // only on success.
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Turntable_List_Receive(activeID, rewardAID, OnEvent_Turntable_List_Receive);
        }
	}

	#endregion

}
