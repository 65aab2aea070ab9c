/*
 * Victory popup that plays an animated win screen and then hands off to the stage-end popup.
 * SetInfo stores the survivor map, clear time and star results; In resets the visuals, loads the
 * win music and calls base.In once it is preloaded, and OnIn spawns pooled lights, fans and
 * experience bars and moves the party's character objects into the popup. Each animation step is a
 * DOTween Sequence made by NewSequence, and fan, flower and level-up steps start the next step
 * from their own completion callback. Skip completes every tracked sequence with callbacks, so the
 * chains run to their end in one call, and OnOut returns all pooled objects.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BattleWin : GamePanel
{
    /// <summary>
    /// Parent that the party's character objects are moved under in PopulateChar.
    /// </summary>
    public Transform charGridTransform;

    public GameObject fan_Obj;
    public GameObject light_Obj;
    public GameObject exp_node_obj;
    public GameObject shame_obj;
    public GameObject lv_text_obj;
    public GameObject skip_Obj;
    public GameObject continueObj;
    public GameObject main_Obj;

    /// <summary>
    /// Filled by SpawnInList and given back to the pool in DespawnObjList, like the other pooled
    /// lists below.
    /// </summary>
    List<GameObject> m_FanObjList = new List<GameObject>();
    List<GameObject> m_LightObjList = new List<GameObject>();

    /// <summary>
    /// Set true only by the delayed callback in PopulateFan and false again once a skip starts, so
    /// the skip button does nothing for the first half second.
    /// </summary>
    bool m_CanSkip;
    /// <summary>
    /// True only while Skip runs; NewSequence and CheckSequence read it to finish each newly
    /// created sequence at once instead of tracking it.
    /// </summary>
    bool m_IsSkip;
    
    const string EXP_NODE_OBJ_TAG = "EXP_NODE_OBJ_TAG";
    const string SHAME_TAG = "SHAME_TAG";
    const string LV_TEXT_OBJ_TAG = "LV_TEXT_OBJ_TAG";
    const string CHAR_OBJ_NAME = "Popup_BattleWin_Char_Obj";
    const string FAN_OBJ_NAME = "Popup_BattleWin_Fan_Obj";
    const string LIGHT_OBJ_NAME = "Popup_BattleWin_Light_Obj";
    List<GameObject> m_ExpNodeObjList = new List<GameObject>();
    List<GameObject> m_ShameObjList = new List<GameObject>();
    List<GameObject> m_LvTextObjList = new List<GameObject>();
    /// <summary>
    /// Maps character id strings to a flag from the caller; PopulateChar treats a missing id the
    /// same as false.
    /// </summary>
    Dictionary<string, bool> charLiveMapDic = new Dictionary<string, bool>();
    
    /// <summary>
    /// The six flower transforms picked at random by RearrangeFlower and revealed one by one by
    /// FlowerAnimation.
    /// </summary>
    List<Transform> m_FlowerTransList = new List<Transform>();

    public Transform light_Transform;

    public Transform statusImageTransform;

    /// <summary>
    /// Sequences still playing that Skip must force to complete.
    /// </summary>
    List<Sequence> m_SequenceList = new List<Sequence>();

    int clearStageTime;

    /// <summary>
    /// Holds three zeros until SetInfo replaces it; Cave stages never replace it.
    /// </summary>
    int[] threeStarConditionReachedArray = new int[3];

    void Awake()
    {
        RegisterBtnsEvent();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(skip_Obj).onClick = OnClickFunction;
        EventListener.Get(continueObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Returns every pooled object spawned by this popup when it closes.
    /// </summary>
    protected override void OnOut()
    {
        DespawnObjList();
    }

    /// <summary>
    /// Expects _data[0] as the id-to-flag dictionary and _data[1] as the clear time; _data[2] is
    /// read as an int array only for non-Cave stages.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        
        charLiveMapDic = (Dictionary<string, bool>)_data[0];
        clearStageTime = _data[1].LoadInt();
        // Stage type comes from the master stage row of the last entered stage, the same lookup
        // OnClickFunction repeats when continuing.
        ENUM.StageType t = (ENUM.StageType)(int)ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().stageId).type;
        switch (t)
        {
            case ENUM.StageType.Cave:
                break;
            default:
                threeStarConditionReachedArray = (int[])_data[2];
                break;
        }
        
            
    }

    /// <summary>
    /// Shared click handler registered in Awake for both the skip and continue buttons.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == skip_Obj)
        {
            if (m_CanSkip)
            {
                // m_IsSkip must be set before Skip so every sequence created by callbacks during
                // completion is finished immediately rather than queued.
                m_IsSkip = true;
                m_CanSkip = false;
                Skip();
            }
        }
        else if (clickedObj == continueObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con01");
            // Hiding the button first keeps a second click from opening the finish popup twice.
            continueObj.SetActive(false);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.BattleWin);
            ENUM.StageType t = (ENUM.StageType)(int)ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().stageId).type;
            switch (t)
            {
                case ENUM.StageType.Cave:
                    // Cave stages pass only the clear time; other stages also pass the star
                    // condition array from SetInfo.
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.CaveFinish, clearStageTime);
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveFinish);
                    break;
                default:
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageFinish, clearStageTime, threeStarConditionReachedArray);
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.StageFinish);
                    break;
            }
        }
    }

    /// <summary>
    /// Finishes all animations at once; m_IsSkip is cleared only after the whole callback cascade
    /// has run inside CompleteSequence.
    /// </summary>
    void Skip()
    {
        CompleteSequence();
        m_IsSkip = false;
    }

    /// <summary>
    /// Complete(true) fires each sequence's callbacks, which start the next fan, flower or level
    /// step; those new sequences are not added to the list during a skip, so this foreach never
    /// sees the list change.
    /// </summary>
    void CompleteSequence()
    {
        foreach (var item in m_SequenceList)
        {
            if (item != null && item.IsPlaying())
                item.Complete(true);
        }
        m_SequenceList.Clear();
    }

    /// <summary>
    /// Music is loaded first and base.In is called from the preload callback, so the panel opens
    /// only after the win music can play.
    /// </summary>
    public override void In()
    {
        Reset();
        AssetBundleManager.Instance.LoadBGM("win_bgm_Loop");
        AssetBundleManager.Instance.Preload(() =>
        {
            AudioManager.Instance.PlayBGMSmooth("win_bgm_Loop");
            base.In();
        }, true);
    }

    /// <summary>
    /// RearrangeFlower runs after PopulateFan but still in time, because the flower chain starts
    /// only after PopulateFan's half-second interval.
    /// </summary>
    protected override void OnIn()
    {
        ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckShowTravelShopHint();
        PopulateFan();
        PopulateChar();
        
        RearrangeFlower("Flowers", m_FlowerTransList);
        
        foreach (var item in m_LightObjList)
        {
            item.SetActive(true);
        }
        
        
    }

    /// <summary>
    /// For each non-zero id in the active party, finds the player AI object with the same ID, moves
    /// it into the popup and attaches pooled experience, level and shame objects.
    /// </summary>
    void PopulateChar()
    {
        var partyID = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party;
        var aiList = ElneRo.MonoBehaviourSingleton<AIManager>.Instance.GetPlayerAI();
        
       
        
        foreach (var charId in ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[partyID.ToString()])
        {
            // A zero id is skipped, so empty party slots produce no entry.
            if (charId == 0) continue;
            foreach (var charObj in aiList)
            {
                var ai = charObj.GetComponent<BasicAI>();
                if (ai.ID == charId.ToString())
                {
                    var expNodeObj = PoolManager.Instance.SpawnInList(EXP_NODE_OBJ_TAG, exp_node_obj, m_ExpNodeObjList);
                    var shameObj = PoolManager.Instance.SpawnInList(SHAME_TAG, shame_obj, m_ShameObjList);
                    var lvTextObj = PoolManager.Instance.SpawnInList(LV_TEXT_OBJ_TAG, lv_text_obj, m_LvTextObjList);
                    var charData = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charId.ToString());
                    // Characters already at or above the game's maximum character level get no
                    // experience; everyone else gets the stage's team_exp.
                    var addExp = (int)charData.lv >= (int)ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max ? 0 : (int)ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().stageId).team_exp;
                    
                    var isLiveChar = false;
                    // Only ids present and true in charLiveMapDic play the looping idle animation.
                    if (charLiveMapDic.ContainsKey(charId.ToString()) && charLiveMapDic[charId.ToString()])
                    {
                        ai.Skeleton.AnimationState.SetAnimation(0, "idle", true);
                    }
                    else
                    {
                        // Ids missing or false are frozen by a zero time scale, made active, and
                        // marked through isLiveChar so they get the shame object below.
                        ai.Skeleton.AnimationState.TimeScale = 0f;
                        isLiveChar = true;
                        charObj.SetActive(true);
                    }

                    // The object's own Canvas is destroyed so it is drawn as part of this popup
                    // once reparented into the grid.
                    Object.Destroy(charObj.GetComponent<Canvas>());
                    charObj.transform.SetParent(charGridTransform);
                    charObj.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    charObj.transform.localPosition = new Vector3(-10f, 0f, 0f);

                    expNodeObj.name = "ExpNode";
                    expNodeObj.transform.SetParent(charObj.transform);
                    expNodeObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    expNodeObj.transform.localPosition = Vector3.zero;
                    expNodeObj.SetActive(true);

                    lvTextObj.transform.SetParent(charObj.transform);
                    lvTextObj.transform.localScale = Vector3.one;
                    lvTextObj.transform.localPosition = new Vector3(0f, -70, 0f);
                    lvTextObj.SetActive(true);


                    if (isLiveChar)
                    {
                        shameObj.transform.SetParent(charObj.transform);
                        shameObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                        shameObj.transform.localPosition = new Vector3(0f, 130, 0f);
                        shameObj.SetActive(true);
                    }
                    else
                        shameObj.SetActive(false);

                    // The experience bar is started one frame later through the coroutine below,
                    // after the object has been reparented and activated.
                    StartCoroutine(StartExpAnimationAfterOneFrame(charObj, charId.ToString(), (int)charData.lv, (int)charData.exp, addExp, lvTextObj));

                }
            }
        }
        
        // Clears AIManager's PlayerAI_List once the matching objects have been moved under this
        // popup.
        ElneRo.MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List.Clear();
    }
    
    /// <summary>
    /// Waits one frame, then runs ExpAnimation with the same arguments.
    /// </summary>
    IEnumerator StartExpAnimationAfterOneFrame(GameObject charObjInstanced, string charId, int startLv, int startExp, int addExp, GameObject lvTextObj)
    {
        yield return null;
        
        ExpAnimation(charObjInstanced, charId, startLv, startExp, addExp, lvTextObj);
        
    }
    
    /// <summary>
    /// Shows one character's level and bar, then animates addExp into it, calling itself once per
    /// level gained with the leftover experience.
    /// </summary>
    void ExpAnimation(GameObject charObjInstanced, string charId, int startLv, int startExp, int addExp, GameObject lvTextObj)
    {
        var element = (int)ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(charId.ToString()).talent;
        // Experience needed to reach the next level is read from the level table row startLv + 1,
        // column "talent_" plus the character's talent value.
        var LvUpNeedExp = (int)ElneRo.Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_level_data.GetData((startLv + 1).ToString()), "talent_" + element);
        var fillExpImage = charObjInstanced.GetComponent<Image>("ExpNode/ExpBar_Sprite");
        
        // A character whose level has reached the player's own level gains nothing, and its bar is
        // held one point below full.
        if (startLv >= ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
        {
            if (startExp >= LvUpNeedExp)
            {
                startExp = LvUpNeedExp - 1;
            }
            addExp = 0;
        }
        // Integer tweened from startExp; every update writes fillImageLength / LvUpNeedExp to the
        // bar.
        var fillImageLength = startExp;
        
        lvTextObj.GetComponent<Text>().text = "Lv." + startLv;
        fillExpImage.fillAmount = (float)startExp / (float)LvUpNeedExp;

        // Nothing to animate, so no sequence is created and the bar stays at its static value.
        if (addExp <= 0)
            return;
        
        var sequence = NewSequence();
        // Example: startExp 80, need 100, addExp 50 fills the bar to 100, then recurses with level
        // + 1, exp 0 and addExp 50 - (100 - 80) = 30.
        if (addExp + startExp >= LvUpNeedExp)
        {
            // The recursive call redraws the bar and level text for the new level while the level
            // label pulses to 1.5 scale and back.
            sequence.Append(DOTween.To(() => fillImageLength, x => fillImageLength = x, LvUpNeedExp, 0.25f).SetEase(Ease.OutBack).OnUpdate(() => fillExpImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp)).AppendCallback(() => ExpAnimation(charObjInstanced, charId, startLv + 1, 0, addExp - (LvUpNeedExp - startExp), lvTextObj)).Join(lvTextObj.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.2f).SetEase(Ease.InExpo)).AppendCallback(()=>lvTextObj.GetComponent<Text>().text = "Lv." + (startLv + 1)).Append(lvTextObj.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutExpo));
        }
        else
        {
            // Experience ends inside the current level, so the bar eases from startExp to startExp
            // + addExp over half a second.
            sequence.Append(DOTween.To(() => fillImageLength, x => fillImageLength = x, addExp + startExp, 0.5f).SetEase(Ease.InOutCubic).OnUpdate(() => fillExpImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp));
        }

        CheckSequence(sequence);

    }

    /// <summary>
    /// Spins the light ring by 0.5 degrees about -Z each frame, so its speed follows the frame
    /// rate.
    /// </summary>
    void Update()
    {
        light_Transform.Rotate(new Vector3(0f, 0f, -1f), 0.5f);
    }

    /// <summary>
    /// Resets, lays out the light ring, then after a 0.5 second delay enables skipping and starts
    /// the main, flower and fan chains together.
    /// </summary>
    void PopulateFan()
    {
        Reset();

        PopulateLight();
        var sequence = NewSequence();

        sequence.AppendInterval(0.5f).AppendCallback(() =>
        {
            m_CanSkip = true;
            MainAnimation();
            FlowerAnimation(0, m_FlowerTransList);
            FanAnimation(0);
        });
    }

    /// <summary>
    /// Spawns 12 light rays turned 30 degrees apart, so they cover the full 360 degrees.
    /// </summary>
    void PopulateLight()
    {
        for (int i = 0; i < 12; i++)
        {
            var newObj = PoolManager.Instance.SpawnInList(LIGHT_OBJ_NAME, light_Obj, m_LightObjList);
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localScale = new Vector3(1f, 1f, 1f);
            newObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, i * 30));
            newObj.SetActive(true);
        }
        // The ring stays invisible until LightScaleAnimation fades it in at the end of the fan
        // chain.
        light_Transform.SetAlpha(0f);
    }

    /// <summary>
    /// Pops main_Obj up to 1.5 scale over half a second, then settles it back to 1 with an
    /// overshoot.
    /// </summary>
    void MainAnimation()
    {
        var sequence = NewSequence();

        sequence.Append(main_Obj.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f)).AppendCallback(() =>
        {

        }).Append(main_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack));

        CheckSequence(sequence);
    }

    /// <summary>
    /// Spawns one fan blade per call and rotates it ten degrees past the previous blade, chaining
    /// 15 calls for indexes 0 to 14.
    /// </summary>
    void FanAnimation(int index)
    {
        // Example: index 3 starts at 50 degrees and turns to 40; index 0 starts and ends at 70,
        // and index 14 ends at -70.
        var fromDegree = index == 0 ? 70 : 70 - (index - 1) * 10;
        var toDegree = 70 - index * 10;
        var newObj = PoolManager.Instance.SpawnInList(FAN_OBJ_NAME, fan_Obj, m_FanObjList);
        newObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, fromDegree));
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localScale = new Vector3(1f, 1f, 1f);
        newObj.SetActive(true);
        var sequence = NewSequence();

        // Indexing by index expects the blade spawned on this call to be entry index, so the chain
        // relies on m_FanObjList being empty when index 0 runs.
        sequence.Append(m_FanObjList[index].transform.DORotate(new Vector3(0f, 0f, toDegree), 0.01f, RotateMode.Fast).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            // After the fifteenth blade the chain ends by fading in the status image and the light
            // ring.
            if (index + 1 < 15)
            {
                ++index;
                FanAnimation(index);
            }
            else
            {
                StatusImageAlphaAnimation();
                LightScaleAnimation();
            }
        });

        CheckSequence(sequence);
    }

    /// <summary>
    /// Fades the status image from 0 to 1 over 0.35 seconds; the OutBack ease can push alpha
    /// briefly past 1.
    /// </summary>
    void StatusImageAlphaAnimation()
    {
        var alpha = 0f;
        var sequence = NewSequence();

        sequence.Append(DOTween.To(() => alpha, x => alpha = x, 1f, 0.35f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            statusImageTransform.SetAlpha(alpha);
        }));

        CheckSequence(sequence);
    }

    /// <summary>
    /// Shows the light ring and grows it from the zero scale Reset gave it to 1.5 while fading it
    /// in, then eases it back to 1.
    /// </summary>
    void LightScaleAnimation()
    {
        light_Transform.gameObject.SetActive(true);
        var alpha = 0f;
        var sequence = NewSequence();

        sequence.Append(light_Transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f)).Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            light_Transform.SetAlpha(alpha);
        })).Append(light_Transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack));

        CheckSequence(sequence);
    }

    /// <summary>
    /// Reveals the six chosen flowers one after another, each taking a random 0.01 to 0.05 seconds
    /// per step.
    /// </summary>
    void FlowerAnimation(int index, List<Transform> targetList)
    {
        var alpha = 0f;
        var targetDuration = Random.Range(0.01f, 0.05f);
        var sequence = NewSequence();
        
        // One tween drives both alpha and scale up to 1.5, then a second eases only the scale back
        // to 1, leaving alpha at 1.5.
        sequence.Append(DOTween.To(() => alpha, x => alpha = x, 1.5f, targetDuration).OnUpdate(() => {targetList[index].SetAlpha(alpha);targetList[index].localScale = new Vector3(alpha, alpha, 1f);})).Append(DOTween.To(() => alpha, x => alpha = x, 1f, targetDuration).SetEase(Ease.OutBack).OnUpdate(() => {targetList[index].localScale = new Vector3(alpha, alpha, 1f);})).AppendCallback(() =>
        {
            if (index + 1 < 6)
            {
                ++index;
                FlowerAnimation(index, targetList);
            }
            else
            {
                // The skip button is hidden once the last of the six flowers has appeared.
                skip_Obj.SetActive(false);
            }
        });

        CheckSequence(sequence);
    }

    /// <summary>
    /// Outside a skip this does nothing; during a skip it finishes a newly built sequence at once
    /// so its callbacks keep the cascade going.
    /// </summary>
    void CheckSequence(Sequence targetSequence)
    {
        if (m_IsSkip == false) return;

        if (targetSequence.IsPlaying())
            targetSequence.Complete(true);
    }

    /// <summary>
    /// Sequences made during a skip are not tracked, since CheckSequence finishes them immediately
    /// and CompleteSequence is still looping over the list.
    /// </summary>
    Sequence NewSequence()
    {
        var sequence = DOTween.Sequence();
        if (m_SequenceList.Contains(sequence) == false && m_IsSkip == false)
            m_SequenceList.Add(sequence);
        return sequence;
    }

    /// <summary>
    /// Picks six distinct random children of the named child of main_Obj; the loop ends only once
    /// six different ones are found, so that node needs at least six children.
    /// </summary>
    void RearrangeFlower(string type, List<Transform> targetList)
    {
        targetList.Clear();
        var parent = main_Obj.GetGameObject(type);
        while (targetList.Count < 6)
        {
            var index = Random.Range(0, parent.transform.childCount);
            var child = parent.transform.GetChild(index);
            if (targetList.Contains(child) == false)
                targetList.Add(child);
        }
    }

    /// <summary>
    /// Runs from In and again from PopulateFan; it empties the sequence list without stopping those
    /// sequences, and kills only tweens targeting light_Transform.
    /// </summary>
    void Reset()
    {
        skip_Obj.SetActive(true);
        continueObj.SetActive(true);
        m_SequenceList.Clear();
        light_Transform.gameObject.SetActive(false);
        light_Transform.transform.localScale = Vector3.zero;
        light_Transform.SetAlpha(0f);
        statusImageTransform.SetAlpha(0f);
        main_Obj.transform.localPosition = Vector3.zero;
        light_Transform.DOKill(false);
    }

    /// <summary>
    /// Each list is returned under the same pool key it was spawned with.
    /// </summary>
    void DespawnObjList()
    {
        PoolManager.Instance.DespawnList(FAN_OBJ_NAME, m_FanObjList);
        PoolManager.Instance.DespawnList(LIGHT_OBJ_NAME, m_LightObjList);
        PoolManager.Instance.DespawnList(EXP_NODE_OBJ_TAG, m_ExpNodeObjList);
        PoolManager.Instance.DespawnList(SHAME_TAG, m_ShameObjList);
        PoolManager.Instance.DespawnList(LV_TEXT_OBJ_TAG, m_LvTextObjList);
    }
}
