/*
 * Runs a popup where the player raises one unit's affection level by giving gifts, and can replay
 * the unit's unlocked voice lines. SetInfo stores the unit id and must run before In, which loads
 * the tables, builds pooled gift, voice and stat rows from them, and shows the panel once assets
 * preload. A press on a gift slot shorter than press_Time sends one server request through
 * GiveGift. A longer hold runs ContinuousGiveGift, which predicts the level and exp on screen in
 * growing batches, and on release one batch request goes through GiveGifts. These paths share the
 * favorite_* fields, intimacy_Lv_Data, is_Press, is_Press_Event_End and the running totals, while
 * talk bubbles come from two pools, each driven by its own DOTween sequence.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ENUM;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// Popup panel for one unit. In reads unit_Id and, through it, every table field, so SetInfo has to
/// run first on each opening.
/// </summary>
public class Popup_Relationship: GamePanel
{
    // favorite_Lv: 當前的好感度等級
    // favorite_Exp: 當前的好感度經驗值
    // favorite_Next_Exp: 下一次好感度升級的經驗值
    // favorite_Grade: 當前的好感度階級
    // max_Lv: 最大好感度等級
    private int favorite_Lv;
    private int favorite_Exp;
    /// <summary>
    /// Table exp of the next level times exp_Magnification, rounded up. It is 0 at max level, and
    /// ResetLevelUI checks for that before dividing by it.
    /// </summary>
    private int favorite_Next_Exp;
    private int favorite_Grade;
    private int max_Lv;


    // continued_GiveGift_Add_Quantity: 長按贈禮時，每達一定時間就會增加呈現給予禮物動畫的量
    // initial_Continued_GiveGift_Quantity: 長按贈禮開始時的初始動畫呈現量
    // continued_GiveGift_Max_Quantity: 最多連續贈禮的動畫呈現量
    private int continued_GiveGift_Add_Quantity = 2;
    private int initial_Continued_GiveGift_Quantity = 10;
    private int continued_GiveGift_Max_Quantity = 50;
    // all_GiveGift_Quantity = 總共贈送的禮物數量
    // all_Get_Exp = 總共獲得的經驗值
    // batch_Continued_GiveGift_Quantity = 長按贈禮每次贈送的禮物數量
    private int all_GiveGift_Quantity;
    /// <summary>
    /// Set from favorite_Exp when a hold starts, then raised by each batch's gift exp and lowered
    /// by each level cost used up in ContinuousGiveGiftOfLevelUp.
    /// </summary>
    private int all_Get_Exp;
    private int batch_Continued_GiveGift_Quantity;
    // unit_Id = 當前顯示角色的ID
    // exp_Magnification = 經驗值加成倍率
    // press_Time = 判定為長按贈禮所需按住的時間
    // press_Gap_Time = 長按贈禮時每次贈禮的時間間隔
    private string unit_Id;
    /// <summary>
    /// Chosen in In from the unit's talent through TALENTOFMAGNIFICATION. A level cost of 40 at
    /// talent 13 (x3) becomes 120.
    /// </summary>
    private float exp_Magnification;
    /// <summary>
    /// Seconds a press must last before it counts as a hold rather than a single gift.
    /// </summary>
    private float press_Time = 1;
    /// <summary>
    /// Seconds between two batches while a hold goes on (WaitForSeconds in ContinuousGiveGift).
    /// </summary>
    private float press_Gap_Time = 1;
    // is_Press: 是否處於長按贈禮的狀態 
    // is_Press_Event_End: 標註長按贈禮是否結束(包含事件中斷和事件結束兩種情況)
    //                     True:結束  False:沒結束
    private bool is_Press;
    /// <summary>
    /// Set false just before a batch request goes out and back to true in its success callback.
    /// While it is false, GiveGift's callback drops its server result.
    /// </summary>
    private bool is_Press_Event_End;
    private enum TabType
    {
        Relationship,
        Sound
    }

    /// <summary>
    /// Chooses which of the two panels SetPageType shows. In resets it to Relationship each time
    /// the popup opens.
    /// </summary>
    private TabType now_Panel_Type;
    // character_Position: 角色原先的坐標
    // loop_Talk_Obj: 循環文字物件
    // temp_Talk_Obj: 暫留文字物件
    // loop_Talk_Sequence: 循環文字序列動畫的指針
    // temp_Talk_Sequence: 暫留文字序列動畫的指針
    private Vector2 character_Position;
    private GameObject loop_Talk_Obj;
    private GameObject temp_Talk_Obj;
    /// <summary>
    /// DespawnTalkObj kills these with completion before a bubble is replaced or returned to its
    /// pool.
    /// </summary>
    private Sequence loop_Talk_Sequence;
    private Sequence temp_Talk_Sequence;


    // unit_Data: 當前選中夥伴的資訊
    // player_Unit_Intimacy_Up_Data: 當前贈送禮物的好感度升級角色資訊
    // player_Unit_Intimacy_Batch_Up_Data: 當前連續贈送禮物的好感度升級角色資訊
    // character_Data: 當前角色的主數據
    // intimacy_Lv_Data: 當前戰友好感度等級數據
    // char_Intimacy_Data: 當前角色的戰友好感度數據
    // role_Ambiguous_Value_Data: 當前角色的好感度屬性
    private APIClass.Player_Unit.Unit_Data unit_Data;
    private APIClass.Player_Unit_Intimacy_Up player_Unit_Intimacy_Up_Data;
    private APIClass.Player_Unit_Intimacy_Batch_Up player_Unit_Intimacy_Batch_Up_Data;
    private APIClass.Master_Data_Char.Character_Data character_Data;
    private APIClass.Master_Data_Seldom.Intimacy_Lv_Data intimacy_Lv_Data;
    private APIClass.Master_Data_Char.Char_Intimacy_Data char_Intimacy_Data;
    private APIClass.Master_Data_Char.Role_Ambiguous_Value_Data role_Ambiguous_Value_Data;


    // m_Stat_Obj_List: 屬性物件列表
    // m_Item_Obj_List: 道具物件列表
    // m_Sound_Obj_List: 聲音物件列表
    public GameObject  relationship_Btn;
    public GameObject  sound_Btn;
    public GameObject  close_Btn;
    public GameObject  relationship_Panel;
    public GameObject  sound_Panel;
    public GameObject  talk_Obj;
    public GameObject  relationship_Icon_Obj;
    public GameObject  level_Obj;
    public GameObject  stat_Obj;
    public GameObject  sound_Obj;
    public GameObject  item_Obj;
    public ParticleSystem  levelUp_Particle;
    public ParticleSystem  gradeUp_ParticleSystem;
    /// <summary>
    /// Indexed by gift number, the same index as material_list. The entry at index 1 drives its
    /// effect through child particle systems.
    /// </summary>
    public List<ParticleSystem>  give_Gift_Particle = new List<ParticleSystem>();
    public Text  attributes_Title_Text;
    public Text  title_Text;
    public RawImage  character_Image;
    /// <summary>
    /// Filled through PoolManager.SpawnInList. An item slot's index in this list is the gift number
    /// used by every gift method.
    /// </summary>
    private List<GameObject> m_Stat_Obj_List = new List<GameObject>();
    private List<GameObject> m_Item_Obj_List = new List<GameObject>();
    private List<GameObject> m_Sound_Obj_List = new List<GameObject>();


    // TAB_BACKGROUND01: 分頁框底圖01
    // TAB_BACKGROUND02: 分頁框底圖02
    // STAT_OBJ: 屬性池名
    // ITEM_OBJ: 道具池名
    // SOUND_OBJ: 聲音池名
    // LOOP_TALK: 循環文字池名
    // TEMP_TALK: 暫留文字池名
    private readonly string TAB_BACKGROUND01 = "common_tab_horizontal01";
    private readonly string TAB_BACKGROUND02 = "common_tab_horizontal02";
    /// <summary>
    /// Pool keys. Each object has to be despawned under the same key it was spawned with.
    /// </summary>
    private readonly string STAT_OBJ = "STAT_OBJ";
    private readonly string ITEM_OBJ = "ITEN_OBJ";
    private readonly string SOUND_OBJ = "SOUND_OBJ";
    private readonly string LOOP_TALK = "loop_Talk_Obj";
    private readonly string TEMP_TALK = "temp_Talk_Obj";
    // GIVEGIFT_EXP: 當前禮物獲得的經驗值
    // ICOM_IMAGE: 關係好感度階級的icon
    // OBJ_COLOR: 物件的顏色
    private readonly List<int> GIVEGIFT_EXP = new List<int>
    {
        5,  10,  20
    };
    /// <summary>
    /// One sprite name per grade, read at index grade - 1, so grades run from 1 to 5.
    /// </summary>
    private readonly List<string> ICOM_IMAGE = new List<string>
    {
        "member_button_feeling1", "member_button_feeling2", "member_button_feeling3", "member_button_feeling4", "member_button_feeling5"
    };
    /// <summary>
    /// Index 0 is unselected tab text, 1 is selected tab text, 2 is talk bubble text.
    /// </summary>
    private readonly List<Color> OBJ_COLOR = new List<Color>
    {
        Utility.HexToColor("D8AB94"),  Utility.HexToColor("FAF8D9"),  Utility.HexToColor("3E220C")
    };
    // TALENTOFMAGNIFICATION: 每個好感度天賦分別對應的經驗值加成倍率
    private readonly Dictionary<int, float> TALENTOFMAGNIFICATION = new Dictionary<int, float>
    {
        {11, 1f}, {12, 2f}, {13, 3f}, {14, 4f}
    };


    // updateUnitData: 更新角色信息
    // talkID: 當前point的對話語音id
    // voiceName: 當前point的語音檔名
    private UnityAction updateUnitData;
    /// <summary>
    /// Index into the list of quality voice entries, chosen at random in SetTalk. It also indexes
    /// the word and voice arrays of the chosen entry.
    /// </summary>
    private int talkID;
    /// <summary>
    /// The PlayVoice callbacks read this field only when they fire, so whatever value it holds at
    /// that moment is the voice that plays.
    /// </summary>
    private string voiceName;


    /// <summary>
    /// 當前是否為指定類型的面板
    /// </summary>
    private bool NowPanelTypeIsType(TabType type)
    {
        return now_Panel_Type == type;
    }


    // 搜尋高於當前階級的好感度階級名稱
    private string SearchGradeName(string grade)
    {
        // Walks level ids 1 to Count and returns the localized name of the first level whose grade
        // equals the given grade and lies above the current grade. Returns null when that grade is
        // already reached or missing, for example grade "2" while the current grade is 3.
        for(int i = 1; i <= GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.Count; i++)
        {
            APIClass.Master_Data_Seldom.Intimacy_Lv_Data intimacy_Lv_Data = GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(i.ToString());
            
            if(intimacy_Lv_Data.grade > this.intimacy_Lv_Data.grade && intimacy_Lv_Data.grade.ToString() == grade)
            {
                return ElneRo.Localization.GetString(intimacy_Lv_Data.grade_name);
            }
        }

        return null;
    }


    private void Start()
    {
        // Registers the click listeners once. Every click goes to OnClickFunction, which checks
        // which object sent it.
        RegisterBtnEvent();
    }


    /// <summary>
    /// 第一個參數為Unit_Id，第二個參數"有需要的話"要放UpdateUnitData的東西進來
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the unit id. A second element, when present, is cast to UnityAction and
        // fails if it has any other type.
        unit_Id = Utility.LoadString(_data[0]);

        if (_data.Length > 1)
        {
            updateUnitData = (UnityAction)_data[1];
        }
    }


    public override void In()
    {
        now_Panel_Type = TabType.Relationship;

        // Starts the character load. SetCharInfo later loads the same character again, this time
        // into character_Image.
        AssetBundleManager.Instance.LoadCharacter(unit_Id);

        gradeUp_ParticleSystem.gameObject.SetActive(false);

        // Has to come before the next line, which reads character_Data, and before every builder
        // below, which reads the table fields.
        GetMasterData();
        exp_Magnification = TALENTOFMAGNIFICATION[(int)character_Data.talent]; // 取得天賦加成倍率
        // Lets single-gift server results apply until a batch is sent.
        is_Press_Event_End = true;

        CreateItemBtnsAndSetInfo();

        // Needs character_Data from GetMasterData and saves the original image position for the
        // close path.
        SetCharacterPositionAndScale(true);
        SetCharInfo();
        SetPageType();

        // Runs after SetCharInfo because each slot's unlock test compares against
        // intimacy_Lv_Data.grade.
        CreateSoundbtns();
        // Runs after SetCharInfo, which sets favorite_Grade, the number of grades whose stats are
        // listed.
        CreateStatText();

        LocalizationGetString();

        // The panel is shown only after the preload callback fires.
        AssetBundleManager.Instance.Preload(() => base.In());
    }


    protected override void OnOut()
    {
        // Drops the texture and sprite references so the popup holds no loaded assets while
        // closed.
        character_Image.texture = null;

        Utility.GetComponent<Image>(relationship_Btn, "Bg_Image").sprite = null;
        Utility.GetComponent<Image>(sound_Btn, "Bg_Image").sprite = null;
        Utility.GetComponent<Image>(relationship_Icon_Obj, "Icon_Image").sprite = null;

        // Returns all three row lists to their pools.
        PoolManager.Instance.DespawnList(ITEM_OBJ, m_Item_Obj_List);
        PoolManager.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
        PoolManager.Instance.DespawnList(STAT_OBJ, m_Stat_Obj_List);
    }


    /// <summary>
    /// 設定當前戰友好感度的所有資訊
    /// </summary>
    private void SetCharInfo()
    {
        // Loads level and exp from the cached unit data. Server responses update them later.
        favorite_Lv = (int)unit_Data.favorite_lv;
        favorite_Exp = (int)unit_Data.favorite_exp;
        intimacy_Lv_Data = GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString());
        favorite_Grade = GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString()).grade;

        // At or past max level both numbers are zeroed. ResetLevelUI then hides the exp text and
        // fills the bar instead of dividing by zero.
        if (favorite_Lv >= max_Lv)
        {
            favorite_Exp = 0;
            favorite_Next_Exp = 0;
        }
        else
        {
            // Example: next level table exp 35 with magnification 1.5 gives 52.5, which Ceil
            // rounds up to 53.
            favorite_Next_Exp = Utility.LoadInt(Mathf.Ceil(GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * exp_Magnification));
        }

        // True forces the grade label and icon to refresh on open.
        ResetLevelUI(true);

        AssetBundleManager.Instance.LoadCharacter(unit_Id, character_Image);
    }


    /// <summary>
    /// 註冊按鈕事件
    /// </summary>
    private void RegisterBtnEvent()
    {
        // All four listeners share one handler, which compares the sender against each field.
        EventListener.Get(relationship_Btn).onClick = OnClickFunction;
        EventListener.Get(sound_Btn).onClick = OnClickFunction;
        EventListener.Get(close_Btn).onClick = OnClickFunction;
        EventListener.Get(character_Image.gameObject).onClick = OnClickFunction;
    }


    private void OnClickFunction(GameObject btn)
    {
        // The close path stops effects and talk, restores the image, then closes the popup and
        // runs the optional callback.
        if(btn == close_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");

            PoolManager.Instance.DespawnList(ITEM_OBJ, m_Item_Obj_List);
            PoolManager.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);

            StopAllGiveGiftParticle();
            // Hides the image and restores the position and scale saved in In.
            SetCharacterPositionAndScale(false);

            // Passing true kills each bubble's sequence and also returns the bubble to its pool.
            DespawnTalkObj(loop_Talk_Obj, true);
            DespawnTalkObj(temp_Talk_Obj, true);

            // Only when an object with that name exists in the scene is the unit info panel told
            // to resume its own talk.
            if (GameObject.Find("PartyUnitInfo_Main"))
            {
                PanelManager.Instance.GetPanelScript<PartyUnitInfo_Main>(GamePanelType.PartyUnitInfo, PanelType.Main).SetTalk(true);
            }

            PanelManager.Instance.ClosePopPanel(PopPanelType.Relationship);

            // Present only when SetInfo received a second argument.
            if(updateUnitData != null)
            {
                updateUnitData();
            }
        }
        else if(btn == relationship_Btn || btn == sound_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");

            // Stops running gift and level-up effects so they do not carry over into the other
            // tab.
            StopAllGiveGiftParticle();

            now_Panel_Type = (btn == relationship_Btn) ? TabType.Relationship : TabType.Sound;
            SetPageType();

            // Switching to the voice tab unlocks any slot whose grade has been reached since the
            // slots were built.
            if(btn == sound_Btn) UpdateSoundBtns();
        }
        else if(btn == character_Image.gameObject)
        {
            // A tap on the character starts the repeating touch bubble.
            CreateTalkObj("Touch");
        }
    }


    /// <summary>
    /// 角色對話和待機的功能
    /// </summary>
    /// <param name="talk_Obj">對話文字物件</param>
    /// <param name="time">循環次數</param>
    /// <param name="showTalkTime">顯示對話的時間</param>
    /// <param name="coolTime">冷確時間(依序為 動畫進入時間 + 顯示對話的時間 + 動畫退出時間 + coolTime)</param> 
    /// <param name="voice_Name">語音名稱( (1)交談語音:"Touch" (2)按鈕語音:表格中的文字欄位名稱)</param>
    /// <param name="no_Voice">不同的語音對應的表格ID</param>
    private void UnitTalk(GameObject talk_Obj, int time = -1, float showTalkTime = 5, float coolTime = 5, int no_Voice = -1, string voice_Name = "Touch")
    {
        // Fills the text and sets its alpha to 0, so the fade-in tweens below start from
        // invisible.
        SetTalk(talk_Obj, voice_Name, no_Voice);

        talk_Obj.SetActive(true);

        // "Touch" builds the loop sequence with 0.25 s tweens. No SetLoops is called in this
        // branch, so the sequence plays its steps once.
        if (voice_Name == "Touch")
        {
            // talk_Obj is loop_Talk_Obj here, so only its old sequence is killed and the object
            // stays.
            DespawnTalkObj(loop_Talk_Obj, false);
            loop_Talk_Sequence = DOTween.Sequence();

            // The 01 tweens scale up and fade in, the 02 tweens scale down and fade out. Join
            // makes each group of four play at the same time.
            Tweener talk_Obj_Size01 = talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack);
            Tweener talk_Obj_Alpha01 = talk_Obj.GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.25f);
            Tweener image_Alpha01 = Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1, 1, 1, 1), 0.25f);
            Tweener text_Alpha01 = Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 1), 0.25f);

            Tweener talk_Obj_Size02 = talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0.1f, 0.1f, 1f), 0.25f).SetEase(Ease.InBack);
            Tweener talk_Obj_Alpha02 = talk_Obj.transform.GetComponent<Image>().DOColor(new Color(1, 1, 1, 0), 0.25f);
            Tweener image_Alpha02 = Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1, 1, 1, 0), 0.25f);
            Tweener text_Alpha02 = Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 0), 0.25f);

            ///////////////////////////////////////////////以下為角色不定時說話功能

            loop_Talk_Sequence
                .Append(talk_Obj_Size01)
                .Join(talk_Obj_Alpha01)
                .Join(image_Alpha01)
                .Join(text_Alpha01)
                .AppendCallback(() => AudioManager.Instance.PlayVoice(voiceName))
                .AppendInterval(showTalkTime)
                .Append(talk_Obj_Size02)
                .Join(talk_Obj_Alpha02)
                .Join(image_Alpha02)
                .Join(text_Alpha02)
                .AppendCallback(() => SetTalk(talk_Obj, voice_Name, no_Voice))
                .AppendInterval(coolTime);
        }
        else
        {
            // Kills only the previous temp sequence, since talk_Obj here is the new temp bubble.
            DespawnTalkObj(temp_Talk_Obj, false);
            temp_Talk_Sequence = DOTween.Sequence();

            Tweener talk_Obj_Size01 = talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack);
            Tweener talk_Obj_Alpha01 = talk_Obj.GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.5f);
            Tweener image_Alpha01 = Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1, 1, 1, 1), 0.5f);
            Tweener text_Alpha01 = Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 1), 0.5f);

            Tweener talk_Obj_Size02 = talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f).SetEase(Ease.InBack);
            Tweener talk_Obj_Alpha02 = talk_Obj.transform.GetComponent<Image>().DOColor(new Color(1, 1, 1, 0), 0.5f);
            Tweener image_Alpha02 = Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1, 1, 1, 0), 0.5f);
            Tweener text_Alpha02 = Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 0), 0.5f);

            ///////////////////////////////////////////////以下為角色定時說話功能

            temp_Talk_Sequence
                .Append(talk_Obj_Size01)
                .Join(talk_Obj_Alpha01)
                .Join(image_Alpha01)
                .Join(text_Alpha01)
                .AppendCallback(() => AudioManager.Instance.PlayVoice(voiceName))
                .AppendInterval(showTalkTime)
                .Append(talk_Obj_Size02)
                .Join(talk_Obj_Alpha02)
                .Join(image_Alpha02)
                .Join(text_Alpha02)
                .AppendCallback(() => SetTalk(talk_Obj, voice_Name, no_Voice))
                .AppendCallback(() => DespawnTalkObj(talk_Obj, true))
                .AppendInterval(coolTime)
                .SetLoops(time);
        }
    }


    /// <summary>
    /// 設定對話文字及對應的語音檔名
    /// </summary>
    /// <param name="talk_Obj">對話文字物件</param>
    /// <param name="voice_Name">語音名稱( (1)交談語音:"Touch" (2)按鈕語音:表格中的文字欄位名稱,
    ///                                "quality"開頭的欄位需區分該欄位有幾種語音文本)</param>
    /// <param name="no_Voice">不同的語音對應的表格ID</param>
    private void SetTalk(GameObject talk_Obj, string voice_Name, int no_Voice = 0)
    {
        // Reset so a non-Touch call leaves talkID at 0.
        talkID = 0;

        // Touch picks a random line from the current grade's voice entries whose word field starts
        // with "quality". At least one such entry has to exist, or voiceID_List[0] is out of
        // range.
        if (voice_Name == "Touch")
        {
            List<string> voiceID_List = new List<string>();
            APIClass.Master_Data_Seldom.Char_Voice_Info_Data char_Voice_Info_Data =
                GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(intimacy_Lv_Data.grade.ToString());

            foreach (var key in char_Voice_Info_Data.voice_data.data_Dict.Keys)
            {
                string[] voiceField = char_Voice_Info_Data.voice_data.GetData(key).target_word_field.Split('_');

                if (voiceField[0] == "quality")
                {
                    voiceID_List.Add(key);
                }
            }

            // Random.Range with ints excludes the upper bound, so talkID runs from 0 to Count - 1.
            talkID = Random.Range(0, voiceID_List.Count);
            // The same talkID picks the entry and also the element in its word and voice arrays.
            // With talkID 2, the third quality entry's arrays need at least three elements.
            string[] target_word = Utility.GetValue<string[]>(char_Intimacy_Data,
                char_Voice_Info_Data.voice_data.GetData(voiceID_List[talkID]).target_word_field);
            // The voice name is read from the unit's intimacy record, using the field name that
            // the voice table gives for this entry.
            voiceName = Utility.GetValue<string[]>(
                GameAPI.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_Id),
                char_Voice_Info_Data.voice_data.GetData(voiceID_List[talkID]).target_voice_field).GetValue(talkID).ToString();

            Utility.GetComponent<Text>(talk_Obj, "Text").text = Localization.GetString(target_word.GetValue(talkID).ToString());
        }
        else
        {
            // Otherwise voice_Name is a table field name. Fields starting with "quality" hold
            // arrays read at no_Voice, all other fields hold a single string.
            string[] voiceField = voice_Name.Split('_');

            if (voiceField[0] == "quality")
            {
                Utility.GetComponent<Text>(talk_Obj, "Text").text = Localization.GetString(Utility.GetValue<string[]>(char_Intimacy_Data, voice_Name).GetValue(no_Voice).ToString());
            }
            else
            {
                Utility.GetComponent<Text>(talk_Obj, "Text").text = Localization.GetString(Utility.GetValue<string>(char_Intimacy_Data, voice_Name));
            }
        }

        // Same grey as the tween target, at alpha 0, so the fade-in brings the text up from
        // invisible.
        Utility.GetComponent<Text>(talk_Obj, "Text").color = new Color(0.16f, 0.16f, 0.16f, 0);
    }


    /// <summary>
    /// 停止對話動畫
    /// 回調方法:
    /// {temp_Talk_Obj}、{loop_Talk_Obj}
    /// </summary>
    /// <param name="obj">循環或者暫留對話文字物件</param>
    /// <param name="isDespawn">是否關閉物件</param>
    private void DespawnTalkObj(GameObject obj, bool isDespawn)
    {
        // Decides which sequence to kill by reference equality with the two fields. Kill(true)
        // jumps the sequence to its end first. An object that matches neither field is left alone.
        if(obj == temp_Talk_Obj)
        {
            temp_Talk_Sequence.Kill(true);

            if(isDespawn)
            {
                PoolManager.Instance.Despawn(TEMP_TALK, obj);
            }
        }
        else if(obj == loop_Talk_Obj)
        {
            loop_Talk_Sequence.Kill(true);

            if(isDespawn)
            {
                PoolManager.Instance.Despawn(LOOP_TALK, obj);
            }
        }
    }


    private void CreateSoundbtns()
    {
        // Builds one slot per voice entry of every grade, in dictionary order. A slot's position
        // in m_Sound_Obj_List later serves as its voice id.
        foreach (string _grade in GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.data_Dict.Keys)
        {
            foreach (string _voiceID in GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(_grade).voice_data.data_Dict.Keys)
            {
                APIClass.Master_Data_Seldom.Char_Voice_Info_Data.Voice_Data voice_Data =
                    GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(_grade).voice_data.GetData(_voiceID);
                GameObject newObj = PoolManager.Instance.SpawnInList(SOUND_OBJ, sound_Obj, m_Sound_Obj_List);

                // Pads the number shown to two digits, so "7" becomes "07" and "12" stays "12".
                string index = null;
                if(Utility.LoadInt(_voiceID) < 10)
                {
                    index = "0" + _voiceID;
                }
                else
                {
                    index = _voiceID;
                }

                // On click, the voice id is taken as the slot's list position + 1 and looked up in
                // every grade. The third slot, for example, plays voice id "3", so voice ids have
                // to follow list order.
                UnityAction action = () => 
                {
                    int voiceID_Index = m_Sound_Obj_List.IndexOf(newObj) + 1;

                    foreach (string grade in GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.data_Dict.Keys)
                    {
                        // Counts the quality entries that come before the match within the same
                        // grade and restarts for each grade. If ids 1, 2 and 3 are all quality
                        // entries, clicking 3 reads array element 2.
                        int no_Voice = 0;

                        foreach (string voiceID in GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(grade).voice_data.data_Dict.Keys)
                        {
                            string[] voiceField = GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(grade).voice_data.GetData(voiceID)
                                                    .target_word_field.Split('_');

                            if (voiceID_Index.ToString() == voiceID)
                            {
                                string target_word = GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(grade)
                                                        .voice_data.GetData(voiceID).target_word_field;

                                if (voiceField[0] == "quality")
                                {
                                    // voiceName is set before CreateTalkObj because the new
                                    // bubble's sequence plays the field when it fires.
                                    voiceName = Utility.GetValue<string[]>(GameAPI.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_Id),
                                                    GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(grade)
                                                        .voice_data.GetData(voiceID).target_voice_field).GetValue(no_Voice).ToString();
                                    CreateTalkObj(target_word, no_Voice);
                                }
                                else
                                {
                                    voiceName = Utility.GetValue<string>(GameAPI.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_Id),
                                                    GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(grade)
                                                        .voice_data.GetData(voiceID).target_voice_field);
                                    CreateTalkObj(target_word, 0);
                                }
                            }
                            else if (voiceField[0] == "quality")
                            {
                                no_Voice++;
                            }
                        }
                    }
                };

                // The slot is unlocked when its grade is at or below the current grade.
                // SearchGradeName gives the locked label and returns null for unlocked grades.
                newObj.GetComponent<Sound_OneSlot>().SetInfo(Localization.GetString(voice_Data.text_id), index,
                    (Utility.LoadInt(_grade) <= intimacy_Lv_Data.grade), SearchGradeName(_grade), action);
                // Kept on the slot so UpdateSoundBtns can compare it with favorite_Grade later.
                newObj.GetComponent<Sound_OneSlot>().grade = Utility.LoadInt(_grade);
                newObj.SetActive(true);
            }
        }
    }


    /// <summary>
    /// 回調方法:
    /// {"favorite_lv", "favorite_exp"}
    /// </summary>
    private void GiveGift(int no_Gift, int past_Level, int past_Grade)
    {
        // Single-gift request. The callback applies the result only on success and only while no
        // batch is in flight.
        GameAPI.Instance.Player_Unit_Intimacy_Up(Utility.LoadInt(unit_Id), no_Gift, (isSuccess, errorCode, userData) =>
        {
            if(isSuccess && is_Press_Event_End)
            {
                string gift_Id = char_Intimacy_Data.material_list[no_Gift];

                player_Unit_Intimacy_Up_Data = GameAPI.Instance.GetPlayer_Unit_Intimacy_Up();
                favorite_Lv = player_Unit_Intimacy_Up_Data.favorite_lv;
                favorite_Exp = player_Unit_Intimacy_Up_Data.favorite_exp;
                // Updates the cached player unit so other screens see the new level.
                GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_Id).favorite_lv = favorite_Lv;
                // true makes UpdateLevelInfo rebuild the stat rows when the level changed.
                UpdateLevelInfo(past_Level, past_Grade, true);

                // Lowers the count shown on the slot by one.
                m_Item_Obj_List[Utility.LoadInt(no_Gift)].GetComponent<Item_OneSlot2>().UpdateCountText(-1, false);

                // UpdateLevelInfo has just refreshed intimacy_Lv_Data, so comparing its grade with
                // past_Grade detects a grade-up.
                GiveGiftAnim(no_Gift, true, (past_Level != player_Unit_Intimacy_Up_Data.favorite_lv) ? true : false, (past_Grade != intimacy_Lv_Data.grade) ? true : false);

                // The local stock is lowered only while it is still positive.
                if (DataManager.Instance.GetPlayerItem(gift_Id) > 0)
                {
                    DataManager.Instance.DeductPlayerItem(gift_Id, 1);
                }
            }
        });
    }


    /// <summary>
    /// 贈送禮物的動畫效果
    /// </summary>
    /// <param name="no_Gift">禮物的編號(上次作法為防呆:GIVEGIFT_N)</param>
    /// <param name="isGiveGift">是否贈禮或者按鈕事件觸發</param>
    /// <param name="isChangeLevel">是否升級好感度等級</param>
    /// <param name="isChangeGrade">是否升級好感度階級</param>
    private void GiveGiftAnim(int no_Gift, bool isGiveGift, bool isChangeLevel, bool isChangeGrade = false, int giveGift_Quantity = 1)
    {
        // 贈禮及升級動畫
        if (isGiveGift)
        {
            // Gift 1's effect is a parent with child systems, so maxParticles is set on each
            // child. Other gifts set it on the system itself, and the particle count equals the
            // gifts in the batch.
            if (no_Gift == 1)
            {
                for (int j = 0; j < give_Gift_Particle[no_Gift].transform.childCount; j++)
                {
                    ParticleSystem.MainModule main01 = give_Gift_Particle[no_Gift].transform.GetChild(j).GetComponent<ParticleSystem>().main;
                    main01.maxParticles = giveGift_Quantity;
                }
            }
            else
            {
                ParticleSystem.MainModule main02 = give_Gift_Particle[no_Gift].main;
                main02.maxParticles = giveGift_Quantity;
            }

            give_Gift_Particle[no_Gift].Play();
            AudioManager.Instance.PlayEffect("sys_sh_bb01");
            // Stops the effect once its particles have died.
            StartCoroutine(StopGiveGiftParticle(give_Gift_Particle[no_Gift]));
        }

        // On a level change: pop the level number, play the effect and sound, then recompute the
        // unit's power and store it in the cached unit.
        if (isChangeLevel)
        {
            LevelUpTextAnim();
            levelUp_Particle.Play();

            AudioManager.Instance.PlayEffect("bat_ma_he03");
            StartCoroutine(StopGiveGiftParticle(levelUp_Particle));

            CharacterStatManager.Instance.ShouldCheckPower(unit_Id);
            CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(unit_Id, DataManager.Instance.GetUnitData(unit_Id));
            GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_Id).power = CharacterStatManager.Instance.Power(data);
        }
        // On a grade change the popup appears after a 0.5 s delay, and power is recomputed as for
        // a level change.
        if (isChangeGrade)
        {
            gradeUp_ParticleSystem.gameObject.SetActive(true);
            StartCoroutine(ShowRelationshipGradeUpPanel());

            CharacterStatManager.Instance.ShouldCheckPower(unit_Id);
            CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(unit_Id, DataManager.Instance.GetUnitData(unit_Id));
            GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_Id).power = CharacterStatManager.Instance.Power(data);
        }
    }


    /// <summary>
    /// 創建當前角色可以顯示的好感度屬性
    /// </summary>
    private void CreateStatText()
    {
        // Old rows are despawned first, so rebuilding on every level change does not stack
        // duplicates.
        PoolManager.Instance.DespawnList(STAT_OBJ, m_Stat_Obj_List);
        List<StatType> canShow_Stat_List = new List<StatType>();

        // Goes through grades 1 to favorite_Grade. Element [0] of each degree row is a stat type
        // id. Duplicates are dropped and first-seen order is kept, and a grade of 0 shows no rows.
        for (int i = 1; i <= favorite_Grade; i++)
        {
            for (int j = 0; j < role_Ambiguous_Value_Data.degree[i.ToString()].Length; j++)
            {
                StatType statType = (StatType)Utility.LoadInt(role_Ambiguous_Value_Data.degree[i.ToString()][j][0]);

                if (!canShow_Stat_List.Contains(statType))
                {
                    canShow_Stat_List.Add(statType);
                }
            }
        }

        for(int i = 0; i < canShow_Stat_List.Count; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(STAT_OBJ, stat_Obj, m_Stat_Obj_List);
            obj.SetActive(true);
            Utility.GetComponent<Text>(obj, "Name_Text").text = DataManager.Instance.GetValueTypeString(Utility.LoadInt(canShow_Stat_List[i]));

            // Flat stats are rounded to whole numbers (152.6 shows "+153"). All others show a
            // percentage with two decimals (3.14159 shows "+3.14%").
            switch (canShow_Stat_List[i])
            {
                /////////////////////////////////////以下為數值加成及四捨五入
                case StatType.p_atk:
                case StatType.m_atk:
                case StatType.hp:
                case StatType.p_def:
                case StatType.m_def:
                case StatType.pm_atk:
                case StatType.pm_def:
                case StatType.penetration:
                    Utility.GetComponent<Text>(obj, "Number_Text").text =
                        "+" + Mathf.Round(DataManager.Instance.GetCharRelationshipStat(unit_Id, canShow_Stat_List[i], favorite_Lv));
                    break;
                /////////////////////////////////////以下為數值加成及百分比率且取小數第二位
                default:
                    Utility.GetComponent<Text>(obj, "Number_Text").text =
                        "+" + DataManager.Instance.GetCharRelationshipStat(unit_Id, canShow_Stat_List[i], favorite_Lv).ToString("0.00") + "%";
                    break;
            }

            // 過於多行的話隱藏底圖
            if (i > 1)
            {
                Utility.GetComponent<Image>(obj, "Text_Bottom_Image").gameObject.SetActive(false);
            }
            else
            {
                Utility.GetComponent<Image>(obj, "Text_Bottom_Image").gameObject.SetActive(true);
            }
        }
    }


    /// <summary>
    /// 如果是循環文字物件就再創建之前要先關閉
    /// 回調方法:
    /// {"quality", "gift"(當前贈送禮物)}
    /// </summary>
    /// <param name="voice_Name">語音名稱( (1)交談語音:"Touch" (2)按鈕語音:表格中的文字欄位名稱,
    ///                                "quality"開頭的欄位需區分該欄位有幾種語音文本)</param>
    /// <param name="no_Voice">不同的語音對應的表格ID</param>
    private void CreateTalkObj(string voice_Name, int no_Voice = 0)
    {
        // Touch replaces the loop bubble and runs it with -1 loops, 3 s display and 5 s cooldown.
        // Any other name is a table field: it replaces the temp bubble and plays once for 4 s with
        // no cooldown.
        if(voice_Name == "Touch")
        {
            DespawnTalkObj(loop_Talk_Obj, true);

            GameObject newTalk = PoolManager.Instance.Spawn(LOOP_TALK, talk_Obj);
            // Set here and overwritten again in SetTalk. Both use the same dark grey.
            Utility.GetComponent<Text>(newTalk, "Text").color = OBJ_COLOR[2];
            loop_Talk_Obj = newTalk;
            
            UnitTalk(loop_Talk_Obj, -1, 3f, 5f, -1, voice_Name);
        }
        else
        {
            DespawnTalkObj(temp_Talk_Obj, true);

            GameObject newTalk = PoolManager.Instance.Spawn(TEMP_TALK, talk_Obj);
            Utility.GetComponent<Text>(newTalk, "Text").color = OBJ_COLOR[2];
            temp_Talk_Obj = newTalk;

            UnitTalk(newTalk, 1, 4f, 0f, no_Voice, voice_Name);
        }
    }


    /// <summary>
    /// 等級數字放大縮小特效
    /// </summary>
    private void LevelUpTextAnim()
    {
        // Scales the level number up to 1.5 in 0.5 s, swaps in the new text at the peak, then
        // scales it back in 0.5 s.
        Sequence sequence = DOTween.Sequence();
        GameObject level_Text = Utility.GetComponent<Text>(level_Obj, "Icon/Level_Text").gameObject;

        sequence.SetLoops(1);
        Tweener scale01 = level_Text.GetComponent<RectTransform>().DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f).SetEase(Ease.OutBack);
        sequence.Append(scale01);

        sequence.AppendCallback(() =>
        {
            // At max level a localized string replaces the number.
            if (favorite_Lv >= max_Lv)
            {
                level_Text.GetComponent<Text>().text = Localization.GetString("020000024");
            }
            else
            {
                level_Text.GetComponent<Text>().text = favorite_Lv.ToString();
            }
        });
        Tweener scale02 = level_Text.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.InBack);
        sequence.Append(scale02);
    }


    /// <summary>
    /// 創建current角色的贈禮按鈕物件，並且依據current Id紀錄禮物ID和擁有的數量
    /// </summary>
    private void CreateItemBtnsAndSetInfo()
    {
        // Spawns slots only when their count differs from the material list. When the counts
        // already match, this method leaves the existing slots and their counts as they are.
        if(m_Item_Obj_List.Count != char_Intimacy_Data.material_list.Length)
        {
            for (int i = 0; i < char_Intimacy_Data.material_list.Length; i++)
            {
                string gift_Id = char_Intimacy_Data.material_list[i];
                GameObject newObj = PoolManager.Instance.SpawnInList(ITEM_OBJ, item_Obj, m_Item_Obj_List);
                // Shows each gift's exp, for example "+ 5" for gift 0.
                Utility.GetComponent<Text>(newObj, "Love_Icon/Text").text = "+ " + GIVEGIFT_EXP[i].ToString();

                newObj.SetActive(true);
                newObj.GetComponent<Item_OneSlot2>().SetInfo(gift_Id, DataManager.Instance.GetPlayerItem(gift_Id), ItemOneSlotType.Item);

                // The press listener sits on the child "Icon". OnPressFunction goes back to the
                // slot through its parent.
                EventListener.Get(Utility.GetGameObject(newObj, "Icon")).onPress = OnPressFunction;
            }
        }
    }


    private void StopAllGiveGiftParticle()
    {
        // Stops every gift effect and the level-up effect. The grade-up effect is left to
        // ShowRelationshipGradeUpPanel.
        foreach (var particle in give_Gift_Particle)
        {
            particle.Stop();
        }

        levelUp_Particle.Stop();
    }


    /// <summary>
    /// 更新相關物件資訊
    /// </summary>
    private void UpdateLevelInfo(int past_Level, int past_Grade, bool is_OnClick)
    {
        // The caller has already set favorite_Lv from the server, so the level row and grade are
        // reloaded from it.
        intimacy_Lv_Data = GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString());
        favorite_Grade = intimacy_Lv_Data.grade; // 取得階級

        if (favorite_Lv >= max_Lv)
        {
            favorite_Exp = 0;
            favorite_Next_Exp = 0;
        }
        else
        {
            favorite_Next_Exp = Utility.LoadInt(Mathf.Ceil(GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * exp_Magnification));
        }

        // Refreshes the grade label and icon only when the grade differs from past_Grade.
        ResetLevelUI((intimacy_Lv_Data.grade == past_Grade) ? false : true);

        // Only single gifts pass true. During a hold, ContinuousGiveGiftOfLevelUp has already
        // rebuilt the stat rows for each level.
        if(is_OnClick && past_Level != favorite_Lv)
        {
            CreateStatText();
        }

        // Writes back to the cached unit so later reads see the new values.
        GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_Id).favorite_lv = favorite_Lv;
        GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_Id).favorite_exp = favorite_Exp;
    }


    /// <summary>
    /// 依當前分頁設定面板、標題及分頁按鈕的樣式
    /// </summary>
    private void SetPageType()
    {
        // Shows only the panel of the current tab and styles both tab buttons to match it.
        relationship_Panel.SetActive(NowPanelTypeIsType(TabType.Relationship));
        sound_Panel.SetActive(NowPanelTypeIsType(TabType.Sound));

        title_Text.text = (NowPanelTypeIsType(TabType.Relationship)) ? Localization.GetString("035000006") : Localization.GetString("035000031");

        Utility.GetComponent<Image>(relationship_Btn, "Bg_Image").sprite = (NowPanelTypeIsType(TabType.Relationship)) ?
            SpriteManager.Instance.LoadSprite(TAB_BACKGROUND02) : SpriteManager.Instance.LoadSprite(TAB_BACKGROUND01);
        Utility.GetComponent<Image>(sound_Btn, "Bg_Image").sprite = (NowPanelTypeIsType(TabType.Sound)) ?
            SpriteManager.Instance.LoadSprite(TAB_BACKGROUND02) : SpriteManager.Instance.LoadSprite(TAB_BACKGROUND01);

        // Relationship is the first enum member, so comparing with 0 tests for the Relationship
        // tab.
        Utility.GetComponent<Text>(relationship_Btn, "Text").color = (now_Panel_Type == 0) ? OBJ_COLOR[1] : OBJ_COLOR[0];
        Utility.GetComponent<Text>(sound_Btn, "Text").color = (now_Panel_Type == TabType.Sound) ? OBJ_COLOR[1] : OBJ_COLOR[0];
    }


    // 批量贈禮的方法
    private void GiveGifts(int no_Gift, int gift_Quantity, bool onlickGiveGiftIsCall = true)
    {
        // One quantity per gift type with only the given slot filled. Gift 2 with 17 sends {0, 0,
        // 17}.
        int[] quantity = new int[3];
        quantity[no_Gift] = gift_Quantity;
        string gift_Id = char_Intimacy_Data.material_list[no_Gift];

        GameAPI.Instance.Player_Unit_Intimacy_Batch_Up(Utility.LoadInt(unit_Id), quantity, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                player_Unit_Intimacy_Batch_Up_Data = GameAPI.Instance.GetPlayer_Unit_Intimacy_Batch_Up();
                favorite_Lv = player_Unit_Intimacy_Batch_Up_Data.favorite_lv;
                favorite_Exp = player_Unit_Intimacy_Batch_Up_Data.favorite_exp;

                // false skips rebuilding the stat rows, which the hold path already did.
                UpdateLevelInfo((int)unit_Data.favorite_lv, GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(unit_Data.favorite_lv.ToString()).grade, false);

                // The local stock is lowered by the amount sent, and the slot is then reset from
                // that stock.
                DataManager.Instance.DeductPlayerItem(gift_Id, gift_Quantity);

                m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().SetInfo(gift_Id,DataManager.Instance.GetPlayerItem(gift_Id),
                    ItemOneSlotType.Item);

                // Lets single-gift results apply again.
                is_Press_Event_End = true;
            }
        });
    }


    /// <summary>
    /// 贈禮按鈕按下及放開的監聽事件
    /// </summary>
    private void OnPressFunction(GameObject btn, bool _isPress)
    {
        // Shared with the running coroutines. A release sets it to false, and that ends their
        // while loops.
        is_Press = _isPress;

        if(is_Press)
        {
            foreach (var item in m_Item_Obj_List)
            {
                // Finds the pressed slot through the button's parent and starts timing only while
                // below max level.
                if(item == btn.transform.parent.gameObject && favorite_Lv < max_Lv)
                {
                    int no_Gift = m_Item_Obj_List.IndexOf(item);
                    StartCoroutine(CalculatePressGiveGiftTime(no_Gift));
                }
            }
        }
    }


    /// <summary>
    /// 更新等級經驗條及好感度階級的顯示
    /// </summary>
    private void ResetLevelUI(bool isChangeGrade)
    {
        // Example: exp 30 of 120 shows "30/120" and fills the bar to 0.25.
        if(favorite_Lv < max_Lv)
        {
            Utility.GetComponent<Text>(level_Obj, "Exp_Text").gameObject.SetActive(true);
            Utility.GetComponent<Text>(level_Obj, "Exp_Text").text = string.Format("{0}/{1}", favorite_Exp, favorite_Next_Exp);
            Utility.GetComponent<Image>(level_Obj, "Bar/Bar_Image").fillAmount = (float)favorite_Exp / (float)favorite_Next_Exp;

            // Below max, the grade label changes only when asked. At max it is always refreshed.
            if (isChangeGrade)
            {
                Utility.GetComponent<Text>(relationship_Icon_Obj, "Text").text = Localization.GetString(intimacy_Lv_Data.grade_name);
                Utility.GetComponent<Image>(relationship_Icon_Obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite(ICOM_IMAGE[intimacy_Lv_Data.grade - 1]);
            }
        }
        else
        {
            Utility.GetComponent<Text>(level_Obj, "Exp_Text").gameObject.SetActive(false);
            Utility.GetComponent<Image>(level_Obj, "Bar/Bar_Image").fillAmount = 1;

            Utility.GetComponent<Text>(relationship_Icon_Obj, "Text").text = Localization.GetString(intimacy_Lv_Data.grade_name);
            Utility.GetComponent<Image>(relationship_Icon_Obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite(ICOM_IMAGE[intimacy_Lv_Data.grade - 1]);
        }
    }


    /// <summary>
    /// 當好感度提升時，解鎖語音按鈕
    /// </summary>
    private void UpdateSoundBtns()
    {
        foreach(GameObject _object in m_Sound_Obj_List)
        {
            // Unlocks every slot whose grade has been reached and that is still locked.
            if(_object.GetComponent<Sound_OneSlot>().grade <= favorite_Grade && !_object.GetComponent<Sound_OneSlot>().unlock)
            {
                _object.GetComponent<Sound_OneSlot>().UnlockSoundBtn();
            }
        }
    }


    /// <summary>
    /// 角色圖片的位置和縮放設定
    /// </summary>
    private void SetCharacterPositionAndScale(bool change_Char_PositionAndScale)
    {
        if (change_Char_PositionAndScale)
        {
            // Saves the position before adding the table offset. Because the offset is added, two
            // true calls without a false call in between would apply it twice.
            character_Position = character_Image.GetComponent<RectTransform>().anchoredPosition;
            character_Image.gameObject.SetActive(true);
            character_Image.GetComponent<RectTransform>().anchoredPosition += new Vector2(character_Data.picture_big_x, character_Data.picture_big_y);
            character_Image.GetComponent<RectTransform>().localScale = new Vector3(character_Data.picture_big_scale_xy, character_Data.picture_big_scale_xy, 1f);
        }
        else
        {
            character_Image.gameObject.SetActive(false);
            character_Image.GetComponent<RectTransform>().anchoredPosition = character_Position;
            character_Image.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }
    }


    /// <summary>
    /// 本地化多語系化處理
    /// </summary>
    private void LocalizationGetString()
    {
        Utility.GetComponent<Text>(relationship_Btn, "Text").text = Localization.GetString("035000010");
        Utility.GetComponent<Text>(sound_Btn, "Text").text = Localization.GetString("035000011");
        Utility.GetComponent<Text>(level_Obj, "Prompt_Text").text = Localization.GetString("035000009");
        Utility.GetComponent<Text>(level_Obj, "Icon/Title_Text").text = Localization.GetString("035000008");
        attributes_Title_Text.GetComponent<Text>().text = Localization.GetString("035000007");

        // At max level the localized string replaces the number, the same way as in
        // LevelUpTextAnim.
        if (favorite_Lv >= max_Lv)
        {
            Utility.GetComponent<Text>(level_Obj, "Icon/Level_Text").text = Localization.GetString("020000024");
        }
        else
        {
            Utility.GetComponent<Text>(level_Obj, "Icon/Level_Text").text = favorite_Lv.ToString();
        }
    }


    /// <summary>
    /// 取得正常遊玩程式所需的基礎相關數據
    /// </summary>
    private void GetMasterData()
    {
        char_Intimacy_Data = GameAPI.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_Id);
        unit_Data = DataManager.Instance.GetUnitData(unit_Id);
        // Needs unit_Data from the line before, so these two lines must stay in this order.
        intimacy_Lv_Data = GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(unit_Data.favorite_lv.ToString());
        character_Data = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(unit_Id);

        role_Ambiguous_Value_Data = GameAPI.Instance.GetMaster_Data_Char().role_ambiguous_value_data.GetData(unit_Id);

        // The level-per-grade table is computed only once, the first time it is needed.
        if (DataManager.Instance.RelationshipGradeOfMaxLevel_Dic.Count <= 0)
        {
            DataManager.Instance.CalculateRelationGradeOfMaxLevel();
        }

        // The value stored under key Count is taken as the highest level, which assumes the keys
        // run from 1 to Count. With 5 grades it reads key 5.
        max_Lv = DataManager.Instance.RelationshipGradeOfMaxLevel_Dic[DataManager.Instance.RelationshipGradeOfMaxLevel_Dic.Count];
    }


    /// <summary>
    /// 計算長按贈禮時按住的時間
    /// </summary>
    /// <param name="no_Gift">禮品編號</param>
    private IEnumerator CalculatePressGiveGiftTime(int no_Gift)
    {
        // Resets the totals of the previous hold.
        all_GiveGift_Quantity = 0;
        all_Get_Exp = 0;
        float time = 0;
        bool press_GiveGift_Anim = false;
        string gift_Id = char_Intimacy_Data.material_list[no_Gift];
        // Stock is read once when the press starts and is used for the checks after release.
        int gift_Quantity = DataManager.Instance.GetPlayerItem(gift_Id);

        // 檢查每種禮物剩餘的數量
        if(gift_Quantity <= 0)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("016000048"));
        }
        else
        {
            while (is_Press)
            {
                time += Time.deltaTime;

                // 按住超過指定時間後開始長按贈禮
                if (time > press_Time && !press_GiveGift_Anim && gift_Quantity >= 1 && favorite_Lv < max_Lv)
                {
                    all_Get_Exp += favorite_Exp;
                    StartCoroutine(ContinuousGiveGift(no_Gift));
                    press_GiveGift_Anim = true;
                }

                // Waits one frame, so time grows by the frame time while the button is held.
                yield return 0;
            }

            // The loop above exits only when is_Press is false, so this wait ends at once.
            yield return new WaitUntil(() => !is_Press);

            // The gift voice lines are read from the voice table of grade "1".
            APIClass.Master_Data_Seldom.Char_Voice_Info_Data char_Voice_Info_Data =
                GameAPI.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData("1");

            // A press at least press_Time long is finished as a batch, a shorter one as a single
            // gift.
            if (time >= press_Time)
            {
                // 長按贈禮結束，批量送出禮物
                if (gift_Quantity >= 1)
                {
                    // Blocks single-gift results until this batch succeeds.
                    is_Press_Event_End = false;

                    // Limits the total to the stock read at press start: 34 given with 30 in stock
                    // sends 30.
                    if (favorite_Lv < max_Lv && all_GiveGift_Quantity >= gift_Quantity)
                    {
                        all_GiveGift_Quantity = gift_Quantity;
                    }

                    GiveGifts(no_Gift, all_GiveGift_Quantity, true);

                    foreach (string voiceID in char_Voice_Info_Data.voice_data.data_Dict.Keys)
                    {
                        string[] voiceField = char_Voice_Info_Data.voice_data.GetData(voiceID).target_word_field.Split('_');

                        // Plays the entry whose word field has the form gift_?_N with N = gift
                        // number + 1. Gift entries need at least three parts.
                        if (voiceField[0] == "gift" && voiceField[2] == (no_Gift + 1).ToString())
                        {
                            voiceName = Utility.GetValue<string>(GameAPI.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_Id),
                                char_Voice_Info_Data.voice_data.GetData(voiceID).target_voice_field);
                            CreateTalkObj(char_Voice_Info_Data.voice_data.GetData(voiceID).target_word_field, 0);
                        }
                    }
                }

                // Stops every coroutine on this component, this one included, along with the hold
                // loop and any particle waits.
                StopAllCoroutines();
            }
            else if (gift_Quantity >= 1)
            {
                // 單次點擊贈禮
                int past_Level = favorite_Lv;
                int past_Grade = intimacy_Lv_Data.grade;
                GiveGift(no_Gift, past_Level, past_Grade);

                foreach (string voiceID in char_Voice_Info_Data.voice_data.data_Dict.Keys)
                {
                    string[] voiceField = char_Voice_Info_Data.voice_data.GetData(voiceID).target_word_field.Split('_');

                    if (voiceField[0] == "gift" && voiceField[2] == (no_Gift + 1).ToString())
                    {
                        voiceName = Utility.GetValue<string>(GameAPI.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_Id),
                            char_Voice_Info_Data.voice_data.GetData(voiceID).target_voice_field);
                        CreateTalkObj(char_Voice_Info_Data.voice_data.GetData(voiceID).target_word_field, 0);
                    }
                }

                StopAllCoroutines();
            }
        }
    }


    /// <summary>
    /// 連續贈送禮物達到升級
    /// </summary>
    /// <param name="no_Gift">禮品編號</param>
    private IEnumerator ContinuousGiveGiftOfLevelUp(int no_Gift)
    {
        // Uses up all_Get_Exp level by level on screen. Example: level 4, 250 exp, cost 200 gives
        // level 5 with 50 left, and the next cost becomes level 6's.
        int past_level = 0;

        while (all_Get_Exp >= favorite_Next_Exp)
        {
            if(favorite_Lv >= max_Lv)
            {
                past_level = favorite_Lv;
                favorite_Next_Exp = 0;
                intimacy_Lv_Data = GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(past_level.ToString());
            }
            else
            {
                past_level = favorite_Lv;
                favorite_Lv++;
                intimacy_Lv_Data = GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString());
                // Next exp is 0 when the next level would exceed max_Lv.
                favorite_Next_Exp = (favorite_Lv + 1 > max_Lv) ? 0 :
                    Utility.LoadInt(Mathf.Ceil(GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * exp_Magnification));
            }

            favorite_Grade = intimacy_Lv_Data.grade;
            // The cost of the level just reached is taken off the running exp.
            int consumed_Exp = Utility.LoadInt(Mathf.Ceil(GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString()).exp * exp_Magnification));
            all_Get_Exp -= consumed_Exp;

            // Refreshes the grade label only when this step changed the grade.
            ResetLevelUI(GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(past_level.ToString()).grade == intimacy_Lv_Data.grade ? false : true);
            CreateStatText();

            if (GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(past_level.ToString()).grade != intimacy_Lv_Data.grade)
            {
                // On a grade-up the batch is sent at once. all_GiveGift_Quantity-- passes the
                // current total and then lowers the field by one.
                GiveGifts(no_Gift, all_GiveGift_Quantity--, false);

                // Ends the hold loop and CalculatePressGiveGiftTime, so the release sends no
                // second batch. GiveGiftAnim runs afterwards, so the popup coroutine it starts is
                // not stopped.
                StopAllCoroutines();
                GiveGiftAnim(0, false, false, true);
            }
        }

        // Waits until the remaining exp is under the next cost or the level is at max.
        yield return new WaitUntil(() => favorite_Next_Exp > all_Get_Exp || favorite_Lv >= max_Lv);

        // The leftover exp becomes the exp shown.
        favorite_Exp = all_Get_Exp;
        ResetLevelUI(false);
    }


    /// <summary>
    /// 檢測是否按住的button贈禮功能
    /// </summary>
    /// <param name="no_Gift">禮品編號</param>
    private IEnumerator ContinuousGiveGift(int no_Gift)
    {
        // Counts the passes of this hold. The counter drives the growing batch size.
        int total_GiveGift_Time = 0;

        while (is_Press)
        {
            // Works from the count shown on the slot, which this loop lowers on every pass.
            if (m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count > 0 && favorite_Lv < max_Lv)
            {
                // Example: on pass 8 (n = 7) the size is 10 + 14 = 24, and with 15 left in the
                // slot it drops to 15.
                batch_Continued_GiveGift_Quantity = initial_Continued_GiveGift_Quantity + ((continued_GiveGift_Add_Quantity) * total_GiveGift_Time);

                // Both caps apply in turn: first the maximum, then the items left in stock.
                if (batch_Continued_GiveGift_Quantity >= continued_GiveGift_Max_Quantity)
                {
                    batch_Continued_GiveGift_Quantity = continued_GiveGift_Max_Quantity;
                }
                if (batch_Continued_GiveGift_Quantity > m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count)
                {
                    batch_Continued_GiveGift_Quantity = m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count;
                }
                
                total_GiveGift_Time += 1;
                // Example: gift 1 gives 10 exp each, so a batch of 12 adds 120.
                all_Get_Exp += GIVEGIFT_EXP[no_Gift] * batch_Continued_GiveGift_Quantity;

                if (all_Get_Exp >= favorite_Next_Exp)
                {
                    // Level-up effect only. The gift particles play further below.
                    GiveGiftAnim(no_Gift, false, true, false, 1);

                    // StartCoroutine runs up to the first yield at once, so a first-level trim of
                    // the batch size is applied before the next line adds the size to the total.
                    StartCoroutine(CalculateGiveGiftQuantity(no_Gift));

                    all_GiveGift_Quantity += batch_Continued_GiveGift_Quantity;

                    StartCoroutine(ContinuousGiveGiftOfLevelUp(no_Gift));
                }
                else
                {
                    // No level reached yet, so the bar just shows the running exp.
                    favorite_Exp = all_Get_Exp;
                    ResetLevelUI(false);
                    all_GiveGift_Quantity += batch_Continued_GiveGift_Quantity;
                }

                if (m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count >= batch_Continued_GiveGift_Quantity)
                {
                    // Plays particles for the batch and lowers only the count shown. The stock is
                    // deducted in GiveGifts.
                    GiveGiftAnim(no_Gift, true, false, false, batch_Continued_GiveGift_Quantity);

                    m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().UpdateCountText(batch_Continued_GiveGift_Quantity * -1, false);
                }
                else if (m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count < batch_Continued_GiveGift_Quantity &&
                    m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count > 0)
                {
                    GiveGiftAnim(no_Gift, true, false, false, m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count);

                    m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().UpdateCountText(m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count * -1, false);

                    StopCoroutine(ContinuousGiveGift(no_Gift));
                }
            }

            // Waits press_Gap_Time between batches. is_Press is checked again after the wait.
            yield return new WaitForSeconds(press_Gap_Time);
        }

        yield return new WaitUntil(() => !is_Press || favorite_Lv >= max_Lv);
    }


    /// <summary>
    /// 長按贈禮時，會自動計算一個最大可贈送的禮物數量，以免造成連續動畫效果時觸發一連串不必要的連鎖反應
    /// 這個自動計算最大贈送裡物量的功能，會依循當前的好感度及最大可能好感度做計算
    /// </summary>
    /// <param name="no_Gift">禮品編號</param>
    private IEnumerator CalculateGiveGiftQuantity(int no_Gift)
    {
        // Works on copies, so batch_Continued_GiveGift_Quantity is the only field this coroutine
        // changes.
        int _All_Get_Exp = all_Get_Exp;
        int lv = favorite_Lv;
        int once_GiveGift_Exp = GIVEGIFT_EXP[no_Gift];
        bool is_Calculate = false;
        int next_Exp = favorite_Next_Exp;
        int exp = favorite_Exp;

        while (lv <= max_Lv)
        {
            if(_All_Get_Exp >= next_Exp)
            {
                // When the next level is the last one, the batch is limited to the gifts needed to
                // fill it. Example: cost 200, exp 170, 20 exp per gift gives ceil(30 / 20) = 2, so
                // a batch of 24 becomes 2.
                if(lv + 1 == max_Lv)
                {
                    int last_Exp = next_Exp - exp;
                    int quantity = Utility.LoadInt(Mathf.Ceil((float)last_Exp / (float)once_GiveGift_Exp));

                    if (batch_Continued_GiveGift_Quantity > quantity)
                    {
                        batch_Continued_GiveGift_Quantity = quantity;
                    }
                }
                else
                {
                    // For other levels the next cost is loaded, and exp counts from 0 after the
                    // first level.
                    next_Exp = Utility.LoadInt(Mathf.Ceil(GameAPI.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((lv + 1).ToString()).exp * exp_Magnification));
                    exp = 0;
                }

                _All_Get_Exp -= next_Exp;
            }
            else
            {
                // Marks the walk as done once the remaining exp no longer reaches the next cost.
                is_Calculate = true;
            }

            // Each level step waits one frame.
            yield return 0;
            lv++;
        }

        yield return new WaitUntil(() => is_Calculate || lv == max_Lv);
    }


    private IEnumerator StopGiveGiftParticle(ParticleSystem particle)
    {
        // The level-up effect stops once its first child has no live particles.
        if(particle == levelUp_Particle)
        {
            ParticleSystem particle_Child = particle.transform.GetChild(0).GetComponent<ParticleSystem>();

            yield return new WaitUntil(() => particle_Child.IsAlive() == false);

            particle.Stop();
        }

        if(give_Gift_Particle.Contains(particle))
        {
            // Gift 1 waits on its first child, every other gift on itself. A system found in
            // neither list ends without being stopped.
            if(particle == give_Gift_Particle[1])
            {
                ParticleSystem particle_Child = particle.transform.GetChild(0).GetComponent<ParticleSystem>();

                yield return new WaitUntil(() => particle_Child.IsAlive() == false);
            }
            else
            {
                yield return new WaitUntil(() => particle.IsAlive() == false);
            }

            particle.Stop();
        }
    }


    /// <summary>
    /// 特效播放為關聯度階級提升時，需呼叫新增關聯度階級提升的提示視窗
    /// </summary>
    private IEnumerator ShowRelationshipGradeUpPanel()
    {
        // Delay before the grade-up popup opens.
        yield return new WaitForSeconds(0.5f);

        // Passes the unit id, the new grade, its localized name, its icon sprite name and the
        // level to the grade-up popup.
        PanelManager.Instance.SetPopPanelInfo(PopPanelType.RelationshipGradeUp, 
                                    new object[] {unit_Id, favorite_Grade, Localization.GetString(intimacy_Lv_Data.grade_name),
                                                    ICOM_IMAGE[favorite_Grade - 1], favorite_Lv });
        PanelManager.Instance.ShowPopPanel(PopPanelType.RelationshipGradeUp);

        // The grade-up effect is hidden only after its particles have died.
        yield return new WaitUntil(() => gradeUp_ParticleSystem.IsAlive() == false);

        gradeUp_ParticleSystem.gameObject.SetActive(false);
    }
}
