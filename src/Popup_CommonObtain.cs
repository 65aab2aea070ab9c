/*
 * Shows the popup for rewards the player has just obtained, as a chain of DOTween animations. In
 * reads the reward list from DataManager, queues icon loads, and runs base.In only from the
 * Preload callback. OnIn may add the items to the local inventory, then starts the chain: the body
 * appears, six random flowers pop and 15 fan blades unfold, then the text and light appear, the
 * body rises, and the middle band widens. After that, item slots appear one at a time and the
 * confirm button shows. Sequences built through NewSequence are tracked so Skip can complete them
 * all. A confirm click closes the panel, runs the stored callback and may open the level-up popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using CLASS;
using static APIClass.Master_Data_Daily;


public class Popup_CommonObtain : GamePanel
{
    /// <summary>
    /// 風扇
    /// </summary>
    public GameObject fan_Obj;

    /// <summary>
    /// 花
    /// </summary>
    public GameObject flower_Obj;

    /// <summary>
    /// 光
    /// </summary>
    public GameObject light_Obj;

    /// <summary>
    /// 道具Grid
    /// </summary>
    public GameObject item_grid_layout_obj;

    /// <summary>
    /// 道具
    /// </summary>
    public GameObject item_Obj;

    /// <summary>
    /// 跳過動畫
    /// </summary>
    public GameObject skip_Obj;

    /// <summary>
    /// 確定
    /// </summary>
    public GameObject confirm_Obj;

    /// <summary>
    /// 道具滾動視圖
    /// </summary>
    public ScrollRect scroll_rect;

    /// <summary>
    /// 主體
    /// </summary>
    public GameObject main_Obj;

    /// <summary>
    /// 光Transform
    /// </summary>
    public Transform light_Transform;

    /// <summary>
    /// 中間區塊
    /// </summary>
    public RectTransform middle_Rect;

    /// <summary>
    /// 上層光
    /// </summary>
    public RectTransform topLight_Rect;

    /// <summary>
    /// 底層光
    /// </summary>
    public RectTransform botLight_Rect;

    /// <summary>
    /// 恭喜獲得
    /// </summary>
    public Text congrat_Text;

    /// <summary>
    /// 描述
    /// </summary>
    public Text description_Text;


    /// <summary>
    /// 粒子特效
    /// </summary>
    public ParticleSystem particle;

    /// <summary>
    /// 風扇物件名稱
    /// </summary>
    private const string FAN_OBJ_NAME = "Popup_CommonObtain_Fan_Obj";

    /// <summary>
    /// 光物件名稱
    /// </summary>
    private const string LIGHT_OBJ_NAME = "Popup_CommonObtain_Light_Obj";

    /// <summary>
    /// 道具物件名稱
    /// </summary>
    private const string ITEM_OBJ_NAME = "Popup_CommonObtain_Item_Obj";

    /// <summary>
    /// 常數(長度)
    /// </summary>
    private const float LENTH = 2500f;

    //------------------------------------------

    /// <summary>
    /// 風扇物件順序清單
    /// </summary>
    private List<GameObject> m_FanObjList = new List<GameObject>();

    /// <summary>
    /// 光物件順序清單
    /// </summary>
    private List<GameObject> m_LightObjList = new List<GameObject>();

    /// <summary>
    /// 道具物件順序清單
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// 花Transform順序清單
    /// </summary>
    private List<Transform> m_FlowerTransList = new List<Transform>();

    /// <summary>
    /// 動畫序列
    /// </summary>
    private Sequence m_LightSequence;

    /// <summary>
    /// 動畫序列
    /// </summary>
    private Sequence m_ItemSequence;

    /// <summary>
    /// 動畫序列順序表清單
    /// </summary>
    private List<Sequence> m_SequenceList = new List<Sequence>();

    /// <summary>
    /// 可以跳過
    /// </summary>
    private bool m_CanSkip;

    /// <summary>
    /// 跳過中
    /// </summary>
    private bool m_IsSkip;

    /// <summary>
    /// 可以確認
    /// </summary>
    private bool m_CanConfirm;

    /// <summary>
    /// 道具訊息陣列
    /// </summary>
    private ItemInfo[] itemInfoArray;

    /// <summary>
    /// 是否重新整理本機端玩家的道具資料
    /// </summary>
    private bool refreshLocalPlayerItemData;

    /// <summary>
    /// 按下OK後要執行的動作
    /// </summary>
    private UnityAction actionAfterClickOK;

    /// <summary>
    /// Labels are filled once here. Reset later only fades description_Text; it never replaces its
    /// text.
    /// </summary>
    private void Awake()
    {

        Utility.GetComponent<Text>(confirm_Obj, "Confirm_Text").text = Localization.GetString("016000005");
        description_Text.text = Localization.GetString("016000019");
    }

    /// <summary>
    /// 設定介面資訊
    /// </summary>
    /// <param name="_data">資料結構</param>
    public override void SetInfo(params object[] _data)
    {
        // Callers must pass at least two entries. The first is read as a bool with false as the
        // fallback. The second must be a UnityAction or null.
        refreshLocalPlayerItemData = Utility.LoadBool(_data[0],false);
        actionAfterClickOK = (UnityAction)_data[1];
    }

    public override void In()
    {
        // The confirm button starts hidden at zero scale. BottomAnimation activates it and scales
        // it to 1.
        confirm_Obj.transform.localScale = Vector3.zero;
        confirm_Obj.SetActive(false);

        // The array is re-read on every show. Its length sets how many slots PopulateItem creates.
        itemInfoArray = MonoBehaviourSingleton<DataManager>.Instance.commonObtainItemInfoArray;

        // base.In is not called here. It runs inside PreloadResources' Preload callback, so
        // opening waits for that callback.
        PreloadResources();
    }

    protected override void OnIn()
    {
        // The inventory update happens before any animation, so skipping has no effect on it.
        CheckRefreshLocalPlayerItemData();

        PopulateFan();
        // PopulateFan only schedules its work 0.5 s ahead, so the flower list is filled before
        // FlowerAnimation reads it.
        RearrangeFlower("Flowers", m_FlowerTransList);
    }

    protected override void OnOut()
    {
        // The light sweep is not in m_SequenceList and restarts itself every cycle. Killing the
        // current m_LightSequence is what ends the loop.
        if (m_LightSequence != null)
        {
            m_LightSequence.Kill();
        }

        Reset();
    }

    private void Start()
    {
        EventListener.Get(skip_Obj).onClick = OnClick;
        EventListener.Get(confirm_Obj).onClick = OnClick;
    }

    /// <summary>
    /// 每一偵
    /// </summary>
    private void Update()
    {
        // Spins the rays 0.5 degrees per frame, so the speed follows the frame rate: at 60 fps
        // that is 30 degrees per second.
        light_Transform.Rotate(new Vector3(0, 0, -1), 0.5f);
    }

    /// <summary>
    /// 預先加載資源
    /// </summary>
    private void PreloadResources()
    {
        foreach (var val in itemInfoArray)
        {
            // Only Item entries get an icon load; every other entry type is skipped.
            if (val.type == ENUM.ItemOneSlotType.Item)
            {
                Item_Data item_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(val.id);

                // Item types 3 and 4 load a character head named after the icon resource with
                // "icon_frag_" removed, so "icon_frag_abc" becomes "abc". All other types load the
                // icon as a UI asset.
                if (item_Data.type == 3 || item_Data.type == 4)
                {
                    var target = item_Data.icon_resource.Replace("icon_frag_", string.Empty);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(target, null);
                }
                else
                {
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(item_Data.icon_resource, null);
                }
            }
        }

        // The lambda defers base.In until Preload invokes it.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => { base.In(); }, true);
    }

    /// <summary>
    /// 隨機重新整理排序
    /// </summary>
    /// <param name="type"></param>
    /// <param name="targetList"></param>
    private void RearrangeFlower(string type, List<Transform> targetList)
    {
        // Picks six distinct children of the named container at random, retrying whenever a child
        // is drawn twice. The container needs at least six children for the loop to finish.
        targetList.Clear();

        var objects = Utility.GetGameObject(main_Obj, type);

        //一次取6個作隨機運用
        while (targetList.Count < 6)
        {
            // The integer Random.Range excludes its maximum, so index runs from 0 to childCount -
            // 1.
            var index = Random.Range(0, objects.transform.childCount);
            var res = objects.transform.GetChild(index);

            if (!targetList.Contains(res))
                targetList.Add(res);
        }
    }

    /// <summary>
    /// 自訂的動畫序列建立方式
    /// </summary>
    /// <returns></returns>
    private Sequence NewSequence()
    {
        // While m_IsSkip is set, the sequence is not listed, because CheckSequence completes it at
        // once. This also keeps CompleteSequence's loop from seeing the list change while it runs.
        var result = DOTween.Sequence();

        //跳過時不加入序列清單
        if (!m_SequenceList.Contains(result) && !m_IsSkip)
        {
            m_SequenceList.Add(result);
        }

        return result;
    }

    /// <summary>
    /// 建立風扇物與光
    /// </summary>
    private void PopulateFan()
    {
        // Reset returns pooled objects and restores the start layout before new lights spawn, so a
        // repeated show begins from the same state.
        Reset();
        PopulateLight();

        var sequence = NewSequence();

        // m_CanSkip becomes true only when the body appears, 0.5 s in. Before that, a click on the
        // skip object is handled as a confirm.
        sequence.AppendInterval(0.5f).AppendCallback(() =>
        {
            //主體出現
            m_CanSkip = true;
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_re");
            MainAnimation();
            FlowerAnimation(0, m_FlowerTransList);
            FanAnimation(0);
        });
    }

    /// <summary>
    /// 建立光
    /// </summary>
    private void PopulateLight()
    {
        // Twelve rays at 30-degree steps fill a full turn: ray i points at i*30, so ray 11 points
        // at 330.
        var loopCount = 12;

        for (int i = 0; i < loopCount; i++)
        {
            var res = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIGHT_OBJ_NAME, light_Obj, m_LightObjList);
            res.transform.localPosition = Vector3.zero;
            res.transform.localScale = new Vector3(1f, 1f, 1f);
            res.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, i * 30));
            res.SetActive(true);
        }

        // The rays stay invisible until LightScaleAnimation fades the container in.
        Utility.SetAlpha(light_Transform, 0);
    }

    /// <summary>
    /// 建立道具
    /// </summary>
    private void PopulateItem(int index, int count, float duration)
    {
        // Each call schedules one slot after duration seconds, and that slot's callback schedules
        // the next. Slots therefore appear one after another, and the last one hands over to
        // BottomAnimation.
        var sequence = NewSequence();

        //先確認是否超出6個
        if (index > 6)
        {
            duration = 0f;
        }

        //延伸動作
        sequence.AppendInterval(duration).AppendCallback(() =>
        {
            var res = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_NAME, item_Obj, m_ItemObjList);

            // Reset deactivates the grid, so it is switched on only when the first slot arrives.
            if (index == 0)
            {
                //第一次時激活元件
                item_grid_layout_obj.SetActive(true);
            }

            // Every slot is parented to the grid, so later ones also appear in the scroll row.
            if (res.transform.parent != item_grid_layout_obj.transform)
            {
                res.transform.SetParent(item_grid_layout_obj.transform);
            }

            var itemComponent = res.GetComponent<Item_OneSlot2>();

            var itemInfo = itemInfoArray[index];

            if (itemInfo.type == ENUM.ItemOneSlotType.Item)
            {
                var itemType = MonoBehaviourSingleton<DataManager>.Instance.GetItemType(itemInfo.id);

                // Item types 6 and 4 also pass lv. Every Item entry gets the long-press detail;
                // other entry types do not.
                if (itemType == 6 || itemType == 4)
                {
                    itemComponent.SetInfo(itemInfo.id, itemInfo.count, itemInfo.lv, itemInfo.type).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemComponent.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemComponent.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
            }

            res.SetActive(true);

            // From index 7 on, each new slot scrolls the row to its right end so the newest slot
            // is in view.
            if (index > 6)
            {
                StartCoroutine(MoveScrollRect());
            }

            // Recursion stops at index count - 1. For example, with count 3, the third slot
            // triggers BottomAnimation.
            if ((index + 1) < count)
            {
                index++;

                //再次調用
                PopulateItem(index, count, duration);
            }
            else
            {
                //交由底層動畫
                BottomAnimation();
            }
        });

        // During a skip, completing with callbacks runs this slot's callback at once. That
        // schedules the next slot, which completes the same way, so every remaining slot appears
        // in a single pass.
        CheckSequence(sequence);
    }

    /// <summary>
    /// 將ScrollRect移到正確位置
    /// </summary>
    /// <returns></returns>
    public IEnumerator MoveScrollRect()
    {
        // Waits one frame before setting the position, because normalized position 1 is the right
        // end of the scroll.
        yield return 0;

        scroll_rect.horizontalNormalizedPosition = 1;
    }

    /// <summary>
    /// 重置
    /// </summary>
    private void Reset()
    {
        // Returns all pooled fans, lights and items, and puts every animated part back to the
        // start values the animations expect.
        m_CanConfirm = false;

        skip_Obj.SetActive(true);

        // The list is only cleared here; the listed sequences themselves are not killed.
        m_SequenceList.Clear();

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FAN_OBJ_NAME, m_FanObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIGHT_OBJ_NAME, m_LightObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_NAME, m_ItemObjList);

        item_grid_layout_obj.SetActive(false);

        Utility.SetAlpha(congrat_Text.transform, 0);
        congrat_Text.transform.localScale = Vector3.zero;

        light_Transform.gameObject.SetActive(false);
        light_Transform.transform.localScale = Vector3.zero;
        Utility.SetAlpha(light_Transform, 0);

        // Width 0 is where MiddleAnimation starts; it widens the band to LENTH at the same 433
        // height.
        middle_Rect.sizeDelta = new Vector2(0, 433);

        Utility.SetAlpha(topLight_Rect.transform, 0);
        Utility.SetAlpha(botLight_Rect.transform, 0);

        // These match the end of each MiddleLightAnimation cycle: the top light at 0 and the
        // bottom light at LENTH.
        topLight_Rect.anchoredPosition = new Vector2(0, 10);
        botLight_Rect.anchoredPosition = new Vector2(LENTH, -10);

        main_Obj.transform.localPosition = Vector3.zero;

        Utility.SetAlpha(description_Text.transform, 0);

        Utility.SetAlpha(flower_Obj.transform, 0);

        // Kills tweens whose target is light_Transform, such as LightScaleAnimation's DOScale.
        DOTween.Kill(light_Transform);
    }

    /// <summary>
    /// 結束處理
    /// </summary>
    private void CompleteSequence()
    {
        // Completing each playing sequence with callbacks fires the callback that starts the next
        // step. With m_IsSkip set, those steps complete immediately too, so the whole chain
        // reaches its end state within this loop.
        foreach (var val in m_SequenceList)
        {
            if (val != null)
            {
                if (val.IsPlaying())
                {
                    val.Complete(true);
                }
            }
        }

        m_SequenceList.Clear();
    }

    private void CheckSequence(Sequence targetSequence)
    {
        if (m_IsSkip && targetSequence.IsPlaying())
        {
            targetSequence.Complete(true);
        }
    }

    /// <summary>
    /// 跳過動畫
    /// </summary>
    private void Skip()
    {
        CompleteSequence();

        // Cleared only after the chain has collapsed, so sequences created afterwards play at
        // normal speed.
        m_IsSkip = false;
    }

    /// <summary>
    /// 風扇動畫
    /// </summary>
    /// <param name="index"></param>
    private void FanAnimation(int index)
    {
        // Blade i spawns at the previous blade's angle and turns to 70 - 10*i. Blade 0 sits at 70,
        // blade 3 turns from 50 to 40, and blade 14 turns from -60 to -70.
        var lastRatote = index == 0 ? 70 : (70 - ((index - 1) * 10));
        var rotate = 70 - (index * 10);

        var duration = index == 0 ? 0 : 0.1f;

        var res = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FAN_OBJ_NAME, fan_Obj, m_FanObjList);
        res.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, lastRatote));
        res.transform.localPosition = Vector3.zero;
        res.transform.localScale = new Vector3(1f, 1f, 1f);
        res.SetActive(true);

        var sequence = NewSequence();

        // Each turn lasts 0.01 s. After the fifteenth blade (index 14), the text and light
        // animations start instead of another blade.
        sequence.Append(m_FanObjList[index].transform.DORotate(new Vector3(0, 0, rotate), 0.01f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            if (index + 1 < 15)
            {
                index++;
                FanAnimation(index);
            }
            else
            {
                TextAnimation();
                LightScaleAnimation();
            }
        });

        CheckSequence(sequence);
    }

    /// <summary>
    /// 主體動畫
    /// </summary>
    private void MainAnimation()
    {
        var sequence = NewSequence();

        sequence.Append(main_Obj.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f)).AppendCallback(() =>
        {

            particle.gameObject.SetActive(true);
            particle.Play();
        }).Append(main_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack));

        CheckSequence(sequence);
    }

    /// <summary>
    /// 文字動畫
    /// </summary>
    private void TextAnimation()
    {
        var alpha = 0f;

        var sequence = NewSequence();

        // Scales the text to 1.5 while fading it in over 0.25 s, then settles it to 1. Only after
        // that do TopAnimation and a second body bounce, with particles, begin.
        sequence.Append(congrat_Text.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f)).Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            Utility.SetAlpha(congrat_Text.transform, alpha);
        })).Append(congrat_Text.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            TopAnimation();
            MainAnimation();
        });

        CheckSequence(sequence);
    }

    /// <summary>
    /// 花動畫
    /// </summary>
    /// <param name="index"></param>
    /// <param name="targetList"></param>
    private void FlowerAnimation(int index, List<Transform> targetList)
    {
        // alpha drives both opacity and scale. It rises to 1.5, then eases back to 1, each over a
        // random 0.01–0.05 s, so each flower overshoots and then settles.
        var alpha = 0f;
        var delay = Random.Range(0.01f, 0.05f);

        var sequence = NewSequence();

        sequence.Append(DOTween.To(() => alpha, x => alpha = x, 1.5f, delay).OnUpdate(() =>
        {
            Utility.SetAlpha(targetList[index], alpha);
            targetList[index].localScale = new Vector3(alpha, alpha, 1);
        })).Append(DOTween.To(() => alpha, x => alpha = x, 1f, delay).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            targetList[index].localScale = new Vector3(alpha, alpha, 1);
        })).AppendCallback(() =>
        {
            // Flowers 0 to 5 run one after another, covering the six picked by RearrangeFlower.
            if (index + 1 < 6)
            {
                index++;
                FlowerAnimation(index, targetList);
            }
        });

        CheckSequence(sequence);
    }

    /// <summary>
    /// 光縮放動畫
    /// </summary>
    private void LightScaleAnimation()
    {
        // Reset deactivates the light, so it is switched on here. It then grows to 2 while fading
        // in and settles at 1.5.
        light_Transform.gameObject.SetActive(true);

        var alpha = 0f;

        var sequence = NewSequence();

        sequence.Append(light_Transform.DOScale(new Vector3(2f, 2f, 1), 0.25f)).Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            Utility.SetAlpha(light_Transform, alpha);
        })).Append(light_Transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f).SetEase(Ease.OutBack));

        CheckSequence(sequence);
    }

    /// <summary>
    /// 上方動畫
    /// </summary>
    private void TopAnimation()
    {
        var rect = main_Obj.GetComponent<RectTransform>();

        var sequence = NewSequence();

        // After 0.25 s, the body moves up to anchored y 355. Only then does the middle band open.
        sequence.AppendInterval(0.25f).Append(rect.DOAnchorPosY(355, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            MiddleAnimation();
        });

        CheckSequence(sequence);
    }

    /// <summary>
    /// 中間動畫
    /// </summary>
    private void MiddleAnimation()
    {
        var sequence = NewSequence();

        // Widens the band from 0 to LENTH (2500) over 0.25 s. It then starts the light sweep and
        // the first item slot, with 0.25 s spacing.
        sequence.Append(middle_Rect.DOSizeDelta(new Vector2(LENTH, 433), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            MiddleLightAnimation();

            //播放道具登場動畫
            PopulateItem(0, itemInfoArray.Length, 0.25f);
        });

        CheckSequence(sequence);
    }

    /// <summary>
    /// 中間光動畫
    /// </summary>
    private void MiddleLightAnimation()
    {
        Utility.SetAlpha(topLight_Rect.transform, 1f);
        Utility.SetAlpha(botLight_Rect.transform, 1f);

        // Built without NewSequence, so Skip does not complete it. Each cycle sweeps for 1 s,
        // snaps back with zero-duration tweens, hides, waits 3 s, then replaces m_LightSequence
        // with the next cycle.
        m_LightSequence = DOTween.Sequence();

        m_LightSequence.Append(topLight_Rect.DOAnchorPosX(LENTH, 1f)).Join(botLight_Rect.DOAnchorPosX(-2500, 1f))
        .Append(topLight_Rect.DOAnchorPosX(0, 0)).Join(botLight_Rect.DOAnchorPosX(LENTH, 0)).AppendCallback(() =>
        {
            Utility.SetAlpha(topLight_Rect.transform, 0);
            Utility.SetAlpha(botLight_Rect.transform, 0);
        })
        .AppendInterval(3f).AppendCallback(() =>
        {
            MiddleLightAnimation();
        });
    }

    private void BottomAnimation()
    {
        // Built with a plain sequence, so it plays at normal speed even right after a skip.
        // m_CanConfirm turns on only once the button has scaled in and the description has faded
        // in.
        confirm_Obj.SetActive(true);

        var alpha = 0f;

        var sequence = DOTween.Sequence();

        sequence.Append(confirm_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack)).Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f).OnUpdate(() =>
        {
            Utility.SetAlpha(description_Text.transform, alpha);
        })).AppendCallback(() =>
        {
            m_CanConfirm = true;
        });
    }

    /// <summary>
    /// 按鈕功能
    /// </summary>
    /// <param name="obj">按下的物件</param>
    private void OnClick(GameObject obj)
    {
        // While m_CanSkip is set, a click on the skip object skips. Otherwise, that click acts as
        // a confirm.
        if (obj == skip_Obj)
        {
            if (m_CanSkip)
            {
                m_IsSkip = true;
                m_CanSkip = false;
                Skip();
            }
            else if (m_CanConfirm || MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
            {
                // Clearing m_CanConfirm first means a second click does not close again unless
                // IsPlaying is set.
                m_CanConfirm = false;
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");

                // The stored callback runs before the panel closes and before any level-up popup
                // opens.
                if (actionAfterClickOK != null) { actionAfterClickOK.Invoke(); }

                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonObtain);

                //檢查是否需要顯示玩家等級提升的動畫
                if (MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.needShowLvUpAnimation)
                {
                    // The level-up popup receives the old level and the current user level, in
                    // that order.
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerLevelUp
                        , new object[] { MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv
                            , MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level }
                    );
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerLevelUp);
                }

            }


        }
        else if (obj == confirm_Obj)
        {
            if (m_CanConfirm || MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
            {
                m_CanConfirm = false;
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");

                if (actionAfterClickOK != null) { actionAfterClickOK.Invoke(); }

                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonObtain);

                //檢查是否需要顯示玩家等級提示動畫
                if (MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.needShowLvUpAnimation)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerLevelUp
                        , new object[] { MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv
                            , MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level }
                    );
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerLevelUp);
                }

            }
        }
    }

    /// <summary>
    /// 檢查是否要更新本機玩家的道具資料
    /// </summary>
    private void CheckRefreshLocalPlayerItemData()
    {
        // Runs once per show, and only when SetInfo received true. Only Item entries are added,
        // each with its id and count.
        if (refreshLocalPlayerItemData)
        {
            //目前只有item類型 需要刷新本機端的玩家道具資料
            for (int i = 0; i < itemInfoArray.Length; ++i)
            {
                if (itemInfoArray[i].type == ENUM.ItemOneSlotType.Item)
                {
                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(itemInfoArray[i].id, itemInfoArray[i].count);
                }
            }
        }
    }
}
