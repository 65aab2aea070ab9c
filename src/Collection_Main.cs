/*
 * Drives the collection panel. In builds one group button per illustration entry from master data
 * and records each group's data, key and completion flag in parallel arrays. PopulateGroup then
 * fills the selected group's character slots, background colors and reward button. Clicking a
 * group button repopulates the panel and restyles every button, and the reward button either
 * claims the group's collect reward or opens the gacha panel. A claim runs OnSystemReceiveCollect,
 * which refetches collect info and ends in ResetState redrawing the current group, while a looping
 * DOTween sequence pops a reward tip in and out for incomplete groups.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;

public class Collection_Main : GamePanel
{
    public Image background_Image;
    public Image pattern_Image;
    public GameObject back_Btn;
    public GameObject view_Btn;
    public GameObject share_Btn;
    public GameObject goGacha_Btn;
    public GameObject background_Btn;
    public GameObject group_Obj;
    public GameObject charRaw_Obj;

    /// <summary>
    /// Pool keys under which PoolManager spawns and despawns the group buttons and the character
    /// slots.
    /// </summary>
    private const string GROUPBTN = "group_btn";
    private const string CHARRAW = "charRaw";

    /// <summary>
    /// The spawned objects are kept in these lists so the next In or PopulateGroup can despawn them
    /// back to the pool.
    /// </summary>
    private List<GameObject> groupbtn_List = new List<GameObject>();
    private List<GameObject> charRaw_List = new List<GameObject>();

    /// <summary>
    /// mainData, groupKeys and isComplete are parallel arrays indexed by group position in the
    /// order In enumerates data_Dict.Keys. GroupIndex is the selected position, and each group
    /// button is named with its position.
    /// </summary>
    private APIClass.Master_Data_Sometimes.Event_Data.Illustration[] mainData;
    private int GroupIndex;
    private string[] groupKeys;
    private bool[] isComplete;

    public GameObject gachaTip_Obj;
    /// <summary>
    /// Keys of groups whose collect reward has already been received, filled from the
    /// collect_reward_receive list.
    /// </summary>
    private List<string> hadReward = new List<string>();

    private void Start()
    {
        // Handlers are assigned with = rather than +=, so OnClickFunction replaces any earlier
        // click handler on these buttons.
        EventListener.Get(back_Btn).onClick     = OnClickFunction;
        EventListener.Get(view_Btn).onClick     = OnClickFunction;
        EventListener.Get(share_Btn).onClick    = OnClickFunction;
        EventListener.Get(goGacha_Btn).onClick  = OnClickFunction;
        EventListener.Get(background_Btn).onClick = OnClickFunction;

        Utility.GetComponent<Text>(share_Btn,  "Btn_Text").text = Localization.GetString("041000102");
        Utility.GetComponent<Text>(view_Btn,   "Btn_Text").text = Localization.GetString("041000094");
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Rebuilds the whole group list each time the panel opens. base.In runs only from the Preload
    /// callback, after the loads requested here have been queued.
    /// </summary>
    public override void In()
    {
        // 新增GachaTip
        gachaTip_Obj.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

        // Selection returns to the first group. count serves as array index and button name at
        // once.
        GroupIndex = 0;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(GROUPBTN, groupbtn_List);

        int count = 0;
        // ------------- Prepare data
        mainData = new APIClass.Master_Data_Sometimes.Event_Data.Illustration[MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().event_data.illustration.Count];
        groupKeys = new string[MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().event_data.illustration.Count];
        isComplete = new bool[MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().event_data.illustration.Count];

        // These received keys decide each group's red dot below and the reward button's state in
        // SetGetRewardBtn.
        foreach (string item in MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive)
        {
            hadReward.Add(item);
        }

        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().event_data.illustration.data_Dict.Keys)
        {
            mainData[count] = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().event_data.illustration.GetData(key);

            int[] unitId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().event_data.illustration.GetData(key).unit_array;

            GameObject groupbtn = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(GROUPBTN, group_Obj, groupbtn_List);
            // The button is named with its position, so OnClickGroup and ResetState can read the
            // index back with Utility.LoadInt.
            groupbtn.name = count.ToString();
            groupbtn.GetComponent<Text>("Btn_Text").text = Localization.GetString(mainData[count].string_array[0]);

            // RedPoint
            if (!hadReward.Contains(key))
                groupbtn.transform.Find("RedPoint").gameObject.SetActive(MonoBehaviourSingleton<DataManager>.Instance.CheckCollectionComplete(unitId));
            else groupbtn.transform.Find("RedPoint").gameObject.SetActive(false);

            // The red dot set just above is lit only for a group that is complete and not yet
            // claimed. isComplete stores the same CheckCollectionComplete result for the reward
            // button.
            groupKeys[count]  = key;
            isComplete[count] = MonoBehaviourSingleton<DataManager>.Instance.CheckCollectionComplete(unitId);

            // The icon loads asynchronously, and SetNativeSize in the callback sizes the RawImage
            // to the texture once it arrives.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(mainData[count].string_array[1], groupbtn.GetComponent<RawImage>("Icon_RawImage"), false,
                () =>
                {
                    groupbtn.GetComponent<RawImage>("Icon_RawImage").SetNativeSize();
                });

            EventListenerScroll.Get(groupbtn).onClick = OnClickGroup;
            groupbtn.SetActive(true);

            // Only the first button starts in the selected style, matching GroupIndex 0.
            if (count == 0)
            {
                ChangeBtnState(groupbtn, true); // 第一個Btn是ON
            }
            else
            {
                ChangeBtnState(groupbtn, false);
            }
            count++;
        }

        // The first group is filled before Preload is called, so its character loads are requested
        // before base.In runs.
        PopulateGroup(GroupIndex);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            base.In();
        }, true, false);
    }

    protected override void OnIn()
    {
    }

    // The tip loop stops while the panel is away; In starts it again through PopulateGroup.
    protected override void OnOut()
    {
        // Killing the sequence also drops its pending callback, so ShowTip does not queue another
        // loop.
        tipTween.Kill();
    }

    /// <summary>
    /// Walks every spawned group button. When the clicked button's name differs from GroupIndex,
    /// the panel is repopulated with that group. The clicked button is then styled on and every
    /// other button off. For example, with GroupIndex 0, clicking button "2" fills group 2, and
    /// clicking "2" again only restyles the buttons.
    /// </summary>
    private void OnClickGroup(GameObject btn)
    {
        for (int i = 0; i < groupbtn_List.Count; i++)
        {
            // ON/OFF Select
            if (btn == groupbtn_List[i] && GroupIndex.ToString() != btn.name)
            {
                PopulateGroup(Utility.LoadInt(btn.name, 0));
            }

            if(btn == groupbtn_List[i])
            {
                ChangeBtnState(groupbtn_List[i], true);
            }
            else
            {
                ChangeBtnState(groupbtn_List[i], false);
            }
        }
    }

    /// <summary>
    /// Each lookup finds a child by name, so every group button needs ButtonBg_Image, Icon_RawImage
    /// and Btn_Text children. The selected style uses a 0.8 background, a full-size white icon
    /// raised to y 34.6 and white-to-cream text. The unselected style uses a 0.65 background and a
    /// gray 0.8 icon at y 11, with black text and a gray outline.
    /// </summary>
    private void ChangeBtnState(GameObject obj, bool isOn)
    {
        if (isOn)
        {
            obj.GetComponent<RectTransform>("ButtonBg_Image").localScale = new Vector2(0.8f, 0.8f);
            obj.GetComponent<Image>("ButtonBg_Image").color              = Color.white;
            
            obj.GetComponent<RectTransform>("Icon_RawImage").localScale  = new Vector2(1.0f, 1.0f);
            obj.GetComponent<RawImage>("Icon_RawImage").color            = Color.white;
            obj.GetComponent<RawImage>("Icon_RawImage").gameObject.transform.localPosition = new Vector3(2.8f, 34.6f, 0.0f);

            obj.GetComponent<TextGradient>("Btn_Text").topColor        = Color.white;
            obj.GetComponent<TextGradient>("Btn_Text").bottomColor     = new Color(255/255.0f, 250/255.0f, 174/255.0f);
            obj.GetComponent<BetterOutline>("Btn_Text").effectColor    = new Color(48/255.0f, 7/255.0f, 4/255.0f);
        }
        else
        {
            obj.GetComponent<RectTransform>("ButtonBg_Image").localScale = new Vector2(0.65f, 0.65f);
            obj.GetComponent<Image>("ButtonBg_Image").color              = Color.gray;
            
            obj.GetComponent<RectTransform>("Icon_RawImage").localScale  = new Vector2(0.8f, 0.8f);
            obj.GetComponent<RawImage>("Icon_RawImage").color            = Color.gray;
            obj.GetComponent<RawImage>("Icon_RawImage").gameObject.transform.localPosition = new Vector3(2.8f, 11f, 0.0f);

            obj.GetComponent<TextGradient>("Btn_Text").topColor        = Color.black;
            obj.GetComponent<TextGradient>("Btn_Text").bottomColor     = Color.black;
            obj.GetComponent<BetterOutline>("Btn_Text").effectColor    = Color.gray;
        }
    }

    /// <summary>
    /// isView is true while the CollectionOut animation has hidden the panel for viewing.
    /// background_Btn plays CollectionIn only in that state, and then clears the flag.
    /// </summary>
    private bool isView;
    private void OnClickFunction(GameObject btn)
    {
        if(btn == back_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
        }
        else if (btn == view_Btn)
        {
            panelAnimation.Play("CollectionOut");
            isView = true;
        }
        else if (btn == share_Btn)
        {
            // The result of the share arrives in OnFeedShare.
            MonoBehaviourSingleton<FBAPI>.Instance.FeedShare(string.Empty, new System.Uri("https://www.facebook.com/ExamplePage/"), string.Empty, string.Empty, string.Empty, OnFeedShare);    
        }
        else if (btn == goGacha_Btn)
        {
            // A complete and unclaimed group requests its reward. A complete group that is already
            // claimed does nothing. An incomplete group opens the gacha panel.
            if (isComplete[GroupIndex])
            {
                if (!hadReward.Contains(groupKeys[GroupIndex]))
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.System_Receive_Collectreward(groupKeys[GroupIndex], OnSystemReceiveCollect);
                }
            }
            else
            {
                // 導至轉蛋頁面
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GachaInfo);
            }
        }
        else if(btn == background_Btn && isView)
        {
            panelAnimation.Play("CollectionIn");
            isView = false;
        }
    }

    /// <summary>
    /// Clears the previous slots, sets GroupIndex and the reward button and tip for the group,
    /// applies the group's colors, and spawns one character slot per unit in unit_array.
    /// </summary>
    private void PopulateGroup(int groupIndex)
    {
        // Slots are deactivated before they are despawned, and each new slot hides itself again
        // until its own texture loads.
        foreach (GameObject item in charRaw_List)
        {
            item.SetActive(false);
        }
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHARRAW, charRaw_List);

        GroupIndex = groupIndex;

        // 按鈕狀態
        SetGetRewardBtn(groupIndex);

        background_Image.gameObject.SetActive(false);
        pattern_Image.gameObject.SetActive(false);

        // Color2 feeds the top and Color1 the bottom of each gradient. The images are turned off
        // above and back on below around this recoloring.
        background_Image.gameObject.GetComponent<TextGradient>().topColor    = Utility.HexToColor(mainData[groupIndex].BackgroundColor2);
        background_Image.gameObject.GetComponent<TextGradient>().bottomColor = Utility.HexToColor(mainData[groupIndex].BackgroundColor1);
        pattern_Image.gameObject.GetComponent<TextGradient>().topColor       = Utility.HexToColor(mainData[groupIndex].PatternColor2);
        pattern_Image.gameObject.GetComponent<TextGradient>().bottomColor    = Utility.HexToColor(mainData[groupIndex].PatternColor1);
        background_Image.gameObject.SetActive(true);
        pattern_Image.gameObject.SetActive(true);

        for (int i = 0; i < mainData[groupIndex].unit_array.Length; i++)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHARRAW, charRaw_Obj, charRaw_List);
            // The second argument is whether the player owns the unit, and false makes the slot
            // show its mask.
            obj.GetComponent<CollectionCharControl>().SetCharacter(mainData[groupIndex].unit_array[i], MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(mainData[groupIndex].unit_array[i].ToString()));
        }
    }

    /// <summary>
    /// Holds the running tip loop so SetGachaTip, SetGetRewardBtn and OnOut can kill it.
    /// </summary>
    private Sequence tipTween;
    /// <summary>
    /// One cycle scales the tip up over 0.3 s, holds it for 5 s, scales it down over 0.3 s and
    /// waits 8 s. It then calls ShowTip to build a fresh sequence, so the tip reappears every 13.6
    /// s until the loop is killed.
    /// </summary>
    private void ShowTip()
    {
        tipTween = DOTween.Sequence();
        tipTween.Append(gachaTip_Obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.3f)).SetEase(Ease.InBack)
        .AppendInterval(5.0F).Append(gachaTip_Obj.transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.3f)).SetEase(Ease.InBack)
        .AppendInterval(8.0F).AppendCallback(() =>
        {
            ShowTip();
        });
    }
    private void SetGachaTip(int groupIndex)
    {
        // The old loop is stopped first so switching groups never leaves two loops scaling the
        // same tip.
        tipTween.Kill();

        gachaTip_Obj.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

        gachaTip_Obj.GetComponent<Text>("Grid/Tip_Text").text = Localization.GetString("041000118");

        // Only the first entry of the group's common reward is shown. Its item_id selects the icon
        // from the daily item data, and its count fills Count_Text below.
        string iconId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.GetData(mainData[groupIndex].cmn_reward_id).reward_list[0].item_id).icon_resource;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(iconId, gachaTip_Obj.GetComponent<RawImage>("Grid/Item_RawImage"), false);

        gachaTip_Obj.GetComponent<Text>("Grid/Count_Text").text = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.GetData(mainData[groupIndex].cmn_reward_id).reward_list[0].count.ToString();

        ShowTip();
    }

    /// <summary>
    /// Chooses one of three button looks. A complete, unclaimed group gets a yellow button with
    /// white text. A complete, claimed group gets the same yellow sprite grayed out with gray text.
    /// An incomplete group gets a red button and starts the tip loop.
    /// </summary>
    private void SetGetRewardBtn(int groupIndex)
    {
        if (isComplete[groupIndex])
        {
            // Complete groups show no tip, so the loop is stopped and the tip is shrunk to zero.
            tipTween.Kill();
            gachaTip_Obj.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

            // 先判斷是否已經領過了
            if (!hadReward.Contains(groupKeys[groupIndex]))
            {
                goGacha_Btn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
                goGacha_Btn.GetComponent<Image>().color = Color.white;
                goGacha_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000084");
                goGacha_Btn.GetComponent<Text>("Btn_Text").color = Color.white;
            }
            else
            {
                goGacha_Btn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
                goGacha_Btn.GetComponent<Image>().color = Color.gray;
                goGacha_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000069");
                goGacha_Btn.GetComponent<Text>("Btn_Text").color = Color.gray;
            }
        }
        else
        {
            goGacha_Btn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
            goGacha_Btn.GetComponent<Image>().color = Color.white;
            goGacha_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000086");
            goGacha_Btn.GetComponent<Text>("Btn_Text").color = Color.white;

            // 跑新增的GachaTip
            SetGachaTip(groupIndex);
        }
    }

    /// <summary>
    /// On success, the server's reward list is converted into ItemInfo entries for the obtain
    /// popup. Collect info is then refetched, and ResetState runs when that call returns. A failed
    /// claim does nothing.
    /// </summary>
    private void OnSystemReceiveCollect(bool isSuccess, int errorcode, object mobj)
    {
        if (isSuccess)
        {
            APIClass.System_Receive_Collectreward.Reward_List[] rewardArray = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Collectreward().reward_list;
            CLASS.ItemInfo[] obtainItemList = new CLASS.ItemInfo[rewardArray.Length];
            for (int i = 0; i < rewardArray.Length; i++)
            {
                obtainItemList[i] = new CLASS.ItemInfo(rewardArray[i].reward_id, (ENUM.ItemOneSlotType)rewardArray[i].reward_type, rewardArray[i].quantity, rewardArray[i].reward_lv);
            }
            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(obtainItemList, true);

            MonoBehaviourSingleton<GameAPI>.Instance.System_Collect_Info(ResetState);
        }
    }

    /// <summary>
    /// Runs whatever isSuccess is. hadReward is cleared before refilling so it mirrors the
    /// refreshed list. Redrawing the current group switches its button to the claimed look, and the
    /// matching group button's red dot is turned off.
    /// </summary>
    private void ResetState(bool isSuccess, int errorcode, object mobj)
    {
        hadReward.Clear();
        foreach (string item in MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive)
        {
            hadReward.Add(item);
        }

        PopulateGroup(GroupIndex);

        foreach (GameObject item in groupbtn_List)
        {
            if (Utility.LoadInt(item.name, 0) == GroupIndex)
            {
                item.transform.Find("RedPoint").gameObject.SetActive(false);
            }
        }
    }

    private void OnFeedShare(bool isSuccess, object mobj)
    {
        if ( isSuccess )
        {            
            // After a successful share, the "collect_reward" system reward is requested. If the
            // share fails, a message is shown instead.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Receive_Systemreward("collect_reward", (bool isSuccess2, int errorCode, object userData) =>
            {
                if (isSuccess2 && MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length > 0)
                {
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length; i++)
                    {
                        // Only entries with reward_type 2 are added to the player's items here.
                        // Every entry, whatever its type, is shown in the obtain popup below.
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_type == 2)
                        {
                            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].quantity);
                        }
                    }
                    APIClass.System_Receive_Systemreward.Reward_List[] rewardArray = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list;
                    CLASS.ItemInfo[] obtainItemList = new CLASS.ItemInfo[rewardArray.Length];
                    for (int i = 0; i < rewardArray.Length; i++)
                    {
                        obtainItemList[i] = new CLASS.ItemInfo(rewardArray[i].reward_id, (ENUM.ItemOneSlotType)rewardArray[i].reward_type, rewardArray[i].quantity, rewardArray[i].reward_lv);
                    }
                    MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(obtainItemList);
                }
            }, true);
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("041000103"), MessageType.Confirm);
        }
    }
}
