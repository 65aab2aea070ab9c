/*
 * Drives one server row. SetInfo stores the key, looks up that server's data and fills the status
 * sprite, number text, tag and name. It then starts a looping DOTween jump on the status tab.
 * Clicking the row sends the shown number and name to the title's main panel and closes the
 * pop-up. Reset clears the sprites, moves the tab back and kills the running sequence, so a pooled
 * row can be reused.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class ServerControl : MonoBehaviour, IReset
{
    public Image statusImage;
    public Text serverNumText;
    public Text serverNameText;
    public Image tagImage;
    public Text tagText;
    public GameObject serverStatusTabObj;
    string serverKey;
    APIClass.Server_List.Server_List_Data serverListData;
    /// <summary>
    /// The tab returns here after each jump and on Reset. Each jump starts from the current
    /// position, so this keeps the tab from drifting upward.
    /// </summary>
    Vector3 defaultPos = new Vector3(-108, 26.5f, 0);
    /// <summary>
    /// Holds the newest sequence. Each cycle replaces it, so Reset kills the one that is running.
    /// </summary>
    Sequence sequence;

    void Awake()
    {
        EventListenerScroll.Get(gameObject).onClick = delegate
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Passes the shown texts, not the data: the number text holds the server key, and the
            // name text holds the localized name.
            PanelManager.Instance.GetPanelScript<Title_Main>(ENUM.GamePanelType.Title, ENUM.PanelType.Main).UpdateServerInfo(serverNumText.text, serverNameText.text);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceServer);
        };
    }

    public void Reset()
    {
        statusImage.sprite = null;
        tagImage.sprite = null;
        serverStatusTabObj.transform.localPosition = defaultPos;
        // Killing the sequence stops its callback from starting a new jump on a recycled row.
        sequence.Kill();
    }

    public void SetInfo(string _serverKey)
    {
        serverKey = _serverKey;
        gameObject.name = serverKey;
        serverListData = GameAPI.Instance.GetServer_List().server_list_data.GetData(serverKey);
        SetServerObj();
    }

    void SetServerObj()
    {
        SetStatusImage();
        serverNumText.text = serverKey;
        SetTagImageAndText();
        SetServerNameText();
        SetMoveAnimation();
    }

    void SetMoveAnimation()
    {
        if (serverStatusTabObj != null)
        {
            // For example, from y 26.5 the end is y 29.5. The tab makes one jump of power 30 over
            // 0.5 s, waits 2 s, then snaps back, so a cycle takes 2.5 s.
            Vector3 endPos = serverStatusTabObj.transform.localPosition;
            endPos.y += 3;
            sequence = DOTween.Sequence();
            sequence.Append(serverStatusTabObj.transform.DOLocalJump(endPos, 30, 1, 0.5f).SetEase(Ease.InOutCirc))
                    .AppendInterval(2)
                    .AppendCallback(delegate
                    {
                        serverStatusTabObj.transform.localPosition = defaultPos;
                        // Each cycle builds a new sequence from the callback, so the loop runs
                        // until Reset kills it.
                        SetMoveAnimation();
                    });
        }
    }

    void SetTagImageAndText()
    {
        string descTextKey = serverListData.desc_text_status;
        // Only two description keys show a tag, each with its own sprite and text colour; any
        // other key hides the tag.
        switch (descTextKey)
        {
            case "017000004":
                tagImage.gameObject.SetActive(true);
                tagImage.sprite = SpriteManager.Instance.LoadSprite(CONST.GREEN_BG_SPRITE_NAME);
                tagText.text = Localization.GetString(descTextKey);
                tagText.color = Utility.HexToColor("#355113FF");
                break;

            case "017000005":
                tagImage.gameObject.SetActive(true);
                tagImage.sprite = SpriteManager.Instance.LoadSprite(CONST.RED_BG_SPRITE_NAME);
                tagText.text = Localization.GetString(descTextKey);
                tagText.color = Utility.HexToColor("#511313FF");
                break;

            default:
                // Hiding the tag here stops a recycled row from showing its last server's tag.
                tagImage.gameObject.SetActive(false);
                break;
        }
    }

    void SetServerNameText()
    {
        string localKey = serverListData.server_name;
        serverNameText.text = Localization.GetString(localKey);
    }

    void SetStatusImage()
    {
        // The sprite name comes from the status map, looked up by the server's status value.
        statusImage.sprite = SpriteManager.Instance.LoadSprite(CONST.statusImageDic[serverListData.server_status]);
    }
}
