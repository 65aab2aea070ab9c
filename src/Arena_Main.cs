/*
 * Builds the arena lobby screen, where the player picks an opponent to fight or views the arena
 * ranking list. `In` resets the panel and asks the server for the realtime ranking list. On
 * success it fills the header, opponent cards and bottom counters, then preloads assets, and only
 * after that preload does it call `base.In`. Button clicks go to `OnClickFunction`, and opponent
 * cards go to `OnClickChallenge`. The shared flag `lockBtn` ignores clicks while a server request
 * is pending. Both list modes draw into the same pool of cards cloned from `enemyCharObj`, and
 * `mEnemyInfo` carries each opponent's details into the fight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using APIClass;
using ElneRo;
using Gradient = UnityEngine.UI.Extensions.Gradient;

public class Arena_Main : GamePanel, IReset {

    public GameObject titleRankObj;
    public GameObject titlePowerObj;
    public GameObject hallOfFameBtnObj;
    public GameObject shopBtnObj;
    public GameObject rewarBtnObj;
    public GameObject arenaReportObj;
    public GameObject challengeTimesObj;
    public Text challengeTimesCostText;
    public GameObject enemyCharObj;
    public GameObject changeBatchBtnObj;
    public GameObject teamBtnObj;
    public GameObject defenseTeamBtnObj;
    public GameObject bottomNodeObj;
    public RawImage background_rawImage;
    public GameObject helpBtnObj;

    /// <summary>
    /// True while opponent cards and the bottom node are shown, and false while the ranking list
    /// from `Player_Arena_Ranking_List` is shown. `Reset` sets it back to true, so the panel always
    /// opens in opponent mode.
    /// </summary>
    private bool isChallengePlayer;
    /// <summary>
    /// Pool tag shared by both card builders. Whichever builder runs despawns every card in
    /// `m_EnemyCharObjList` first, whatever mode created it.
    /// </summary>
    private readonly string ENEMY_CHARACTER_OBJ_TAG         = "ENEMY_CHARACTER_OBJ_TAG";
    private List<GameObject> m_EnemyCharObjList             = new List<GameObject>();
    /// <summary>
    /// Reapplied to each card's character image on every build, so a reused pooled card starts from
    /// the same anchored position before `SetCharTexture` runs.
    /// </summary>
    private Vector2 defaultPosi                             = new Vector2(-60f, 192.5f);
    /// <summary>
    /// Set to true before each server round trip that later releases it in its callback. Both click
    /// handlers return at once while it is true, so repeated taps cannot stack requests.
    /// </summary>
    private bool lockBtn                                  = false;
    /// <summary>
    /// Opponent details keyed by the same server key that names each card. Entries are only added
    /// when a key is first seen and are never overwritten or removed.
    /// </summary>
    private Dictionary<string, DataManager.EnemyInfo> mEnemyInfo = new Dictionary<string, DataManager.EnemyInfo>();

    #region BuiltIn

    /// <summary>
    /// Runs once for the component's lifetime, while `In` can run each time the panel is entered,
    /// so event wiring and fixed labels live here.
    /// </summary>
    void Start() {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// The base `In` is deferred until the ranking list loads and the preload finishes. If the
    /// request fails, the panel is never shown through `base.In`, but `lockBtn` is still released.
    /// </summary>
    public override void In() {
        AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
        Reset();

        lockBtn = true;
        GameAPI.Instance.Player_Ranking_Realtime_List((isSuccess, errorCode, userData) => {
            if (isSuccess) {
                RefreshArenaMainUI();
                PreloadResources();
            }
            lockBtn = false;

        }, true);
    }

    /// <summary>
    /// Called only after a successful ranking list fetch, so `base.In` runs once the data used to
    /// build the cards is already cached.
    /// </summary>
    void PreloadResources() {
        AssetBundleManager.Instance.LoadBackground("explore_bg", background_rawImage, true);
        AssetBundleManager.Instance.Preload(() => {
            base.In();
        });
    }
    #endregion

    /// <summary>
    /// Every button shares one handler, which tells them apart by comparing the clicked object's
    /// reference against these fields.
    /// </summary>
    void RegisterBtnEvent() {
        EventListener.Get(hallOfFameBtnObj).onClick    = OnClickFunction;
        EventListener.Get(shopBtnObj).onClick          = OnClickFunction;
        EventListener.Get(rewarBtnObj).onClick         = OnClickFunction;
        EventListener.Get(arenaReportObj).onClick      = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick          = OnClickFunction;
        EventListener.Get(changeBatchBtnObj).onClick   = OnClickFunction;
        EventListener.Get(teamBtnObj).onClick          = OnClickFunction;
        EventListener.Get(defenseTeamBtnObj).onClick   = OnClickFunction;
    }
	
    /// <summary>
    /// The two `enemyCharObj` labels are set on the template, so every card cloned from it by the
    /// pool inherits them.
    /// </summary>
    void SetUILocalizationLabel() {
        Utility.GetComponent<Text>(shopBtnObj,        "Text").text              = Localization.GetString("026000033");
        Utility.GetComponent<Text>(rewarBtnObj,       "Text").text              = Localization.GetString("026000034");
        Utility.GetComponent<Text>(arenaReportObj,    "Text").text              = Localization.GetString("025000008");
        Utility.GetComponent<Text>(titlePowerObj,     "Title_Text").text        = Localization.GetString("036000033");
        Utility.GetComponent<Text>(titleRankObj,      "Title_Text").text        = Localization.GetString("025000033");
        Utility.GetComponent<Text>(challengeTimesObj, "Title_Text").text        = Localization.GetString("025000017");
        Utility.GetComponent<Text>(enemyCharObj,      "TextRank/Title_Text").text = Localization.GetString("025000033");
        Utility.GetComponent<Text>(enemyCharObj,      "Power/Title_Text").text  = Localization.GetString("036000033");
        Utility.GetComponent<Text>(enemyCharObj,      "Challenge_Btn/Text").text= Localization.GetString("025000003");
        Utility.GetComponent<Text>(teamBtnObj,      "Text").text= Localization.GetString("025000006");
        Utility.GetComponent<Text>(defenseTeamBtnObj,      "Text").text= Localization.GetString("025000007");
    }

    /// <summary>
    /// Dispatches by clicked object. Only the ranking toggle takes the lock here; the other
    /// branches open panels or pop-ups, or forward to `OnClickChallenge`.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj) {
        if (lockBtn) {
            return;
        }

        if (clickedObj == hallOfFameBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Flips between opponent mode and ranking mode. The button text and bottom node
            // visibility follow the new value straight away.
            isChallengePlayer = !isChallengePlayer;
            SetHallOfFameBtnText();
            bottomNodeObj.SetActive(isChallengePlayer);

            // Opponent mode redraws from the already cached realtime list, while ranking mode
            // needs a fresh server fetch before drawing.
            if (isChallengePlayer) {
                CreateEnemyCharAndSetInfo();
            } else {
                lockBtn = true;
                GameAPI.Instance.Player_Arena_Ranking_List((isSuccess, errorCode, userData) => {
                    if (isSuccess) {
                        CreateHallOfFameCharObjAndSetInfo();
                    }
                    lockBtn = false;
                }, true);
            }
        } else if (clickedObj == shopBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Shop, ENUM.PanelType.Main, ENUM.SHOP_STORE_TYPE.HonorGold);
			PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Shop);
        } else if (clickedObj == rewarBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ArenaChallengeReward);
        } else if (clickedObj == arenaReportObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ArenaReport);
        } else if (clickedObj == changeBatchBtnObj) {
            // With no challenges left, this button serves as the buy-challenge button (its label
            // is switched in `SetBuyChallengeTimesCost`). It forwards with a null object, which is
            // safe because a count of zero or less sends `OnClickChallenge` straight to its
            // no-challenge branch, which never reads the object's name.
            int arena_remaining_count = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
            if (arena_remaining_count <= 0) {
                OnClickChallenge();
                return;
            }

            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Asks the server for a new batch of opponents, then re-fetches the realtime list so
            // the redraw uses the updated cache.
            GameAPI.Instance.Player_Refresh_Ranking_Realtime_List((isSuccess, errorCode, userData) => {
                if (isSuccess) {
                    GameAPI.Instance.Player_Ranking_Realtime_List((isSuccess2, errorCode2, userData2) => {
                        if (isSuccess2) {
                            RefreshArenaMainUI();
                        }
                    }, true);
                }
            }, true);
        } else if (clickedObj == teamBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, ENUM.SelectType.PvP);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
        } else if (clickedObj == defenseTeamBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, ENUM.SelectType.PvPDef);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
        } else if (clickedObj == helpBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "025000023");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    /// <summary>
    /// `clickedObj` is an opponent card whose name is the server key of that opponent, as set by
    /// `CreateEnemyCharAndSetInfo`.
    /// </summary>
    void OnClickChallenge(GameObject clickedObj = null) {
        if (lockBtn) {
            return;
        }

        AudioManager.Instance.PlayEffect("sys_ui_con02");
        int limit_remaining_count = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
        int vipLv                 = GameAPI.Instance.GetPlayer_Me().user_data.vip_level;
        // The player's VIP level, turned into a string key, selects the row that caps how many
        // extra challenges may be bought.
        int vipChallengeCount     = GameAPI.Instance.GetMaster_Data_Seldom().vip_data.GetData(vipLv.ToString()).arena_challenge_count;
        int buyCount              = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().buy_arena_count;
        // Each purchase raises the price by 15. With no purchases it costs 15, after one purchase
        // 30, and after two purchases 45.
        int costValue             = 15 + (buyCount * 15);
        int totalCoin             = DataManager.Instance.GetPlayerTotalQuartz();

        // Challenges remain, so this is the fight path: select the target, load its team, then
        // enter the battle scene.
        if (limit_remaining_count > 0) {
            // 有挑戰次數
            lockBtn = true;
            GameAPI.Instance.Player_Ranking_Realtime_Challengetarget(clickedObj.name, (isSuccess, errorCode, userData) => {
                if (isSuccess) {
                    // Loads the opponent team with the team number taken from the game settings
                    // table.
                    GameAPI.Instance.Player_User_Teaminfo(clickedObj.name, (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.pk_team_number, (isSuccess2, errorCode2, userData2) => {
                        if (isSuccess2) {
                            // Relies on this key having been recorded when the card was built.
                            // Cards of zero-power entries are never created, so every clickable
                            // card has an entry.
                            DataManager.Instance.SetLastArenaEnemy(mEnemyInfo[clickedObj.name]);
                            DataManager.Instance.SetStageID("pk_001");
                            // On this success path `lockBtn` stays true, so no further clicks
                            // register while the Gameplay scene loads.
                            GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.Arena);
                            StartCoroutine(LoadScene());
                        } else {
                            lockBtn = false;
                        }
                    }, true);
                } else {
                    lockBtn = false;
                }
            }, true);
        }
        else {
            // 沒挑戰次數
            if (buyCount >= vipChallengeCount)
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.VIPTips, Localization.GetString("016000012"));
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.VIPTips);
            }
            else if(totalCoin >= costValue)
            {
                UnityAction cancelCB = () => {
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                };
                UnityAction okCB = () => {
                    // After a successful purchase, the new counts are copied into the cached
                    // realtime list, so `SetBottomUI` shows the new remaining count and next cost
                    // without another fetch.
                    GameAPI.Instance.Player_Ranking_Realtime_Challengebuy((isSuccess, errorCode, userData) => {
                        if (isSuccess) {
                            GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count = GameAPI.Instance.GetPlayer_Ranking_Realtime_Challengebuy().arena_remaining_count;
                            GameAPI.Instance.GetPlayer_Ranking_Realtime_List().buy_arena_count       = GameAPI.Instance.GetPlayer_Ranking_Realtime_Challengebuy().buy_arena_count;
                            SetBottomUI();
                        }
                    }, true);
                };
                // The message shows the cost and the purchases left. For example, with `buyCount`
                // 1 and a VIP limit of 5, it shows a cost of 30 and 4 purchases remaining.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("025000041"), costValue, vipChallengeCount - buyCount), okCB, cancelCB);
            }
            else
            {
                // The player can still buy but lacks the currency, so the in-app purchase panel
                // opens instead.
                PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
                PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
            }
        }
    }

    /// <summary>
    /// Yields one frame at a time until the async load completes. Nothing runs after the loop.
    /// </summary>
    IEnumerator LoadScene() {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");
        while (!asyncLoad.isDone) {
            yield return null;
        }
    }

    #region Refresh

    /// <summary>
    /// Redraws every part that depends on the cached realtime list. It always builds opponent
    /// cards, which matches `In` having just reset to opponent mode.
    /// </summary>
    public void RefreshArenaMainUI() {
        SetTitleUI();
        SetHallOfFameBtnText();
        CreateEnemyCharAndSetInfo();
        SetBottomUI();
    }

    void SetBottomUI() {
        SetChallengeTimes();
        SetBuyChallengeTimesCost();
    }

    void SetTitleUI() {
        SetPower();
        SetRank();
    }

    /// <summary>
    /// The label depends on the current mode: one key while in opponent mode and another while in
    /// ranking mode.
    /// </summary>
    void SetHallOfFameBtnText() {
        Utility.GetComponent<Text>(hallOfFameBtnObj, "Text").text = isChallengePlayer ? Localization.GetString("025000004") : Localization.GetString("025000040");
    }

    /// <summary>
    /// Returns any existing cards to the pool, then spawns one card per realtime list entry that
    /// has team power above zero.
    /// </summary>
    void CreateEnemyCharAndSetInfo() {
        PoolManager.Instance.DespawnList(ENEMY_CHARACTER_OBJ_TAG, m_EnemyCharObjList);

        Dictionary<string, object> dict = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_list_data.data_Dict;
        foreach (var key in dict.Keys)
        {
            var value = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_list_data.GetData(key);
            // Entries with zero team power get no card and no `mEnemyInfo` entry, so they can
            // never be challenged.
            if (value.team_power == 0) {
                continue;
            }

            GameObject newObj = PoolManager.Instance.SpawnInList(ENEMY_CHARACTER_OBJ_TAG, enemyCharObj, m_EnemyCharObjList);
            // Only cards built here get a click handler. The ranking builder clears it on the same
            // pooled objects.
            EventListenerScroll.Get(newObj).onClick          = OnClickChallenge;
            newObj.name                                      = key;
            Utility.GetComponent<Text>(newObj, "PlayerName_Text").text                        = DataManager.Instance.GetNickName(value.nickname);
            Utility.GetComponent<Text>(newObj, "TextRank/Value_Text").text                    = value.rank;
            Utility.GetComponent<Text>(newObj, "Power/Value_Text").text                       = value.team_power.ToString();
            AssetBundleManager.Instance.LoadCharacter(value.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"));
            AssetBundleManager.Instance.LoadCharacterName(value.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Name_RawImage"), false, () => {
                Utility.GetComponent<RawImage>(newObj, "Name_RawImage").SetNativeSize();
            });
            // The leader's quality level selects a display row whose frame value, cast to a
            // quality enum, picks a two-color pair. Index 0 and index 1 become the two gradient
            // vertices.
            newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<Gradient>().vertex1 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(value.leader_unit.quality_lv.ToString()).equip_frame][0];
            newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<Gradient>().vertex2 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(value.leader_unit.quality_lv.ToString()).equip_frame][1]; 
            // These toggles must be set on every build because a pooled card may last have been
            // used in ranking mode, with the opposite visibility.
            newObj.transform.Find("TextRank").gameObject.SetActive(true);
            newObj.transform.Find("TextureRank").gameObject.SetActive(false);
            newObj.transform.Find("Challenge_Btn/Text").gameObject.SetActive(true);
            newObj.transform.Find("Challenge_Btn/Lock_Image").gameObject.SetActive(false);
            newObj.SetActive(true);
            newObj.transform.Find("Mask/Character_RawImage").GetComponent<RectTransform>().anchoredPosition =   defaultPosi;
            GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, value.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"));

            // Copies only the fields the battle flow needs, to be handed over by
            // `SetLastArenaEnemy` when this card is challenged.
            DataManager.EnemyInfo enemyInfo = new DataManager.EnemyInfo();
            enemyInfo.nickname.is_default   = value.nickname.is_default;
            enemyInfo.nickname.sn_id        = value.nickname.sn_id;
            enemyInfo.nickname.str          = value.nickname.str;
            enemyInfo.char_id               = value.leader_unit.unit_id;
            enemyInfo.char_lv               = value.leader_unit.lv;
            enemyInfo.char_quality_lv       = value.leader_unit.quality_lv;
            enemyInfo.power                 = value.team_power;
            enemyInfo.rank                  = value.rank;
            enemyInfo.char_star_lv          = value.leader_unit.star_lv;
            
            if (!mEnemyInfo.ContainsKey(key)) {
                mEnemyInfo.Add(key, enemyInfo);
            }
        }
    }

    /// <summary>
    /// Draws ranking entries on the same card template, but as display only: no click handler, a
    /// lock icon in place of the challenge text, and a texture rank badge.
    /// </summary>
    void CreateHallOfFameCharObjAndSetInfo() {
        PoolManager.Instance.DespawnList(ENEMY_CHARACTER_OBJ_TAG, m_EnemyCharObjList);

        Dictionary<string, object> dict = GameAPI.Instance.GetPlayer_Arena_Ranking_List().arena_list_data.data_Dict;
        foreach (var key in dict.Keys) {
            var value = GameAPI.Instance.GetPlayer_Arena_Ranking_List().arena_list_data.GetData(key);
            if (value.team_power == 0) {
                continue;
            }

            GameObject newObj = PoolManager.Instance.SpawnInList(ENEMY_CHARACTER_OBJ_TAG, enemyCharObj, m_EnemyCharObjList);
            // Clearing the handler stops a card reused from opponent mode from still starting a
            // challenge.
            EventListenerScroll.Get(newObj).onClick          = null;
            newObj.name                                      = key;
            Utility.GetComponent<Text>(newObj, "PlayerName_Text").text                        = DataManager.Instance.GetNickName(value.nickname);
            Utility.GetComponent<Text>(newObj, "TextRank/Value_Text").text                    = value.rank;
            Utility.GetComponent<Text>(newObj, "Power/Value_Text").text                       = value.team_power.ToString();
            AssetBundleManager.Instance.LoadCharacter(value.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"));
            AssetBundleManager.Instance.LoadCharacterName(value.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Name_RawImage"), false, () => {
                Utility.GetComponent<RawImage>(newObj, "Name_RawImage").SetNativeSize();
            });
            newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<Gradient>().vertex1 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(value.leader_unit.quality_lv.ToString()).equip_frame][0];
            newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<Gradient>().vertex2 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(value.leader_unit.quality_lv.ToString()).equip_frame][1]; 
            newObj.transform.Find("TextRank").gameObject.SetActive(false);
            newObj.transform.Find("TextureRank").gameObject.SetActive(true);
            newObj.transform.Find("Challenge_Btn/Text").gameObject.SetActive(false);
            newObj.transform.Find("Challenge_Btn/Lock_Image").gameObject.SetActive(true);
            // The rank arrives as a string and is converted to an int so the badge style can
            // switch on it.
            SetTextureRank(newObj.transform.Find("TextureRank").gameObject, Utility.LoadInt(value.rank));
            newObj.SetActive(true);
            newObj.transform.Find("Mask/Character_RawImage").GetComponent<RectTransform>().anchoredPosition =   defaultPosi;
            GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, value.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"));
        }
    }

    /// <summary>
    /// Ranks 1, 2 and 3 each get their own sprite and text colors, and every other value uses the
    /// default style. The label is always "No." plus the number, so rank 12 shows "No.12".
    /// </summary>
    void SetTextureRank(GameObject textureRankObj, int rank) {
        Image img = Utility.GetComponent<Image>(textureRankObj, "Image");
        GameObject textObj = textureRankObj.transform.Find("Text").gameObject;

        switch (rank) {
            case 1:
                img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level4");
                textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("ff9727ff");
                textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("ffe854ff");
                textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("652204ff");
                break;
            case 2:
                img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level3");
                textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("b7b6b4ff");
                textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("ffffffff");
                textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("393939ff");
                break;
            case 3:
                img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level2");
                textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("de8955ff");
                textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("fadba0");
                textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("5a1a07ff");
                break;
            default:
                img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level1");
                textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("eed5acff");
                textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("eed5acff");
                textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("492613ff");
                break;
        }
        // Set after the switch so every branch, including the default one, gets the label.
        textObj.GetComponent<Text>().text = "No." + rank;
    }

    /// <summary>
    /// Shows the remaining and maximum challenge counts, and colors the text when none remain. With
    /// 0 of 5 left, the value is the `yellow` tag, then "0 / 5", then the closing tag.
    /// </summary>
    void SetChallengeTimes() {
        string yellow = "<color=#FF3000FF>";
        string white = "<color=white>";
        string end = "</color>";
        string color = string.Empty;
        int maxTimes = (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.pk_times_max;
        int remainingTimes = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
        color = remainingTimes <= 0 ? yellow : white;
        Utility.GetComponent<Text>(challengeTimesObj, "Value_Text").text = color + remainingTimes + " / " + maxTimes + end;
    }

    /// <summary>
    /// Shows the cost panel only when no challenges remain, and switches the batch button's label
    /// to match what `OnClickFunction` will do with it.
    /// </summary>
    void SetBuyChallengeTimesCost() {
        int arena_remaining_count = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
        int buyCount              = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().buy_arena_count;
        // Same formula as in `OnClickChallenge`, so the cost shown matches the price offered in
        // the confirmation message.
        int costValue             = 15 + (buyCount * 15);

        challengeTimesCostText.transform.parent.gameObject.SetActive(arena_remaining_count <= 0);
        if (arena_remaining_count <= 0) {
            challengeTimesCostText.text = costValue.ToString();
            Utility.GetComponent<Text>(changeBatchBtnObj, "Text").text = Localization.GetString("025000009");
        } else {
            Utility.GetComponent<Text>(changeBatchBtnObj, "Text").text = Localization.GetString("025000005");
        }
    }

    /// <summary>
    /// Sums the stored power of each unit in the party currently in use. Slots holding 0 are
    /// treated as empty and skipped.
    /// </summary>
    void SetPower() {
        int party_pos = GameAPI.Instance.GetPlayer_Party().use_party;
        int power = 0;
        // The party is looked up by the in-use party index converted to a string key.
        foreach (int unitId in GameAPI.Instance.GetPlayer_Party().party_data[party_pos.ToString()]) {
            if (unitId == 0) {
                continue;
            }
            power += (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unitId.ToString()).power;
        }
        Utility.GetComponent<Text>(titlePowerObj, "Value_Text").text = power.ToString();
    }

    void SetRank() {
        Utility.GetComponent<Text>(titleRankObj, "Value_Text").text = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_rank.ToString();
    }
    #endregion

    /// <summary>
    /// Returns the panel to opponent mode with clicks unlocked. It blanks textures and clears click
    /// handlers on cards still in the list without despawning them; the next build despawns them.
    /// The button text is updated later, by `RefreshArenaMainUI`.
    /// </summary>
    public void Reset() {
        lockBtn = false;
        isChallengePlayer = true;
        bottomNodeObj.SetActive(isChallengePlayer);
        foreach (GameObject temp in m_EnemyCharObjList) {
            Utility.GetComponent<RawImage>(temp, "Mask/Character_RawImage").texture = null;
            Utility.GetComponent<RawImage>(temp, "Name_RawImage").texture = null;
            EventListenerScroll.Get(temp).onClick = null; 
        }
    }
}
