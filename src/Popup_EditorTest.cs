using System;
using ElneRo;
using ENUM;
using UnityEngine;

/// <summary>
/// Battle test popup of scene GameplayTest. Its top row shows the five characters of the test
/// party kept by GameplayTestManager; tapping one opens the EditorTest pages for it (an empty slot
/// starts with picking a character), and the guardian and story buttons open those pages. Start
/// fights the stage last entered with the edited party; the battle's end brings the scene back to
/// this popup. F1 (GameplayTestManager) hides and shows the popup without closing it.
/// </summary>
public class Popup_EditorTest : GamePanel
{
    public GameObject main_Obj;
    public GameObject top_Obj;
    public CharacterFrame[] character_Frames;
    public EditorTest_Info info;
    public EditorTest_Guardian guardianInfo;
    public EditorTest_Story storyInfo;
    public GameObject guardian_btn;
    public GameObject story_btn;
    public GameObject masterData_btn;
    public GameObject start_btn;
    public GameObject close_btn;

    private bool m_IsHide;

    /// <summary>
    /// True while the popup is open but its content is hidden.
    /// </summary>
    public bool IsHide { get { return m_IsHide; } }

    /// <summary>
    /// Whether the content is shown when the popup comes in.
    /// </summary>
    private bool isShow = true;

    private void Awake()
    {
        // The editor pages go back to this popup's top row when they close.
        info.top_Obj = top_Obj;
        guardianInfo.top_Obj = top_Obj;
        storyInfo.top_Obj = top_Obj;

        for (int i = 0; i < character_Frames.Length; i++)
        {
            character_Frames[i].onClick = OnCharacterClick;
        }
        EventListener.Get(guardian_btn).onClick = OnClickFunction;
        EventListener.Get(story_btn).onClick = OnClickFunction;
        EventListener.Get(masterData_btn).onClick = OnClickFunction;
        EventListener.Get(start_btn).onClick = OnClickFunction;
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data[0]: true to show the content when the popup comes in, false to come in hidden.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        isShow = Utility.LoadBool(_data[0], true);
    }

    public override void In()
    {
        MonoBehaviourSingleton<GameplayTestManager>.Instance.Load();

        top_Obj.SetActive(true);
        info.gameObject.SetActive(false);
        guardianInfo.gameObject.SetActive(false);
        storyInfo.gameObject.SetActive(false);
        RefreshCharacter();

        if (isShow)
        {
            Show();
        }
        else
        {
            Hide();
        }
        base.In();
    }

    /// <summary>
    /// Shows the test party in the top row again (after a character was loaded).
    /// </summary>
    public void RefreshCharacter()
    {
        GameplayTestManager.PartyTest party = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party;
        for (int i = 0; i < character_Frames.Length && i < party.character.Count; i++)
        {
            GameplayTestManager.PartyTest.Character character = party.character.GetData(i.ToString());
            character_Frames[i].SetInfo(character.id, character.level, character.star_lv, character.quality_lv);
        }
    }

    public void Show()
    {
        m_IsHide = false;
        main_Obj.SetActive(true);
    }

    public void Hide()
    {
        m_IsHide = true;
        main_Obj.SetActive(false);
    }

    private void OnCharacterClick(string id, GameObject obj)
    {
        int index = Array.IndexOf(character_Frames, obj.GetComponent<CharacterFrame>());
        if (index < 0)
        {
            return;
        }

        top_Obj.SetActive(false);
        // Id "0" is an empty slot: a character is picked first; otherwise the menu of its pages.
        if (Utility.StringCheck(id) && id != "0")
        {
            info.SetIndex(index);
            info.SetID(id);
            info.ShowDetail();
        }
        else
        {
            info.SetCharacterInfo(index);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == guardian_btn)
        {
            top_Obj.SetActive(false);
            guardianInfo.gameObject.SetActive(true);
            guardianInfo.SetInfo();
        }
        else if (btn == story_btn)
        {
            top_Obj.SetActive(false);
            storyInfo.gameObject.SetActive(true);
            storyInfo.SetInfo();
        }
        else if (btn == masterData_btn)
        {
            // The server converts the editor tables and sends them again; the party is then read
            // anew.
            MonoBehaviourSingleton<GameplayTestManager>.Instance.GetMasterData(() =>
            {
                MonoBehaviourSingleton<GameplayTestManager>.Instance.Load();
                RefreshCharacter();
            });
        }
        else if (btn == start_btn)
        {
            // The stage last entered, fought by the test party (GameplayManager reads it in this
            // scene), as Loading_Main starts a battle; when it ends the scene comes back here.
            Hide();
            GameplayManager.Instance.SetStage(DataManager.Instance.CurrentStageID);
            GameplayManager.Instance.PreGame(() => PanelManager.Instance.ShowPanel(GamePanelType.Gameplay));
        }
        else if (btn == close_btn)
        {
            Hide();
        }
    }
}
