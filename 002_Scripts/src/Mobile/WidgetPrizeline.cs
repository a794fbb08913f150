/*
 * Shows one prize collection in a scrollable list and keeps its named values in step with game
 * state. Awake, or the first populate, runs a one-time init that subscribes to global trade-in,
 * prize and level events, registers the trade-in button callback and creates the named values
 * under a "PrizeScreen.<identifier>." prefix. populate swaps the bound collection, moves the
 * per-collection subscriptions from the old collection to the new one, and then calls refresh.
 * Most event handlers just call refresh again. Pressing trade-in opens a confirmation popup, and
 * its okay handler performs the trade.
 */
using UnityEngine;

/// Handles displaying a Prizeline.
	/// Assumes that initialization is in Awake
public class WidgetPrizeline : WidgetScrollable, ICallbackProvider, INamedValueProvider
{
	#region Common Messages
	private const float LOWER_TIER_SOUND_DELAY = 0.8f;
	private const string CONFIRMATION_HEADER = "Confirm Trade";
	/// <summary>
	/// {0} receives the collection's display name and {1} the bonus description for the current
	/// trade-in level.
	/// </summary>
	private const string CONFIRMATION_BODY_TRADABLE_FORMAT = "Trade in {0} {1}?";
	private const string CONFIRMATION_BODY_UNTRADABLE_FORMAT = "Can't trade in {0} {1}.";
	#endregion

	#region Named Values
	private NamedValueString m_collection_name;
	private NamedValueString m_trade_in_rank;
	private NamedValueInt m_trade_in_percentage;
	private NamedValueBool m_trade_in_available;
	private NamedValueBool m_trade_in_pulse_active;
	private NamedValueObject m_reward_object;
	private NamedValueInt m_unlock_level;
	private NamedValueBool m_is_unlocked;
	private NamedValueObject m_prize_objects;
	/// <summary>
	/// Holds five entries, one per prize slot, published as PrizeCount0 to PrizeCount4; refresh
	/// writes them in the same order.
	/// </summary>
	private NamedValueInt[] m_prize_counts;
	#endregion

	#region Members
	private CollectionSet m_collection;
	/// <summary>
	/// Guards init so that listeners, callbacks and named values are registered exactly once,
	/// whether init runs from Awake or from populate.
	/// </summary>
	private bool m_has_inited;
	#endregion


	public override ISortable Data { get { return m_collection; } }
	/// <summary>
	/// Returns null while no collection is bound, so callers must handle a widget that has not been
	/// populated yet.
	/// </summary>
	public string PrizeLineIdentifier { get { return (m_collection == null) ? null : m_collection.get_identifier().ToString(); } }

	protected void Awake()
	{
		init();
	}

	/// <summary>
	/// Registration order matters: the named values must exist before refresh runs, and init
	/// finishes before populate or any listener can call refresh.
	/// </summary>
	private void init()
	{
		if (m_has_inited)
			return;

		m_has_inited = true;

		register_listeners();
		register_callbacks(false);
		register_named_values();
	}

