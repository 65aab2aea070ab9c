/*
 * Shows one difficulty of a special stage and starts or sweeps it. SetStageInfo resets the pooled
 * slot, looks up dungeon data by the difficulty key, and fills the lock, stars, difficulty label
 * and colour, stage name, boss picture or spine, power text and button. A tap checks the remaining
 * daily count, then either sweeps a cleared difficulty or starts a fight and loads the Gameplay
 * scene. Challenge slots show a spine model, which stays hidden until SPStage_Main calls
 * PlaySpine.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.Events;
using UnityEngine.UI;
public class SPStage_OneSlot : MonoBehaviour, IReset
{
    public GameObject lock_obj;
    public GameObject star_obj;

    public GameObject start_btn;                                                   
    public RawImage stage_image;
    public SkeletonGraphic spine_Skeleton;     
    public Text difficult_text;          
    public Text stageName_text;          
    public Text stagePower_text;

    /// <summary>
    /// Both arrays are read with int.Parse(index) - 1, so the key must parse to 1–6; key "3" gets
    /// the third label and the third colour.
    /// </summary>
    private string[] stageDifficult = new string[] { "027000016", "027000017", "027000018", "027000012", "027000013", "027000014" };
    private string[] stageNameColor = new string[] { "70f81e", "1cc9fb", "e82618", "ffb21c", "fcff1c", "8f1ef8" };

    private ENUM.StageType stageType = ENUM.StageType.Coin;
    private string stageID = string.Empty;
    private string difficultID = string.Empty;

    /// <summary>
    /// Hides the image, spine and stars and drops loaded assets; SetStageInfo calls it first so
    /// nothing from a previous use of the slot remains visible.
    /// </summary>
    public void Reset()
    {
        stage_image.texture = null;
        spine_Skeleton.skeletonDataAsset = null;
        spine_Skeleton.gameObject.SetActive(false);
        stage_image.gameObject.SetActive(false);
        star_obj.SetActive(false);
    }

    private void Start()
    {
        EventListenerScroll.Get(start_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// index is the difficulty key from the dungeon list and is stored as difficultID; the stage id
    /// comes from that difficulty's dungeon data.
    /// </summary>
    public void SetStageInfo(ENUM.StageType _type, string index)
    {
        Reset();

        stageType = _type;
        difficultID = index;
        stageID = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).stage_id;

        // Stars and the enemy-group override apply only to an unlocked Challenge difficulty.
        if (stageType == ENUM.StageType.Challenge && (int)MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).state != (int)ENUM.StageDifficultState.CantChallenge)
        {
            star_obj.SetActive(true);
            // Lights the first got_star children of star_obj; got_star 2 fills children 0 and 1.
            for (int i = 0; i < MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).got_star; i++)
            {
                star_obj.transform.GetChild(i).GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_starpoint01");
            }

            string group = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).enemy_group;
            // Replaces this stage's ene_group in the daily master data with the dungeon's single
            // enemy group, so later reads of that stage's groups see only this one.
            MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageID).ene_group = new ObscuredString[1] { group };
        }

        lock_obj.SetActive((int)MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).state == (int)ENUM.StageDifficultState.CantChallenge );

        difficult_text.text = Localization.GetString(stageDifficult[int.Parse(index) - 1]);
        difficult_text.color = Utility.HexToColor(stageNameColor[int.Parse(index) - 1]);
        stageName_text.text = MonoBehaviourSingleton<DataManager>.Instance.GetStageName(stageID);
        SetStageSprite();
        // A locked difficulty names the previous difficulty's label (key "3" uses entry 1, the
        // label of "2"); otherwise the text shows the power label followed by GetStagePower.
        stagePower_text.text = (int)MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).state == (int)ENUM.StageDifficultState.CantChallenge ? Localization.GetString("027000015", Localization.GetString(stageDifficult[int.Parse(index) - 2]))   : Localization.GetString("036000033") + GetStagePower();
        Utility.GetComponent<Text>(start_btn, "Text").text = Localization.GetString("025000003");

        // A cleared difficulty gets the yellow button with a different label, matching the tap
        // handler, which sweeps cleared difficulties instead of fighting them.
        if ((int)MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).state == (int)ENUM.StageDifficultState.ClearedState)
        {
            SetButton("common_button_yellow2", "010000046");
        }
        else
        {
            SetButton(CONST.COMMON_BUTTON_RED_TYPE_ONE, "025000003");
        }
    }

    #region Function
    private int CheckType()
    {
        if (stageType == ENUM.StageType.Coin) return 1;
        else if (stageType == ENUM.StageType.Exp) return 2;
        else return 3;
    }

    private void SetButton(string spriteName, string text)
    {
        Utility.GetComponent<Image>(start_btn, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        Utility.GetComponent<Image>(start_btn, "Btn_Image").SetNativeSize();
        Utility.GetComponent<Text>(start_btn, "Text").text = Localization.GetString(text);
    }

    /// <summary>
    /// Non-Challenge types load boss_tag_img as a flat image; Challenge loads the same name as a
    /// spine skeleton, which stays inactive until WaitUnitSpine runs.
    /// </summary>
    private void SetStageSprite()
    {
        if (stageType != ENUM.StageType.Challenge)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).boss_tag_img, stage_image);
            stage_image.gameObject.SetActive(true);
            spine_Skeleton.gameObject.SetActive(false);
        }
        else
        {
            stage_image.gameObject.SetActive(false);
            string skeletonName = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).boss_tag_img;
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(skeletonName, spine_Skeleton);
        }
    }

    /// <summary>
    /// Re-initializes the skeleton, waits frame by frame until its AnimationState exists, loops
    /// "idle" on track 0, and only then activates it, so it appears already animating.
    /// </summary>
    private IEnumerator WaitUnitSpine()
    {
        spine_Skeleton.Initialize(true);
        yield return new WaitUntil(() => spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        spine_Skeleton.gameObject.SetActive(true);
    }

    public void PlaySpine()
    {
        if (stageType == ENUM.StageType.Challenge) StartCoroutine(WaitUnitSpine());
    }
    /// <summary>
    /// Challenge returns the battle_value of the dungeon's enemy group; other types sum
    /// battle_value over the stage's ene_group entries, so groups of 1200 and 800 give "2000".
    /// </summary>
    private string GetStagePower()
    {
        if (stageType == ENUM.StageType.Challenge)
        {
            string challengeGroup = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).enemy_group;
            return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().enemy_group_data.GetData(challengeGroup).battle_value.ToString();
        }

        string group = string.Empty;
        int totalPower = 0;
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageID).ene_group.Length; i++)
        {
            group = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageID).ene_group[i];
            totalPower += MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().enemy_group_data.GetData(group).battle_value;
        }
        return totalPower.ToString();
    }

    #endregion

    #region Event Handler
    /// <summary>
    /// Saves the stage id and type in DataManager, then registers the scene action before loading
    /// Gameplay, so that returning reopens this panel with the same stage type.
    /// </summary>
    private void OnDungeon_Fight_Start(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<DataManager>.Instance.SetStageID(stageID);
            MonoBehaviourSingleton<DataManager>.Instance.SetLastEnteredStageInfo(stageID, stageType);

            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(() => {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, stageType);
            }, ENUM.GamePanelType.SPStage);
           
            MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Gameplay");
        }
    }

    private void OnDungeon_Sweep(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // The result popup gets the numeric type from CheckType and the difficulty key.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SPStageSweepResult, CheckType(), difficultID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SPStageSweepResult);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        // With no attempts left, a message is shown and no request is sent; otherwise a cleared
        // difficulty is swept and any other difficulty is fought.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().today_last_fight_count <= 0) {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("1121"), MessageType.Confirm);
        }
        else {
            if ((int)MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).state == (int)ENUM.StageDifficultState.ClearedState)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_Sweep(CheckType(), int.Parse(difficultID), OnDungeon_Sweep);
            }
            else
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().today_last_fight_count > 0)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_Fight_Start(CheckType(), int.Parse(difficultID), OnDungeon_Fight_Start);
                }
            }
        }
    }
    #endregion
}
