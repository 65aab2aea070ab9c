/*
 * Shows a paged player leaderboard with four category tabs, the current top player and the local
 * player's own row. Opening, switching tabs, jumping to the player's own page and scrolling past
 * the bottom all send a ten-row page request. The callback for each request,
 * OnPlayer_Ranking_List, refreshes the top-player and own-rank widgets and spawns pooled
 * RankingOneSlot rows into rankinglist. alreadyLoad is set whenever a request goes out and is
 * cleared only in a successful callback, so Update cannot stack page requests. Tab changes and the
 * jump to the player's own page despawn the existing rows first, while plain next-page loads
 * append to them.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using CLASS;

//각 랭킹별 지정된 목록을 나타낸다 
public class Leaderboard_Main : GamePanel
{

    public GameObject myRank_obj;
    public const string RANKINGOBJ = "Ranking_obj";

    /// <summary>
    /// Ranking category sent to the server and passed to every slot. It is set from the tab index
    /// plus one, so it runs from 1 to 4.
    /// </summary>
    public int leaderboardType;

    // 데이터 변수
    public GameObject ranking_obj;
    /// <summary>
    /// Rows spawned from the pool under RANKINGOBJ. They are emptied through DespawnList on exit,
    /// on a tab change and on a jump to the player's own page.
    /// </summary>
    public List<GameObject> rankinglist;

    // UI 변수
    public ScrollRect mrankingScrollRect;
    public Text rankTitle_Text;
    public Text topTitle_Text;
    public GameObject no1character_obj;
    public Text no1name_Text;
    public Text no1lv_Text;
    public Text no1guild_Text;
    public RawImage background_rawImage;

    // 페이지 관련 변수
    public int maxPage;
    /// <summary>
    /// maxPage and self_page are copied from each successful response. nowPage is the last page
    /// requested.
    /// </summary>
    public int nowPage;
    /// <summary>
    /// Lowest page loaded so far. LoadPrePage does nothing once it is 1.
    /// </summary>
    public int initPage;
    /// <summary>
    /// True while a page request is pending. It keeps Update from asking for more pages.
    /// </summary>
    public bool alreadyLoad;
    public int self_page;

    public GameObject[] tab_obj;
    public GameObject detail_Btn;
    private int nowopenrank = 3;

    private void Start()
    {
        rankTitle_Text.text = Localization.GetString("033000001");
        topTitle_Text.text = Localization.GetString("033000002");

        // Every tab shares OnClick, which finds the tab's index by comparing the clicked object
        // against this array.
        for (int i = 0; i < tab_obj.Length; i++)
            EventListener.Get(tab_obj[i]).onClick = OnClick;

        EventListener.Get(myRank_obj).onClick = OnClickMySelf;
        EventListener.Get(detail_Btn).onClick = OnClickDetail;

        // The labels assume at least four tabs, in category order 1 to 4.
        Utility.GetComponent<Text>(tab_obj[0], "Text").text = Localization.GetString("033000007");
        Utility.GetComponent<Text>(tab_obj[1], "Text").text = Localization.GetString("033000008");
        Utility.GetComponent<Text>(tab_obj[2], "Text").text = Localization.GetString("033000009");
        Utility.GetComponent<Text>(tab_obj[3], "Text").text = Localization.GetString("033000013");
        Utility.GetComponent<Text>(detail_Btn, "Info_Text").text = Localization.GetString("033000005");
    }

    private void Update()
    {
        // A normalized position below 0 means the list has been pulled past its bottom. For
        // example, with nowPage 2 and maxPage 5 this requests page 3, while at nowPage 5 nothing
        // is sent.
        if (mrankingScrollRect.verticalNormalizedPosition < 0 && !alreadyLoad && nowPage < maxPage)   // 밑으로 스크롤해서 다음 홀수 or 짝수 페이지 목록을 요청한다.
        {
            LoadNextPage();
        }
    }

    protected override void OnOut()
    {
        for (int i = 0; i < tab_obj.Length; i++)
        {
            // Clears the tab highlight sprites. OnIn and OnClick assign them again.
            Utility.GetComponent<Image>(tab_obj[i], "Bg_Image").sprite = null;
        }

        PoolManager.Instance.DespawnList(RANKINGOBJ, rankinglist);
    }

    public override void In()
    {
        // base.In runs only after the lobby background has finished loading, inside the loader's
        // callback.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground( "lobby_bg", background_rawImage , true, () => {

            base.In();

        } );
    }

    protected override void OnIn()
    {
        leaderboardType = 1;       // 전투력 고정
        nowPage = 1;
        initPage = nowPage;

        // Only the first tab is highlighted, matching type 1.
        for (int i = 0; i < tab_obj.Length; i++)
        {
            if (i == 0)
            {
                SetTabStatus(tab_obj[i], true);
            }
            else
            {
                SetTabStatus(tab_obj[i], false);
            }
        }

        // First page of ten rows. Rows left from an earlier visit were already despawned in OnOut.
        GameAPI.Instance.Player_Ranking_List(leaderboardType, nowPage
            , 10, OnPlayer_Ranking_List);

        alreadyLoad = true;
    }

    private void LoadNextPage()
    {
        if (nowPage < maxPage)
        {
            nowPage++;

            GameAPI.Instance.Player_Ranking_List(leaderboardType, nowPage
                                                        , 10, OnPlayer_Ranking_List);

            alreadyLoad = true;
        }
    }

    private void LoadPrePage()
    {
        if (initPage != 1)
        {
            // Steps back one page and tags the request with userData true, so the callback inserts
            // the rows above the current ones.
            nowPage--;
            initPage = nowPage;

            GameAPI.Instance.Player_Ranking_List(leaderboardType, nowPage
                                                        , 10, OnPlayer_Ranking_List, userData: true);
            alreadyLoad = true;
        }
    }

    private void OnPlayer_Ranking_List(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            bool isprepage = false;

            if (mobj != null)
            {
                isprepage = Utility.LoadBool(mobj, false);
            }

            // Cleared before rendering so the next scroll can request more.
            alreadyLoad = false;
            maxPage = GameAPI.Instance.GetPlayer_Ranking_List().max_page_count;
            self_page = GameAPI.Instance.GetPlayer_Ranking_List().self_rank_data_page;


            // 1등 정보 세팅
            APIClass.Ranking_Data top_one_rank_data = GameAPI.Instance.GetPlayer_Ranking_List().top_one_rank_data;



            // 1등 정보
            no1character_obj.GetComponent<CharacterFrame>().SetInfo(top_one_rank_data.unit_id, top_one_rank_data.unit_lv, top_one_rank_data.unit_star_lv
                , top_one_rank_data.unit_quality_lv);
            no1name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(top_one_rank_data.nickname);
            no1lv_Text.text = Localization.GetString("033000004") + top_one_rank_data.level;
            // The guild line is shown with its prefix only when the name passes StringCheck.
            // Otherwise it is emptied.
            if (Utility.StringCheck(GameAPI.Instance.GetPlayer_Ranking_List().top_one_guild_name))
                no1guild_Text.text = Localization.GetString("033000003") + GameAPI.Instance.GetPlayer_Ranking_List().top_one_guild_name;
            else
                no1guild_Text.text = string.Empty;

            // 자신 정보 세팅
            APIClass.Ranking_Data self_rank_data = GameAPI.Instance.GetPlayer_Ranking_List().self_rank_data;
            // The own-rank row reuses the slot component with the current type, so it displays and
            // responds to clicks like a list row.
            myRank_obj.GetComponent<RankingOneSlot>().SetInfo(leaderboardType, self_rank_data.rank
                , MonoBehaviourSingleton<DataManager>.Instance.GetNickName(self_rank_data.nickname), self_rank_data.score, new characterInfo( self_rank_data.unit_id, self_rank_data.unit_lv, self_rank_data.unit_quality_lv,
                self_rank_data.unit_star_lv), self_rank_data.uid);

            for (int i = 0; i < GameAPI.Instance.GetPlayer_Ranking_List().rank_list_data.Length; i++)
            {
                GameObject mranking = PoolManager.Instance.SpawnInList(RANKINGOBJ, ranking_obj, rankinglist);
                // When the mobj flag is true, each new row moves to sibling index i (0, 1, 2…),
                // ahead of the older rows, so page order holds when loading upward. Otherwise the
                // rows append at the end.
                if (isprepage)
                {
                    mranking.transform.SetSiblingIndex(i);
                }

                APIClass.Ranking_List_Data ranking_Data = GameAPI.Instance.GetPlayer_Ranking_List().rank_list_data[i];
                
                mranking.GetComponent<RankingOneSlot>().SetInfo(leaderboardType, ranking_Data.rank
                                   , MonoBehaviourSingleton<DataManager>.Instance.GetNickName(ranking_Data.nickname)
                                   ,ranking_Data.score, new characterInfo(ranking_Data.unit_id, ranking_Data.unit_lv, ranking_Data.unit_quality_lv,
                                   ranking_Data.unit_star_lv), ranking_Data.uid);

                mranking.SetActive(true);
            }
        }
    }

    private void OnClickMySelf(GameObject btn)
    {
        // A self page of 0 means there is no page to jump to, so a toast is shown instead.
        if (GameAPI.Instance.GetPlayer_Ranking_List().self_rank_data_page != 0)
        {
            PoolManager.Instance.DespawnList(RANKINGOBJ, rankinglist);
            // Uses self_page as cached by the last successful callback. The list is despawned
            // first so only that page is shown.
            nowPage = self_page;
            GameAPI.Instance.Player_Ranking_List(leaderboardType, nowPage
                , 10, OnPlayer_Ranking_List);

            alreadyLoad = true;
        }
        else
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("033000026"),1.0f);
        }
    }

    private void OnClick(GameObject btn)
    {
        for (int i = 0; i < tab_obj.Length; i++)
        {
            if (btn == tab_obj[i])
            {
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                PoolManager.Instance.DespawnList(RANKINGOBJ, rankinglist);
                // Tab index i selects type i+1. For example, the fourth tab (i = 3) loads type 4,
                // which RankingOneSlot also handles.
                leaderboardType = i + 1;
                nowPage = 1;
                initPage = nowPage;

                GameAPI.Instance.Player_Ranking_List(leaderboardType, nowPage,
                    10, OnPlayer_Ranking_List);

                alreadyLoad = true;

                SetTabStatus(tab_obj[i], true);
            }
            else
            {
                SetTabStatus(tab_obj[i], false);
            }
        }
    }

    private void OnClickDetail(GameObject btn)
    {
        if (btn == detail_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Fetches the current top player's profile. The popup opens only if that call
            // succeeds.
            GameAPI.Instance.Player_User_Info(GameAPI.Instance.GetPlayer_Ranking_List().top_one_rank_data.uid, OnPlayerUserInfo);
        }
    }

    private void OnPlayerUserInfo(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            // The rank is fixed at 1 because the detail button always refers to the top entry.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.LeaderboardPlayerInfo,
            new object[] { 1, GameAPI.Instance.GetPlayer_Ranking_List().top_one_rank_data.uid});
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
        }
    }

    private void SetTabStatus(GameObject mTab, bool ison)
    {
        if (ison)
        {
            // The highlighted tab gets the 02 sprite and the others get 01.
            Utility.GetComponent<Image>(mTab, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite("common_tab_horizontal02");
        }
        else
        {
            Utility.GetComponent<Image>(mTab, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite("common_tab_horizontal01");
        }
    }
}
