/*
 * Pulls a Rigidbody2D toward the pointer while it is held, using a force proportional to the
 * distance. The first release after Init runs the registered action once. While startRecover is
 * set, the parent is raised each physics step until its local y passes 1500.
 */
using UnityEngine;
using UnityEngine.Events;
using ElneRo;

[RequireComponent(typeof(Rigidbody2D))]
public class RopeDrag : MonoBehaviour
{
	public float forcePower = 50f;

	private Vector3 screenPoint;

	private Vector3 offset;

	public bool dragging;

	private Rigidbody2D rigid;

	private UnityAction m_Action;

	public bool startRecover;

	private bool isGacha;

	private float moveSpeed = 1f;

	private void Awake()
	{
		rigid = GetComponent<Rigidbody2D>();
	}

	public void Init()
	{
		isGacha = false;
	}

	/// <summary>
	/// Only the first action is kept; later registrations are ignored.
	/// </summary>
	public void RegisterListener(UnityAction action)
	{
		if (m_Action == null)
		{
			m_Action = action;
		}
	}

	private void OnMouseDown()
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_ga04");
		screenPoint = Camera.main.WorldToScreenPoint(base.transform.position);
		// Records the gap between the body and the pointer, at the body's screen depth, so the
		// grab point does not jump.
		offset = base.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
		dragging = true;
	}

	private void OnMouseUp()
	{
		dragging = false;
		if (m_Action != null && !isGacha)
		{
			m_Action();
			isGacha = true;
		}
	}

	private void FixedUpdate()
	{
		if (startRecover)
		{
			// The parent moves 5 units per physics step when GachaShow_Main.isSkip is set,
			// otherwise 0.1, in the parent's local space.
			moveSpeed = ((!GachaShow_Main.isSkip) ? 0.1f : 5f);
			base.transform.parent.Translate(new Vector3(0f, moveSpeed, 0f));
			if (base.transform.parent.localPosition.y > 1500f)
			{
				startRecover = false;
			}
		}
		if (dragging)
		{
			Vector2 position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
			Vector2 vector = Camera.main.ScreenToWorldPoint(position) + offset;
			// The force grows with the distance to the target. Cutting velocity by 20% each step
			// damps overshoot.
			rigid.AddForce((vector - rigid.position) * forcePower);
			rigid.velocity *= 0.8f;
		}
	}
}
