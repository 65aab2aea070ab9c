/*
 * Shows the gacha lists as a three-slot carousel and, for the centered list, the reward icons and
 * a unit or item preview. Entering requests the list from the server. OnGachaList filters out
 * exhausted or fully stopped lists and picks the list to center. It then preloads the character
 * assets, and only after that preload does it finish entering the panel. The arrow buttons start a
 * slide in Update. When the slide lands, the three child views are rotated, the content snaps back
 * to the center and the views are refilled, so three objects cover any number of lists. nextIndex,
 * previousIndex and moveDir are not read.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GachaInfo_Main : GamePanel
{
    enum moveDir
    {
        NULL,
        LEFT,
        RIGHT
    }

    public FourAnchorScrollSnap fourAnchorScrollSnap;
    public GameObject unit_root, gachaScrol, buttons_obj, icon_obj;
    public GameObject[] points_obj;
    public GachaView[] gachaView;
    public GachaUnit unitView;
    public GachaItem itemView;
    public RawImage backghround_rawImage;
    /// <summary>
    /// viewIndex is the position in gachaDataList of the list shown in the center child.
    /// </summary>
    int nextIndex, viewIndex, previousIndex;
    public float item_width;
    bool isLerp;

    /// <summary>
    /// One target position per carousel child. gridIndex picks the slide target; it rests at 1, the
    /// center slot.
    /// </summary>
    List<Vector3> gridList = new List<Vector3>();
    APIClass.Gacha_List.Gacha_List_Data[] gachaDataList;
    string m_MachineID = string.Empty;
    /// <summary>
    /// Starts at the center slot; CheckLastItem treats 0 and 2 as a finished slide left or right.
    /// </summary>
    int gridIndex = 1;
    /// <summary>
    /// Despite its name, this is the maximum distance moved per frame in Update, not a time.
    /// </summary>
    float duration = 200.0f;
    List<APIClass.Gacha_List.Reward_List> m_Reward_List = new List<APIClass.Gacha_List.Reward_List>();


    void Start()
    {
        for (int i = 0; i < gachaView.Length; i++)
        {
            // With item_width 720 and three views the x positions are 720, 0 and -720, so slot 1
            // matches the (0, 540) center that UpdateScrollView snaps back to.
            gridList.Add(new Vector3(item_width - (i * item_width), 540.0f, 0.0f));
        }
        // Assignment replaces any earlier click handler on the arrow buttons instead of adding to
        // it.
        EventListener.Get(Utility.GetGameObject(buttons_obj, "Left_Btn")).onClick = OnClickFunction;
        EventListener.Get(Utility.GetGameObject(buttons_obj, "Right_Btn")).onClick = OnClickFunction;
    }

    void Update()
    {
        if (isLerp)
        {
            // Moves toward the target at up to 200 units a frame, so a 720-unit slide takes four
            // frames.
            gachaScrol.GetComponent<RectTransform>().anchoredPosition3D = Vector3.MoveTowards(gachaScrol.GetComponent<RectTransform>().anchoredPosition3D, gridList[gridIndex], duration);

            if (Vector3.Distance(gachaScrol.GetComponent<RectTransform>().anchoredPosition3D, gridList[gridIndex]) < 0.1f)
            {
                // The slide has to stop before the views rotate; otherwise the rotation would
                // rerun on every frame.
                isLerp = false;
                CheckLastItem();
                LoadUnitResources("Update");
            }
        }
    }


    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("gacha_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("gacha_bg", backghround_rawImage);
        // The "OnIn" tag comes back as userData and tells LoadUnitResources to finish entering the
        // panel once the preload is done.
        MonoBehaviourSingleton<GameAPI>.Instance.Gacha_List(OnGachaList, true, "OnIn");
    }

    protected override void OnIn()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.RemovePastPanel(ENUM.GamePanelType.GachaInfo);
        // This relies on OnGachaList having already filled gachaDataList and set viewIndex, which
        // it does before the preload callback reaches base.In.
        CreateCharIcons();
    }

    protected override void OnOut(){
        // Clearing the requested list ID makes the next entry default to the first list unless
        // SetInfo supplies one.
        m_MachineID = string.Empty;
        unitView.Reset();
        fourAnchorScrollSnap.Reset();
        Resources.UnloadUnusedAssets();
    }

    void OnGachaList(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            List<APIClass.Gacha_List.Gacha_List_Data> m_gacha_list = new List<APIClass.Gacha_List.Gacha_List_Data>();
            m_gacha_list = MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list.ToList();
            int currentIndex = -1;

            for (int i = 0; i < m_gacha_list.Count; i++)
            {
                // Drops lists with no daily uses left and lists whose draws are all stopped. The
                // i-- step rechecks the element that shifted into the removed slot.
                if ((int)m_gacha_list[i].daily_limit_last_count == 0 || !CheckGachaState(m_gacha_list[i]))
                {
                    m_gacha_list.RemoveAt(i);
                    // Records a fallback position from the last removal: i + 1, or 0 once that
                    // reaches the end of the shortened list.
                    currentIndex = i + 1 >= m_gacha_list.Count ? 0 : i + 1;
                    i--;
                }
            }
            // The filtered array is written back into the shared GameAPI cache, so later reads of
            // the list see only the remaining entries.
            MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list = m_gacha_list.ToArray();
            gachaDataList = MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list;
            // The arrows are hidden when one list or none remains.
            buttons_obj.SetActive(gachaDataList.Length > 1);
            if (m_MachineID == string.Empty)
                m_MachineID = MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list[0].gacha_series_id;
            else
            {
                // If a list was requested but was filtered out, the list at the fallback position
                // is centered instead.
                if(currentIndex != -1 && !m_gacha_list.Any(g => g.gacha_series_id == m_MachineID))
                    m_MachineID = MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list[currentIndex].gacha_series_id;
            }

            // Finds the requested list and centers it. If nothing matches, viewIndex keeps its
            // earlier value.
            for (int i = 0; i < gachaDataList.Length; i++)
            {
                if (m_MachineID != string.Empty && gachaDataList[i].gacha_series_id == m_MachineID)
                {
                    viewIndex = i;
                    UpdateItem();
                }
            }

            LoadUnitResources(ElneRo.Utility.LoadString(userData));
        }
    }

    /// <summary>
    /// A list counts as usable while at least one draw is not stopped. An empty gachas array gives
    /// 0 &gt;= 0 and counts as unusable.
    /// </summary>
    bool CheckGachaState(APIClass.Gacha_List.Gacha_List_Data data)
    {
        int stopCount = 0;
        for (int i = 0; i < data.gachas.Length; i++)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)data.gachas[i].state) == ENUM.GACHA_STATE.Stop)
                stopCount++;
        }

        return stopCount >= data.gachas.Length ? false : true;
    }

    public override void SetInfo(params object[] _data)
    {
        // Takes the series ID of the list to center on entry; OnGachaList reads it.
        m_MachineID = ElneRo.Utility.LoadString(_data[0]);
    }

    #region "MoveView"

    void CheckLastItem()
    {
        // Landing on slot 0 means a slide left. For example, with four lists a left slide from
        // viewIndex 0 wraps to 3.
        if (gridIndex == 0)
        {
            viewIndex = viewIndex - 1 < 0 ? gachaDataList.Length - 1 : viewIndex - 1;
            UpdateScrollView(2, 0);
        }
        else if (gridIndex == 2)
        {
            viewIndex = viewIndex + 1 >= gachaDataList.Length ? 0 : viewIndex + 1;
            UpdateScrollView(0, 2);
        }
    }

    void UpdateScrollView(int targetIndex, int newIndex)
    {
        gridIndex = 1;
        gachaScrol.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 540.0f, 0.0f);
        // Moves the far child to the other end, so the old center becomes a neighbor and the new
        // center sits in child 1 after the snap.
        gachaScrol.transform.GetChild(targetIndex).transform.SetSiblingIndex(newIndex);
        UpdateItem();
    }

    void UpdateItem()
    {
        // These are the wrapped previous and next lists. With three lists and viewIndex 2 they are
        // 1 and 0; with a single list all three children show entry 0.
        int targetIndex = viewIndex - 1 < 0 ? gachaDataList.Length - 1 : viewIndex - 1;
        int newIndex = viewIndex + 1 > gachaDataList.Length - 1 ? 0 : viewIndex + 1;
        gachaScrol.transform.GetChild(1).name = viewIndex.ToString();
        gachaScrol.transform.GetChild(0).name = targetIndex.ToString();
        gachaScrol.transform.GetChild(2).name = newIndex.ToString();
        gachaScrol.transform.GetChild(1).GetComponent<GachaView>().SetInfo(gachaDataList[viewIndex], viewIndex);
        gachaScrol.transform.GetChild(0).GetComponent<GachaView>().SetInfo(gachaDataList[targetIndex], targetIndex);
        gachaScrol.transform.GetChild(2).GetComponent<GachaView>().SetInfo(gachaDataList[newIndex], newIndex);
        // The markers on the arrows show whether the neighboring list still has daily free draws.
        points_obj[0].SetActive((int)gachaDataList[targetIndex].daily_free_last_count > 0);
        points_obj[1].SetActive((int)gachaDataList[newIndex].daily_free_last_count > 0);
    }

    void CreateCharIcons()
    {
        fourAnchorScrollSnap.Clear();
        m_Reward_List.Clear();
        for (int i = 0; i < gachaDataList[viewIndex].reward_list.Length; i++)
        {
            // Only rewards with a positive sequence get an icon; m_Reward_List is the index space
            // that the scroll snap callbacks use.
            if (gachaDataList[viewIndex].reward_list[i].sequence > 0)
                m_Reward_List.Add(gachaDataList[viewIndex].reward_list[i]);
        }

        GameObject[] m_Objects = fourAnchorScrollSnap.Populate(icon_obj, m_Reward_List.Count, FocusObject, UpdateObject);
        for (int i = 0; i < m_Objects.Length; i++)
        {
           UpdateObject(m_Objects[i], i);
        }

        // The unit preview stays hidden while a slide is in progress.
        unit_root.SetActive(!isLerp);
    }

    void FocusObject(GameObject go, int index)
    {
        if (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)m_Reward_List[index].type) == ENUM.GACHA_REWARD_TYPE.Unit)
        {
            itemView.gameObject.SetActive(false);
            unitView.gameObject.SetActive(true);
            unitView.transform.parent.gameObject.SetActive(true);
            unitView.SetInfo(GetRewardID(index));
            unitView.PlaySpine(GetRewardID(index));

            // The unit fades in over one second only when the unit view reports that it should
            // reset. Item rewards always fade in over half a second.
            if (unitView.shouldReset)
            {
                float alpha = 0;

                // The tween drives the captured local alpha from 0 to 1, and each update applies
                // it to the whole preview hierarchy.
                DOTween.To(() => alpha, x => alpha = x, 1, 1).OnUpdate(() =>
                {
                    Utility.SetAlpha(unitView.transform, alpha);
                });
            }
        }
        else
        {
            unitView.gameObject.SetActive(false);
            unitView.transform.parent.gameObject.SetActive(false);
            itemView.gameObject.SetActive(true);
            itemView.SetInfo(m_Reward_List[index]);

            float alpha = 0;
            DOTween.To(() => alpha, x => alpha = x, 1, 0.5f).OnUpdate(() =>
            {
                Utility.SetAlpha(itemView.transform, alpha);
            });
        }
    }

    void UpdateObject(GameObject go , int index)
    {
        go.GetComponent<Gacha_OneSlot>().SetGachaOneSlotInfo(m_Reward_List[index]);
    }

    string GetRewardID(int index)
    {
        return m_Reward_List[index].id;
    }

    /// <summary>
    /// Queues the assets for every reward of the centered list, with useList preventing duplicate
    /// loads. Units (type 1) load four assets. Fragment and soul items (item types 3 and 4) load
    /// only the head of the unit named by their ID with the prefix removed: "frag_abc" loads the
    /// head of "abc", which is skipped if unit "abc" was already queued.
    /// </summary>
    void LoadUnitResources(string state)
    {
        List<string> useList = new List<string>();
        foreach (var data in gachaDataList[viewIndex].reward_list)
        {
            if (data.type == 1)
            {
                if (!useList.Contains(data.id))
                {
                    useList.Add(data.id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(data.id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(data.id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(data.id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(data.id);
                }
            }
            else if (data.type == 2)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemData(data.id).type == 3)
                {
                    if (!useList.Contains(ElneRo.Utility.LoadString(data.id).Replace("frag_", string.Empty)))
                    {
                        useList.Add(ElneRo.Utility.LoadString(data.id).Replace("frag_", string.Empty));
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(ElneRo.Utility.LoadString(data.id).Replace("frag_", string.Empty));
                    }
                }
                else if (MonoBehaviourSingleton<DataManager>.Instance.GetItemData(data.id).type == 4)
                {
                    if (!useList.Contains(ElneRo.Utility.LoadString(data.id).Replace("soul_", string.Empty)))
                    {
                        useList.Add(ElneRo.Utility.LoadString(data.id).Replace("soul_", string.Empty));
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(ElneRo.Utility.LoadString(data.id).Replace("soul_", string.Empty));
                    }
                }
            }
        }
        // Work that needs the loaded assets waits for the preload. After a slide it rebuilds the
        // icons, and on entry it starts the music and completes the panel's In.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            if (state == "Update")
            {
                CreateCharIcons();
            }

            if (state == "OnIn")
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("gacha_bgm_Loop");
                base.In();
            }
        });
    }

    /// <summary>
    /// Hides the previews for the duration of the slide; Update performs the movement toward the
    /// chosen slot.
    /// </summary>
    void ChangeGacha(int index)
    {
        isLerp = true;
        unit_root.SetActive(!isLerp);
        unitView.gameObject.SetActive(false);
        itemView.gameObject.SetActive(false);
        gridIndex = index;
    }
    #endregion

    void OnClickFunction(GameObject btn)
    {
        // Clicks during a slide are ignored, so a second slide cannot start before the views are
        // rotated. From the resting slot 1, Left targets slot 0.
        if (btn == Utility.GetGameObject(buttons_obj, "Left_Btn") && !isLerp)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            ChangeGacha(gridIndex - 1 >= 0 ? gridIndex - 1 : gachaDataList.Length - 1);
        }
        else if (btn == Utility.GetGameObject(buttons_obj, "Right_Btn") && !isLerp)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            ChangeGacha(gridIndex + 1 < gachaDataList.Length ? gridIndex + 1 : 0);
        }
    }
}
