/*
 * Drives the bottom bar of the stage map. It switches between the normal and elite (heaven) area
 * types, places the area's star boxes along a progress bar, and shows star progress. SetInfo takes
 * the area id and derives the selected type; it spawns the star boxes, which also sets
 * totalNeedStar, before the text and bar read it. The elite button stays locked until the player's
 * stage data has the elite key, and an ObscuredPrefs flag per uid shows a one-time tip after
 * unlocking. CheckStarAnimation tweens the star count saved on stage entry up to the current
 * count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Stage_Bottom : GamePanel
{
    public GameObject humanAreaBtnObj;
    public GameObject heavenAreaBtnObj;
    public GameObject starBoxOneSlotObj;
    public Image progressBarImgae;
    public Text conditionStarText;
    public GameObject openTipObj;
    /// <summary>
    /// The star boxes are spaced evenly across this width.
    /// </summary>
    private const float ProgressBarTotalLength = 636f;
    private const string STAR_BOX_SPRITE_BASE_NAME = "story_button_starpoint";
    private string nowAreaId;
    /// <summary>
    /// Holds the star cost of the area's last box. It is set while spawning boxes and used as the
    /// denominator of the bar.
    /// </summary>
    private int totalNeedStar = 0;
    public ENUM.AreaType areaTypeSelected = ENUM.AreaType.Normal;
    private readonly string STAR_BOX_OBJ_TAG = "STAR_BOX_OBJ_TAG";
    private List<GameObject> m_StarBoxOneSlotObjList = new List<GameObject>();

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(humanAreaBtnObj).onClick = OnClickFunction;
        EventListener.Get(heavenAreaBtnObj).onClick = OnClickFunction;
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(STAR_BOX_OBJ_TAG, m_StarBoxOneSlotObjList);
    }
    
    public void CheckStarAnimation()
    {
        foreach (GameObject starBox in m_StarBoxOneSlotObjList)
        {
            // The boxes are checked with false first, before any tween starts.
            starBox.GetComponent<StarBox_OneSlot>().CheckPlayAnimation(false);
        }
        if (DataManager.Instance.oldAreaStarDic.ContainsKey(nowAreaId) && (DataManager.Instance.GetAreaStarCount(nowAreaId) > DataManager.Instance.oldAreaStarDic[nowAreaId])) //只有進遊戲才需要跑動畫，其他的沒有(不用監聽是否有值，因為星星數一定正整數，所以怎麼比較都好)
        {
            Sequence starSequence = DOTween.Sequence();
            // The tween writes into oldAreaStarDic itself, so when it ends the stored count equals
            // the current count and a later call does not animate again. For example, old 4, now 7
            // and total 30 count up over 0.5s while the fill moves from 0.133 to 0.233.
            starSequence.Append(DOTween.To(() => DataManager.Instance.oldAreaStarDic[nowAreaId], (x) => DataManager.Instance.oldAreaStarDic[nowAreaId]=x, DataManager.Instance.GetAreaStarCount(nowAreaId), 0.5f).SetEase(Ease.InOutCubic).OnUpdate(delegate
            {
                conditionStarText.text = DataManager.Instance.oldAreaStarDic[nowAreaId] + "/" + totalNeedStar;
                progressBarImgae.fillAmount = (float)DataManager.Instance.oldAreaStarDic[nowAreaId] / totalNeedStar;
                foreach (GameObject starBox in m_StarBoxOneSlotObjList)
                {
                    starBox.GetComponent<StarBox_OneSlot>().CheckPlayAnimation(true);
                }
            }));
        }
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(humanAreaBtnObj, "Text").text = Localization.GetString("010000047");
        Utility.GetComponent<Text>(heavenAreaBtnObj, "Text").text = Localization.GetString("010000048");
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == humanAreaBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            if (areaTypeSelected == ENUM.AreaType.Normal)
            {
                // Pressing the already selected type only plays the sound.
                return;
            }
            ResetStageMainByAreaType(ENUM.AreaType.Normal);
        }
        else if (obj == heavenAreaBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            if (areaTypeSelected == ENUM.AreaType.Elite)
            {
                return;
            }
            // A locked elite area shows the clear conditions as a toast and does not switch.
            if (HeavenAreaLocked())
            {
                ShowCondictionHint();
                return;
            }
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid))
            {
                // Choosing elite sets the tip flag to false, so openTipObj stays hidden
                // afterwards.
                ObscuredPrefs.SetBool(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid ,false);
            }
            ResetStageMainByAreaType(ENUM.AreaType.Elite);
        }
    }

    private void ShowCondictionHint()
    {
        string areaType = string.Empty;
        string areaStage = string.Empty;
        // Finds the group 2 area whose chapter equals areaStartIndex; its area_clear conditions
        // are what unlock the elite side.
        foreach (var stageAreaData in GameAPI.Instance.GetMaster_Data_Month().area_data.area.data_Dict.Keys)
        {
            if (GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(stageAreaData).group == 2)
            {
                if (GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(stageAreaData).chapter == CONST.areaStartIndex)
                {
                    areaStage = stageAreaData;
                    break;
                }
            }
        }
        var stage = GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(areaStage);
        string fullString = string.Empty;
        string tempString = string.Empty;
        if (stage.conditions.ContainsKey("area_clear"))
        {
            foreach (var areaKey in stage.conditions["area_clear"])
            {
                var area = GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(areaKey);
                // Group 1 gets the normal label and group 2 the elite label. Any other group gets
                // an empty label, and each required area adds one line.
                if (area.group == 1)
                {
                    areaType = Localization.GetString("010000047");
                }
                else if (area.group == 2)
                {
                    areaType = Localization.GetString("010000048");
                }
                else
                {
                    areaType = string.Empty;
                }
                tempString = string.Format(Localization.GetString("010000070"), areaType, Localization.GetString(area.name));
                fullString = fullString == string.Empty ? tempString : (fullString + "\n" +tempString);
            }
        }
        // A toast appears only if at least one condition line was built.
        if (fullString != string.Empty)
        {
            PanelManager.Instance.ShowToastMessage(fullString, 1f);
        }
    }

    private void ResetStageMainByAreaType(ENUM.AreaType areaType)
    {
        // The choice is stored per uid in ObscuredPrefs and the Stage main panel info is reset.
        // areaTypeSelected itself is only set by SetInfo, from the area id.
        ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)areaType);
        PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Stage, ENUM.PanelType.Main);
    }

    private void Reset()
    {
        areaTypeSelected = ENUM.AreaType.Normal;
        totalNeedStar = 0;
    }

    public override void SetInfo(params object[] _data)
    {
        nowAreaId = (string)_data[0];
        areaTypeSelected = DataManager.Instance.GetAreaTypeByAreaId(nowAreaId);
        ResetBottomAreaByAreaId(nowAreaId);
    }

    public void ResetBottomAreaByAreaId(string areaId)
    {
        CreateStarBoxsAndSetInfo(areaId);
        SetConditionStarTextAndProgressBar();
        CheckHeavenAreaLockStatus();
    }

    private void CheckHeavenAreaLockStatus()
    {
        bool isLocked = HeavenAreaLocked();
        // The tip shows only when the elite side is unlocked and the flag exists and is true.
        // HeavenAreaLocked creates the flag as true the first time it sees the area unlocked.
        openTipObj.SetActive(!isLocked && ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid) && ObscuredPrefs.GetBool(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid));
        heavenAreaBtnObj.transform.Find("Lock_Image").gameObject.SetActive(isLocked);
        GrayOutHeavenBtn(isLocked);
    }
    
    private void GrayOutHeavenBtn(bool grayOut)
    {
        Utility.GetComponent<Image>(heavenAreaBtnObj, "Image").color = (grayOut ? Color.gray : Color.white);
    }
    
    private bool HeavenAreaLocked()
    {
        bool locked;
        var info = GameAPI.Instance.GetPlayer_Stage();
        // The area is locked while the player's stage_data lacks a key equal to the Elite enum
        // value as a string. Note that this check also writes the tip flag.
        locked = (!info.stage_data.ContainsKey(((int)ENUM.AreaType.Elite).ToString()));
        if ((locked == false) && (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid) == false))
        {
            ObscuredPrefs.SetBool(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid, true);
        }
        return locked;
    }

    private void SetConditionStarTextAndProgressBar()
    {
        // The saved entry count is preferred, so the bar starts from the pre-stage value that
        // CheckStarAnimation then animates. The count is clamped, so 35 stars against a total of
        // 30 show "30/30" and a full bar.
        int starCount = DataManager.Instance.oldAreaStarDic.ContainsKey(nowAreaId) ? DataManager.Instance.oldAreaStarDic[nowAreaId] : DataManager.Instance.GetAreaStarCount(nowAreaId);
        starCount = starCount >= totalNeedStar ? totalNeedStar : starCount;
        conditionStarText.text = starCount + "/" + totalNeedStar;
        progressBarImgae.fillAmount = (float)starCount / totalNeedStar;
    }

    private void CreateStarBoxsAndSetInfo(string areaId)
    {
        var areaInfo = GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId);
        // Old boxes are returned first, so reopening an area does not stack them.
        PoolManager.Instance.DespawnList(STAR_BOX_OBJ_TAG, m_StarBoxOneSlotObjList);
        for (int i = 0; i < areaInfo.star_box.Length; i++)
        {
            string starBoxID = areaInfo.star_box[i];
            var starBoxObject = PoolManager.Instance.SpawnInList(STAR_BOX_OBJ_TAG, starBoxOneSlotObj, m_StarBoxOneSlotObjList);
            starBoxObject.GetComponent<StarBox_OneSlot>().SetInfo(areaTypeSelected, starBoxID, GetBoxSpriteBaseName(i, areaInfo.star_box.Length));
            // The x position is the template x plus 636 / count * (i + 1). With 3 boxes the
            // offsets are 212, 424 and 636, so the last box sits at the end of the bar.
            starBoxObject.transform.localPosition = new Vector3(starBoxOneSlotObj.transform.localPosition.x + ProgressBarTotalLength / areaInfo.star_box.Length * (i + 1), starBoxOneSlotObj.transform.localPosition.y, starBoxOneSlotObj.transform.localPosition.z);
            starBoxObject.SetActive(true);
            if (i == areaInfo.star_box.Length - 1)
            {
                // Only the last box's star cost becomes the total the bar measures against.
                totalNeedStar = GameAPI.Instance.GetMaster_Data_Month().star_box_data.GetData(starBoxID).star_cost;
            }
        }
    }

    /// <summary>
    /// Picks the sprite prefix by position. With 3 boxes the suffixes are 10, 20 and 30; with 2
    /// boxes they are 10 and 30; with 4 boxes they are 10, 20, 30 and 30.
    /// </summary>
    private string GetBoxSpriteBaseName(int boxIndex, int boxTotalCounts)
    {
        string spriteBaseName = string.Empty;
        if (boxIndex == 0)
        {
            //第一格
            spriteBaseName = STAR_BOX_SPRITE_BASE_NAME + 10 + "_";
        }
        else if (boxIndex == 1)
        {
            //第二格
            spriteBaseName = (boxTotalCounts == 2) ? STAR_BOX_SPRITE_BASE_NAME + 30 + "_" : STAR_BOX_SPRITE_BASE_NAME + 20 + "_"; // 2格:因為第二格也是最後一格，星星數最大 
        }
        else
        {
            //第三格
            spriteBaseName = STAR_BOX_SPRITE_BASE_NAME + 30 + "_";
        }
        return spriteBaseName;
    }
}
