/*
 * Shows one character card: portrait, name image, voice-actor and position text, talent icon and
 * an animated Spine figure. SetInfo must run before PlaySpine(string), because it fills voiceList
 * and PlaySpine(string) plays voiceList[0] once the figure loads. After that a DOTween sequence
 * and the Spine Complete event drive a loop: five seconds of looping "idle", one "attack", then
 * back to idle. The m_Sequence field holds the pending timer, so SetInfo and OnDisable kill it to
 * stop that loop.
 */
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SubCategory;

public class GachaUnit : MonoBehaviour {
  /// <summary>
  /// Set true when SetInfo receives a different id than the previous call, and false when the same
  /// id is passed again.
  /// </summary>
  public bool shouldReset = false;

  public GameObject cv_btn;
  public GameObject unitInfo_btn;

  public RawImage name_rawImage;
  public RawImage unit_rawImage;
  public Image talent_Image;
  public SkeletonGraphic spine_Skeleton;
  public Text cvTitle_Text;
  public Text cvValue_Text;
  public Text type_Text;

  /// <summary>
  /// Unit id from the last SetInfo call; the text lookups, the voice list and the unit-info panel
  /// all read it.
  /// </summary>
  private string m_ID;
  /// <summary>
  /// Filled by SetVoiceList with exactly three entries, in order battle_voice_1, battle_voice_2,
  /// battle_voice_3; emptied at the start of each SetInfo.
  /// </summary>
  public List<string> voiceList = new List<string>();

  private Sequence m_Sequence;

  private void Start() {
    // Start hides every element, so nothing shows until SetInfo or PlaySpine turns it on.
    Reset();
    EventListener.Get(cv_btn).onClick = OnClickFunction;
    EventListener.Get(unitInfo_btn).onClick = OnClickFunction;
  }

  private void OnDisable() {
    // Killing the pending timer stops a scheduled "attack" callback from firing while the card is
    // inactive.
    m_Sequence.Kill();
    spine_Skeleton.gameObject.SetActive(false);
  }

  public void Reset() {
    unit_rawImage.texture = null;
    name_rawImage.texture = null;
    spine_Skeleton.skeletonDataAsset = null;

    unit_rawImage.gameObject.SetActive(false);
    name_rawImage.gameObject.SetActive(false);
    spine_Skeleton.gameObject.SetActive(false);
    cvTitle_Text.gameObject.SetActive(false);
    cvValue_Text.gameObject.SetActive(false);
    type_Text.gameObject.SetActive(false);
    talent_Image.gameObject.SetActive(false);
    cv_btn.SetActive(false);
    unitInfo_btn.SetActive(false);
  }

  public void SetInfo(string id) {
    voiceList.Clear();
    // Stops the animation loop of the previous unit before the card is refilled.
    m_Sequence.Kill();
    if (m_ID != id) {
      m_ID = id;
      // On a new id the old portrait is hidden and its texture cleared, so the previous unit is
      // not shown while the new one loads; the load callback turns it back on.
      unit_rawImage.gameObject.SetActive(false);
      unit_rawImage.texture = null;
      shouldReset = true;
    } else {
      shouldReset = false;
    }

    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(id, unit_rawImage, true, () => {
      unit_rawImage.gameObject.SetActive(true);
    });
    cvTitle_Text.text = Localization.GetString("036000091");
    // The master-data field is itself used as a localization key, so the shown text is the
    // localized value, not the raw field.
    cvValue_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_info_data.GetData(m_ID).cv);
    type_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_info_data.GetData(m_ID).position);
    talent_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(m_ID);

    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(id, name_rawImage, true, () => {
      name_rawImage.SetNativeSize();
      name_rawImage.gameObject.SetActive(true);
    });

    cvTitle_Text.gameObject.SetActive(true);
    cvValue_Text.gameObject.SetActive(true);
    type_Text.gameObject.SetActive(true);
    talent_Image.gameObject.SetActive(true);
    cv_btn.SetActive(true);
    unitInfo_btn.SetActive(true);

    // Must run after m_ID is assigned, since SetVoiceList looks the voices up by m_ID.
    SetVoiceList();
  }

  public void PlaySpine(string id) {
    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(id, spine_Skeleton, true, () => {
      spine_Skeleton.Initialize(true);
      // Removing the handler before adding it keeps a single subscription when PlaySpine is called
      // more than once on the same skeleton.
      spine_Skeleton.AnimationState.Complete -= OnAnimationComplete;
      spine_Skeleton.AnimationState.Complete += OnAnimationComplete;
      spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
      spine_Skeleton.gameObject.SetActive(true);
      // Relies on SetInfo having filled voiceList; an empty list would make this index fail.
      MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voiceList[0]);
      PlaySpine();
    });
  }

  private void PlaySpine() {
    // Replaces the stored sequence, so OnDisable and SetInfo always kill the latest timer.
    m_Sequence = DOTween.Sequence();
    float delay = 5f;
    m_Sequence.AppendInterval(delay).AppendCallback(() => {
      spine_Skeleton.AnimationState.SetAnimation(0, "attack", false);
    });
  }

  /// <summary>
  /// Only "attack" is handled; looping "idle" completions are ignored. Restarting idle and calling
  /// PlaySpine again repeats the cycle: 5 s idle, attack, 5 s idle, and so on.
  /// </summary>
  private void OnAnimationComplete(Spine.TrackEntry entry) {
    switch (entry.Animation.name) {
      case "attack":
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        PlaySpine();
        break;
    }
  }

  private void SetVoiceList() {
    voiceList.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(m_ID).battle_voice_1);
    voiceList.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(m_ID).battle_voice_2);
    voiceList.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(m_ID).battle_voice_3);
  }

  private void OnClickFunction(GameObject btn) {
    if (btn == cv_btn) {
      // Random.Range with int arguments excludes the upper bound, so this picks index 0, 1 or 2 of
      // the three voices.
      string voiceName = voiceList[Random.Range(0, 3)];
      MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voiceName);
    } else if (btn == unitInfo_btn) {
      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
      MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, new object[] { m_ID });
      MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo);
    }
  }
}
