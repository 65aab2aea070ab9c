/*
 * Displays one supporting player in a stage's support list and enters the stage with that player
 * when tapped. SetInfo stores the friend key and stage id, and RefreshUI fills name, friend
 * status, level, stars, character art, name colour and power. Every read goes through the
 * supportData property, which fetches the record from GameAPI on each access. Tapping is wired
 * only when the support has not been used today. A successful stage entry records the area's star
 * count and stage info, picks the Stage or EventStage panel and loads the Gameplay scene.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Collections.Generic;

public class SelectedFriend_OneSlot : MonoBehaviour, IReset
{
    public Text nameText;
    public Image friendStatusImage;
    public Text lvText;
    public Image rarityImage;
    public GameObject charStarObj;
    private const string CHAR_STAR_OBJ_TAG = "CHAR_STAR_OBJ_TAG";
    public GameObject charBgImageObj;
    public RawImage charRawImage;
    public RawImage charNameRawImage;
    public Text charNameText;
    public Text powerText;
    public GameObject outOfTimesObj;
    
    private string friendKey;
    private string stageId;
    private List<GameObject> m_CharStarObjList = new List<GameObject>();
    private Vector2 defaultPosi = new Vector2(-60f, -105f);

    /// <summary>
    /// Each access repeats the GetData lookup by friendKey, so RefreshUI fetches the same record
    /// many times.
    /// </summary>
    private APIClass.Player_Stage_Support.Support_Data supportData
    {
        get
        {
            return GameAPI.Instance.GetPlayer_Stage_Support().support_data.GetData(friendKey);
        }
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == gameObject)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Enters the stage with the party named by use_party and this friend as support.
            // OnPlayer_Enter_Stage handles the result.
            GameAPI.Instance.Player_Enter_Stage(stageId, GameAPI.Instance.GetPlayer_Party().use_party, friendKey, OnPlayer_Enter_Stage, true);
        }
    }

    public void SetInfo(string _friendKey, string _stageId)
    {
        friendKey = _friendKey;
        stageId = _stageId;
        RefreshUI();
    }

    /// <summary>
    /// RefreshUI does not despawn stars from an earlier use, so this is what clears them and
    /// releases the textures and sprites between uses.
    /// </summary>
    public void Reset()
    {
        PoolManager.Instance.DespawnList(CHAR_STAR_OBJ_TAG, m_CharStarObjList);
        charRawImage.texture = null;
        charNameRawImage.texture = null;
        friendStatusImage.sprite = null;
        rarityImage.sprite = null;
    }

    private void RefreshUI()
    {
        nameText.text = DataManager.Instance.GetNickName(supportData.nickname);
        friendStatusImage.sprite = (supportData.is_friend ? SpriteManager.Instance.LoadSprite("story_icon_friends") : SpriteManager.Instance.LoadSprite("story_icon_notfriends"));
        friendStatusImage.SetNativeSize();
        lvText.text = "Lv." + supportData.lv;
        rarityImage.sprite = SpriteManager.Instance.GetTalentImage(supportData.leader_unit);
        //星等
        for (int i = 0; i < supportData.unit_star_lv ; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(CHAR_STAR_OBJ_TAG, charStarObj, m_CharStarObjList);
            obj.SetActive(true);
        }
        //字底
        charBgImageObj.GetComponent<TextGradient>().topColor = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(supportData.unit_quality_lv.ToString()).equip_frame][0];
        charBgImageObj.GetComponent<TextGradient>().bottomColor = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(supportData.unit_quality_lv.ToString()).equip_frame][1];
        //角色半身
        AssetBundleManager.Instance.LoadCharacter(supportData.leader_unit, charRawImage);
        // The position is reset to defaultPosi before SetCharTexture applies the narrow display.
        charRawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
        GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, supportData.leader_unit, charRawImage);
        //角色名
        AssetBundleManager.Instance.LoadCharacterName(supportData.leader_unit, charNameRawImage, true, () =>
        {
            // The native size is applied in the callback, after the name texture has loaded.
            charNameRawImage.SetNativeSize();
        });
        charNameText.text = Localization.GetString(GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(supportData.leader_unit).name.ToString());
        charNameText.color = CONST.characterQualityDic[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(supportData.unit_quality_lv.ToString()).equip_frame];
        //攻击力
        powerText.text = supportData.unit_power.ToString();
        //挑战次数是否用完了
        outOfTimesObj.SetActive(supportData.is_today_used);
        // Clearing onClick makes a tap on a used support do nothing; otherwise the slot routes
        // taps to OnClickFunction.
        if (supportData.is_today_used)
        {
            EventListenerScroll.Get(gameObject).onClick = null;
        }
        else
        {
            EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
        }
    }

    private void OnPlayer_Enter_Stage(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The key is the area that contains stageId. Stage_Bottom.CheckStarAnimation later
            // compares this stored count with the current count and tweens between them.
            DataManager.Instance.oldAreaStarDic[GameAPI.Instance.GetMaster_Data_Month().area_data.area_of_stage[stageId]] = DataManager.Instance.GetAreaStarCount(GameAPI.Instance.GetMaster_Data_Month().area_data.area_of_stage[stageId]);//進去的時候就記下來,回來時才會有動畫
            DataManager.Instance.SetStageID(stageId);
            DataManager.Instance.SetLastEnteredStageInfo(stageId, ENUM.StageType.Main);// 紀錄上次進的關卡ID本地端的存檔
            // Event stages return to the EventStage panel and others to Stage; the action is set
            // before the scene load.
            if (GameManager.Instance.IsEventStage(stageId))
            {
                GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.EventStage);
            }
            else
            {
                GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.Stage);
            }
            GameManager.Instance.LoadScenes("Gameplay");
        }
    }
}
