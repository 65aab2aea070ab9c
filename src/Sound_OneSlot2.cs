/*
 * Shows one voice line in a list and reports clicks on it. SetInfo stores the line's ids and field
 * names and redraws the labels. A click passes the voice and word field names to whoever assigned
 * OnSoundClick. A null voice field marks the line as locked: the slot shows a lock message naming
 * the required grade and ignores clicks.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Sound_OneSlot2 : MonoBehaviour
{
    public delegate void SoundSlotDelegate(string voice_name, string word_name);
    public SoundSlotDelegate OnSoundClick;

    public Text voiceTitle;
    public Text voiceNum;
    public GameObject lockedObj;
    public Image soundIcon;

    private string voice_id;
    private string voice_title;
    private string grade;
    private string grade_name;
    private string voice_field;
    private string word_field;

    /// <summary>
    /// Registers the click handler once per instance, before any SetInfo call.
    /// </summary>
    private void Awake()
    {
        RegisterBtnEvent();
    }

    public void SetInfo(string _voice_id, string _voice_title, string _grade, string _grade_name, string _voice_field, string _word_field)
    {
        voice_id = _voice_id;
        voice_title = _voice_title;
        grade = _grade;
        grade_name = _grade_name;
        voice_field = _voice_field;
        word_field = _word_field;
        RefreshUI();
    }

    public void RegisterBtnEvent()
    {
        EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
    }

    /// <summary>
    /// Acts only on clicks on this slot's own object, and only when the line is unlocked and
    /// someone has subscribed.
    /// </summary>
    private void OnClickFunction(GameObject soundObj)
    {
        if (soundObj == gameObject)
        {
            if (voice_field != null && OnSoundClick != null)
            {
                OnSoundClick(voice_field, word_field);
            }
        }
    }

    /// <summary>
    /// Starts from the unlocked look and switches to locked only when voice_field is null, so a
    /// reused slot shows the correct state either way.
    /// </summary>
    private void RefreshUI()
    {
        lockedObj.SetActive(false);
        voiceTitle.text = Localization.GetString(voice_title);
        voiceNum.text = voice_id;
        soundIcon.gameObject.SetActive(true);

        if (voice_field == null)
        {
            lockedObj.SetActive(true);
            soundIcon.gameObject.SetActive(false);
            // The lock text is a localized template that takes the localized grade name as its
            // argument.
            lockedObj.GetComponent<Text>("Locked_Text").text = Localization.GetString("035000012", Localization.GetString(grade_name));
        }
    }
}
