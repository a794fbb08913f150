/*
 * Scrolls a long data array through a small fixed pool of widgets by recycling them: the widget
 * that leaves one end of the NGUI scroll view is moved to the other end and given the next data
 * entry. setup must run first; it caches the view, panel and grid, hooks the drag events and lays
 * out the pool. move_scroll_view_transform then moves and clamps the view and re-evaluates widget
 * positions. DirtyCounter is reset on each move or shift and keeps Update re-evaluating and
 * springing until the view is still. Starting a scroll or snap, or beginning a drag, stops any
 * running coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollableBase : MonoBehaviour
{
    /// <summary>
    /// DEAD_ZONE widens the shift thresholds by one unit. DIRTY_COUNT is how many motionless Update
    /// frames keep working after a change before the closest widget is cached.
    /// </summary>
    private const float DEAD_ZONE = 1f;
    private const int DIRTY_COUNT = 3;

    [SerializeField] protected UIScrollView m_scroll_view;
    [SerializeField] protected Transform m_center;
    [SerializeField] protected float m_scroll_speed;     // The rate at which to set the scroll view transform in dy
    [SerializeField] protected float m_scroll_min_dy;    // The minimum dy to move the scroll view transform by
    [SerializeField] protected float m_spring_power;     // How fast the spring reverts into normal position
    protected Vector2 m_default_clip_offset = Vector2.zero;
    [SerializeField] protected float m_y_min_offset;
    [SerializeField] protected float m_y_max_offset;
    [SerializeField] protected bool m_center_on_stop_moving;

    protected ISortable[] m_data;
    protected WidgetScrollable[] m_widgets;
    protected Transform[] m_widget_transforms;

    protected UIPanel m_panel;
    protected UIGrid m_widget_grid;
    
    protected Transform m_widget_grid_transform;
    protected Transform m_scroll_view_transform;

    /// <summary>
    /// Data currently being snapped to; while it is set, spring_to_limits does nothing.
    /// </summary>
    protected ISortable m_snap_target = null;
    /// <summary>
    /// Clamp range for the scroll view's local y, set by set_y_min_max and enforced by
    /// move_scroll_view_transform.
    /// </summary>
    protected float m_y_max;
    protected float m_y_min;
    /// <summary>
    /// m_limit is the scroll y at which the widget window last shifted; each shift moves it by one
    /// CellHeight. m_scroll_index is the data index shown by m_widgets[0]. m_shift_counter caps the
    /// number of shifts in one evaluation.
    /// </summary>
    private float m_limit;
    private int m_num_data;
    private int m_num_widgets;
    private int m_scroll_index;
    private int m_scan_direction;
    private int m_shift_counter;
    private bool m_is_line_up_active;

    private WidgetScrollable m_closest_widget;

    /// <summary>
    /// Absolute, floored grid cell height, so it is positive even when the grid lays out upward.
    /// </summary>
    public int CellHeight { get; private set; }
    public int DirtyCounter { get; private set; }

    public ISortable[] Data { get { return m_data; } }
    
    /// <summary>
    /// While DirtyCounter is above zero, or nothing is cached, every read recomputes the widget.
    /// Once Update settles, the cached result is returned.
    /// </summary>
    public WidgetScrollable ClosestWidget
    {
        get
        {
            if (0 < DirtyCounter || null == m_closest_widget)
                m_closest_widget = calculate_closest_widget();

            return m_closest_widget;
        }
    }

    public ISortable ClosestData { get { return null != ClosestWidget ? ClosestWidget.Data : null; } }
    public UIPanel Panel { get { return m_panel;} }
    public Transform GridTransform { get { return m_widget_grid_transform; } }
    public Transform ScrollViewTransform { get { return m_scroll_view_transform; } }
    public int ScrollIndex { get { return m_scroll_index; } }
    public float YMin { get { return m_y_min; } }
    public float YMax { get { return m_y_max; } }
    public WidgetScrollable[] Widgets { get { return m_widgets; } }

    public event UIScrollView.OnDragNotification OnDragStarted
    {
        add { m_scroll_view.onDragStarted += value; }
        remove { m_scroll_view.onDragStarted -= value; }
    }

    public event UIScrollView.OnDragNotification OnStoppedMoving
    {
        add { m_scroll_view.onStoppedMoving += value; }
        remove { m_scroll_view.onStoppedMoving -= value; }
    }

    /// <summary>
    /// Calls to this method are compiled only into editor builds. The first widget is kept as a
    /// template; every other widget is destroyed and replaced by a clone of it.
    /// </summary>
    [System.Diagnostics.ConditionalAttribute("UNITY_EDITOR")]
    public void editor_update_widgets()
    {
        var grid = m_scroll_view.GetComponentInChildren<UIGrid>();
        var transform = grid.transform;
        var widgets = GameHelper.get_sorted_components_in_direct_children<WidgetScrollable>(transform, true);
       
        // There must be at least 1 widget as template. All others will be deleted and refabricated regardless if they were necessary
        if (widgets.Length == 0)
            return;

        var template = widgets[0];
        for (int index = 1; index < widgets.Length; index++)
        {
            DestroyImmediate(widgets[index].gameObject);
            widgets[index] = Instantiate(template) as WidgetScrollable;
            widgets[index].transform.parent = transform;
            GameHelper.reset_locals(widgets[index].transform);
            // The two-digit index keeps string order equal to numeric order up to 99, which
            // setup_widgets relies on when it sorts by name.
            widgets[index].name = string.Format("{0}{1:00}", grid.m_child_prefix, index);
        }

        grid.Reposition();
    }

    /// <summary>
    /// Must run before any other member, since it fills the cached references the others use. If
    /// grid is null, the first UIGrid under the scroll view is used.
    /// </summary>
    public void setup(ISortable[] data, UIGrid grid = null)
    {
        DirtyCounter = DIRTY_COUNT;
        m_data = data;
       
        m_scroll_view_transform = m_scroll_view.transform;
        m_panel = m_scroll_view.GetComponent<UIPanel>();
        m_default_clip_offset = m_panel.clipOffset;
        m_widget_grid = grid ?? m_scroll_view.GetComponentInChildren<UIGrid>();
        m_widget_grid_transform = m_widget_grid.transform;
        m_widgets = GameHelper.get_sorted_components_in_direct_children<WidgetScrollable>(m_widget_grid_transform, true);

        CellHeight = Mathf.FloorToInt(Mathf.Abs(m_widget_grid.cellHeight));

        // These handlers are added on every setup call.
        m_scroll_view.onDragStarted += on_drag_started_listener;
        m_scroll_view.onStoppedMoving += on_stopped_moving_listener;
        setup_widgets();
    }


    public void rebuild(ISortable[] data)
    {
        m_data = data;
        setup_widgets();
    }

    /// <summary>
    /// Data can be updated after setup as long as the number of entries does not decrease below the number of widgets in the scene
    /// Updating may be done to reflect visual changes to the data model
    /// e.g. A watchers status is "taken-over" --> "neutral" --> "decay". To change what was previously displayed
    /// a modified data list must be provided
    /// </summary>
    /// <param name="data">New data model to replace the old if the new model contains the data model that is essentially pointed to in m_scroll_data</param>

    public void update_data(ISortable[] data)
    {
        // With fewer entries than widgets, the window cannot be kept, so the list is rebuilt from
        // the top.
        if (data.Length < m_num_widgets)
        {
            rebuild(data);
            return;
        }

        // Finds where the first visible widget's data sits in the old array, so the same entries
        // can stay on screen with the new data.
        int data_index_new = System.Array.IndexOf(m_data, m_widgets[0].Data);
        // If the window would run past the new end, it is pulled back. Example: 5 widgets, first
        // index 17, 20 entries: 17+5-20 = 2, so it starts at 15 and steps back two cells.
        if (data_index_new + m_num_widgets > data.Length)
        {
            int difference = data_index_new + m_num_widgets - data.Length;
            data_index_new -= difference;
            var direction = (m_scroll_view.contentPivot == UIWidget.Pivot.Top) ? -1 : 1;
            var dy = CellHeight * direction;

            for (int i = 0; i < difference; i++)
            {
                m_scroll_index--;
                m_limit += dy;
                // The view moves by dy and every widget moves by -dy inside it, so widgets keep
                // their screen position but now stand one entry earlier.
                move_scroll_view_transform(dy, true, false);

                for (int j = 0; j < m_num_widgets; j++)
                    m_widget_transforms[j].localPosition -= new Vector3(0, dy, 0);
            }
        }

        m_data = data;
        m_num_data = m_data.Length;
        set_y_min_max();

        for (int i = 0; i < m_num_widgets; i++)
        {
            m_widgets[i].populate(m_data.is_index_valid(data_index_new) ? m_data[data_index_new] : null);
            data_index_new++;
        }
    }

    public void refresh()
    {
        for (int i = 0; i < m_num_widgets; i++)
            m_widgets[i].refresh();
    }

    public void toggle_additional_input(bool available)
    {
        m_scroll_view.enabled = available;
    }

    public WidgetScrollable get_widget(ISortable data)
    {
        return System.Array.Find(m_widgets, x => x.Data == data);
    }

    public WidgetScrollable get_widget(int data_index)
    {
        return m_data.is_index_valid(data_index) ? get_widget(m_data[data_index]) : null;
    }
    
    /// <summary>
    /// Returns true when the move stayed inside [m_y_min, m_y_max] and false when it had to be
    /// clamped; callers use false to stop looping. Example: range 0..500, y 490, dy +20 gives 510,
    /// which is clamped to 500 and returns false.
    /// </summary>
    public bool move_scroll_view_transform(float dy, bool is_local, bool evaluate = true)
    {
        DirtyCounter = DIRTY_COUNT;

        var previous_scroll_view_y = m_scroll_view_transform.localPosition.y;

        if (is_local)
            m_scroll_view_transform.localPosition += new Vector3(0, dy, 0);
        else m_scroll_view_transform.position += new Vector3(0, dy, 0);

        dy = 0f;
        if (m_scroll_view_transform.localPosition.y < m_y_min)
            dy = m_y_min - m_scroll_view_transform.localPosition.y;
        else if (m_scroll_view_transform.localPosition.y > m_y_max)
            dy = m_y_max - m_scroll_view_transform.localPosition.y;

        if (dy != 0f)
            m_scroll_view_transform.localPosition += new Vector3(0, dy, 0);

        // The clip offset is moved opposite to the actual distance moved, so the visible window
        // stays fixed on screen while the content slides.
        m_panel.clipOffset -= new Vector2(0, m_scroll_view_transform.localPosition.y - previous_scroll_view_y);

        if (evaluate)
            evaluate_widget_positions();

        // Always return true if we cannot move any further in the desired direction
        return 0 == dy;
    }

    /// <summary>
    /// Each of these public scroll and snap calls stops every coroutine on this component first, so
    /// only the newest one runs.
    /// </summary>
    public Coroutine scroll_to_data(ISortable data)
    {
        StopAllCoroutines();
        return StartCoroutine(scroll_to_data_coroutine(data));
    }

	public Coroutine snap_to_data(ISortable data)
	{
        StopAllCoroutines();
        return StartCoroutine(snap_to_data_coroutine(data));
	}

    public Coroutine snap_to_index(int index)
    {
        StopAllCoroutines();
        return StartCoroutine(snap_to_index_coroutine(index));
    }

    public Coroutine center_on_transform(Transform target, bool scroll = true, Action callback = null)
    {
        StopAllCoroutines();
        return StartCoroutine(center_on_transform_coroutine(target, scroll, callback));
    }

    /// <summary>
    /// With scroll set, each frame moves by the remaining world-space gap times m_scroll_speed
    /// times deltaTime, at least m_scroll_min_dy. Example: gap 2, speed 5, dt 0.02 gives 0.2,
    /// raised to a minimum of 0.5. The callback runs however the loop ends.
    /// </summary>
    IEnumerator center_on_transform_coroutine(Transform target, bool scroll = true, Action callback = null)
    {
        if (scroll && target != null)
        {
            float direction = m_center.position.y > target.position.y ? 1f : -1f;

            while (Mathf.Abs(m_center.position.y - target.position.y) > 0.01f)
            {
                float dy = (m_center.position.y - target.position.y) * m_scroll_speed * Time.deltaTime;
                // A sign change means the target was passed, so the loop stops instead of turning
                // back.
                if (Mathf.Sign(dy) != Mathf.Sign(direction))
                    break;

                dy = dy < 0 ? Mathf.Min(dy, -m_scroll_min_dy) : Mathf.Max(dy, m_scroll_min_dy);
                if (!move_scroll_view_transform(dy, false))
                    break;

                yield return null;
            }   
        }
        else
        {
            yield return StartCoroutine(line_up_transforms_coroutine(m_center, target));
        }

        if (null != callback)
            callback();
    }

    /// <summary>
    /// Scrolls at a constant speed toward the target index until it becomes the closest widget or
    /// the view is clamped, then centers on whichever widget is closest.
    /// </summary>
    IEnumerator scroll_to_data_coroutine(ISortable data)
    {
        int target_index = System.Array.IndexOf(m_data, data);
        if (null == data || target_index < 0)
            yield break;

        float direction = m_scroll_index < target_index ? 1f : -1f;

        while (ClosestWidget.Data != data)
        {
            float dy = m_scroll_speed * Time.deltaTime * direction;
            dy = dy < 0 ? Mathf.Min(dy, -m_scroll_min_dy) : Mathf.Max(dy, m_scroll_min_dy);
            if (!move_scroll_view_transform(dy, false))
                break;

            yield return null;
        }

        yield return StartCoroutine(center_on_transform_coroutine(ClosestWidget.transform));
    }

	/// <summary>
	/// The scan direction compares the target index with the closest widget's index and is flipped
	/// for a bottom pivot, because moving up then reveals earlier entries.
	/// </summary>
	IEnumerator snap_to_data_coroutine(ISortable data)
	{
		if (null == m_data || null == data)
			yield break;

        int target_index = System.Array.IndexOf(m_data, data);
        if (null == data || target_index < 0)
            yield break;

		m_snap_target = null;
		if (ClosestWidget.Data != m_snap_target)
		{
			m_scan_direction = target_index < Array.IndexOf(m_data, ClosestWidget.Data) ? -1 : 1;
			if (m_scroll_view.contentPivot == UIWidget.Pivot.Bottom)
				m_scan_direction *= -1;
			
			m_snap_target = data;
			yield return StartCoroutine(snap_to_target_coroutine());
		}
	}

    /// <summary>
    /// Steps one cell per iteration without yielding, so the whole jump happens in one frame. Each
    /// step's evaluation shifts widgets and advances m_scroll_index. The loop stops if the view is
    /// clamped.
    /// </summary>
    IEnumerator snap_to_index_coroutine(int index)
    {
        if (!m_data.is_index_valid(index) || m_scroll_index == index)
            yield break;

        m_scan_direction = m_scroll_index < index ? 1 : -1;

        while (m_scroll_index != index)
        {
            float dy = CellHeight * m_scan_direction;
            if (!move_scroll_view_transform(dy, true))
                break;
        }

        yield return StartCoroutine(line_up_transforms_coroutine(m_center, ClosestWidget.transform));
    }

    /// <summary>
    /// Steps one cell at a time, also within one frame. When the closest widget holds the first or
    /// last entry, the direction is forced back inward, so the scan bounces off the ends.
    /// </summary>
    IEnumerator snap_to_target_coroutine()
    {
        while (ClosestWidget.Data != m_snap_target)
        {
            var data_index = Array.IndexOf(m_data, ClosestWidget.Data);
            
            if (0 == data_index)
                m_scan_direction = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? 1 : -1;
            else if (m_data.Length - 1 == data_index)
                m_scan_direction = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? -1 : 1;

            float dy = CellHeight * m_scan_direction;
            if (!move_scroll_view_transform(dy, true))
                break;
        }

        m_snap_target = null;

        yield return StartCoroutine(line_up_transforms_coroutine(m_center, ClosestWidget.transform));
    }


    /// <summary>
    /// Waits one frame, then moves the view in world space by the full y gap between the two
    /// transforms in a single clamped call.
    /// </summary>
    IEnumerator line_up_transforms_coroutine(Transform destination, Transform source)
    {
        if (m_is_line_up_active || null == destination || null == source)
            yield break;

        yield return null;

        move_scroll_view_transform(destination.position.y - source.transform.position.y, false);
        bool above = destination.position.y > source.transform.position.y;

        while (m_is_line_up_active)
        {
            if (above)
            {
                if (destination.position.y <= source.transform.position.y)
                    break;
            }
            else if (destination.position.y >= source.transform.position.y)
                break;

			if (!move_scroll_view_transform(Time.deltaTime * (above ? 1 : -1), false))
				break;

            yield return null;
        }

        m_is_line_up_active = false;
    }

    /// <summary>
    /// Chooses the threshold rule: the small rule when a cell fits in the panel, otherwise a large
    /// rule by grid direction, where a negative cellHeight is ascending. Each rule is repeated
    /// until it reports that no shift happened.
    /// </summary>
    protected void evaluate_widget_positions()
    {
        var scroll_view_y = m_scroll_view_transform.localPosition.y;

        m_shift_counter = 0;
        if (CellHeight <= m_panel.height)
        {
            while (evaluate_widget_positions_small(scroll_view_y)) { }
        }
        else if (m_widget_grid.cellHeight < 0)
        {
            while (evaluate_widget_positions_large_ascending(scroll_view_y)) { }
        }
        else
        {
            while (evaluate_widget_positions_large_descending(scroll_view_y)) { }
        }
    }

    /// <summary>
    /// Example: cell 100, limit 0. At y 102, which is past 101, the first widget moves to the end
    /// and the limit becomes 100. Scrolling back to y 90, which is at most 101, moves the last
    /// widget to the front.
    /// </summary>
    bool evaluate_widget_positions_small(float y)
    {
        var y_top = m_limit + DEAD_ZONE;
        var y_bottom = m_limit + CellHeight + DEAD_ZONE;
        
        if (y > y_bottom && m_scroll_index + m_num_widgets < m_num_data)
            return shift_widgets(true, -1);
        else if (y <= y_top && m_scroll_index > 0)
            return shift_widgets(false, +1);

        return false;
    }

    /// <summary>
    /// Mirror of the descending rule for a grid laid out upward: shift forward once y falls 1.5
    /// cells below the limit, and back once it rises above half a cell below it.
    /// </summary>
    bool evaluate_widget_positions_large_ascending(float y)
    {
        if (y < m_limit - CellHeight * 1.5f)
        {
            if (m_scroll_index + m_num_widgets < m_num_data)
                return shift_widgets(true, +1);
        }
        else if (y >= m_limit - CellHeight * 0.5f - DEAD_ZONE)
        {
            if (m_scroll_index > 0)
                return shift_widgets(false, -1);
        }

        return false;
    }

    /// <summary>
    /// Hysteresis: a forward shift needs 1.5 cells past the limit, and a backward shift needs y
    /// back within half a cell plus DEAD_ZONE.
    /// </summary>
    bool evaluate_widget_positions_large_descending(float y)
    {
        if (y > m_limit + CellHeight * 1.5f)
        {
            if (m_scroll_index + m_num_widgets < m_num_data)
                return shift_widgets(true, -1);
        }
        else if (y <= m_limit + CellHeight * 0.5f + DEAD_ZONE)
        {
            if (m_scroll_index > 0)
                return shift_widgets(false, +1);
        }

        return false;
    }

    /// <summary>
    /// With end true, widget 0 is recycled to the back and takes data[m_scroll_index + count - 1];
    /// otherwise the last widget moves to the front and takes data[m_scroll_index]. Example: 5
    /// widgets, cell 100, direction -1: the widget moves 500 down.
    /// </summary>
    bool shift_widgets(bool end, int direction)
    {
        var index_direction = end ? 1 : -1;

        m_scroll_index += index_direction;
        WidgetScrollable widget = m_widgets[end ? 0 : m_num_widgets - 1];
        Transform t = m_widget_transforms[end ? 0 : m_num_widgets - 1];
        m_limit -= CellHeight * direction;
        t.localPosition += new Vector3(0, CellHeight * m_num_widgets, 0) * direction; 

        widget.populate(m_data[m_scroll_index + (end ? m_num_widgets - 1 : 0)]);

        // Rotates both arrays by one slot so they stay in screen order.
        for (int i = end ? 0 : m_num_widgets - 1; end ? i < m_num_widgets - 1 : i > 0 ; i += index_direction)
        {
            m_widgets[i] = m_widgets[i + index_direction];
            m_widget_transforms[i] = m_widgets[i + index_direction].transform;
        }

        m_widgets[end ? m_num_widgets - 1 : 0] = widget;
        m_widget_transforms[end ? m_num_widgets - 1 : 0] = t;
        m_scroll_view.InvalidateBounds();
        DirtyCounter = DIRTY_COUNT;

        // Returns false once the count passes m_num_widgets, so a single evaluation makes at most
        // m_num_widgets + 1 shifts.
        return ++m_shift_counter <= m_num_widgets;
    }

    /// <summary>
    /// Pulls the view back toward 0 or toward the far limit by a fraction of the overshoot.
    /// Example: power 0.2 and top-pivot y -50 give dy 10. Moves of 0.1 or less are dropped, and
    /// momentum is cleared so NGUI does not push against the spring.
    /// </summary>
    void spring_to_limits()
    {
        // 0 represents a disabled spring
        if (Mathf.Approximately(0, m_spring_power))
            return;

        // If we are snapping then let those coroutines manipulate the transform instead
        if (m_snap_target != null)
            return;

        var dy = 0f;
        var scroll_view_y = m_scroll_view_transform.localPosition.y;
        var is_top = m_scroll_view.contentPivot == UIWidget.Pivot.Top;
        var y_limit = is_top ? m_y_max : m_y_min;

        if (is_top ? scroll_view_y < 0 : scroll_view_y > 0)
            dy = -scroll_view_y * m_spring_power;
        else if (Mathf.Abs(scroll_view_y) > Mathf.Abs(y_limit))
            dy = (y_limit - scroll_view_y) * m_spring_power;

        if (Mathf.Abs(dy) > 0.1f)
        {
            move_scroll_view_transform(dy, true);
            m_scroll_view.currentMomentum = Vector3.zero;
        }
    }

    /// <summary>
    /// Chooses the active widget whose Center is nearest m_center in world y. Returns null when no
    /// widget is active.
    /// </summary>
    WidgetScrollable calculate_closest_widget()
    {
        float lowest_dy = float.MaxValue;
        WidgetScrollable closest_widget = null;
        for (int i = 0; i < m_widgets.Length; i++)
        {
            WidgetScrollable widget = m_widgets[i];

            if (null == widget || !widget.gameObject.activeSelf)
                continue;

            float unsigned_dy = Mathf.Abs(m_center.position.y - widget.Center.position.y);
            if (unsigned_dy < lowest_dy)
            {
                lowest_dy = unsigned_dy;
                closest_widget = widget;
            }
        }

        return closest_widget;
    }

    /// <summary>
    /// Activates all widgets, resets the view and clip offset, then fills the pool from index 0 in
    /// name order. Widgets beyond the data length are given null.
    /// </summary>
    void setup_widgets()
    {
        NGUITools.SetActive(m_widgets, true);
        GameHelper.reset_locals(m_scroll_view_transform);
        m_panel.clipOffset = m_default_clip_offset;
        m_widget_grid.Reposition();

        m_scroll_index = 0;
        m_num_data = null != m_data ? m_data.Length : 0;
        m_num_widgets = m_widgets.Length;
        m_widget_transforms = new Transform[m_num_widgets];

        DirtyCounter = DIRTY_COUNT;
        System.Array.Sort<WidgetScrollable>(m_widgets, (x, y) => x.name.CompareTo(y.name));

        for (int i = 0; i < m_num_widgets; i++)
        {
            m_widgets[i].populate(i < m_num_data ? m_data[i] : null);
            m_widget_transforms[i] = m_widgets[i].transform;
            m_widget_transforms[i].localScale = Vector3.one;
        }

        m_limit = 0f;
        set_y_min_max();
    }

    /// <summary>
    /// Example for a top pivot: 20 entries, 5 widgets and cell 100 give m_y_max = 1700 +
    /// m_y_max_offset. A bottom pivot uses the same span negated on m_y_min.
    /// </summary>
    void set_y_min_max()
    {
        if (m_scroll_view.contentPivot == UIWidget.Pivot.Top)
        {
            m_y_min = m_y_min_offset;
            m_y_max = (m_num_data - m_num_widgets + 2) * CellHeight + m_y_max_offset;
        }
        else
        {
            m_y_min = (m_num_data - m_num_widgets + 2) * CellHeight * -1f + m_y_min_offset;
            m_y_max = m_y_max_offset;
        }

        m_scroll_view.set_y_clamp(m_y_min, m_y_max);
    }

    /// <summary>
    /// A user drag cancels any programmatic scroll or snap.
    /// </summary>
    void on_drag_started_listener()
    {
        StopAllCoroutines();
        DirtyCounter = DIRTY_COUNT;
    }

    /// <summary>
    /// Settles the pool and spring as soon as motion ends, and optionally centers on the nearest
    /// widget.
    /// </summary>
    void on_stopped_moving_listener()
    {
        DirtyCounter = DIRTY_COUNT;
        evaluate_widget_positions();
        spring_to_limits();

        if (m_center_on_stop_moving && null != ClosestWidget)
            center_on_transform(ClosestWidget.transform);
    }

    /// <summary>
    /// Does nothing before setup or once clean. The counter only drops while there is no dragging
    /// or momentum, so it stays at DIRTY_COUNT during motion and reaches zero after three still
    /// frames.
    /// </summary>
    void Update()
    {
        if (null == m_scroll_view_transform || 0 >= DirtyCounter)
            return;

        evaluate_widget_positions();
        spring_to_limits();

        // Additional cycles in order to propagate all changes through
        if (m_scroll_view.isDragging || m_scroll_view.currentMomentum.sqrMagnitude > 0)
            return;

        if (--DirtyCounter == 0)
        {
            m_closest_widget = calculate_closest_widget();
        }
    }

    public void reset_scrolling()
    {
        if (m_scroll_view != null)
            m_scroll_view.ResetPosition();
    }
}
