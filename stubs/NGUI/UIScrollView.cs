// Stand-in for NGUI's UIScrollView: the scrolled content's state (pivot, momentum) with its drag events; a momentum set on it moves the view vertically within the clamp the game sets (set_y_clamp, the game's addition), shifting the panel's clip the other way, and raises onStoppedMoving when it runs out.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	// the share of the momentum kept after one second
	private const float MOMENTUM_KEPT_PER_SECOND = 0.01f;
	private const float MOMENTUM_STOP = 0.01f;

	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public Vector3 currentMomentum = Vector3.zero;

	public OnDragNotification onDragStarted;
	public OnDragNotification onStoppedMoving;

	private bool m_y_clamped;
	private float m_y_min;
	private float m_y_max;
	private bool m_start_kept;
	private Vector3 m_start_position;
	private Vector2 m_start_clip_offset;
	private UIPanel m_panel;

	// no drag reaches the view: the host sends taps and touches, not NGUI's drags, so onDragStarted is only raised by a caller
	public bool isDragging
	{
		get { return false; }
	}

	private UIPanel panel
	{
		get
		{
			if (m_panel == null)
			{
				m_panel = GetComponent<UIPanel>();
			}
			return m_panel;
		}
	}

	private void Awake()
	{
		keep_start();
	}

	private void keep_start()
	{
		if (m_start_kept)
		{
			return;
		}
		m_start_kept = true;
		m_start_position = transform.localPosition;
		m_start_clip_offset = panel != null ? panel.clipOffset : Vector2.zero;
	}

	public void set_y_clamp(float y_min, float y_max)
	{
		m_y_clamped = true;
		m_y_min = y_min;
		m_y_max = y_max;
	}

	// the content's bounds are measured from its widgets, which are not drawn: nothing to recompute
	public void InvalidateBounds()
	{
	}

	// back to where the content started, at rest
	public void ResetPosition()
	{
		keep_start();
		currentMomentum = Vector3.zero;
		transform.localPosition = m_start_position;
		if (panel != null)
		{
			panel.clipOffset = m_start_clip_offset;
		}
	}

	private void LateUpdate()
	{
		if (currentMomentum.sqrMagnitude == 0f)
		{
			return;
		}
		float delta = Time.deltaTime;
		move_y(currentMomentum.y * delta);
		currentMomentum *= Mathf.Pow(MOMENTUM_KEPT_PER_SECOND, delta);
		if (currentMomentum.magnitude < MOMENTUM_STOP)
		{
			currentMomentum = Vector3.zero;
			if (onStoppedMoving != null)
			{
				onStoppedMoving();
			}
		}
	}

	private void move_y(float dy)
	{
		Vector3 position = transform.localPosition;
		float y = position.y + dy;
		if (m_y_clamped)
		{
			y = Mathf.Clamp(y, m_y_min, m_y_max);
		}
		transform.localPosition = new Vector3(position.x, y, position.z);
		if (panel != null)
		{
			panel.clipOffset -= new Vector2(0f, y - position.y);
		}
	}
}
