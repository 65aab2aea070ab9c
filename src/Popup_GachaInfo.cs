/*
 * Shows a gacha popup that lists reward slots, filters them by tab, and offers a confirm button
 * that closes it. SetInfo stores the reward array. When the panel opens, OnIn takes one pooled
 * slot per reward and then shows tab 0, which means all types. Each tab change turns on the
 * matching slots and turns off the rest. It then moves the shown slots to the front, grouped by
 * type and sorted by talent, and scrolls to the top. The slider and the scroll view mirror each
 * other in opposite directions. Closing or reopening the panel returns every slot to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_GachaInfo : GamePanel {
    public GameObject[] tab_Objs;
    public GameObject item_Obj;
    public GameObject confirm_Obj;
    public UnityEngine.UI.ScrollRect item_ScrollRect;
    public Slider slider;
    public Text title_text;

    /// <summary>
    /// Filled only by SetInfo, which must run before OnIn, because CreateItemsAndSetInfo reads its
    /// Length and would fail while it is null.
    /// </summary>
    private APIClass.Gacha_List.Reward_List[] m_RewardList = null;
    private ENUM.GACHA_TAB_TYPE m_NowTab;

    /// <summary>
    /// Pool key shared by every spawn and despawn call below, so Reset returns exactly the slots
    /// that CreateItemsAndSetInfo took.
    /// </summary>
    private readonly string ITEM_OBJ_TAG = "GACHA_OBJ";

    List<GameObject> m_ItemObjList = new List<GameObject>();
    Color m_OnColor = new Color(250.0f/255, 248.0f/255, 217.0f/255);
    Color m_OffColor = new Color(216.0f/255, 171.0f/255, 148.0f/255);
    private void Awake(){
        foreach(var btn in tab_Objs){
            // Assignment, not +=, so this handler replaces any click handler already set on these
            // objects.
            EventListener.Get(btn).onClick = OnClickFunction;
        }
        EventListener.Get(confirm_Obj).onClick = OnClickFunction;

        SetUILocalizationLabel();

        // Each listener writes the other control's value. When the two already agree, the write
        // changes nothing, so the two controls settle.
        item_ScrollRect.onValueChanged.AddListener((a)=>{
            ChangeScrollPos();
        });

        slider.onValueChanged.AddListener((a)=>{
            ChangeSliderPos();
        });
    }
    public void ChangeScrollPos(){
        // The slider grows downward while the normalized scroll position falls. At the top (1.0)
        // the slider reads 0, and halfway (0.5) it reads 0.5.
        slider.value = 1.0f - item_ScrollRect.verticalNormalizedPosition;
    }
    public void ChangeSliderPos(){
        item_ScrollRect.verticalNormalizedPosition = 1.0f - slider.value;
    }

    public override void In() {
        Reset();
        // Resets the first tab's toggle and its label colour before the base open logic runs. OnIn
        // then selects tab 0 to match.
        tab_Objs[0].GetComponent<Toggle>().isOn = true;
        ChangeButton(tab_Objs[0].GetComponent<Toggle>());
        base.In();
        
    }

    protected override void OnIn() {
        CreateItemsAndSetInfo();
        // 初始為 all
        SetNowTab(0);
    }
    
    protected override void OnOut() {
        Reset();
    }
    
    public override void SetInfo(params object[] data) {
        // The params array itself is cast. This only works when the caller passed a Reward_List[]
        // directly; any other array throws InvalidCastException.
        m_RewardList = (APIClass.Gacha_List.Reward_List[])data;
    }
    public void ChangeButton(Toggle obj){
        ElneRo.Utility.GetComponent<Text>( obj.gameObject, "Label").color = obj.isOn ? m_OnColor : m_OffColor; 
    }
    public void SetNowTab(int type){
        // The int comes straight from the caller and is cast to the enum unchecked. The value 0 is
        // treated as the all tab further down.
        m_NowTab = (ENUM.GACHA_TAB_TYPE)type;
        OpenItemsWithTargetTab(m_NowTab);
    }

    private void ChangeTabImage(ENUM.GACHA_TAB_TYPE gachaTabType,bool turnOn = false){
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
        ElneRo.Utility.GetComponent<Image>(tab_Objs[(int)gachaTabType], "Image").sprite = turnOn ?
            ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) :
            ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
        ElneRo.Utility.GetComponent<Image>(tab_Objs[(int)gachaTabType], "Image").SetNativeSize();
        ElneRo.Utility.GetComponent<Text>( tab_Objs[(int)gachaTabType], "Text").color = turnOn ? m_OnColor : m_OffColor; 
    }

    private void OpenItemsWithTargetTab(ENUM.GACHA_TAB_TYPE tabType) {
        List<GameObject> targetGameObjectList = new List<GameObject>();
        foreach (var one in m_ItemObjList)
        {
            // Tab 0 matches every slot. Any other tab matches only slots whose Type equals its
            // number.
            if (one.GetComponent<Gacha_OneSlot>().Type == (int)tabType || (int)tabType == 0)
            {
                one.SetActive(true);
                targetGameObjectList.Add(one);
            }
            else {
                one.SetActive(false);
            }
        }
        // Only the slots shown are passed in, so they are moved to the front of the sibling order
        // ahead of the hidden ones.
        ReSortBagItem(targetGameObjectList);

        // The layout is rebuilt first, so the content size fits the slots just turned on or off
        // before the scroll resets to the top (1).
        LayoutRebuilder.ForceRebuildLayoutImmediate(item_ScrollRect.GetComponent<RectTransform>());
        item_ScrollRect.verticalNormalizedPosition = 1;
    }

    private void ReSortBagItem(List<GameObject> itemList) {
        Dictionary<int, List<GameObject>> sortClassList = new Dictionary<int, List<GameObject>>();
        // Groups the slots by Type and orders each group by Talent, highest first. For types 1, 2,
        // 1 with talents 3, 5, 7, group 1 becomes [7, 3] and group 2 becomes [5].
        sortClassList = itemList.GroupBy(o => o.GetComponent<Gacha_OneSlot>().Type).ToDictionary(o => o.Key, o => o.OrderByDescending(oneSlot=>oneSlot.GetComponent<Gacha_OneSlot>().Talent).ToList());

        int counter = 0;
        foreach (var key in sortClassList.Keys)
        {
            for (var i = 0; i < sortClassList[key].Count; i++)
            {
                // One counter runs across all groups, giving consecutive sibling indices from 0.
                // The example above ends in the sibling order 7, 3, 5.
                sortClassList[key][i].transform.SetSiblingIndex(counter);
                counter++;
            };
        }

    }
    private void CreateItemsAndSetInfo() {
        // 先清空所有 item
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        
        for (int i = 0; i < m_RewardList.Length; i++) {
            var item = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, item_Obj, m_ItemObjList);
            item.GetComponent<Gacha_OneSlot>().SetGachaOneSlotInfo(m_RewardList[i]);
            item.SetActive(true);
        }
    }

    public void Reset() {
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }
    
    private void SetUILocalizationLabel() {
        title_text.text = Localization.GetString("023000014");
        tab_Objs[0].GetComponent<Text>("Label").text = Localization.GetString("023000004");
        tab_Objs[1].GetComponent<Text>("Label").text = Localization.GetString("033000016");
        tab_Objs[2].GetComponent<Text>("Label").text = Localization.GetString("023000021");
        tab_Objs[3].GetComponent<Text>("Label").text = Localization.GetString("023000022");
        confirm_Obj.GetComponent<Text>("Text").text = Localization.GetString("016000005");
    }
    /// <summary>
    /// Only the confirm object closes the popup. Tab clicks reach this method but do nothing here.
    /// </summary>
    public void OnClickFunction(GameObject obj) {
        if (obj == confirm_Obj) {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel( ENUM.PopPanelType.GachaInfo );
        }
    }
}
