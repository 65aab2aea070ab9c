/*
 * Shows a modal popup with a title, a message and up to three buttons whose actions and labels
 * depend on a MessageType. Callers pass data through SetInfo: title, then message, then an
 * optional MessageType or a caller-supplied UnityAction array. SetType builds the actions for the
 * chosen type, and SetButtonInfo maps how many actions there are onto which buttons are visible,
 * their sprites, positions and handlers. OnIn plays the opening animation and only then allows
 * clicks. OnClicked closes the popup and then runs the stored action.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ElneRo;

public class Popup_CommonMessage : GamePanel
{
    public Text title_Text;

    public TextPic message_Text;

    public RectTransform title_Rect;

    public Image title_Image;

    public GameObject left_Button;

    public GameObject middle_Button;

    public GameObject right_Button;

    /// <summary>
    /// These values match the horizontal button offsets that SetButtonInfo passes to SetButtonPos.
    /// </summary>
    private const float TWO_BUTTONS = 215f;

    private const float THREE_BUTTONS = 300f;

    private const string SHORT = "1";

    private const string AVERAGE = "2";

    /// <summary>
    /// Number of actions passed to the last SetButtonInfo call, which decides the button layout.
    /// </summary>
    private int m_Length;

    /// <summary>
    /// Set false in SetInfo and true only after the OnIn animation ends, so clicks during the
    /// animation are ignored.
    /// </summary>
    private bool m_CanClick;

    /// <summary>
    /// Handlers chosen by SetButtonInfo; a button whose handler is null still closes the popup when
    /// clicked.
    /// </summary>
    private UnityAction m_LeftAction;

    private UnityAction m_MiddleAction;

    private UnityAction m_RightAction;

    private void Start()
    {
        EventListener.Get(left_Button).onClick = OnClicked;
        EventListener.Get(middle_Button).onClick = OnClicked;
        EventListener.Get(right_Button).onClick = OnClicked;
    }

    public override void SetInfo(params object[] data)
    {
        // With fewer than two items the call only logs an error and returns, leaving the popup's
        // previous content and buttons in place.
        if (data == null || data.Length < 2)
        {
            Debug.LogError((object)"CommonMessage params data cannot be null or less than 2 objects");
            return;
        }
        m_CanClick = false;
        title_Text.text = Utility.LoadString(data[0], string.Empty);
        message_Text.text = Utility.LoadString(data[1], string.Empty);
        // Shrinks the title and hides both texts to give the starting state that OnIn animates
        // from.
        title_Rect.sizeDelta = new Vector2(150f, 129f);
        Utility.SetAlpha(title_Text.transform, 0f);
        Utility.SetAlpha(message_Text.transform, 0f);
        // Only title and message means a plain Confirm popup.
        if (data.Length > 2)
        {
            if (data[2].GetType() == typeof(MessageType))
            {
                MessageType messageType = (MessageType)data[2];
                // Any type except AssetUpdate ignores data past index 2.
                if (messageType != MessageType.AssetUpdate)
                {
                    SetType(messageType);
                    return;
                }
                // For AssetUpdate, items from index 3 on become objs, so data[3] must be the
                // UnityAction array that SetType casts.
                object[] array = new object[data.Length - 3];
                Array.Copy(data, 3, array, 0, data.Length - 3);
                SetType(messageType, array);
                return;
            }
            // Without a MessageType, data[2] itself must be a UnityAction array and is treated as
            // Custom; for example SetInfo(title, msg, new UnityAction[] { a, b }) shows two
            // buttons, with a on the right and b on the left.
            object[] array2 = new object[data.Length - 2];
            Array.Copy(data, 2, array2, 0, data.Length - 2);
            SetType(MessageType.Custom, array2);
        }
        else
        {
            SetType(MessageType.Confirm);
        }
    }

    protected override void OnIn()
    {
        float alpha = 0f;

        Sequence sequence = DOTween.Sequence();
        // The title grows from 150 to 745 wide over 0.25 s with an OutBack ease, while a joined
        // tween raises a shared alpha from 0 to 1 and copies it to both texts on every update.
        sequence.Append(title_Rect.DOSizeDelta(new Vector2(745f, 129f), 0.25f).SetEase(Ease.OutBack)).Join(DOTween.To(() => alpha, delegate(float x)
        {
            alpha = x;
        }, 1f, 0.25f).OnUpdate(delegate
        {
            Utility.SetAlpha(title_Text.transform, alpha);
            Utility.SetAlpha(message_Text.transform, alpha);
        }));
        // This callback is appended after both tweens, so the buttons only respond once the
        // animation has finished.
        sequence.AppendCallback(delegate
        {
            m_CanClick = true;
        });
    }

    private void SetType(MessageType type, object[] objs = null)
    {
        // In the two-action cases below the first action goes to the right button and the second
        // to the left, because of how SetButtonInfo orders them.
        switch (type)
        {
            case MessageType.Confirm:
                {
                    UnityAction obj5 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };
                    SetButtonInfo(obj5);
                    // When GetTrans_Data() or its trans_data is null, hard-coded labels are used
                    // instead of Localization keys; the cases below repeat this check.
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null || (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                    {
                        SetButtonText(middle_Button, "確定");
                    }
                    else
                    {
                        SetButtonText(middle_Button, Localization.GetString("016000005"));
                    }
                    break;
                }
            case MessageType.ExitGame:
                {
                    UnityAction obj4 = delegate
                    {
                        // Right button quits the application; the left button clears the
                        // exit-popup flag and closes the popup.
                        Application.Quit();
                    };
                    UnityAction obj3 = delegate
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetIsExitPop(false);
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };
                    SetButtonInfo(obj4, obj3);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000005"));
                    break;
                }
            case MessageType.GotoBuyQuartz:
                {
                    UnityAction obj2 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                        // Opens the IAP panel with info 0 and then closes every pop panel,
                        // including this one.
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, 0);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
                        MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
                    };
                    UnityAction obj12 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };
                    SetButtonInfo(obj2, obj12);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000008"));
                    break;
                }
            case MessageType.GotoBuyGold:
                {
                    UnityAction obj11 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
                    };
                    UnityAction obj10 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };
                    SetButtonInfo(obj11, obj10);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000008"));
                    break;
                }
            case MessageType.ExitGameplay:
                {
                    UnityAction obj9 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                        // Right button loads the "Menu" scene through a GameManager coroutine; the
                        // left button only unpauses gameplay.
                        MonoBehaviourSingleton<GameManager>.Instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
                    };
                    UnityAction obj8 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        MonoBehaviourSingleton<GameplayManager>.Instance.Pause(false);
                    };
                    SetButtonInfo(obj9, obj8);
                    SetButtonText(left_Button, Localization.GetString("016000068"));
                    SetButtonText(right_Button, Localization.GetString("016000069"));
                    break;
                }
            case MessageType.Custom:
                {
                    // Caller-supplied actions decide how many buttons show; all three labels are
                    // set, including those of hidden buttons.
                    UnityAction[] array = (UnityAction[])objs[0];
                    SetButtonInfo(array);
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null || (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                    {
                        SetButtonText(left_Button, "取消");
                        SetButtonText(middle_Button, "確定");
                        SetButtonText(right_Button, "確定");
                    }
                    else
                    {
                        SetButtonText(left_Button, Localization.GetString("016000006"));
                        SetButtonText(middle_Button, Localization.GetString("016000005"));
                        SetButtonText(right_Button, Localization.GetString("016000005"));
                    }
                    break;
                }
            case MessageType.AssetUpdate:
                {
                    UnityAction[] array2 = (UnityAction[])objs[0];
                    SetButtonInfo(array2);
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null || (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                    {
                        SetButtonText(left_Button, "取消");
                        SetButtonText(middle_Button, "動態下載");
                        SetButtonText(right_Button, "確定");
                    }
                    else
                    {
                        SetButtonText(left_Button, Localization.GetString("016000006"));
                        SetButtonText(middle_Button, Localization.GetString("015000088"));
                        SetButtonText(right_Button, Localization.GetString("016000005"));
                    }
                    break;
                }
            case MessageType.Update:
                {
                    UnityAction obj5 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                        // Device 0 opens the Apple store URL and any other value opens the Google
                        // store URL, both read from the master version data.
                        string url = ((MonoBehaviourSingleton<GameManager>.Instance.Device != 0) ? MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().google_store_url : MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().apple_store_url);
                        Application.OpenURL(url);
                    };
                    SetButtonInfo(obj5);
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null || (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                    {
                        SetButtonText(middle_Button, "確定");
                    }
                    else
                    {
                        SetButtonText(middle_Button, Localization.GetString("016000005"));
                    }
                    break;
                }
            case MessageType.RestartGame:
                {
                    UnityAction obj4 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        // Clears GameAPI state and then loads the scene named here asynchronously.
                        MonoBehaviourSingleton<GameAPI>.Instance.Clear();
                        SceneManager.LoadSceneAsync("GalleTecLogo");
                    };
                    SetButtonInfo(obj4);
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null || (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                    {
                        SetButtonText(middle_Button, "確定");
                    }
                    else
                    {
                        SetButtonText(middle_Button, Localization.GetString("016000005"));
                    }
                    break;
                }
            case MessageType.BackPanel:
                {
                    UnityAction obj3 = delegate
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
                    };
                    SetButtonInfo(obj3);
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                    break;
                }
            case MessageType.RetryApi:
                {
                    // The retry handler is read from GameAPI when the popup is set up, not when
                    // the button is clicked.
                    UnityAction getFinalAction = MonoBehaviourSingleton<GameAPI>.Instance.GetFinalAction;
                    UnityAction obj = delegate
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.Clear();
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        SceneManager.LoadSceneAsync("GalleTecLogo");
                    };
                    SetButtonInfo(getFinalAction, obj);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000005"));
                    break;
                }
        }
    }

    /// <summary>
    /// Layout by action count: 1 shows only the middle button with actions[0]; 2 shows right and
    /// left with actions[0] and actions[1]; 3 shows right, middle and left with actions[0],
    /// actions[1] and actions[2]. Any other count hides every button and clears every handler.
    /// </summary>
    private void SetButtonInfo(params UnityAction[] actions)
    {
        m_Length = actions.Length;
        left_Button.SetActive((m_Length == 2) || (m_Length == 3));
        middle_Button.SetActive((m_Length == 1) || (m_Length == 3));
        right_Button.SetActive((m_Length == 2) || (m_Length == 3));
        m_RightAction = ((m_Length >= 2) ? actions[0] : null);
        m_MiddleAction = (((m_Length == 1) || (m_Length == 3)) ? ((m_Length == 1) ? actions[0] : actions[1]) : null);
        m_LeftAction = (((m_Length == 2) || (m_Length == 3)) ? ((m_Length == 2) ? actions[1] : actions[2]) : null);
        SetButtonState(left_Button, m_Length == 2, CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
        // The middle button is red when it stands alone and yellow in the three-button layout.
        SetButtonState(middle_Button, m_Length == 1, CONST.COMMON_BUTTON_RED_TYPE_ONE, CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
        SetButtonState(right_Button, m_Length == 2, CONST.COMMON_BUTTON_RED_TYPE_ONE);
        // Side buttons sit at x ±215 for two buttons and ±300 for three; the middle button's
        // position is never changed.
        SetButtonPos(left_Button, m_Length == 2, -215f, -300f);
        SetButtonPos(right_Button, m_Length == 2, 215f, 300f);
    }

    /// <summary>
    /// Only active buttons get a sprite. A true condition picks colorName_1; a false one picks
    /// colorName_2 if Utility.StringCheck accepts it, otherwise colorName_1.
    /// </summary>
    private void SetButtonState(GameObject target, bool condition, string colorName_1, string colorName_2 = "")
    {
        if (target.activeSelf)
        {
            colorName_2 = (Utility.StringCheck(colorName_2) ? colorName_2 : colorName_1);
            string name = (condition ? colorName_1 : colorName_2);
            target.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(name);
        }
    }

    private void SetButtonPos(GameObject target, bool condition, float twoButtons, float threeButtons)
    {
        // Every button placed here shares the same y of -268; only x depends on the layout.
        target.GetComponent<RectTransform>().anchoredPosition = ((!condition) ? new Vector2(threeButtons, -268f) : new Vector2(twoButtons, -268f));
    }

    private void SetButtonText(GameObject target, string text)
    {
        // The label is found through Utility.GetComponent on target with the name "Text".
        Utility.GetComponent<Text>(target, "Text").text = text;
    }

    private void ExecuteAction(UnityAction action)
    {
        // The popup is closed and the exit-popup flag cleared before the action runs, so an action
        // that opens another popup does so after this one is gone.
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        MonoBehaviourSingleton<PanelManager>.Instance.SetIsExitPop(false);
        if (action != null)
        {
            action();
            action = null;
        }
    }

    private void OnClicked(GameObject go)
    {
        if (!m_CanClick)
        {
            return;
        }
        // Left and middle play one sound effect and the right button plays another before their
        // actions run.
        if (go == left_Button)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            ExecuteAction(m_LeftAction);
        }
        else if (go == middle_Button)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            ExecuteAction(m_MiddleAction);
        }
        else if (go == right_Button)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            ExecuteAction(m_RightAction);
        }
    }
}
