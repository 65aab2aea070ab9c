/*
 * Drives a support character frame that becomes clickable and pulses a light once the gameplay
 * state changes to Start. A click during Start, with no cast in progress and at least one target
 * for the AI's skill, greys the frame, stops the light and asks AIManager to cast support. After
 * that the frame stays unclickable until the next Start state.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class CharacterFrameSP : CharacterFrame , ISupport {
  public void SetAdditionalInfo() {
    support_Text.text = Localization.GetString("009000001");
    light_Image.gameObject.SetActive(false);

    if (m_LightSequence != null) {
      m_LightSequence.Kill(false);
    }

    // The handler is added with '+=', so each call adds another subscription to the state event.
    GameplayManager.Instance.onState += OnState;
  }

  public void SetAI(BasicAI ai) {
    if (ai != null) {
      m_AI = ai;

      onClick = OnClicked;

      // A null AI hides the frame entirely instead of leaving it unbound.
      gameObject.SetActive(true);
    } else {
      gameObject.SetActive(false);
    }

    // A newly bound frame starts unclickable; only OnState arms it.
    m_CanClick = false;
  }

  public Text support_Text;
  public Image light_Image;

  private BasicAI m_AI;
  private Sequence m_LightSequence;
  private bool m_CanClick;

  private void LightAnimation() {
    light_Image.gameObject.SetActive(true);

    if (m_LightSequence != null) {
      m_LightSequence.Kill(false);
    }

    Color baseColor = Color.white;
    baseColor.a = 0f;
    light_Image.color = baseColor;

    m_LightSequence = DOTween.Sequence();
    m_LightSequence.Append(light_Image.DOColor(Color.white, 1f)).Append(light_Image.DOColor(baseColor, 0.5f)).AppendCallback(() => {
      LightAnimation();
    });
  }

  private void Disable() {
    m_CanClick = false;

    Utility.SetColor(transform, Color.grey);

    if (m_LightSequence != null) {
      m_LightSequence.Kill(false);
    }

    light_Image.gameObject.SetActive(false);
  }

  private void OnState(GameplayManager.State state) {
    if (state == GameplayManager.State.Start) {
      LightAnimation();
      m_CanClick = true;
    }
  }

  private void OnClicked(string id, GameObject go) {
    if (GameplayManager.Instance.GameState == GameplayManager.State.End ||
    GameplayManager.Instance.GameState != GameplayManager.State.Start || GameplayManager.Instance.IsCasting) {
      return;
    }

    var target = SkillManager.Instance.GetSkill2Target(m_AI);
    if (target != null && target.Length > 0 && m_CanClick) {
      Disable();

      AIManager.Instance.CastSupport();
    }
  }
}
