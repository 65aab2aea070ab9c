/*
 * Shows a floating health bar above a BasicAI. Add spawns the bar from a prefab and parents it to
 * the AI. Each OnHP call resizes the bars, shakes them, animates the trailing bar toward the new
 * value and then hides the bar after three seconds. Two DOTween sequences carry the damage
 * animation and the delayed hide, and OnSpeed keeps both at game speed. SetHP stores the maximum
 * and makes its first OnHP finish both sequences at once.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class HPBar : MonoBehaviour {
    public Image hpFront_Image;
    private RectTransform self_Rect;
    private RectTransform hp_Rect;
    private RectTransform hpFront_Rect;
    private Text hp_Text;
    private float m_HP;
    private float m_MaxHP;
    private bool m_IsBoss;
    private bool m_IsInit;
    private Sequence m_Sequence;
    private Sequence m_HideSequence;
    private BasicAI m_AI;
    private Canvas m_Canvas;
    /// <summary>
    /// Outer bar sizes for bosses and regular units; the inner bars are 10 narrower and 8 shorter
    /// than these.
    /// </summary>
    private readonly Vector2 BOSS = new Vector2 (375f, 35f);
    private readonly Vector2 NORMAL = new Vector2 (180f, 26f);

    /// <summary>
    /// OnHP uses index 0 for low health, 1 for middle and 2 for high on the front bar.
    /// </summary>
    private readonly Color[] hp_Color = {
        new Color (1f, 0.16470589f, 0.19215687f, 1f),
        new Color (1f, 1f, 0f, 1f),
        new Color (0.73333335f, 1f, 0.16470589f, 1f),
        new Color (0.12156863f, 0.99215686f, 0.99215686f, 1f),
        new Color (0.9882353f, 0.14117648f, 0.9882353f, 1f),
        new Color (0.90588236f, 0.9490196f, 0.92941177f, 1f),
        new Color (0.16078432f, 0.7647059f, 0.4862745f, 1f)
    };

    public static HPBar Add (BasicAI ai) {
        var tempObj = Object.Instantiate (Resources.Load ("Prefabs/HP") as GameObject);
        var tempHP = tempObj.GetComponent<HPBar> ();
        if (tempHP == null)
            tempHP = tempObj.AddComponent<HPBar> ();
        // Init reads m_Canvas, which Awake fills in.
        tempHP.Init (ai);
        tempObj.transform.SetParent (ai.transform);
        // Places the bar 230 units above the AI's origin in the AI's local space.
        tempObj.transform.localPosition = new Vector3 (0f, 230f, 0f);
        tempObj.transform.localScale = new Vector3 (1f, 1f, 1f);
        return tempHP;
    }

    public void Init (BasicAI ai) {
        m_AI = ai;
        m_Canvas.renderMode = RenderMode.WorldSpace;
        m_Canvas.overrideSorting = true;
        MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
    }

    private void OnSpeed (float speed) {
        m_HideSequence.timeScale = speed;
        m_Sequence.timeScale = speed;
    }

    private void Awake () {
        self_Rect = gameObject.GetComponent<RectTransform> ();
        hp_Rect = Utility.GetComponent<RectTransform> (gameObject, "Background_Image/Hp_Image");
        hpFront_Rect = Utility.GetComponent<RectTransform> (gameObject, "Background_Image/HpFront_Image");
        hpFront_Image = Utility.GetComponent<Image> (gameObject, "Background_Image/HpFront_Image");
        m_Canvas = gameObject.GetComponent<Canvas> ();
        hp_Text = Utility.GetComponent<Text> (gameObject, "Background_Image/Hp_Text");
    }

    public void Hide () {
        if (m_HideSequence != null && m_HideSequence.IsPlaying ())
            m_HideSequence.Kill ();
        m_HideSequence = DOTween.Sequence ();
        m_HideSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        // The 3 s delay runs at game time scale. The this != null check skips deactivation if the
        // bar has been destroyed in the meantime.
        m_HideSequence.AppendInterval (3f).AppendCallback (() => {
            if (this != null)
            gameObject.SetActive (false);
        });
    }

    public void SetHP (float maxHP, bool isBoss) {
        m_MaxHP = maxHP;
        m_HP = maxHP;
        m_IsBoss = isBoss;
        // The flag makes the OnHP call below finish its sequences at once, so a new bar starts
        // full without shaking.
        m_IsInit = true;
        SkipHPSequence ();
        OnHP (maxHP, maxHP);
    }

    public void OnHP (float hp, float maxHP) {
        // Completing a pending animation first runs its callback, which stores that animation's
        // target in m_HP. tempOldPCT therefore starts from the last settled value. The Hide the
        // callback schedules is killed just below.
        SkipHPSequence ();
        if (m_HideSequence != null && m_HideSequence.IsPlaying ())
            m_HideSequence.Kill ();
        // Keeps the bar drawn just above its owning AI.
        m_Canvas.sortingOrder = m_AI.SortingOrder + 1;
        gameObject.SetActive (true);
        m_MaxHP = maxHP;
        hp = Mathf.Clamp (hp, 0, m_MaxHP);
        var tempOldPCT = m_HP / m_MaxHP;
        var tempPCT = hp / m_MaxHP;
        self_Rect.sizeDelta = m_IsBoss ? BOSS : NORMAL;
        // Both bars sit at the left edge, inset by 5. For NORMAL, 180 wide, x = -(90 - 5) = -85
        // and the inner bars are 170 by 18.
        hp_Rect.anchoredPosition = new Vector2 ((self_Rect.sizeDelta.x / 2f - 5f) * -1, 0f);
        hpFront_Rect.anchoredPosition = new Vector2 ((self_Rect.sizeDelta.x / 2f - 5f) * -1, 0f);
        var tempXSize = self_Rect.sizeDelta.x - 10f;
        var tempYSize = self_Rect.sizeDelta.y - 8f;
        // Example: max 200, HP dropping from 150 to 50. The front bar jumps to 170 × 0.25 = 42.5,
        // while the back bar starts at 127.5 and shrinks to 42.5 after a 0.25 s shake.
        hp_Rect.sizeDelta = new Vector2 (tempXSize * tempOldPCT, tempYSize);
        hpFront_Rect.sizeDelta = new Vector2 (tempXSize * tempPCT, tempYSize);
        m_Sequence = DOTween.Sequence ();
        m_Sequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        m_Sequence.AppendInterval (0.25f).Join(self_Rect.DOShakePosition (0.25f, 20f, 15, 0, false, true))
            .Append (DOTween.To (() => tempOldPCT, x => tempOldPCT = x, tempPCT, 0.5f)).OnUpdate (() => {
                // Stops the tween if the bar or any of its parts was destroyed while it ran.
                if (this == null || hp_Rect == null || hp_Text == null || hpFront_Image == null || self_Rect == null){
                    m_Sequence.Kill ();
                    return;
                }
                hp_Text.text = string.Empty;
                hp_Rect.sizeDelta = new Vector2 (tempXSize * tempOldPCT, tempYSize);
                // The color follows the shrinking back-bar percentage: above 0.7 uses index 2,
                // above 0.3 up to 0.7 uses index 1, otherwise index 0.
                hpFront_Image.color = tempOldPCT > 0.7f
                    ? hp_Color[2]
                    : (tempOldPCT > 0.3 && tempOldPCT <= 0.7f ? hp_Color[1] : hp_Color[0]);
            }).AppendCallback (() => {
                // m_HP settles only when the animation finishes, and the hide countdown starts
                // from there.
                m_HP = hp;
                Hide ();
            });
        if (m_IsInit) {
            m_IsInit = false;
            SkipHPSequence ();
            SkipHideSequence ();
        }
    }

    private void SkipHPSequence () {
        // Complete(true) jumps to the end and fires the remaining callbacks.
        if (m_Sequence != null && m_Sequence.IsPlaying ())
            m_Sequence.Complete (true);
    }

    private void SkipHideSequence () {
        if (m_HideSequence != null && m_HideSequence.IsPlaying ())
            m_HideSequence.Complete (true);
    }
}
