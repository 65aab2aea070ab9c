/*
 * Shows floating combat numbers. CombatText takes a pooled label, places it on the target, styles
 * it and plays a short pop-and-drift tween, after which the label goes back to the pool. Running
 * tweens are kept in a list so OnSpeed can retime them to the game's speed.
 */
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;

public class SCTManager : MonoBehaviourSingleton<SCTManager>
{
    public GameObject label_Obj;

    float m_TimeScale;
    List<Sequence> m_SequenceList = new List<Sequence>();
    /// <summary>
    /// Must run before CombatText: it copies the current time scale, which otherwise stays 0 and
    /// leaves new sequences frozen. It also subscribes to later speed changes.
    /// </summary>
    public void Init()
    {
        ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
        m_TimeScale = GameplayManager.Instance.TimeScale;
    }
    /// <summary>
    /// SCT 재생
    /// </summary>
    /// <param name="parent">텍스트를 붙일 부모</param>
    /// <param name="text">명시할 텍스트</param>
    /// <param name="size">폰트 크기</param>
    /// <param name="start_Pos">시작 위치</param>
    /// <param name="color">명시할 텍스트 색상</param>
    /// <param name="order">정렬 순서</param>
    public void CombatText(Transform parent, string text, int size, Vector3 start_Pos, Color color, int order)
    {
        GameObject obj = PoolManager.Instance.Spawn("SCT", label_Obj);
        // flip 된 경우에 대한 처리는 여기서 해주자
        obj.transform.SetParent(parent);
        obj.transform.localScale = new Vector3(1, 1, 1);
        // A parent scaled to x ≤ 0 is mirrored, so the offset is negated to keep the text on the
        // same side on screen; for example, 70 becomes −70.
        start_Pos.x = parent.localScale.x <= 0 ? start_Pos.x*-1 : start_Pos.x;
        obj.transform.localPosition = start_Pos;
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);
        obj.transform.localScale = new Vector3(1, 1, 1);

        Text label = obj.GetComponent<Text>();
        label.text = text;
        label.fontSize = size;
        label.color = color;

        Vector2 towards = obj.transform.localPosition;
        // One random value moves the end point up and to the right by the same 50–99 units, so
        // each number drifts diagonally.
        int randPos = Random.Range(50, 100);
        towards.x += randPos;
        towards.y += randPos;
        float angle = 0;
        obj.SetActive(true);

        RectTransform rect = obj.GetComponent<RectTransform>();

        SCTAnimation(rect, rect.anchoredPosition, towards, angle, order);
    }
    void SCTAnimation(RectTransform rect, Vector2 from, Vector2 to, float angle, int order)
    {
        Vector2 FromPos = from;
        Vector2 SoftPos = new Vector2(FromPos.x - 20, FromPos.y - 20);

        Canvas tempCanvas = rect.gameObject.GetComponent<Canvas>();
        tempCanvas.renderMode = RenderMode.WorldSpace;
        tempCanvas.overrideSorting = true;
        tempCanvas.sortingOrder = order;

        Sequence tempSequence = DOTween.Sequence();
        tempSequence.timeScale = this.m_TimeScale;
        if (!m_SequenceList.Contains(tempSequence))
            m_SequenceList.Add(tempSequence);

        // For the first 0.25 s the label shrinks to 0.7 while snapping 20 units down-left in 0.05
        // s. It then grows back to full size over 0.25 s while drifting to the end point over 0.5
        // s, so it returns to the pool after 0.75 s of sequence time.
        tempSequence.Append(rect.DOScale(new Vector3(0.7f, 0.7f, 1), 0.25f)).Join(rect.DOAnchorPos(SoftPos, 0.05f))
            .Append(rect.DOScale(new Vector3(1f, 1f, 1), 0.25f)).Join(rect.DOAnchorPos(to, 0.5f)).AppendCallback(() =>
            {
                if (m_SequenceList.Contains(tempSequence))
                    m_SequenceList.Remove(tempSequence);

                OnFinished(rect.gameObject);
            });
    }

    void OnSpeed(float speed)
    {
        // Speeds of zero or less are ignored, so running texts and the stored scale keep their
        // current values.
        if (speed > 0)
        {
            m_TimeScale = speed;
            foreach (Sequence sequence in m_SequenceList)
            {
                if (sequence != null)
                    sequence.timeScale = speed;
            }
        }
    }
    void OnFinished(GameObject obj)
    {
        GameObject temp = obj;
        PoolManager.Instance.Despawn("SCT", temp);
    }
    float AngleBetweenVector2(Vector2 pos, Vector2 target)
    {
        Vector2 diff = target - pos;
        float sign = (target.y < pos.y) ? -1.0f : 1.0f;
        return Vector2.Angle(Vector2.right, diff) * sign;
    }
}
