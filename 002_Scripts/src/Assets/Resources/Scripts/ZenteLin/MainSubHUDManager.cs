/*
 * Runs a hideable HUD panel and the tutorial arrows that point at HUD items. The reveal button
 * brings the panel in, and a timer coroutine dismisses it after a delay; a second press dismisses
 * it at once. Arrow requests enter a shared queue, and show_menu_coroutine waits until its arrow
 * is at the front and no message or pop-up is open. It then shows the arrow and starts two
 * coroutines, one pulsing the target's scale and one swinging the arrow, both looping while
 * m_pulsating is set. init must run first because it creates the queue that the other methods
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manager for HUD that only shows up when the game is running
/// </summary>
public class MainSubHUDManager : UIPanelManager
{
    public enum Arrows
    {
        None,
        Prize,
        Shop,
        Options,
        Help,
        Menu,
        Power1,
        Power2,
        Power3,
        Power4,
        SIZE
    }

    /// <summary>
    /// Holds each arrow's inspector settings and its runtime state; m_base_position is the arrow's
    /// offset from its pulsating target, so the arrow follows the target when it moves.
    /// </summary>
    [System.Serializable]
    private class ArrowInstanceData
    {
        [SerializeField] private ForceDeactivate       m_arrow;
        [SerializeField] private GameObject             m_pulsating_object;
        [SerializeField] private UIButton[]             m_animation_dismissal_buttons;
        [SerializeField] private Arrows			        m_arrow_type;
		/// <summary>
		/// Set while the arrow is shown; turn_on_arrows_if_pending reads it to avoid starting an
		/// arrow twice, and restart_animating reads it to decide which arrows to re-animate.
		/// </summary>
		private bool                                    m_showing;
        [SerializeField] private bool                   m_is_on_hideable_hud = true;

        private Vector3 m_pulsating_base_scale = Vector3.one;
        private Vector3 m_base_position = Vector3.zero;
    
        /// <summary>
        /// Sets the position and scale of the attached arrow back to its base
        /// values.
        /// </summary>
        public void reset_position_and_scale()
        {
            // Nothing is reset without a pulsating object; the arrow goes back to its stored
            // offset from the target's current position, with no swing added.
            if (m_pulsating_object)
            {
                Transform pulsating_transform = m_pulsating_object.transform;
                pulsating_transform.localScale = m_pulsating_base_scale;

                if (m_arrow)
                {
                    Transform arrow_transform = m_arrow.transform;
                    arrow_transform.position = m_base_position + pulsating_transform.position;
                }
            }
        }

        public void set_arrow_visible(bool is_visible)
        {
            if (m_arrow)
            {
                m_arrow.stay_disabled = !is_visible;
                m_arrow.gameObject.active = is_visible;
            }
        }

        public ForceDeactivate get_arrow() { return m_arrow; }

        public GameObject get_pulsating_object() { return m_pulsating_object; }
        public UIButton[] get_animation_dismissal_button() { return m_animation_dismissal_buttons; }

		public Arrows get_arrow_type() { return m_arrow_type; }

        public bool is_on_hideable_hud() { return m_is_on_hideable_hud; }

		public bool is_showing() { return m_showing; }

		public void set_is_showing(bool new_val) { m_showing = new_val; }
        
        public Vector3 get_pulsating_base_scale() { return m_pulsating_base_scale; }
        public void set_pulsating_base_scale(Vector3 new_scale) { m_pulsating_base_scale = new_scale; }

        public Vector3 get_base_position() { return m_base_position; }
        public void set_base_position(Vector3 new_position) { m_base_position = new_position; }
    }

    private const float PULSATING_ARROW_SCALE_DURATION         = .5f;
    /// <summary>
    /// Each inverse is the reciprocal of the duration above it: adding deltaTime * 2 moves t from 0
    /// to 1 in 0.5 s, and deltaTime * 4 does it in 0.25 s.
    /// </summary>
    private const float PULSATING_ARROW_SCALE_DURATION_INVERSE = 2.0f;
    private const float MOVING_ARROW_SCALE_DURATION            = .25f;
    private const float MOVING_ARROW_SCALE_DURATION_INVERSE    = 4.0f;

    /// <summary>
    /// THE BUTTONS THAT YOU CLICK TO SHOW THE HUD and 
    /// the buttons that YOU CLICK TO HIDE HUD!
    /// </summary>
    [SerializeField] private UIPanel m_hideable_hud;
    [SerializeField] private UIButton m_hud_reveal_button;
    /// <summary>
    /// Seconds the hideable HUD stays up after it is revealed before wait_for_hud_hide dismisses
    /// it.
    /// </summary>
    [SerializeField] private float m_time_before_hud_hides = 5.0f;
    [SerializeField] private ArrowInstanceData[] m_arrows;

    [SerializeField] private GameObject m_game_circle_button;

	/// <summary>
	/// True while wait_for_hud_hide is pending; a second reveal press uses it to dismiss the panel
	/// instead of opening it again.
	/// </summary>
	bool m_waiting;
	GameUIManager m_game_ui_manager_ref;

	/// <summary>
	/// Multipliers on each target's base scale; a base scale of 2 pulses between 1.8 and 2.2.
	/// </summary>
	[SerializeField] private float m_pulsating_scale_from = .90f;
	[SerializeField] private float m_pulsating_scale_to   = 1.1f;

	/// <summary>
	/// World-space offsets added to the arrow's base position, so by default it swings 0.2 units
	/// along x.
	/// </summary>
	[SerializeField] private Vector3 m_arrow_move_from    = new Vector3(-0.1f, 0.0f, 0.0f);
	[SerializeField] private Vector3 m_arrow_move_to      = new Vector3( 0.1f, 0.0f, 0.0f);

	/// <summary>
	/// Shared by every animation coroutine; clearing it ends each loop after its current
	/// half-cycle.
	/// </summary>
	bool m_pulsating;
	/// <summary>
	/// Requested arrows in request order. Entries stay until the arrow is dismissed, and only the
	/// front entry, or a lone entry, is allowed to show.
	/// </summary>
	Queue<Arrows> m_arrow_queue;

    /// <summary>
    /// Registers hide_hud_immediate for panel changes and creates the arrow queue, so this must run
    /// before show_menu or BringIn. On Amazon the game circle button is kept and the
    /// FreeGrabsButton child is removed; otherwise the game circle button is destroyed.
    /// </summary>
    public void init( GameUIManager game_ui_manager )
    {
        m_game_ui_manager_ref = game_ui_manager;
        game_ui_manager.register_panel_change_delegate( hide_hud_immediate, GameUIManager.PanelChange.PANEL_ALL_NOT_SUB );
        if (m_hud_reveal_button)
        {
            // The button calls a method by name, which reaches the overload without parameters.
            m_hud_reveal_button.scriptWithMethodToInvoke = this;
            m_hud_reveal_button.methodToInvoke = "start_wait_for_hud_hide";
        }

		m_arrow_queue = new Queue<Arrows>();
		load_tutorial_objects();

        if (m_game_circle_button)
        {
            if (Platforms.IsAmazon)
            {
                Transform free_grabs_transform = m_hideable_hud.transform;
                Transform free_grabs_button = free_grabs_transform.FindChild( "FreeGrabsButton" );
                if (!free_grabs_button)
                {
                    Debug.LogWarning( "Free grabs button not found in the hideable hud" );
                }
                else
                {
                    Destroy( free_grabs_button.gameObject );
                }
            }
            else
            {
                Destroy( m_game_circle_button );
            }
        }
    }

    /// <summary>
    /// Records each arrow's base offset and its target's base scale, and starts every arrow hidden.
    /// </summary>
    private void load_tutorial_objects()
    {
        if (m_arrows == null)
        {
            Debug.LogWarning("Trying to load arrows but they aren't hooked up yet!");
            return;
        }

        foreach (ArrowInstanceData instance in m_arrows)
        {
            ForceDeactivate arrow = instance.get_arrow();
            GameObject pulsating_object = instance.get_pulsating_object();
            // Initialize the private data 'base properties' of each arrow.
            if (arrow)
            {
                // Set base position and scale for the received object.
                if (pulsating_object)
                {
                    // For example, an arrow at (3,1,0) over a target at (2,1,0) stores (1,0,0),
                    // which is later added to wherever the target is.
                    instance.set_base_position(arrow.transform.position - pulsating_object.transform.position);
                }
                
                arrow.stay_disabled = true;
                arrow.gameObject.active = false;
            }
            
            if (pulsating_object)
            {
                instance.set_pulsating_base_scale(pulsating_object.transform.localScale);
            }
        }
    }

    void start_wait_for_hud_hide()
    {
        start_wait_for_hud_hide(m_time_before_hud_hides);
    }

    /// <summary>
    /// Does nothing while the Tapjoy offer wall is showing.
    /// </summary>
    void start_wait_for_hud_hide( float time )
    {
		if (Tapjoy.is_showing_offer_wall())
		{
			return;
		}

        if (m_waiting && curPanel == m_hideable_hud)
        {
            Dismiss();
            stop_waiting_for_hud_hide();
        }
        else
        {
            BringIn( "HideableButtonsPanel" );
            // Started by name so that stop_waiting_for_hud_hide can stop it by the same name.
            StartCoroutine( "wait_for_hud_hide", time );
        }
    }
    
    public IEnumerator wait_for_hud_hide(float time)
    {
        m_waiting = true;
        yield return new WaitForSeconds(time);
        // Dismisses only if the hideable HUD is still current, so a panel brought in during the
        // wait is left open.
        if (curPanel == m_hideable_hud)
        {
            Dismiss();
        }
        m_waiting = false;
    }


    public void hide_hud_immediate()
    {
        if (curPanel == m_hideable_hud)
        {
            stop_waiting_for_hud_hide();
            Dismiss();
        }
    }

    public void stop_waiting_for_hud_hide()
    {
        StopCoroutine( "wait_for_hud_hide" );
        m_waiting = false;
    }

	/// <summary>
	/// Each navigation override reports the resulting current panel to GameUIManager.
	/// </summary>
	public override bool MoveForward()
	{
		bool ret = base.MoveForward();
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel);
		return ret;
	}

	public override bool MoveBack()
	{
		bool ret = base.MoveBack();
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel);
		return ret;
	}

	/// <summary>
	/// After any panel comes in, queued arrows that are not showing are started again.
	/// </summary>
	public override void BringIn(UIPanelBase panel, UIPanelManager.MENU_DIRECTION dir)
	{
		base.BringIn(panel, dir);
		m_game_ui_manager_ref.switched_to_sub_panel(panel);

		// Given consistency without having to change a lot of initialization stuffs.
		turn_on_arrows_if_pending();
	}

	/// <summary>
	/// Rotates the queue exactly once, dequeuing and re-enqueuing each entry, so order and count
	/// are kept. For example, with [Shop, Help] and Shop already showing, only Help is started and
	/// the queue ends as [Shop, Help].
	/// </summary>
	private void turn_on_arrows_if_pending()
	{
		int count = m_arrow_queue.Count;
		for (int i = 0; i < count; ++i)
		{
			Arrows arrow = m_arrow_queue.Dequeue();
			int index = get_index_for_arrow(arrow);
			// index is -1 when no entry has this arrow type.
			if (MathHelper.within(index, 0, m_arrows.Length) && !m_arrows[index].is_showing())
			{
				m_arrows[index].set_is_showing(true);
				StartCoroutine(show_menu_coroutine(arrow, false));
			}

			m_arrow_queue.Enqueue(arrow);
		}
	}

    /// <summary>
    /// Before the panel leaves, the front arrow is hidden and dequeued if it lives on the hideable
    /// HUD. Afterwards no sub panel is reported, and the main panel is marked active.
    /// </summary>
    public override void Dismiss(UIPanelManager.MENU_DIRECTION dir)
    {
        stop_an_arrow_on_hideable_hud();
        base.Dismiss(dir);
        m_game_ui_manager_ref.switched_to_sub_panel(null);
        m_game_ui_manager_ref.set_consider_main_panel_active(true);
    }

	/// <summary>
	/// The arrow is queued before the coroutine starts, so the coroutine's queue check already
	/// counts it.
	/// </summary>
	public void show_menu(Arrows which)
	{
		if (gameObject.active)
		{
			m_arrow_queue.Enqueue(which);
			StartCoroutine(show_menu_coroutine(which, true));
		}
	}

    public void show_menu_and_tool_tips(Arrows which, HelpTipItem.HelpItemTypes helpTip)
    {
        m_game_ui_manager_ref.display_help_message(helpTip);
        show_menu(which);
    }

	private IEnumerator show_menu_coroutine(Arrows which, bool bring_in_hidable_hud)
	{
		if (m_arrows == null)
		{
			Debug.LogWarning("show_menu_coroutine cannot deal with the nonexistence of arrows!");
			yield break;
		}

		int index = get_index_for_arrow(which);
		// A lone queued arrow passes at once; otherwise its position in the queue is checked once
		// a second until it reaches the front.
		while (m_arrow_queue.Count > 1 && m_arrow_queue.Peek() != which)
		{
			yield return new WaitForSeconds(1.0f);
		}

		// Wait until pending messages and pop ups have closed, since adding
		// a pop up queues up the arrow.
		while (MessageManager.get_instance().getMessageCounter() > 0 ||
		       (m_game_ui_manager_ref.get_pop_up_panel_manager().CurrentPanel != null))
		{
			yield return new WaitForEndOfFrame();
		}

		ArrowInstanceData arrow = null;
		if (MathHelper.within(index, 0, m_arrows.Length))
		{
			arrow = m_arrows[index];
		}

		MissionManager mission_manager = MissionManager.get_instance();
		if (arrow != null)
		{
			if (arrow.is_on_hideable_hud() == false)
			{
				// An arrow outside the hideable HUD shows only when there is no mission manager or
				// the current mission asks for this arrow type; otherwise it is dropped from the
				// front of the queue.
				if(mission_manager == null || mission_manager.get_current_mission().get_tutorial_arrow() == arrow.get_arrow_type())
				{
					arrow.set_arrow_visible(true);
					arrow.set_is_showing(true);
					start_animating(arrow);
					
					UIButton[] buttons = arrow.get_animation_dismissal_button();
					if (buttons.Length > 0)
					{												
						// A single delegate is attached to every dismissal button. It is declared
						// first so its body can remove itself, so the first tap on any of them
						// hides the arrow, pops it from the queue front and unregisters it
						// everywhere.
						EZInputDelegate eventHandler = null;
						eventHandler = delegate(ref POINTER_INFO p_info)
						{
							if (p_info.evt == POINTER_INFO.INPUT_EVENT.TAP)
							{
								arrow.set_arrow_visible(false);
								arrow.set_is_showing(false);

								// The arrow is removed only if it is still at the front of the
								// queue.
								if (m_arrow_queue.Count > 0 && m_arrow_queue.Peek() == which)
								{
									m_arrow_queue.Dequeue();
								}

								for (int i = 0; i < buttons.Length; ++i)
								{
									buttons[i].RemoveInputDelegate(eventHandler);
								}
							}
						};
						
						for (int i = 0; i < buttons.Length; ++i)
						{
							buttons[i].AddInputDelegate(eventHandler);
						}
					}
				}
				else if (m_arrow_queue.Count > 0 && m_arrow_queue.Peek() == which)
				{
					m_arrow_queue.Dequeue();
				}
			}
			else
			{
				// Arrows on the hideable HUD stay queued until Dismiss removes them through
				// stop_an_arrow_on_hideable_hud.
				arrow.set_arrow_visible(true);
				arrow.set_is_showing(true);
				start_animating(arrow);
				
				// Brings the HUD in and restarts the hide timer, so the arrow disappears with the
				// panel after m_time_before_hud_hides. The BringIn override also restarts any
				// other pending arrows.
				if (bring_in_hidable_hud)
				{
					BringIn(m_hideable_hud, MENU_DIRECTION.Auto);
					m_game_ui_manager_ref.switched_to_sub_panel(m_hideable_hud);
					stop_waiting_for_hud_hide();
					start_wait_for_hud_hide();
				}
			}
		}
		else
		{
			Debug.Log("m_arrow_ptrs are null!");
			if (m_arrow_queue.Count > 0 && m_arrow_queue.Peek() == which)
			{
				m_arrow_queue.Dequeue();
			}
		}
	}

	/// <summary>
	/// Sets the shared flag before starting the coroutines, because each one exits immediately
	/// while the flag is false.
	/// </summary>
	void start_animating(ArrowInstanceData arrow)
	{
		m_pulsating = true;
		StartCoroutine(start_pulsating_coroutine(arrow));
		StartCoroutine(start_moving_arrow_animation(arrow));
	}

	/// <summary>
	/// Runs only if animation was not stopped; it restarts pending arrows and starts new animation
	/// coroutines for every arrow marked as showing.
	/// </summary>
	public void restart_animating()
	{
		if (m_pulsating)
		{
			turn_on_arrows_if_pending();
			for (int i = m_arrows.Length - 1; i >= 0; --i)
			{
				if (m_arrows[i] != null && m_arrows[i].is_showing())
				{
					StartCoroutine(start_pulsating_coroutine(m_arrows[i]));
					StartCoroutine(start_moving_arrow_animation(m_arrows[i]));
				}
			}
		}
	}

	/// <summary>
	/// Snaps every arrow back to its base at once. Running coroutines see the cleared flag and exit
	/// after their current half-cycle.
	/// </summary>
	public void stop_pulsating()
	{
        if (m_arrows == null)
        {
            Debug.LogWarning("Trying to stop arrows from pulsating but they aren't hooked up yet!");
            return;
        }

		for (int i = m_arrows.Length - 1; i >= 0; --i)
		{
			if (m_arrows[i] != null)
			{
				m_arrows[i].reset_position_and_scale();
			}
		}
			
		m_pulsating = false;
	}

	/// <summary>
	/// Grows the target from the low to the high multiplier over 0.5 s, then shrinks it back, until
	/// m_pulsating clears.
	/// </summary>
	IEnumerator start_pulsating_coroutine(ArrowInstanceData arrow)
	{
        if (arrow == null)
        {
            Debug.LogWarning("start_pulsating_coroutine received null arrow!");
            yield break;
        }

        GameObject pulsate_object = arrow.get_pulsating_object();
        Vector3 pulsating_base_scale = arrow.get_pulsating_base_scale();
		if (m_pulsating && pulsate_object)
		{
            Transform pulsate_transform = pulsate_object.transform;
			pulsate_transform.localScale = pulsating_base_scale;
			// t starts at 1 and has 1 subtracted before each half, so overshoot carries over. With
			// deltaTime 0.02, t rises 0.04 per frame; ending a half at 1.03 starts the next half
			// at 0.03.
			float t = 1f;
			while (m_pulsating)
			{
				t -= 1.0f;
				while (t < 1.0f)
				{
					pulsate_transform.localScale = Vector3.Lerp(pulsating_base_scale * m_pulsating_scale_from, pulsating_base_scale * m_pulsating_scale_to, t);
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime * PULSATING_ARROW_SCALE_DURATION_INVERSE;
				}
				
				t -= 1.0f;
				while (t < 1.0f)
				{
					pulsate_transform.localScale = Vector3.Lerp(pulsating_base_scale * m_pulsating_scale_to, pulsating_base_scale * m_pulsating_scale_from, t);
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime * PULSATING_ARROW_SCALE_DURATION_INVERSE;
				}		
			}
            // Restores the base scale once the loop ends.
            pulsate_transform.localScale = pulsating_base_scale;
		}
	}

	/// <summary>
	/// Same half-cycle scheme as the pulse at four times the rate, recomputing the position from
	/// the target every frame so the arrow tracks it.
	/// </summary>
	IEnumerator start_moving_arrow_animation(ArrowInstanceData arrow)
	{
        if (arrow == null)
        {
            Debug.LogWarning("start_moving_arrow_animation received null arrow!");
            yield break;
        }

        ForceDeactivate arrow_ptr = arrow.get_arrow();
        GameObject pulsating_obj = arrow.get_pulsating_object();
        Vector3 base_position = arrow.get_base_position();
		if (m_pulsating && arrow_ptr && pulsating_obj)
		{
            Transform arrow_transform = arrow_ptr.transform;
            Transform pulsating_obj_transform = pulsating_obj.transform;
            arrow_transform.position = base_position + pulsating_obj_transform.position;
			float t = 1f;

			while (m_pulsating)
			{
				t -= 1.0f;
				while (t < 1.0f)
				{
					arrow_transform.position = 
						base_position + pulsating_obj_transform.position +
                        Vector3.Lerp(m_arrow_move_from, m_arrow_move_to, t);
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime * MOVING_ARROW_SCALE_DURATION_INVERSE;
				}
				
				t -= 1.0f;
				while (t < 1.0f)
				{
					arrow_transform.position = 
						base_position + pulsating_obj_transform.position +
                        Vector3.Lerp(m_arrow_move_to, m_arrow_move_from, t);
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime * MOVING_ARROW_SCALE_DURATION_INVERSE;
				}
			}
			arrow_transform.position = base_position + pulsating_obj_transform.position;
		}
	}

	/// <summary>
	/// Stops animation and hides every arrow, but leaves the queue untouched.
	/// </summary>
	public void hide_arrows()
	{
        if (m_arrows == null)
        {
            Debug.LogWarning("Trying to stop arrows from pulsating but they aren't hooked up yet!");
            return;
        }

		stop_pulsating();

		// Deactivate all of the following arrows.
		for (int i = m_arrows.Length - 1; i >= 0; --i)
		{
			if (m_arrows[i] != null)
			{
				m_arrows[i].set_arrow_visible(false);
				m_arrows[i].set_is_showing(false);
			}
		}
	}

	/// <summary>
	/// Only the front entry is checked, and it is removed only when its arrow lives on the hideable
	/// HUD.
	/// </summary>
	void stop_an_arrow_on_hideable_hud()
	{
		if (m_arrow_queue.Count > 0)
		{
			Arrows arrow_on_top = m_arrow_queue.Peek();
			int index = get_index_for_arrow(arrow_on_top);
			if (MathHelper.within(index, 0, m_arrows.Length))
			{
				ArrowInstanceData arrow = m_arrows[index];
				if (arrow != null && arrow.is_on_hideable_hud())
				{
					arrow.set_arrow_visible(false);
					arrow.set_is_showing(false);
					m_arrow_queue.Dequeue();
				}
			}
		}
	}

    /// <summary>
    /// True if any configured arrow is marked as showing.
    /// </summary>
    public bool is_showing_arrow()
    {
        if ( m_arrows == null )
        {
            Debug.LogWarning( "Trying to check panel state of arrows but they aren't hooked up yet!" );
            return false;
        }

        for ( int i = m_arrows.Length - 1; i >= 0; --i )
        {
            if ( m_arrows[ i ] != null && m_arrows[ i ].is_showing() )
            {
                return true;
            }
        }
        return false;
    }

	public int get_index_for_arrow(Arrows which)
	{
		if (m_arrows != null)
		{
			// Searches from the end, so if two entries share a type the later one is returned; the
			// result is -1 when none matches or the array is null.
			for (int i = m_arrows.Length - 1; i >= 0; --i)
			{
				if (m_arrows[i] != null && m_arrows[i].get_arrow_type() == which)
				{
					return i;
				}
			}
		}

		return -1;
	}
}
