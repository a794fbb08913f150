/*
 * Singleton for the prize screen. It registers the navigation-tip callback, saves whether a first
 * trade-in has happened, and runs coroutines that show help tips only once other UI is out of the
 * way. init must be called for the tip-dismiss callback to work. Dismissing that tip turns this
 * object on and waits for the main panel before showing the open-prize-screen tip.
 * is_active_screen relies on PrizeScreenUI's instance and its current tab.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PrizesScreen : MonoBehaviourSingleton<PrizesScreen>
{
	[SerializeField] private GameObject m_collection_set_template;
	[SerializeField] private GameObject m_empty_space_prefab;
	[SerializeField] private float m_top_empty_space_height     = 0.6f;
	[SerializeField] private float m_bottom_empty_space_height  = 0.6f;

	/// <summary>
	/// Defaults to true and is only read and written through can_jump and set_can_jump.
	/// </summary>
	private bool m_can_jump               = true;
	
	private bool m_traded_in_for_first_time;

	private int  m_index_of_collection_set_to_show;
	private float m_show_tip_wait_time = 1.0f;
	private bool m_scroll_to_position_lerped_locked = false;

	public void Awake()
	{
		MonoBehaviourSingleton<PrizesScreen>.Instance = this;
	}

	public void init()
	{
		CallbackRegistry.register_callback("PrizeScreen.navigation_tip_dismissed", on_prize_screen_navigation_tip_dismiss_pressed);
	}
	
	private void spawn_prize(int collection_set_id, int prize_rarity)
	{
		Spawner spawner = Spawner.get_instance();

		if(spawner)
		{
			spawner.spawn_prize(collection_set_id , (CollectionSetManager.RarityTypes)prize_rarity);
		}
	}

	public void save_instance_data(int scene_number)
	{
		// Stored as 1 or 0.
		SaveSystem.set_int("PrizesScreen::ranked_up", m_traded_in_for_first_time ? 1 : 0);
	}

	public void load_instance_data(int scene_number)
	{
		// Any nonzero value counts as true. A missing key gives 0, which means false.
		m_traded_in_for_first_time = (SaveSystem.get_int("PrizesScreen::ranked_up", 0) != 0 ? true : false);
	}

	public IEnumerator show_first_collection_and_show_tool_tips(string message_text)
	{
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr)
		{
			// Checks every 0.15 seconds while the mission screen is up, so the message and tip
			// appear only after it closes. Without a GameUIManager, nothing is shown.
			while(gui_mgr.is_mission_screen_up())
			{
				yield return new WaitForSeconds(0.15f);
			}

			MessageManager.display_message_static(MessageManager.MessageTypes.PUZZLE_PIECE_COLLECTED, message_text);
			gui_mgr.display_help_message(HelpTipManager.HelpItemTypes.NAVIGATE_PRIZE_SCREEN, 2.5f);
		}
	}

	public void on_prize_screen_navigation_tip_dismiss_pressed(int index, GameObject game_object)
	{
		// Unity cannot start a coroutine on an inactive object, so the object is turned on before
		// StartCoroutine.
		gameObject.SetActive(true);

		StartCoroutine(show_how_to_get_to_this_screen_tool_tip_coroutine());
	}

	public IEnumerator show_how_to_get_to_this_screen_tool_tip_coroutine()
	{
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr)
		{
			// Yielding the nested coroutine pauses here until it finishes.
			yield return StartCoroutine(gui_mgr.wait_until_main_panel_is_active());

			gui_mgr.display_help_message(HelpTipManager.HelpItemTypes.OPEN_PRIZE_SCREEN);
		} 
	}

	private IEnumerator wait_and_show_tip_coroutine()
	{
		// Waits m_show_tip_wait_time, which defaults to 1 second.
		yield return new WaitForSeconds(m_show_tip_wait_time);

		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr)
		{
			gui_mgr.display_help_message(HelpTipManager.HelpItemTypes.PRIZE_TRADING);
		}
		else
		{
			Debug.LogWarning("Tried to display help for spending a prize line but could not get GameUIManager reference.");
		}
	}

	public bool is_active_screen()
	{
		return PrizeScreenUI.Instance != null && PrizeScreenUI.Instance.IsPrizeScreenActive;
	}

	public bool can_jump()
	{
		return m_can_jump;
	}
	
	public void set_can_jump(bool can_jump)
	{
		m_can_jump = can_jump;
	}

	/// <summary>
	/// Calls to this method are compiled out unless DEBUG or UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_spawn_prize(int collection_set_id, int prize_rarity)
	{
		Spawner spawner = Spawner.get_instance();

		if(spawner)
		{
			spawner.spawn_prize(collection_set_id , (CollectionSetManager.RarityTypes)prize_rarity);
		}
	}
}
