// Stand-in for NGUI's TweenAlpha: fades the alpha of the widget or panel on its object (or else below it) from `from` to `to`.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private UIRect m_rect;
	private float m_value = 1f;

	private UIRect rect
	{
		get
		{
			if (m_rect == null)
			{
				m_rect = GetComponent<UIRect>();
				if (m_rect == null)
				{
					m_rect = GetComponentInChildren<UIRect>();
				}
			}
			return m_rect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : m_value; }
		set
		{
			m_value = value;
			if (rect != null)
			{
				rect.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool is_finished)
	{
		value = from + (to - from) * factor;
	}
}
