using UnityEngine;
using System;

// For a screen that uses the scrolling system, you create a UIScreenScrollable and then base it
// off of this class so you can reuse some of the code without having to copy and paste the
// interactions between UIScreenScrollable and UIScrollable repeatedly.

public abstract class ScreenScrollable : MonoBehaviour
{
	public const float REFRESH_RATE = 0.1f; // in case the ServerEvent spams OnEnable/OnDisable very often.

	protected UIScrollableBase m_scrollable_base;

	protected abstract ISortable[] fetch_data();
	
	/// <summary>
	/// Requires Awake to have run so that m_scrollable_base is set.
	/// </summary>
	public bool IsScrollableDirty { get { return m_scrollable_base.DirtyCounter > 0; } }
	
	public virtual void refresh()
	{
		m_scrollable_base.refresh();
	}

	protected virtual void toggle_additional_input(bool available)
	{
		m_scrollable_base.toggle_additional_input(available);
	}

	protected void refresh_scrollable_base(bool is_data_dirty = false, Action delay_callback = null)
	{
		// Null or empty data always forces a rebuild. delay_callback is honoured only in that case
		// and is dropped otherwise.
		if(m_scrollable_base.Data.is_null_or_empty() == true)
		{
			is_data_dirty  = true;
		}
		else
		{
			delay_callback = null;
		}

		if (is_data_dirty)
		{
			// The index is captured before rebuilding so the view returns to the same position
			// afterwards.
			int scroll_index = m_scrollable_base.ScrollIndex;

			if(delay_callback == null)
			{
				m_scrollable_base.rebuild(fetch_data());
				m_scrollable_base.snap_to_index(scroll_index);

			}
			else
			{
				// Waits REFRESH_RATE (0.1 s) before rebuilding. The callback runs after the snap.
				GameHelper.wait_to_call(this, () =>
				{
                    m_scrollable_base.rebuild(fetch_data());
                    m_scrollable_base.snap_to_index(scroll_index);

                    if (delay_callback != null)
                    {
                        delay_callback();
                    }

				}, REFRESH_RATE, false);
			}
		}
		else
		{
			m_scrollable_base.refresh();
		}
	}

	protected void reset_scroll_position()
	{
		if(m_scrollable_base != null)
		{
			m_scrollable_base.reset_scrolling();
		}
	}
	
	protected virtual void Awake()
	{
		// A UIScrollableBase must be on the same GameObject, or setup throws.
		m_scrollable_base = gameObject.GetComponent<UIScrollableBase>();
		m_scrollable_base.setup(null, null);
	}
}
