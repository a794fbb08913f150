using UnityEngine;
using System;

/// <summary>
/// Two tabs share one scrolling list. The active tab is stored in the named value
/// "PrizeScreenUI.current_tab".
/// </summary>
public class PrizeScreenUI : ScreenScrollable
{
	public enum TabType { Prizes, Puzzles };

	[SerializeField] private GameObject			m_collected_puzzle_piece_fx;
	private static NamedValueBool				s_tutorial_arrow_active   = null;
	private NamedValueInt						m_current_tab;
	
	private static PrizeScreenUI s_instance;
	public static PrizeScreenUI Instance { get { return s_instance; } }

	public bool IsPrizeScreenActive
	{
		get
		{
			return gameObject.activeInHierarchy && m_current_tab.get_value() == (int)TabType.Prizes;
		}
	}

	public bool IsPuzzleScreenActive
	{
		get
		{
			return gameObject.activeInHierarchy && m_current_tab.get_value() == (int)TabType.Puzzles;
		}
	}

	public static GameObject CollectedPuzzlePieceFX { get { return s_instance != null ? s_instance.m_collected_puzzle_piece_fx : null; } }

	/// <summary>
	/// Must run before set_menu_tutorial_arrow_active, which otherwise hits a null
	/// s_tutorial_arrow_active.
	/// </summary>
	public static void init()
	{
		s_tutorial_arrow_active               = NamedValueRegistry.Root.set_bool("PrizeScreen.tutorial_menu_arrow_active", false);
	}
	
	/// <summary>
	/// Callbacks and m_current_tab are set up before base.Awake, which fetches the
	/// UIScrollableBase.
	/// </summary>
	protected override void Awake()
	{
		s_instance = this;

		CallbackRegistry.register_callback("PrizeScreen.dismiss_screen",        dismiss_screen_pressed);
		CallbackRegistry.register_callback("PrizeScreen.change_tab",            change_tab_button_pressed);

		m_current_tab = NamedValueRegistry.Root.set_int("PrizeScreenUI.current_tab", 0);

		base.Awake();
	}

	// This is our custom function for querying the data we need.
	protected override ISortable[] fetch_data()
	{
		ISortable[] ten = CollectionSetManager.get_instance().get_collection_sets();

		// We have to resort since the array rebuilding doesn't assume any particular order.
		SortingHelper.sort(ten, SortType.Weight, true);

		return ten;
	}

	public void set_current_tab(TabType tab)
	{
		m_current_tab.set_value((int)tab);
		reset_scroll_position();

		GameHelper.wait_to_call(this, () => 
		{
			if(m_scrollable_base)
			{
				// refresh_scrollable_base snaps back to the old scroll index after rebuilding, so
				// the scroll is reset again afterwards.
				m_scrollable_base.setup(null, null);
				refresh_scrollable_base(true);
				reset_scroll_position();
			}
		}, 0.0f);
	}

	public void scroll_to_collection(CollectionSet collection)
	{
		//If we aren't on the prize screen tab, move back to the prize screen tab
		// this function gets called from the spawner which is bound to the prize
		// pop up hud, so if the user doesn't scroll to the prize collection view
		// off of the whims of the controller, he gets stuck on the wrong tab
		if(m_current_tab.get_value() != (int)TabType.Prizes)
		{
			// The tab value changes here without set_current_tab, so no rebuild or scroll reset
			// happens.
			m_current_tab.set_value((int)TabType.Prizes);
		}

		if(m_scrollable_base)
		{
			GameHelper.wait_to_call(this, () => {				
				m_scrollable_base.snap_to_data(collection);

				GameHelper.wait_to_call(this, () => {
					m_scrollable_base.snap_to_data(collection);
				}, 0.0f);
			}, 0.0f);
		}
	}

	public static void set_menu_tutorial_arrow_active(bool active)
	{
		s_tutorial_arrow_active.set_value(active);
	}

	public void set_current_puzzle(int puzzle_index)
	{
		PuzzleManager puzzle_manager = PuzzleManager.get_instance();

		puzzle_manager.switch_to_puzzle(puzzle_index);
	}

	private void on_okay_button_pressed_listener()
	{
		ConfirmationPopup.on_okay_button_pressed_event -= on_okay_button_pressed_listener;
	}

	private void dismiss_screen_pressed(int tab, GameObject game_object)
	{
		// Any tab other than Prizes closes the puzzle screen.
		if(m_current_tab.get_value() == (int)TabType.Prizes)
		{
			GameUIManager.get_instance().set_prize_screen_active(false);
		}
		else
		{
			GameUIManager.get_instance().set_puzzle_screen_active(false);
		}
	}

	private void change_tab_button_pressed(int tab, GameObject game_object)
	{
		// Pressing the tab that is already shown does nothing.
		if(m_current_tab.get_value() == tab)
		{
			return;
		}

		// Exceptions from the switch are discarded. The tab value is set first, so it stays
		// changed even if a later step throws.
		try
		{
			set_current_tab((TabType)tab);
		}
		catch(Exception)
		{
		}
	}
}
