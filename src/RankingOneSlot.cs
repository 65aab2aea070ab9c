/*
 * One leaderboard row showing the rank with a badge sprite, the name, the leader unit and a
 * category value. Clicking it opens the player info popup. Leaderboard_Main spawns it from a pool
 * and calls SetInfo for every list row and for the own-rank row. The stored rank and uid drive the
 * click path through Player_User_Info to the popup.
 */
using CLASS;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class RankingOneSlot : MonoBehaviour, IReset
{
    public Image arrow_Image;
    public Text rank_Text;
    public GameObject character_Obj;
    public GameObject name_Obj;
    public Text name_Text;
    public GameObject guildName_Obj;
    public Text guildName_Text;
    public Text guildLv_Text;
    public Image guildIcon_Image;
    public GameObject value_Obj;
    public Text value_Text;
    public GameObject star_Obj;
    public Text star_Text;

    /// <summary>
    /// Stored so a click can pass them to the popup.
    /// </summary>
    private int m_rank;
    private string m_uid;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Clears the badge. SetInfo always assigns a new one through setRankSprite.
    /// </summary>
    public void Reset()
    {
        arrow_Image.sprite = null;
    }

    // 슬롯 정보 세팅
    public void SetInfo(int type ,int rank, string name, int value, characterInfo mcharinfo, string uid)
    {
        // 클릭 버튼
        EventListenerScroll.Get(gameObject).onClick = OnClickDetail;
        // The row and its character frame open the same detail. Assigning onClick replaces any
        // earlier handler, so repeated SetInfo calls do not stack handlers.
        EventListenerScroll.Get(character_Obj).onClick = OnClickDetail;
      
        // 캐릭터
        character_Obj.GetComponent<CharacterFrame>().SetInfo(mcharinfo.unit_id, mcharinfo.unit_level, mcharinfo.unit_star, mcharinfo.unit_quality);

        m_uid = uid;

        // Type 2 puts the value in the star field, while types 1, 3 and 4 use the value field. Any
        // other type leaves the earlier visibility in place. Every listed case hides the guild
        // name.
        switch (type)
        {
            // 전투력 랭킹
            case 1:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;
                value_Obj.SetActive(true);
                // N0 adds group separators and drops decimals, so under an English culture 1234567
                // becomes 1,234,567.
                value_Text.text = value.ToString("N0");
                star_Obj.SetActive(false);
                break;

            // 캐릭터 스타등급 랭킹
            case 2:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;
                value_Obj.SetActive(false);
                star_Obj.SetActive(true);
                star_Text.text = value.ToString("N0");
                break;

            // 기사단 레벨 랭킹
            case 3:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;
                value_Obj.SetActive(true);
                star_Obj.SetActive(false);
                value_Text.text = value.ToString("N0");
                break;

            // 튜토리얼 랭킹
            case 4:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;
                value_Obj.SetActive(true);
                value_Text.text = value.ToString("N0");
                star_Obj.SetActive(false);
                break;
        }


        setRankSprite(rank);
        // Rank 0 shows localized text instead of a number and gets the default badge.
        if (rank == 0)
            rank_Text.text = Localization.GetString("033000006");
        else
            rank_Text.text = rank.ToString();
        m_rank = rank;
    }

    // 순위에 따른 스프라이트 세팅
    private void setRankSprite(int rank)
    {
        // Ranks 1, 2 and 3 get the level4, level3 and level2 badges. Every other rank, including
        // 0, gets level1.
        switch(rank)
        {
            case 1:
                arrow_Image.sprite
                 = SpriteManager.Instance.LoadSprite("guild_button_level4"); 					//아트에셋 폴더에 있을때 이렇게 사용해줍니다.
                break;
            case 2:
                arrow_Image.sprite = SpriteManager.Instance.LoadSprite("guild_button_level3");
                break;
            case 3:
                arrow_Image.sprite = SpriteManager.Instance.LoadSprite("guild_button_level2");
                break;
            default:
                arrow_Image.sprite = SpriteManager.Instance.LoadSprite("guild_button_level1");
                break;
        }
    }

    private void OnClickDetail(GameObject btn)
    {
        // Fetches the profile first; the popup reads it when it opens.
        GameAPI.Instance.Player_User_Info(m_uid, OnPlayerUserInfo);
    }

    private void OnPlayerUserInfo(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.LeaderboardPlayerInfo,
                new object[] { m_rank, m_uid });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
        }

    }


}
