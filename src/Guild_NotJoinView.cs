/*
 * Runs the guild screen for a player who has no guild. Four tabs switch between a guild list, a
 * create form, a name search and an application list. Each list tab asks the GameAPI singleton for
 * a corps query, and its callback rebuilds pooled slot objects from the cached result. Start wires
 * the listeners, SetNotJoinViewInfo fills the localized text and builds the first list, and Init
 * resets to the list page and stops both tweens. State shared across methods: nowPage picks the
 * query and callback, guild_list tracks spawned slots, and keyList must be filled before any text
 * lookup. Creating a guild takes a check request, then a confirmation dialog, then the create
 * request.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Guild_NotJoinView : MonoBehaviour
{
    #region 參考用物件
    /// <summary>
    /// Supplies guildIconID for the icon preview and both create requests, and receives SetPageType
    /// on every tab click.
    /// </summary>
    public Guild_Main _main; //公會總管。    
    #endregion
    //一般取得清單介面
    public GameObject guildOneSlot_obj;//公會清單個體
    //搜尋介面
    public GameObject SearchOneSlot_obj;//搜尋欄個體
    //清單區塊物件
    public GameObject listView_obj;//1. 公會列表
    public GameObject guildView_obj;//2. 公會資訊畫面
    public GameObject createView_obj;//3. 創建公會畫面
    /// <summary>
    /// Shared by the Search and Waiting pages; CheckGuildName uses its activeSelf to decide which
    /// input field receives the typed text.
    /// </summary>
    public GameObject searchView_obj;//4, 5. 搜尋 | 申請列表
    //共用物件
    public GameObject joinTitle_obj;//加入公會標題
    public GameObject searchTitle_obj;//搜尋公會標題
    public GameObject selectEffect_obj;//光暈效果
    public GameObject createLockTip_obj;//未達可創建公會等級
    //按鈕,TAB相關
    public GameObject joinTab_btn;
    public GameObject createTab_btn;
    public GameObject searchTab_btn;
    public GameObject waitingTab_btn;
    public GameObject search_btn;
    //公會icon
    public GameObject IconSelect_btn;
    public GameObject create_btn;
    public Image guildIcon_image;
    public Text listMsg_text;//無找到公會_切換公會清單時會重置
    public Text searchMsg_text;//搜尋反饋訊息 3秒後結束
    public Text createTip_text;//創建公會訊息
    public Text createNameTitle_text;//創建公會_公會名稱
    public Text createIconTitle_text; //創建公會_公會Icon
    public Text createAmount_text;//創建公會-建立公會 每次花費
    public InputField search_input, create_input;

    /// <summary>
    /// Starts at the enum's default value until Init or ChangePage sets it; UpdateList, the search
    /// button and SetTabSprite all branch on it, so it must be set before the tab and page state
    /// methods run.
    /// </summary>
    private ENUM.PageType nowPage;
    /// <summary>
    /// tipSequence is replaced on every SetSearchTip call, effectSequence on every SelectEffect
    /// call; Init kills both.
    /// </summary>
    private Sequence effectSequence, tipSequence;
    /// <summary>
    /// Set only in SetNotJoinViewInfo, by comparing player level with the create-level setting; it
    /// gates the create page look and the create button.
    /// </summary>
    private bool isCanCreate; //最低建立輔助等級限制
    /// <summary>
    /// Holds the create button's starting colors so the gray locked look can be undone later;
    /// createBtnColorSaved makes sure they are read only once, before any graying.
    /// </summary>
    private Color createBtnImageColor, createBtnTextColor;
    private bool createBtnColorSaved;
    //緩存
    private readonly string LIST_ITEM_TAG = "GUILDLIST_OBJ";
    /// <summary>
    /// Every slot this view spawns goes in here under LIST_ITEM_TAG, so one DespawnList call
    /// returns them all to the pool; OnSelectGuild ignores clicks on objects that are not in it.
    /// </summary>
    private List<GameObject> guild_list = new List<GameObject>(); //EX 輔助清單
    /// <summary>
    /// Maps readable names to localization IDs; filled by KeyListInit, and any lookup before that
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> keyList = new Dictionary<string, string>();//@ 文字轉ID用             
    /// <summary>
    /// Together with _byte this gives the byte limit passed to CheckTextBytes: 8 characters × 3
    /// bytes = 24 bytes.
    /// </summary>
    private int max_textCount = 8; //可輸入8個中文字 
    private int _byte = 3; //1中文字 = 3byte
    /// <summary>
    /// Set when a slot is selected and handed to Guild_View with that slot's data.
    /// </summary>
    private string nowGuildID = string.Empty;
    /// <summary>
    /// Fills keyList before any handler can need it, then routes every button through
    /// OnClickFunction; both input fields validate their text through CheckGuildName when editing
    /// ends.
    /// </summary>
    private void Start()
    {
        KeyListInit();
        EventListener.Get(joinTab_btn).onClick = OnClickFunction;
        EventListener.Get(createTab_btn).onClick = OnClickFunction;
        EventListener.Get(searchTab_btn).onClick = OnClickFunction;
        EventListener.Get(waitingTab_btn).onClick = OnClickFunction;
        EventListener.Get(search_btn).onClick = OnClickFunction;
        EventListener.Get(create_btn).onClick = OnClickFunction;
        EventListener.Get(IconSelect_btn).onClick = OnClickFunction;
        search_input.onEndEdit.AddListener(delegate { CheckGuildName(search_input.textComponent); });
        create_input.onEndEdit.AddListener(delegate { CheckGuildName(create_input.textComponent); });
    }
    /// <summary>
    /// Fills all static texts and the create page, then builds the list from the query result
    /// GameAPI already holds, without sending a new request, and starts the looping glow tween.
    /// </summary>
    public void SetNotJoinViewInfo()
    {
        KeyListInit();
        // Example: level 10 against a setting of 15 gives false, so SetCreatePage below locks the
        // form and create_btn does nothing.
        isCanCreate = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_level_create_init;
        //Tab文字
        SetTabText(joinTab_btn, keyList["JoinGuid"]);
        SetTabText(createTab_btn, keyList["CreateGuid"]);
        SetTabText(searchTab_btn, keyList["SearchGuid"]);
        SetTabText(waitingTab_btn, keyList["Waiting"]);
        //其他公會標題名稱(名稱.公會人數.狀態)
        SetTitle(joinTitle_obj);
        SetTitle(searchTitle_obj);
        SetSearchTip(keyList["SearchTip"]);
        //輸入框的提示文字
        Utility.GetComponent<Text>(search_input.gameObject, "Placeholder").text = Localization.GetString(keyList["SearchInputTip"]);
        //建立
        SetCreatePage();

        CreateGuild(guildOneSlot_obj);
        SelectEffect();
    }
    /// <summary>
    /// Refreshes the current page. The Create page has no branch here, so it only gets the
    /// selection glow and guild view hidden.
    /// </summary>
    public void UpdateList()
    {
        selectEffect_obj.SetActive(false);
        guildView_obj.SetActive(false);

        if (nowPage == ENUM.PageType.GuildList)
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.ALL.ToString(), ENUM.SearchType.ALL.ToString(), OnSystemCorpsQueryALL);
        else if (nowPage == ENUM.PageType.Search)
        {
            // Clears old results first so they are not shown while the name query is pending.
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, guild_list);
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.NAME.ToString(), search_input.text, OnSystemCorpsQueryName);
        }
        else if (nowPage == ENUM.PageType.Waiting)
        {
            // The userData "APPLICATION" makes OnSystemCorpsQueryWaiting list every application
            // instead of matching the search text.
            SearchInit();
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.APPLICATION.ToString(), ENUM.SearchType.APPLICATION.ToString(), OnSystemCorpsQueryWaiting, false, ENUM.SearchType.APPLICATION.ToString());
        }
    }    
    /// <summary>
    /// The sprite name is built from the icon ID: guildIconID 3 loads "guild_icon_guild3".
    /// </summary>
    public void SelectIcon()
    {
        guildIcon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + _main.guildIconID);
    }
    //Tab文字
    private void SetTabText(GameObject tab_btn, string key)
    {
        Utility.GetComponent<Text>(tab_btn, "Tab_Text").text = Localization.GetString(key);
    }
    //其他公會標題名稱(名稱.公會人數.狀態)
    private void SetTitle(GameObject title_obj)
    {
        Utility.GetComponent<Text>(title_obj, "Name_Text").text = Localization.GetString(keyList["GuildName"]);
        Utility.GetComponent<Text>(title_obj, "Member_Text").text = Localization.GetString(keyList["GuildMember"]);
        Utility.GetComponent<Text>(title_obj, "Stint_Text").text = Localization.GetString(keyList["GuildState"]);
    }
    //設定搜尋文字並且在3秒後消失
    private void SetSearchTip(string msgKey)
    {
        float alpha = 1;
        // Kill(true) completes the previous tip, so its hide callback runs now, before the new
        // sequence shows text. Without it, an older timer could hide a newer message partway
        // through.
        tipSequence.Kill(true);
        tipSequence = DOTween.Sequence();
        tipSequence.PrependCallback(() =>
        {
            searchMsg_text.text = Localization.GetString(msgKey);
            searchMsg_text.gameObject.SetActive(true);
        }).AppendInterval(3).Append(DOTween.To(() => alpha, x => alpha = x, 1f, 1).OnUpdate(() => Utility.SetAlpha(searchMsg_text.transform, alpha)))
        .AppendCallback(() => searchMsg_text.gameObject.SetActive(false));
    }
    //設定建立公會頁面
    private void SetCreatePage()
    {
        // Reads the colors only on the first call, while the button still has its prefab colors;
        // reading them after graying would make the unlock restore gray.
        if (!createBtnColorSaved)
        {
            createBtnImageColor = Utility.GetComponent<Image>(create_btn, "Image").color;
            createBtnTextColor = Utility.GetComponent<Text>(create_btn, "Text").color;
            createBtnColorSaved = true;
        }
        // A locked player sees the lock tip, a gray button and an input that can be neither typed
        // in nor focused; the else branch undoes each of these so the page is correct when the
        // level changes between calls.
        if (!isCanCreate)
        {
            Utility.GetComponent<Text>(createLockTip_obj, "Text").text = Localization.GetString(keyList["CreateLockTip"]);
            createLockTip_obj.SetActive(true);
            Utility.GetComponent<Image>(create_btn, "Image").color = Color.gray;
            Utility.GetComponent<Text>(create_btn, "Text").color = Color.gray;
            create_input.readOnly = true;
            create_input.enabled = false;
        }
        else
        {
            createLockTip_obj.SetActive(false);
            Utility.GetComponent<Image>(create_btn, "Image").color = createBtnImageColor;
            Utility.GetComponent<Text>(create_btn, "Text").color = createBtnTextColor;
            create_input.readOnly = false;
            create_input.enabled = true;
        }
        Utility.GetComponent<Text>(create_input.gameObject, "Placeholder").text = Localization.GetString(keyList["CreateInputTip"]);

        // The tip takes three format arguments from the game settings: creation level, creation
        // cost and maximum members.
        createTip_text.text = Localization.GetString(keyList["CreateTip"],
            MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_level_create_init,
            MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_create_cost,
            MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_people_max);
        createNameTitle_text.text = Localization.GetString(keyList["GuildNameTitle"]);
        createIconTitle_text.text = Localization.GetString(keyList["GuildIconTitle"]);
        createAmount_text.text = Localization.GetString(keyList["GuildAmountTitle"], MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_create_cost);
        // Resets the icon preview to icon 1 on every call; SelectIcon replaces it later from
        // _main.guildIconID.
        guildIcon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild1");
        Utility.GetComponent<Text>(create_btn, "Text").text = Localization.GetString(keyList["CreateGuild"]);
    }
    //生成公會清單
    private void CreateGuild(GameObject oneSlot_obj)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, guild_list);
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query() != null)
        {
            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Count; i++)
            {
                // SpawnInList also records the object in guild_list, which OnSelectGuild later
                // checks.
                GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIST_ITEM_TAG, oneSlot_obj, guild_list);
                obj.GetComponent<Guild_OneSlot>().SetGuildInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(i));
                // The object name carries the entry's index, which OnSelectGuild parses back to
                // read this entry's key and data.
                obj.name = i.ToString();
                // List slots use EventListenerScroll, while CreateWaiting uses EventListener for
                // its single slot.
                EventListenerScroll.Get(obj).onClick = OnSelectGuild;
                obj.SetActive(true);
            }
        }
        else
        {
            listMsg_text.gameObject.SetActive(true);
            listMsg_text.text = Localization.GetString(keyList["NoGuildData"]);
        }
    }
    //生成公會清單(申請列表)
    private void CreateWaiting(int index)
    {
        //搜尋列表只會生成一個。
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, guild_list);
        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIST_ITEM_TAG, SearchOneSlot_obj, guild_list);
        obj.GetComponent<Guild_OneSlot>().SetGuildInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(index));
        obj.name = index.ToString();
        // Pooled objects are reused, so removing the handler before adding it keeps one
        // subscription instead of one more per reuse.
        EventListener.Get(obj).onClick -= OnSelectGuild;
        EventListener.Get(obj).onClick += OnSelectGuild;
        obj.SetActive(true);
    }
    //搜尋申請列表
    private void SearchWaitingList()
    {
        searchMsg_text.gameObject.SetActive(false);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(
            ENUM.SearchType.APPLICATION.ToString(), ENUM.SearchType.APPLICATION.ToString(), OnSystemCorpsQueryWaiting, false, ENUM.SearchType.APPLICATION.ToString());
    }
    //選到特殊文字時會導致輸入欄位不一致的問題 ex 注 導致中文字截止格式怪異
    //故改為反饋給輸入欄位
    public void CheckGuildName(Text text)
    {
        if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextBytes(text.text, _byte * max_textCount))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
            Localization.GetString(keyList["CorpsNameLengthError"]), MessageType.Confirm);
            return;
        }
        if (searchView_obj.activeSelf)
        {
            search_input.text = text.text;
        }
        else
        {
            create_input.text = text.text;
        }
        //搜尋清單沒有任何字時 要重置搜尋結果
        if (searchView_obj.activeSelf && search_input.text == string.Empty)
        {
            if (nowPage == ENUM.PageType.Search)
            {
                MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, guild_list);
                SetSearchTip(keyList["SearchTip"]);
                guildView_obj.SetActive(false);
            }
            else SearchWaitingList();

        }
    }    
    /// <summary>
    /// Matches the search text against corps names in the cached query with exact, case-sensitive
    /// equality and keeps only the first match: "Abc" does not match "abc". No match clears the
    /// slots and shows the not-found tip.
    /// </summary>
    private void SearchWaitingByInput()
    {
        bool found = false;
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Count; i++)
        {
            if (search_input.text == MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(i).corps_name)
            {
                CreateWaiting(i);
                searchMsg_text.gameObject.SetActive(false);
                found = true;
                break;
            }
        }
        if (!found)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, guild_list);
            SetSearchTip(keyList["GuildNotFound"]);
        }
    }
    /// <summary>
    /// Loops the glow's alpha between 0.5 and 1 over 0.75 seconds each way, with no end; only
    /// Init's Kill stops it.
    /// </summary>
    private void SelectEffect()
    {
        effectSequence = DOTween.Sequence();
        float alpha = 0.5f;
        effectSequence.Append(DOTween.To(() => alpha, x => alpha = x, 1f, 0.75f).
            SetEase(Ease.Linear).OnUpdate(() => Utility.SetAlpha(selectEffect_obj.transform, alpha))).SetLoops(-1, LoopType.Yoyo);
    }
    //建立公會 申請
    private void CreateGuild()
    {
        if (Utility.StringCheck(create_input.text))
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Create(create_input.text, _main.guildIconID, OnSystem_Corps_Create);
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("040000007"), 1);
            return;
        }
    }
    //切換頁面
    private void ChangePage(ENUM.PageType page)
    {
        nowPage = page;
        SetTabState();
        SetPageState();
        if (page == ENUM.PageType.GuildList)
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.ALL.ToString(), ENUM.SearchType.ALL.ToString(), OnSystemCorpsQueryALL);
        else if (page == ENUM.PageType.Waiting)
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(
                ENUM.SearchType.APPLICATION.ToString(), ENUM.SearchType.APPLICATION.ToString(), OnSystemCorpsQueryWaiting, false, ENUM.SearchType.APPLICATION.ToString());//特例 傳也傳Application 但狀態不能變
    }
    /// <summary>
    /// Restyles all four tabs, so exactly the tab matching nowPage gets the selected sprite and
    /// text color.
    /// </summary>
    private void SetTabState()
    {
        SetTabSprite(joinTab_btn, ENUM.PageType.GuildList);
        SetTabSprite(createTab_btn, ENUM.PageType.Create);
        SetTabSprite(searchTab_btn, ENUM.PageType.Search);
        SetTabSprite(waitingTab_btn, ENUM.PageType.Waiting);
    }
    /// <summary>
    /// Shows the panel for nowPage and always hides the glow and the guild view, so no selection
    /// carries over between pages.
    /// </summary>
    private void SetPageState()
    {
        selectEffect_obj.SetActive(false);
        listView_obj.SetActive(nowPage == ENUM.PageType.GuildList);
        guildView_obj.SetActive(false);
        createView_obj.SetActive(nowPage == ENUM.PageType.Create);
        searchView_obj.SetActive(nowPage == ENUM.PageType.Search || nowPage == ENUM.PageType.Waiting);
    }
    /// <summary>
    /// Picks the selected or unselected sprite and text color depending on whether this tab's page
    /// is nowPage.
    /// </summary>
    private void SetTabSprite(GameObject tab_btn, ENUM.PageType targetPage)
    {
        Sprite sprite = nowPage == targetPage ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal02") :
             MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal01");

        string hex = nowPage == targetPage ? "FAF8D9FF" : "D8AB93FF";
        Utility.GetComponent<Text>(tab_btn, "Tab_Text").color = Utility.HexToColor(hex);
        Utility.GetComponent<Image>(tab_btn, "TabBg_Image").sprite = sprite;
    }
    #region 功能方法
    /// <summary>
    /// On success the list is rebuilt; the no-data message is shown only on failure, though its
    /// text is set either way.
    /// </summary>
    private void OnSystemCorpsQueryALL(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
            CreateGuild(guildOneSlot_obj);

        listView_obj.SetActive(true);
        listMsg_text.gameObject.SetActive(!isSuccess);
        listMsg_text.text = Localization.GetString(keyList["NoGuildData"]);
    }
    /// <summary>
    /// A failed name query leaves the old slots as they are and shows the not-found tip.
    /// </summary>
    private void OnSystemCorpsQueryName(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess) CreateGuild(SearchOneSlot_obj);
        else SetSearchTip(keyList["GuildNotFound"]);
    }
    /// <summary>
    /// userData tells the two callers apart. "APPLICATION" (from ChangePage, UpdateList or
    /// SearchWaitingList) lists every application. Anything else is the search text from the search
    /// button, and is filtered locally by SearchWaitingByInput. The same split picks the failure
    /// tip.
    /// </summary>
    private void OnSystemCorpsQueryWaiting(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            if (Utility.LoadString(userData, string.Empty) == ENUM.SearchType.APPLICATION.ToString())
                CreateGuild(SearchOneSlot_obj);
            else
                SearchWaitingByInput();
        }
        else
        {
            string tempMsg = string.Empty;
            if (Utility.LoadString(userData, string.Empty) == ENUM.SearchType.APPLICATION.ToString())
                tempMsg = keyList["NoGuildData"];
            else
                tempMsg = keyList["GuildNotFound"];

            SetSearchTip(tempMsg);
        }
    }
    /// <summary>
    /// A passed check opens a confirmation dialog naming the guild, and its confirm action sends
    /// the create request. A failed check shows nothing from this view.
    /// </summary>
    private void OnSystem_Corps_Create_Check(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            string tempMsg = Localization.GetString(keyList["CreateMessage"], create_input.text);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
            tempMsg, () => CreateGuild(), null);
        }
    }
    /// <summary>
    /// On success, looks up the Guild main panel and passes it the name from the input field.
    /// </summary>
    private void OnSystem_Corps_Create(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
            Localization.GetString(keyList["CreateSuccess"]), MessageType.Confirm);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main).CreateGuildSuccess(create_input.text);
        }
    }
    #endregion
    //初始化
    public void Init()
    {
        nowPage = ENUM.PageType.GuildList;
        SetTabState();
        SetPageState();
        createLockTip_obj.SetActive(false);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, guild_list);
        SetTabState();
        SearchInit();
        searchMsg_text.gameObject.SetActive(false);
        KeyListInit();

        effectSequence.Kill(true);
        tipSequence.Kill(true);
    }
    /// <summary>
    /// Despawns only when slots exist, and always empties the search input.
    /// </summary>
    private void SearchInit()
    {
        if (guild_list.Count > 0)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, guild_list);

        }
        search_input.text = string.Empty;
    }
    //避免重複抓文字的問題
    private void KeyListInit()
    {
        if (keyList.Count == 0)
        {
            keyList.Add("JoinGuid", "024000001");
            keyList.Add("CreateGuid", "024000002");
            keyList.Add("SearchGuid", "024000003");
            keyList.Add("Waiting", "024000004");
            keyList.Add("GuildName", "024000007");
            keyList.Add("GuildMember", "024000008");
            keyList.Add("GuildState", "024000009");
            keyList.Add("GuildNameTitle", "024000023");
            keyList.Add("GuildIconTitle", "024000025");
            keyList.Add("GuildAmountTitle", "024000026");
            keyList.Add("CreateGuild", "024000105"); //建立公會
            keyList.Add("GuildNotFound", "024000020");
            keyList.Add("NoGuildData", "024000091");
            keyList.Add("SearchTip", "024000035");
            keyList.Add("SystemTitle", "016000012");//系統
            keyList.Add("CorpsNameLengthError", "024000097");
            //提示
            keyList.Add("NoInputName", "040000009");
            keyList.Add("CreateTip", "024000022");
            keyList.Add("CreateLockTip", "024000027");
            keyList.Add("CreateMessage", "024000037");
            keyList.Add("CreateSuccess", "024000102");
            keyList.Add("CreateInputTip", "024000103");
            keyList.Add("SearchInputTip", "024000103");
        }
    }
    //點擊事件
    private void OnClickFunction(GameObject btn)
    {
        if (btn == joinTab_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            _main.SetPageType(1);
            ChangePage(ENUM.PageType.GuildList);
            return;
        }
        else if (btn == createTab_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            _main.SetPageType(2);
            ChangePage(ENUM.PageType.Create);
            return;
        }
        else if (btn == searchTab_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");

            _main.SetPageType(3);
            ChangePage(ENUM.PageType.Search);
            // SearchInit runs after ChangePage to clear results left from an earlier visit, then
            // the default tip is shown.
            SearchInit();
            SetSearchTip(keyList["SearchTip"]);
            return;
        }
        else if (btn == waitingTab_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");

            _main.SetPageType(4);
            // The search text is cleared before the page switch; the query sent by ChangePage
            // carries "APPLICATION" as userData, so the callback lists every application anyway.
            SearchInit();
            ChangePage(ENUM.PageType.Waiting);
            searchMsg_text.gameObject.SetActive(false);
        }
        else if (btn == search_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            selectEffect_obj.SetActive(false);
            searchMsg_text.gameObject.SetActive(false);
            // The Search page queries by name. The Waiting page sends an APPLICATION query with
            // the search text as userData, so the callback matches names locally instead of
            // listing everything.
            if (nowPage == ENUM.PageType.Search)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.NAME.ToString(),
                search_input.text, OnSystemCorpsQueryName);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.APPLICATION.ToString(),
                search_input.text, OnSystemCorpsQueryWaiting, false, search_input.text);
            }

        }
        else if (btn == IconSelect_btn)
        {
            // Opens the icon picker pop panel; the chosen icon is read later through
            // _main.guildIconID.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SetGuildIcon, false);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SetGuildIcon);

        }
        else if (btn == create_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Spaces are stripped only for the emptiness test: "   " counts as empty, while the
            // check request still sends the text with its spaces.
            string checkString = create_input.text.Replace(" ", string.Empty);
            if (checkString == string.Empty)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
                Localization.GetString(keyList["NoInputName"]), MessageType.Confirm);
            }
            else
            {
                // A player below the creation level gets no request and no message here; the
                // grayed button is the only sign.
                if (isCanCreate)
                    MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Create_Check(create_input.text, _main.guildIconID, OnSystem_Corps_Create_Check);
            }
        }
    }
    //選取公會
    private void OnSelectGuild(GameObject btn)
    {
        if (guild_list.Contains(btn))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            selectEffect_obj.SetActive(true);
            btn.GetComponent<Guild_OneSlot>().SetSelect(selectEffect_obj);
            nowGuildID = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetKeyByIndex(int.Parse(btn.name));
            guildView_obj.GetComponent<Guild_View>().SetGuildViewInfo(false, nowGuildID,
            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(int.Parse(btn.name)));
            guildView_obj.GetComponent<Guild_View>().SetButtons(false, nowPage);
            guildView_obj.SetActive(true);
        }
    }
}
