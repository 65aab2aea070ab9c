/*
 * Scales the object up with an overshoot ease while it is pressed and eases it back to its
 * starting scale on release, using press events from EventListener and pressed-scale targets
 * computed once in Awake.
 */
using ElneRo;
using UnityEngine;
using DG.Tweening;

public class ButtonScale : MonoBehaviour
{
    [SerializeField] private float targetScale = 1.1f;
    [SerializeField] private float duration    = 0.1f;

    private Vector3 originalScale;

    private float m_X;
    private float m_Y;

    private void Awake()
    {
        originalScale = transform.localScale;

        // A negative axis keeps its sign in the target: with a localScale.x of -1 and a
        // targetScale of 1.1, m_X becomes -1.1, so a mirrored button stays mirrored while pressed.
        m_X = originalScale.x < 0 ? targetScale * -1 : targetScale;
        m_Y = originalScale.y < 0 ? targetScale * -1 : targetScale;
    }

    private void Start()
    {
        EventListener.Get(gameObject).onPress += OnPressed;
    }

    private void OnPressed(GameObject go, bool isPressed)
    {
        if (go == gameObject)
        {
            if (isPressed)
            {
                transform.DOScale(new Vector3(m_X, m_Y, 1.0f), duration).SetEase(Ease.OutBack);
            }
            else
            {
                transform.DOScale(originalScale, duration).SetEase(Ease.InBack);
            }
        }
    }
}
