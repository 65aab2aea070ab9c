/*
 * Lays out one chat row and sizes it to fit its content. SetInfo takes a message and a click
 * callback, shows only the child objects that match the message type, and fills them in. For
 * normal messages it shortens the sender name with CheckName and breaks the text into lines by
 * hand from font glyph advances. It then sets the row's height from the resized children. Clicking
 * the name later passes the stored message to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Chat_OneSlot : MonoBehaviour
{
public delegate void OnUser(ChatManager.Message message, Vector2 position);

public OnUser onUser;
public Text name_Text;
public Text message_Text;
public Text system_Text;
public Image icon_Image;
public GameObject bubble_Obj;
public RectTransform messageBG_Rect;

public Font font;
/// <summary>
/// Kept by SetInfo so OnClick can pass the same message back to the callback.
/// </summary>
private ChatManager.Message m_Message;
/// <summary>
/// Padding added to the message text height to get the bubble background height.
/// </summary>
private readonly float HEIGHT = 32f;
/// <summary>
/// The width CheckName keeps names under, so a shorter name leaves more room for message text.
/// </summary>
private float m_NameCount = 308f;
#region unity function
void Start()
{
	EventListener.Get(name_Text.gameObject).onClick = OnClick;
}
#endregion unity function

#region main function
/// <summary>
/// Each message type sets its own height. Any type not in the switch leaves the height at 0, which
/// collapses the row.
/// </summary>
public void SetInfo(ChatManager.Message message, OnUser callback)
{
	m_Message = message;
	onUser = callback;
	float height = 0f;

	gameObject.SetActive(true);
	name_Text.gameObject.SetActive(m_Message.type == ChatManager.ChatType.Message);
	message_Text.gameObject.SetActive(m_Message.type == ChatManager.ChatType.Message);
    bubble_Obj.gameObject.SetActive(m_Message.type == ChatManager.ChatType.Message);
    system_Text.gameObject.SetActive(m_Message.type == ChatManager.ChatType.System || m_Message.type == ChatManager.ChatType.Self);
    icon_Image.gameObject.SetActive(m_Message.type == ChatManager.ChatType.Sticker);

	switch(m_Message.type)
	{
		case ChatManager.ChatType.Message:
			name_Text.text = CheckName(m_Message.name);
			// Forces a layout pass so that name_Text's RectTransform width, read in the wrap check
			// below, matches the name just set.
			Canvas.ForceUpdateCanvases();
			int fontSize = 28;
			font.RequestCharactersInTexture(m_Message.message, fontSize, FontStyle.Normal);
			CharacterInfo characterInfo = new CharacterInfo();
			float numChar = 0;
			string returnString = string.Empty;
			for (int i = 0 ; i < m_Message.message.Length ; i++)
			{
				font.GetCharacterInfo(m_Message.message[i], out characterInfo, fontSize);
				
				// The line limit grows as the name shrinks. With a 200-wide name the limit is 602
				// + (308 - 200) = 710, and a character that would bring the running width to 710
				// or more starts a new line.
				if (numChar + characterInfo.advance >= 602 + (m_NameCount - name_Text.GetComponent<RectTransform>().sizeDelta.x))
				{
					returnString += "\n" + m_Message.message[i];
					numChar = 0;
				}
				else
				{
					returnString += m_Message.message[i];
					numChar += characterInfo.advance;
				}
			}
			message_Text.text = returnString;
			// Lays out the wrapped text again so the message size read next gives the right bubble
			// size.
			Canvas.ForceUpdateCanvases();
			bubble_Obj.transform.localPosition = new Vector2(name_Text.GetComponent<RectTransform>().sizeDelta.x + 14f, -22f);
			messageBG_Rect.sizeDelta = new Vector2(message_Text.GetComponent<RectTransform>().sizeDelta.x + 30, message_Text.GetComponent<RectTransform>().sizeDelta.y + HEIGHT);
			// The row is 18 shorter than the bubble background.
			height = messageBG_Rect.sizeDelta.y - 18f;
			break;
		case ChatManager.ChatType.Self:
		case ChatManager.ChatType.System:
			system_Text.text = m_Message.message;
			Canvas.ForceUpdateCanvases();
			height = system_Text.GetComponent<RectTransform>().sizeDelta.y + 14f;
			break;
		case ChatManager.ChatType.Sticker:
			icon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(m_Message.message);
			height = icon_Image.GetComponent<RectTransform>().sizeDelta.y;
			break;
	}

	RectTransform rect = gameObject.GetComponent<RectTransform>();
	rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
}

/// <summary>
/// Adds characters while the running width plus the next advance stays under 266. After that, each
/// further character becomes a '.' for as long as the width stays under 308, and the first dot that
/// would not fit stops the loop. For example, at width 250 a character with advance 20 reaches 270,
/// so a dot is tried instead. " : " is appended to every result.
/// </summary>
string CheckName(string name)

{
	int fontSize = 28;
	font.RequestCharactersInTexture(name, fontSize, FontStyle.Normal);
	CharacterInfo characterInfo = new CharacterInfo();
	float numChar = 0;
	string returnString = string.Empty;
	for (int i = 0 ; i < name.Length ; i++)
	{
		font.GetCharacterInfo(name[i], out characterInfo, fontSize);

		if (numChar + characterInfo.advance >= 266)
		{
			// characterInfo now holds the dot's glyph, so the width added below is the dot's
			// advance, not the skipped character's.
			if (font.GetCharacterInfo('.', out characterInfo, fontSize))
			{
				if (numChar + characterInfo.advance < 308)
				{
					returnString += ".";
					numChar += characterInfo.advance;
				}
				else
				{
					break;
				}
			}
		}
		else
		{
			returnString += name[i];
			numChar += characterInfo.advance;
		}
	}
	return returnString + " : ";
}
#endregion main function

#region button event
void OnClick(GameObject obj)
{
	// Only clicks on the name report the user, along with the slot's world position.
	if(obj == name_Text.gameObject && onUser != null)
	{
		onUser(m_Message, transform.position);
	}
}
#endregion button event
}
