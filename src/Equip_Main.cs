/*
 * Runs an equipment screen for one character at a time. In preloads assets for each distinct
 * nonzero character id found in the party data, plus twelve equipment icons per id, the background
 * and the music. It then shows one character's name, quality colour and equipment slots, and calls
 * base.In only from the Preload callback. The character is drawn either as a texture on a RawImage
 * or as a Spine skeleton, and the change button toggles between the two through isRawImage.
 * nowCharId and focusEquipIndex are shared state: SetFocusEquipIndex can set them before In, and
 * ShowCharEquipInfo, OnFocus and slot clicks pass them to equipUpgrade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ElneRo;
using System;
using Spine.Unity;
using Spine;
using UnityEngine.Events;
using UnityEngine.UI;
using CLASS;
using APIClass;
using ENUM;
using DG.Tweening;

public class Equip_Main : GamePanel
{
    /// <summary>
    /// Set by PopulateEquipInfo to the player's unit data for the shown character, or null when
    /// unit_data has no entry for that id.
    /// </summary>
    public Player_Unit.Unit_Data m_Info;
    public Equip_Upgrade equipUpgrade;
    public RawImage charRawImage;
    public RawImage background_rawImage;
    public Text CharName_Text;
    public GameObject Go_Obj;
    /// <summary>
    /// Slot objects indexed by EquipType cast to int. PopulateEquipInfo fills indices 0 to
    /// equip_info.Length - 1, and focusEquipIndex must be one of them.
    /// </summary>
    public GameObject[] Equip_obj = new GameObject[6];
    /// <summary>
    /// Slot that is highlighted and handed to equipUpgrade as an EquipType. It keeps its value when
    /// the shown character changes.
    /// </summary>
    private int focusEquipIndex;
    /// <summary>
    /// Character currently shown. When it is null or empty, In falls back to the first unit in
    /// unit_data.
    /// </summary>
    public string nowCharId;
    public SkeletonGraphic spine_Skeleton;
    public GameObject change_Btn;
    /// <summary>
    /// Local position the RawImage is reset to before every texture load.
    /// </summary>
    Vector2 defaultPosi = new Vector2(-226, 9);
    /// <summary>
    /// True shows the texture and false shows the Spine skeleton. OnOut sets it back to true, so
    /// each entry starts in texture mode.
    /// </summary>
    public bool isRawImage = true;

    void Awake()
    {
        EventListener.Get(change_Btn).onClick = OnClickFunction;
    }

    protected override void OnOut()
    {
        // Restores texture mode and drops the loaded texture and skeleton asset, so the next entry
        // loads them again.
        isRawImage = true;
        equipUpgrade.Reset();
        charRawImage.texture = null;
        spine_Skeleton.skeletonDataAsset = null;
    }

    public override void In()
    {
        // Zero marks an empty party slot. The Contains check loads each id once even when it sits
        // in several parties.
        List<int> charIDList = new List<int>();
        foreach (string i in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.Keys)
        {
            for (int j = 0; j < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[i].Length; j++)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[i][j] != 0)
                {
                    if (!charIDList.Contains(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[i][j]))
                    {
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[i][j].ToString());
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[i][j].ToString());
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[i][j].ToString());
                        charIDList.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[i][j]);
                    }
                }
            }
        }

        // For every distinct id, char_equip_data gives the equip ids for six kinds, each in a base
        // and an awake form. equip_data maps each of those twelve ids to the icon_resource that is
        // loaded.
        foreach (int i in charIDList)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).weapon).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).weapon_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).clothes).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).clothes_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).artifact_a).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).artifact_a_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).artifact_b).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).artifact_b_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).medal).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).medal_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).seal).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(i.ToString()).seal_awake).icon_resource);
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background3", background_rawImage, true);

        // Uses the unit at index 0 of unit_data when no character was chosen in advance.
        if (string.IsNullOrEmpty(nowCharId))
        {
            ShowCharEquipInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetKeyByIndex(0));
        }
        else
        {
            ShowCharEquipInfo(nowCharId);
        }
        // Both displays are hidden here, after ShowCharEquipInfo has queued its loads. The Spine
        // load callback reactivates the skeleton itself.
        charRawImage.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(false);
        // The BGM switch and base.In run only when Preload invokes this callback.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => { MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true); base.In(); }, true);
    }

    public override void OnFocus()
    {
        // Rebuilds the upgrade view from the stored character and slot each time the panel regains
        // focus.
        equipUpgrade.SetEquipInfo(new CLASS.EquipInfo(nowCharId, (ENUM.EquipType)focusEquipIndex));
    }

    protected override void OnIn()
    {
        // Reloads the texture on entry whatever isRawImage holds. This covers the case where
        // ShowCharEquipInfo skipped the load because nowCharId was already set.
        charRawImage.transform.localPosition = defaultPosi;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(nowCharId, charRawImage, false, () =>
        {
            MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, nowCharId, charRawImage);
        });
    }

    /// <summary>
    /// Only stores the state, with no refresh. A later In then sees a non-empty nowCharId and shows
    /// this character with this slot focused.
    /// </summary>
    public void SetFocusEquipIndex(int equipIndex, string unit_ID)
    {
        focusEquipIndex = equipIndex;
        nowCharId = unit_ID;
    }

    public void ShowCharEquipInfo(string charId)
    {
        // The old id is kept so that texture mode reloads only when the character changes. For
        // example, after SetFocusEquipIndex(2, "105") and then In, the ids match, so no load
        // happens here and OnIn loads it. Spine mode reloads on every call.
        string oldID = nowCharId;
        nowCharId = charId;
        Go_Obj.SetActive(IsInParty(charId));
        if (isRawImage)
        {
            if (oldID != nowCharId)
            {
                charRawImage.transform.localPosition = defaultPosi;
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(charId, charRawImage, false, () =>
                {
                    MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, nowCharId, charRawImage);
                });
            }
        }
        else
        {

            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(nowCharId, spine_Skeleton, false, delegate ()
            {
                charRawImage.gameObject.SetActive(false);
                spine_Skeleton.Initialize(true);
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                spine_Skeleton.gameObject.SetActive(true);
            });
        }
        // The unit's quality_lv, as a string, keys quality_disp_data. Its quality_tag is appended
        // to the name only when Utility.StringCheck accepts it, and its equip_frame, cast to
        // CharacterQuality, picks the name colour from CONST.characterQualityDic.
        string qualityTag = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charId).quality_lv.ToString()).quality_tag;
        CharName_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(charId).name.ToString().GetString() + (Utility.StringCheck(qualityTag) ? qualityTag : string.Empty);
        CharName_Text.color = CONST.characterQualityDic[(CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charId).quality_lv.ToString()).equip_frame];
        PopulateEquipInfo(charId);

        // The upgrade panel and the selection use the retained focusEquipIndex. Switching
        // characters therefore keeps the same slot type focused.
        equipUpgrade.SetEquipInfo(new CLASS.EquipInfo(charId, (ENUM.EquipType)focusEquipIndex));
        Equip_obj[focusEquipIndex].GetComponent<EquipControl>().SetSelect();
    }

    /// <summary>
    /// Returns true if the id appears in any party, comparing the string form of each nonzero int.
    /// ShowCharEquipInfo uses the result to show or hide Go_Obj.
    /// </summary>
    private bool IsInParty(string charId)
    {
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.Keys)
        {
            foreach (int id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key])
            {
                if (id != 0 && id.ToString() == charId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    void PopulateEquipInfo(string charID)
    {
        m_Info = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(charID) ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charID) : null;
        // One slot object per entry of equip_info, with object i bound to EquipType i.
        for (int i = 0; i < m_Info.equip_info.Length; i++)
        {
            EquipInfo info = new EquipInfo(charID, (ENUM.EquipType)i);
            Equip_obj[i].GetComponent<EquipControl>().SetEquip(info);
            Equip_obj[i].SetActive(true);
            // Plain assignment replaces any earlier handler, so populating again does not stack
            // click callbacks.
            EventListener.Get(Equip_obj[i]).onClick = OnClicked;
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == change_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Each press flips the mode and loads only the display for the new mode.
            isRawImage = !isRawImage;
            if (isRawImage)
            {
                charRawImage.transform.localPosition = defaultPosi;
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(nowCharId, charRawImage, false, () =>
                {
                    MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, nowCharId, charRawImage);
                });
                spine_Skeleton.gameObject.SetActive(false);
            }
            else
            {
                // The texture is hidden at once and the skeleton is shown only in the load
                // callback, so neither is visible until that callback runs.
                charRawImage.gameObject.SetActive(false);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(nowCharId, spine_Skeleton, false, delegate ()
                {
                    charRawImage.gameObject.SetActive(false);
                    spine_Skeleton.Initialize(true);
                    spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                    spine_Skeleton.gameObject.SetActive(true);
                });

            }
        }
    }

    private void OnClicked(GameObject go)
    {
        // Only unlocked slots can take focus. Locked ones just show a toast.
        if (!go.GetComponent<EquipControl>().mEquipInfo.isLock)
        {
            focusEquipIndex = (int)go.GetComponent<EquipControl>().mEquipInfo.type;
            // The upgrade info is rebuilt only when the clicked type differs from the one
            // equipUpgrade currently holds, so clicking the focused slot again does nothing more
            // here.
            if (go.GetComponent<EquipControl>().mEquipInfo.type != equipUpgrade.UpgradeEquip().type)
            {
                equipUpgrade.SetEquipInfo(new CLASS.EquipInfo(nowCharId, (ENUM.EquipType)focusEquipIndex));
            }
            // Leaves exactly the clicked slot selected and clears the others.
            foreach(GameObject o in Equip_obj)
            {
                if(o == go)
                {
                    o.GetComponent<EquipControl>().SetSelect();
                }
                else
                {
                    o.GetComponent<EquipControl>().SetSelect(false);
                }
            }
        }
        else if (go.GetComponent<EquipControl>().mEquipInfo.type == ENUM.EquipType.Medal)
        {
            // Locked Medal and Seal slots format the text from "016000052" with act_lv from
            // ui_activate_data entries "10" and "11" respectively. Other locked types show the
            // fixed text from "036000058".
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format("016000052".GetString(), MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData(10.ToString()).act_lv));
        }
        else if (go.GetComponent<EquipControl>().mEquipInfo.type == ENUM.EquipType.Seal)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format("016000052".GetString(), MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData(11.ToString()).act_lv));
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage("036000058".GetString());
        }
    }

    private void OnClickReturn(GameObject go)
    {
        // Switches to the GameLobby panel through PanelManager.
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.GameLobby);
    }
}
