/*
 * Drives a battle character frame: it shows the bound AI's HP bar, cooldown fill, skill cost and
 * cycling status icons, and casts the AI's second skill. SetAI binds the AI's HP, cooldown and
 * status callbacks to this frame, then draws the initial state. CheckCD and the optional AutoCheck
 * loop are called from outside. CheckCD raises the portrait and starts a light pulse when
 * cooldown, energy and status allow. Auto then spends energy and pre-casts the skill, either on a
 * timer or from a click. All animations are DOTween sequences, which Stop and OnDisable kill.
 */
using DG.Tweening;
using ElneRo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class CharacterFrameB : CharacterFrameSQ, IBattle {
  public BasicAI AI { get { return m_AI; } }

  public void SetAdditionalInfo() {
    light_Image.gameObject.SetActive(false);
  }

  private static readonly string OBJ_NAME = "CharacterFrameB_Obj";
  /// <summary>
  /// Number of status icons shown per page; pages rotate every two seconds in StatusCheck.
  /// </summary>
  private static readonly int STATUS_COUNT = 4;
  public GameObject status_Obj;
  public Image light_Image;
  public Image cd_Image;
  public Image hp_Image;
  public Text cost_Text;

  private BasicAI m_AI;
  /// <summary>
  /// HP value the bar currently shows; OnHP only commits the new value once its 0.25-second tween
  /// finishes.
  /// </summary>
  private float m_HP;
  private float m_MaxHP;
  private Sequence m_Sequence;
  private Sequence m_LightSequence;
  private Sequence m_StatusSequence;
  private Sequence m_AutoSequence;
  /// <summary>
  /// Becomes true only 0.25 seconds after the portrait starts rising, and Auto refuses to cast
  /// while it is false.
  /// </summary>
  private bool m_IsSkillActive;
  /// <summary>
  /// Current page of m_StatusList, advanced by StatusCheck's timer and reset to zero when it runs
  /// past the list.
  /// </summary>
  private int m_StatusIndex;
  /// <summary>
  /// Cleared for one second after each cast by InnerCD, so a click and the auto loop cannot cast
  /// twice in a row.
  /// </summary>
  private bool m_CanCast = true;
  private List<string> m_StatusList = new List<string>();
  private List<GameObject> m_StatusObjList = new List<GameObject>();

  public void Stop() {
    if (m_Sequence != null) {
      m_Sequence.Kill(false);
    }
    if (m_LightSequence != null) {
      m_LightSequence.Kill(false);
    }
    if (m_StatusSequence != null) {
      m_StatusSequence.Kill(false);
    }
    if (m_AutoSequence != null) {
      m_AutoSequence.Kill(false);
    }
  }

  public void SetAI(BasicAI ai) {

    if (ai != null) {
      m_CanCast = true;

      m_AI = ai;
      m_HP = m_AI.MaxHP;
      m_MaxHP = m_AI.MaxHP;

      // Set
      m_AI.onHP += OnHP;
      // Cooldown callbacks are assigned with '=' rather than '+=', so binding replaces any
      // previous listener.
      m_AI.onCD = OnCD;
      m_AI.onSetCD = OnSetCD;
      m_AI.onStatus += OnStatus;

      m_IsSkillActive = false;
      SetCost();
      SetCD();
      // m_HP equals the maximum here, so the first draw tweens the bar from full to full.
      OnHP(m_HP, m_MaxHP);
      onClick = OnClicked;

      StatusCheck();
    }

  }

  public void CheckCD() {
    if (m_AI != null && !m_AI.IsDead) {
      float pct = m_AI.CD / m_AI.MaxCD;

      // Disabling statuses, or an enemy side that is not ready, force the portrait down whatever
      // the cooldown.
      if (StatusManager.Instance.HasDisableStatus(m_AI) || !AIManager.Instance.IsEnemyReady) {
        // dis-active

        m_IsSkillActive = false;
        SkillActive(m_IsSkillActive);
      } else if (pct <= 0 && GameplayManager.Instance.Energy >= m_AI.Cost && !m_IsSkillActive) {
        // active

        SkillActive(true);
      } else if (m_IsSkillActive && GameplayManager.Instance.Energy < m_AI.Cost) {
        // dis-active, not enough energy

        m_IsSkillActive = false;
        SkillActive(m_IsSkillActive);
      }
    } else {
      m_IsSkillActive = false;
      SkillActive(false);
    }
  }

  private void SetCost() {
    float cost = SkillManager.Instance.GetSkill2Cost(m_AI);

    cost_Text.text = cost.ToString();
  }

  private void SetCD() {
    float cd = SkillManager.Instance.GetSkill2CD(m_AI);

    m_AI.SetMaxCD(cd);
  }

  /// <summary>
  /// A tween that is still playing is completed first, so its callback commits m_HP before the old
  /// value is read. Example: m_HP 100, max 200, new hp 30 gives 0.5 to 0.15, so the bar shrinks
  /// from 122.5 to 36.75 wide. Its sprite switches to the low variant once the fraction drops to
  /// 0.2 or below.
  /// </summary>
  private void OnHP(float hp, float maxHP) {
    if (m_Sequence != null && m_Sequence.IsPlaying()) {
      m_Sequence.Complete(true);
    }

    m_MaxHP = maxHP;
    hp = Mathf.Clamp(hp, 0f, m_MaxHP);
    // At zero HP the frame greys out and its skill highlight and light pulse stop.
    if (hp <= 0f) {
      m_IsSkillActive = false;
      SkillActive(false);

      if (m_LightSequence != null) {
        m_LightSequence.Kill(false);
      }

      Utility.SetColor(transform, Color.grey);
    }

    float oldSize = m_HP;
    float oldPct = oldSize / m_MaxHP;
    float newPct = hp / m_MaxHP;

    m_Sequence = DOTween.Sequence();
    m_Sequence.Append(DOTween.To(() => oldPct, x => oldPct = x, newPct, 0.25f)).OnUpdate(() => {
      hp_Image.GetComponent<RectTransform>().sizeDelta = new Vector2(245 * oldPct, 49);

      string spriteName = (oldPct > 0.2f) ? "common_icon_character_amountbar02" : "common_icon_character_amountbar03";
      hp_Image.sprite = SpriteManager.Instance.LoadSprite(spriteName);
    });
    m_Sequence.AppendCallback(() => {
      m_HP = hp;
    });
  }

  /// <summary>
  /// Sets the bar immediately without a tween, with the fraction clamped to 0..1.
  /// </summary>
  private void SetHP() {
    float pct = m_HP / m_AI.MaxHP;
    pct = Mathf.Clamp(pct, 0f, 1f);
    hp_Image.GetComponent<RectTransform>().sizeDelta = new Vector2(245 * pct, 49);

    string spriteName = (pct > 0.2f) ? "common_icon_character_amountbar02" : "common_icon_character_amountbar03";
    hp_Image.sprite = SpriteManager.Instance.LoadSprite(spriteName);
  }

  private void OnCD() {
    float pct = m_AI.CD / m_AI.MaxCD;
    pct = Mathf.Clamp(pct, 0f, 1f);

    cd_Image.fillAmount = pct;
  }

  private void OnSetCD() {
    SkillActive(false);
  }

  private void SkillActive(bool isActive) {
    RectTransform rect = character_Obj.GetComponent<RectTransform>();

    // Tweens still running on the portrait are killed, so a raise and a lower never run against
    // each other.
    DOTween.Kill(rect);

    float posY = isActive ? 80 : 20;
    float scale = isActive ? 1.2f : 1f;
    rect.DOAnchorPosY(posY, 0.25f).SetEase(Ease.OutBack);
    rect.DOScale(new Vector3(scale, scale, 1f), 0.25f).SetEase(Ease.OutBack);
    light_Image.gameObject.SetActive(isActive);

    if (isActive) {
      Sequence sequence = DOTween.Sequence();
      // The active flag is set only after the 0.25-second raise, matching the tween length.
      sequence.AppendInterval(0.25f).AppendCallback(() => m_IsSkillActive = true);

      LightAnimation();
    } else {
      if (m_LightSequence != null) {
        m_LightSequence.Kill(false);
      }
    }

  }

  /// <summary>
  /// Reschedules itself every 0.2 seconds, trying Auto at the midpoint; the loop ends the first
  /// time IsAuto is false, or when Stop kills the sequence.
  /// </summary>
  public void AutoCheck() {
    if (GameplayManager.Instance.IsAuto) {
      m_AutoSequence = DOTween.Sequence();
      m_AutoSequence.AppendInterval(0.1f).AppendCallback(() => {
        Auto();
      }).AppendInterval(0.1f).AppendCallback(AutoCheck);
    }
  }

  /// <summary>
  /// Fades the light in over 1 second and out over 0.5 seconds, then restarts; the previous loop is
  /// killed, so only one runs.
  /// </summary>
  private void LightAnimation() {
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

  private void Auto() {
    if (GameplayManager.Instance.GameState == GameplayManager.State.Start && !GameplayManager.Instance.IsPause) {
      var targets = SkillManager.Instance.GetSkill2Target(m_AI);
      if (!m_AI.IsSearching && GameplayManager.Instance.Energy >= m_AI.Cost && m_IsSkillActive && targets != null && targets.Length > 0 
        && !m_AI.IsDead && !StatusManager.Instance.HasDisableStatus(m_AI) && !m_AI.IsLocked && !m_AI.IsCasting && m_AI.CD / m_AI.MaxCD <= 0 
        && m_CanCast && AIManager.Instance.IsEnemyReady && !GameplayManager.Instance.IsSlowMo) {

        // On a cast, the one-second lockout starts and the highlight flag clears. SetCD reapplies
        // the skill's max cooldown, then energy is spent and the skill pre-cast.
        InnerCD();
        m_IsSkillActive = false;
        SetCD();
        GameplayManager.Instance.UseEnergy(m_AI.Cost, m_AI);
        SkillManager.Instance.PreCastSkill2(m_AI);
      }
    }
  }

  private void InnerCD() {
    m_CanCast = false;

    Sequence sequence = DOTween.Sequence();
    sequence.AppendInterval(1f).AppendCallback(() => m_CanCast = true);
  }

  private void OnDisable() {
    Stop();

    // Stops any GenerateObj coroutines still waiting to show an icon.
    StopAllCoroutines();
  }

  /// <summary>
  /// Rebuilds the visible icon page: it despawns every current icon, then spawns up to four,
  /// starting at m_StatusIndex * 4. Example with 10 statuses: page 0 shows 0–3, page 1 shows 4–7
  /// and page 2 shows 8–9. At page 3, 10 &lt; 12 resets the index to 0.
  /// </summary>
  private void StatusCheck() {
    if (m_StatusSequence != null && m_StatusSequence.IsPlaying()) {
      m_StatusSequence.Complete(true);
    }

    PoolManager.Instance.DespawnList(OBJ_NAME, m_StatusObjList);

    // A dead AI gets no icons and no next timer, so paging stops.
    if (m_AI.IsDead) {
      return;
    }

    int firstIndex = 0;

    if (m_StatusList.Count <= STATUS_COUNT) {
      m_StatusIndex = 0;
    } else if (m_StatusList.Count < m_StatusIndex * STATUS_COUNT) {
      m_StatusIndex = 0;
    }

    firstIndex = m_StatusIndex * STATUS_COUNT;

    int count = 0;
    for (int i = firstIndex; i < m_StatusList.Count; i++) {
      // Coroutines can only start on an active object, so an inactive frame skips the spawn but
      // still counts the slot.
      if (gameObject.activeSelf) {
        StartCoroutine(GenerateObj(m_StatusList[i]));
      }

      count++;

      if (count >= STATUS_COUNT) {
        break;
      }
    }

    m_StatusSequence = DOTween.Sequence();
    m_StatusSequence.AppendInterval(2f).AppendCallback(() => {
      m_StatusIndex++;

      if (gameObject.activeSelf) {
        StatusCheck();
      }
    });
  }

  /// <summary>
  /// Sibling index 0 places the new icon first under status_Obj's parent. The icon is shown for a
  /// frame, then hidden until SpriteManager's Count reaches zero or below, then shown again one
  /// frame later.
  /// </summary>
  private IEnumerator GenerateObj(string statusID) {
    APIClass.Master_Data_Seldom.Status_Data staData = GameAPI.Instance.GetMaster_Data_Seldom().status_data.GetData(statusID);
    var tempObj = PoolManager.Instance.SpawnInList(OBJ_NAME, status_Obj, m_StatusObjList);
    tempObj.name = statusID;
    tempObj.transform.SetParent(status_Obj.transform.parent);
    tempObj.transform.SetSiblingIndex(0);
    tempObj.GetComponent<Image>().color = Color.white;
    tempObj.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(staData.status_icon);
    tempObj.SetActive(true);

    yield return null;
    tempObj.SetActive(false);

    yield return new WaitUntil(() => SpriteManager.Instance.Count <= 0);

    yield return null;
    tempObj.SetActive(true);
  }

  /// <summary>
  /// Statuses whose icon field fails the string check are ignored. A repeated status moves to the
  /// front of the list and its icon moves to first place. A new one is inserted first, and it gets
  /// an icon right away only while page 0 is displayed.
  /// </summary>
  private void OnStatus(string statusID, bool isRemove) {
    APIClass.Master_Data_Seldom.Status_Data statusData = GameAPI.Instance.GetMaster_Data_Seldom().status_data.GetData(statusID);
    if (!Utility.StringCheck(statusData.status_icon)) {
      return;
    }

    if (!isRemove) {
      if (m_StatusList.Contains(statusID)) {
        Utility.MoveItemAtIndexToFront(m_StatusList, m_StatusList.IndexOf(statusID));

        foreach (var go in m_StatusObjList) {
          if (go.name == statusID) {
            go.transform.SetSiblingIndex(0);
            break;
          }
        }
      } else {
        m_StatusList.Insert(0, statusID);

        if (m_StatusIndex == 0 && gameObject.activeSelf) {
          StartCoroutine(GenerateObj(statusID));
        }
      }
    } else {
      if (m_StatusList.Contains(statusID)) {
        m_StatusList.Remove(statusID);

        foreach (var go in m_StatusObjList) {
          if (go.name == statusID) {
            PoolManager.Instance.Despawn(OBJ_NAME, go, true);
            // The break right after removal is required, because changing a List during foreach
            // throws on the next step.
            m_StatusObjList.Remove(go);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// A click runs the same checked Auto path, unless the stage data sets lock_auto.
  /// </summary>
  private void OnClicked(string id, GameObject go) {
    if (!GameplayManager.Instance.StageTypeData.lock_auto) {
      Auto();
    }
  }
}