	public override void populate(object data)
	{
 		// Stops coroutines started for the previous data before the widget is rebound.
 		StopAllCoroutines();

		// Lazy init if this hasn't been done yet
		if (!m_has_inited)
			init();

		// If we already have a collection, then unregister from it
		if (m_collection != null)
		{
			// Detaches from the old collection first, so that rebinding the same widget repeatedly
			// does not stack duplicate handlers on earlier collections.
			m_collection.unregister_trade_in_level_changed_handler(on_trade_in_level_changed_listener);
			m_collection.on_trade_in_rank_updated_event -= collection_on_trade_in_rank_updated_listener;
		}

		// Null or any object that is not a CollectionSet hides the widget and leaves m_collection
		// null, which makes refresh a no-op.
		m_collection = data as CollectionSet;
		if (m_collection == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		// set the values
		m_collection_name.set_value(m_collection.DisplayName);
		m_unlock_level.set_value(m_collection.get_collection_set_unlock_level());

		ResourceID prize_arrangement_id = m_collection.get_display_prize_arrangement();
		// The loaded prefabs are published as named-value objects for the display to read; they
		// are not instantiated here.
		GameObject prize_arrangement = ResourceManager.load_prefab(prize_arrangement_id);
		m_prize_objects.set_value(prize_arrangement);


		ResourceID reward_arrangement_id = m_collection.get_display_trade_in_reward();
		GameObject reward_arrangement = ResourceManager.load_prefab(reward_arrangement_id);
		m_reward_object.set_value(reward_arrangement);

		m_unlock_level.set_value(m_collection.get_collection_set_unlock_level());

		// Register for events
		m_collection.register_trade_in_level_changed_handler(on_trade_in_level_changed_listener);
		// The subscription is paired with the removal at the top of populate, so each collection
		// carries at most one handler from this widget.
		m_collection.on_trade_in_rank_updated_event += collection_on_trade_in_rank_updated_listener;

		// Make this active
		NGUITools.SetActive(gameObject, true);
		// Fills the values that change during play; the values set above change only when a new
		// collection is bound.
		refresh();
	}

	public override void refresh()
	{
		if (m_collection == null)
			return;

		m_trade_in_rank.set_value(m_collection.get_trade_in_rank());
		m_trade_in_percentage.set_value(m_collection.get_trade_in_percentage());
		// Trade-in counts as available only once the collection has reached a tier above zero, for
		// example tier 1 or higher.
		m_trade_in_available.set_value(m_collection.current_tier() > 0);
		m_trade_in_pulse_active.set_value(m_collection.TradeInPulseActive);
		m_is_unlocked.set_value(m_collection.is_collection_set_unlocked());

		// Assumes each collection exposes five prize scripts at indices 0 to 4, matching the five
		// named values created in register_named_values.
		for (int i = 0; i < 5; ++i)
		{
			m_prize_counts[i].set_value(m_collection.get_prize_script_by_index(i).get_num_collected());
		}

	}


	/// <summary>
	/// Updates only the rank and percentage values, which is cheaper than a full refresh when only
	/// the rank changes.
	/// </summary>
	private void collection_on_trade_in_rank_updated_listener()
	{
		m_trade_in_rank.set_value(m_collection.get_trade_in_rank());
		m_trade_in_percentage.set_value(m_collection.get_trade_in_percentage());
	}

	#region ICallbackProvider Functions
	public void register_callbacks(bool for_validation = false)
	{
		// The prefix depends on m_widget_identifier, so the serialized identifier must be set
		// before Awake; for identifier "A", this registers "PrizeScreen.A.trade_in".
		string callback_name_prefix = string.Format("PrizeScreen.{0}.", m_widget_identifier);
		CallbackRegistry.register_callback(callback_name_prefix + "trade_in", on_trade_in_button_pressed);
	}
	#endregion // ICallbackProvider Functions

	#region INamedValueProvider Functions
	public void register_named_values()
	{
		string named_value_prefix = string.Format("PrizeScreen.{0}.", m_widget_identifier);

		m_collection_name = NamedValueRegistry.Root.set_string(named_value_prefix + "CollectionName", string.Empty);
		m_trade_in_rank = NamedValueRegistry.Root.set_string(named_value_prefix + "TradeInRank", string.Empty);
		m_trade_in_percentage = NamedValueRegistry.Root.set_int(named_value_prefix + "TradeInPercentage", 0);
		m_trade_in_available = NamedValueRegistry.Root.set_bool(named_value_prefix + "CanTradeIn", false);
		m_reward_object = NamedValueRegistry.Root.set_object(named_value_prefix + "RewardObject", null);
		m_unlock_level = NamedValueRegistry.Root.set_int(named_value_prefix + "UnlockLevel", 0);
		m_is_unlocked = NamedValueRegistry.Root.set_bool(named_value_prefix + "IsUnlocked", false);

		m_prize_counts = new NamedValueInt[5];
		m_prize_objects = NamedValueRegistry.Root.set_object(named_value_prefix + "PrizeObjects", null);
		for (int i = 0; i < 5; ++i)
		{
			// The index is appended directly to the name, so widget "A" gets
			// "PrizeScreen.A.PrizeCount0" through "PrizeScreen.A.PrizeCount4".
			m_prize_counts[i] = NamedValueRegistry.Root.set_int(named_value_prefix + "PrizeCount" + i, 0);
		}

		m_trade_in_pulse_active = NamedValueRegistry.Root.set_bool(named_value_prefix + "trade_in_pulse_active", false);
	}

	#endregion // INamedValueProvider Functions

	/// Registers our event listeners
	private void register_listeners()
	{
		// These events are static or live on the player singleton, so they outlive this widget and
		// must be removed in OnDestroy.
		CollectionSet.on_tier_traded_in_event += on_tier_traded_in_listener;
		CollectionSetManager.on_prize_collected_event += on_prize_collected_listener;
		Player.get_instance().on_level_changed_event += on_level_changed_listener;
	}

	/// <summary>
	/// Removes the handlers added in register_listeners and the per-collection handler, so that
	/// destroyed widgets are not called back.
	/// </summary>
	private void OnDestroy()
	{
		if (m_collection != null)
		{
			m_collection.unregister_trade_in_level_changed_handler(on_trade_in_level_changed_listener);
		}

		CollectionSet.on_tier_traded_in_event -= on_tier_traded_in_listener;
		CollectionSetManager.on_prize_collected_event -= on_prize_collected_listener;
		Player.get_instance().on_level_changed_event -= on_level_changed_listener;
	}

	private void on_trade_in_button_pressed(int index_in, GameObject object_in)
	{
		// Flag that we've responded to this prizeline and should stop the pulsing
		m_collection.TradeInPulseActive = false;
		// The pulse is cleared on every press, even when the trade cannot proceed.
		m_trade_in_pulse_active.set_value(false);

		bool can_trade_in = m_collection.current_tier() > 0;

		string message_body;

		if (can_trade_in)
		{
			// Popup handlers are attached only when a trade is possible; each handler removes
			// both, so they fire once per confirmation.
			ConfirmationPopup.on_okay_button_pressed_event += on_okay_button_pressed_listener;
			ConfirmationPopup.on_cancel_button_pressed_event += on_cancel_button_pressed_listener;
			message_body = string.Format(CONFIRMATION_BODY_TRADABLE_FORMAT, m_collection.DisplayName, m_collection.get_associated_bonus().get_custom_description(m_collection.current_trade_in_level()));
		}
		else
		{
			// This branch indexes the description list by the current trade-in level, while the
			// tradable branch passes that level to the method.
			message_body = string.Format(CONFIRMATION_BODY_UNTRADABLE_FORMAT, m_collection.DisplayName, m_collection.get_associated_bonus().get_custom_description()[m_collection.current_trade_in_level()]);
		}

		// The final argument tells the popup whether the trade can proceed, which matches whether
		// the okay handler was attached.
		Singleton<ConfirmationPopup>.Instance.show_confirmation(CONFIRMATION_HEADER, message_body, can_trade_in);
	}

	private void on_cancel_button_pressed_listener()
	{
		ConfirmationPopup.on_okay_button_pressed_event -= on_okay_button_pressed_listener;
		ConfirmationPopup.on_cancel_button_pressed_event -= on_cancel_button_pressed_listener;
	}

	private void on_okay_button_pressed_listener()
	{
		ConfirmationPopup.on_okay_button_pressed_event -= on_okay_button_pressed_listener;
		ConfirmationPopup.on_cancel_button_pressed_event -= on_cancel_button_pressed_listener;

		// The widget's own state is not updated here; the tier-traded and trade-in-level events
		// that follow the trade trigger refresh.
		m_collection.trade_in_tier();
	}

	/// <summary>
	/// The handlers below ignore their arguments and redraw everything from the bound collection.
	/// </summary>
	private void on_level_changed_listener(int new_level, int xp_earned_over_last_level)
	{
		refresh();
	}

	private void on_tier_traded_in_listener(string prizeline_name, int new_tier, int num_times_traded_in)
	{
		refresh();
	}

	private void on_trade_in_level_changed_listener(int current_trade_level)
	{
		refresh();
	}

	private void on_prize_collected_listener(Prize prize, int amount)
	{
		refresh();
	}

}
