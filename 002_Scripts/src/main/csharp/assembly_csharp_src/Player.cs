/*
 * Keeps the player's level, XP, consumable grabs and bonus currency for the current scene, saves
 * them through SaveSystem and announces changes through C# events. Each property setter also
 * writes its value into a NamedValue entry created in init, so init must run before any property
 * is assigned or load_instance_data is called. gain_xp turns XP into levels using the LevelManager
 * passed to init. The consumable methods clamp the grab count, and when it reaches zero they wait
 * for the claw to finish its cycle before showing an out-of-grabs screen, possibly after an
 * interstitial ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
	// Holds the current player XP values
	
	private LevelManager m_level_manager = null;
	/// <summary>
	/// Scene number used in save keys by most methods; it is set only by load_instance_data and
	/// stays 0 until then.
	/// </summary>
	private int m_current_scene = 0;
	
	[SerializeField] private int m_starting_bonus_currency_amounts = 30;
	
	private int m_current_level = 1;
	private float m_current_xp = 0.0f;
	private int m_current_consumables_count = 40;
	/// <summary>
	/// The upper bound applies only when increment_current_consumable is asked to use it; other
	/// paths can raise the count past it.
	/// </summary>
	private int m_consumable_limit = 0;
	
	private int m_num_consumables_regened_offline = 0;

	// represents bonus_currency for the game board...used in the UI

	private int m_bonus_currency = 30;

	// --- Time Before Interstitials Can Be Shown ---
	private float m_time_before_can_show_interstitials = -1.0f;

	// --- Delegates ---

	// XP
	public delegate void XPChangedDelegate(float xp_gained, float previous_xp_amount, float new_xp_amount_before_leveling_up, float current_xp_amount, float xp_to_next_level, string reward_source);
	/// <summary>
	/// Arguments in order: XP added after any multiplier, XP before the gain, XP right after adding
	/// but before level-ups, XP left after leveling, the last threshold computed, and the source
	/// string.
	/// </summary>
	public event XPChangedDelegate on_xp_gained_event;
	
	// Level
	public delegate void LevelChangedDelegate(int new_level, int xp_earned_over_last_level);
	/// <summary>
	/// Fires once per level inside gain_xp's loop, with the new level and the XP that level cost,
	/// rounded down.
	/// </summary>
	public event LevelChangedDelegate on_level_changed_event;

	public delegate void LevelCallback(int cur_lvl, float exp_gained, float cur_exp, float max_exp);

	// Aggregate Level Gain (in case you gained many levels at once, this fires at the end of leveling up)
	public event System.Action<int> on_level_gained_event;
	/// <summary>
	/// on_level_gained_event gets the final level and this event gets the number of levels gained;
	/// each fires once after all level-ups of one gain_xp call.
	/// </summary>
	public event System.Action<int> on_gained_levels_event;
	
	// Coins
	public event System.Action<int, string> on_currency_earned_event;
	public event System.Action<int, string, string> on_currency_spent_event;
	
	// Grabs
	public event System.Action<int, string> on_grabs_gained_event;
	
	// Generic Currency Callback
	public delegate void CurrencyCallback(int amount_gained);
	/// <summary>
	/// Fires only for gains, and only when the caller of change_current_bonus_currency passes
	/// can_callback; listeners are added and removed through the register and unregister methods.
	/// </summary>
	private event CurrencyCallback m_currency_gained;
	
	// Spending Event
	public event System.Action m_on_currency_spent_event;
	
	// Generic Consumable Event
	public event System.Action on_consumables_changed_event;

	// Level-Up and Currency Spent Popup

	private bool m_waiting_for_popup_or_interstitial = false;
	/// <summary>
	/// Delay in seconds between the claw finishing and the out-of-grabs check.
	/// </summary>
	private const float TIME_AFTER_GRAB_TO_SHOW_POPUP = 2.00f;

	private static Player s_instance = null;

	// --- Properties ---

	// gain_xp Guard
	private static bool s_gained_xp_guard = false;

	public float CurrentXP
	{
		get
		{
			return m_current_xp;
		}
		set
		{
			m_current_xp = value;
			m_current_xp_value.set_value (value);
		}
	}
	
	public int CurrentLevel
	{
		get
		{
			return m_current_level;
		}
		set
		{
			// Besides storing the level, the setter updates the level-up reward name, sprite and
			// colour for the new level, but only once init has supplied a LevelManager.
			m_current_level = value;
			m_current_level_value.set_value(value);

			if (m_level_manager != null) {
				m_current_level_up_reward_name.set_value (m_level_manager.get_bonus_reward_name (m_current_level));
				m_current_level_up_reward_sprite_name.set_value (m_level_manager.get_bonus_sprite_name (m_current_level));
				m_current_level_up_reward_color.set_value (new ComparableColor (m_level_manager.get_bonus_reward_color (m_current_level)));
			}
		}
	}
	
	public int CurrentConsumables
	{
		get
		{
			return m_current_consumables_count;
		}
		set
		{
			m_current_consumables_count = value;
			m_current_consumables_value.set_value(value);
		}
	}

	public int CurrentCurrency
	{
		get
		{
			return m_bonus_currency;
		}
		set
		{
			m_bonus_currency = value;
			m_current_currency_value.set_value(value);
		}
	}

	// Named Values 
	private NamedValueInt m_current_consumables_value = null;
	private NamedValueInt m_current_currency_value = null;
	private NamedValueInt m_current_level_value = null;
	private NamedValueFloat m_current_xp_value = null;
	private NamedValueFloat m_current_xp_to_next_level = null;
	private NamedValueFloat m_current_xp_to_prev_level = null;
	private NamedValueString m_current_level_up_reward_name = null;
	private NamedValueString m_current_level_up_reward_sprite_name = null;
	private NamedValue<ComparableColor> m_current_level_up_reward_color;

	// -----------------------------
	public void Awake()
	{
		// The first Player to wake becomes the shared instance; any later one only logs an error
		// and leaves the instance unchanged.
		if (!s_instance) {
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one Player in scene!");
		}
	}

	public static Player get_instance()
	{
		return s_instance;
	}

	// -----------------------------
	public void init(LevelManager level_manager,
	                 int consumable_limit, int consumable_starting_amount)
	{
		// Registry entries start at zero or empty and are filled by the property setters
		// afterwards; the grab entry is first given the current count and then overwritten with
		// the starting amount.
		m_current_consumables_value = NamedValueRegistry.Root.set_int("Player.current_grabs", CurrentConsumables);
		m_current_currency_value = NamedValueRegistry.Root.set_int("Player.current_coins", 0);
		m_current_level_value = NamedValueRegistry.Root.set_int("Player.current_level", 0);
		m_current_xp_value = NamedValueRegistry.Root.set_float("Player.current_xp", 0.0f);
		m_current_xp_to_next_level = NamedValueRegistry.Root.set_float("Player.xp_to_next_level", 0.0f);
		m_current_xp_to_prev_level = NamedValueRegistry.Root.set_float("Player.xp_to_prev_level", 0.0f);
		m_current_level_up_reward_name = NamedValueRegistry.Root.set_string("Player.current_level_up_reward_name", string.Empty);
		m_current_level_up_reward_sprite_name = NamedValueRegistry.Root.set_string("Player.current_level_up_reward_sprite_name", string.Empty);
		m_current_level_up_reward_color = NamedValueRegistry.Root.set_named_value<ComparableColor> ("Player.current_level_up_reward_color");

		CurrentConsumables = consumable_starting_amount;
		m_consumable_limit = consumable_limit;
		m_level_manager = level_manager;
	}
	
	// -----------------------------
	public bool has_consumables()
	{
		return (CurrentConsumables > 0);
	}
	
	// -----------------------------
	
	public void decrement_current_consumable(int amount)
	{
		// The count is clamped at zero. On reaching zero the player subscribes to both the claw's
		// dropped-item and returned events, so the out-of-grabs flow waits for the claw's current
		// cycle to end; whichever event fires first removes both handlers.
		CurrentConsumables -= amount;
		if (CurrentConsumables < 0)
		{
			CurrentConsumables = 0;
		}
		if (CurrentConsumables == 0)
		{
			PrizeClawManager claw_mgr = PrizeClawManager.get_instance();
			if (claw_mgr)
			{
				claw_mgr.register_claw_event_handler(wait_to_show_out_of_consumables_screen, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
				claw_mgr.register_claw_event_handler(wait_to_show_out_of_consumables_screen, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			}
		}
		// Saved under m_current_scene, which is 0 until load_instance_data sets it.
		SaveSystem.set_int("scene" + m_current_scene + "::m_current_consumable_count", CurrentConsumables);
		
		// Fire loud and proud consumables changed event too
		if (on_consumables_changed_event != null)
		{
			on_consumables_changed_event();
		}
	}
	
	private void wait_to_show_out_of_consumables_screen()
	{
		PrizeClawManager claw_mgr = PrizeClawManager.get_instance();
		if (claw_mgr)
		{
			claw_mgr.unregister_claw_event_handler(wait_to_show_out_of_consumables_screen, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
			claw_mgr.unregister_claw_event_handler(wait_to_show_out_of_consumables_screen, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
		}
		m_waiting_for_popup_or_interstitial = true;
		// Invoke finds the method by its name string, so renaming show_out_of_consumables_screen
		// would stop this delayed call without a compile error. The waiting flag stays set until
		// that method runs.
		Invoke("show_out_of_consumables_screen", TIME_AFTER_GRAB_TO_SHOW_POPUP);
	}

	private void show_out_of_consumables_screen()
	{
		// While an interstitial is on screen, the call waits for it to be dismissed and then tries
		// again, leaving the waiting flag set. If grabs were gained in the meantime, no screen is
		// shown, because it appears only while the count is still zero.
		if (AdSystem.is_interstitial_active() == true) 
		{
			AdSystem.OnInterstitialDismissedEvent += show_out_of_consumables_screen_after_interstitial;
			return;
		}
		m_waiting_for_popup_or_interstitial = false;
		if (CurrentConsumables == 0)
		{
			GameUIManager ui_mgr = GameUIManager.get_instance ();
			if (ui_mgr) 
			{
				// If an interstitial may be shown for this placement, the ad is requested and the
				// screen is shown after a pause; otherwise the screen appears at once. With the
				// field's initial value of -1, the time check always passes.
				if (Time.time > m_time_before_can_show_interstitials &&
					AdSystemForPrizeClaw.can_show_interstitial(AdSystemForPrizeClaw.InterstitialPlacements.OutOfGrabs)) 
				{
					show_out_of_consumables_interstitial ();
					ui_mgr.show_out_of_consumables_screen_after_pause ();
				} else 
				{
					ui_mgr.show_out_of_consumables_screen ();
				}
			}
		}
	}
	
	private void show_out_of_consumables_screen_after_interstitial(string provider, string placement)
	{
		AdSystem.OnInterstitialDismissedEvent -= show_out_of_consumables_screen_after_interstitial;
		show_out_of_consumables_screen();
	}
	
	public bool is_waiting_for_popup_or_interstitial()
	{
		return m_waiting_for_popup_or_interstitial;
	}
	
	private void show_out_of_consumables_interstitial()
	{
		GameBase board = GameBase.get_instance();
		if (board) 
		{
			// The ad is requested only after the board's consumable timer exceeds GameBase's
			// interstitial display time, and only if ads have not been permanently removed.
			if (board.get_consumable_timer () > GameBase.get_play_haven_interstitial_display_time ()) 
			{
				GameUIManager ui_manager = GameUIManager.get_instance();
				if (ui_manager && 
				   (ui_manager.are_ads_permanently_removed () == false) &&
				   Time.time > m_time_before_can_show_interstitials) 
				{
					AdSystemForPrizeClaw.show_interstitial(AdSystemForPrizeClaw.InterstitialPlacements.OutOfGrabs);
				}
			}
		}
	}

	public void increment_current_consumable_from_tapjoy(int amount)
	{
		GameBase board = GameBase.get_instance();
		if (board)
		{
			// If the scene stored under TJLastGameLoaded is the current one, the grabs are added
			// live without the limit. Otherwise they are added straight to that scene's saved
			// count, which load_instance_data reads when that scene is loaded.
			if (SaveSystem.get_int("TJLastGameLoaded", 0) == board.get_scene_number())
			{
				increment_current_consumable(amount, false, "FreeGrabsOfferwall");
			}
			else 
			{
				int num_grabs = SaveSystem.get_int("scene" + SaveSystem.get_int("TJLastGameLoaded", 0) + "::m_current_consumable_count", 0);
				num_grabs += amount;
				SaveSystem.set_int("scene" + SaveSystem.get_int("TJLastGameLoaded", 0) + "::" + "m_current_consumable_count", num_grabs);
			}
		}
	}
	
	public void increment_current_consumable(int amount, bool use_limit, string reward_type)
	{
		// Zero or negative amounts are ignored, so no event fires and nothing is saved.
		if (amount <= 0) 
		{
			return;
		}

		if (use_limit)
		{
			// The limit trims the amount instead of rejecting it. Example: with limit 40, count 38
			// and amount 5, only 2 are added; a count already above the limit adds 0. The
			// regeneration sound plays whenever the limit is used, even when the amount is trimmed
			// to 0.
			if (CurrentConsumables + amount > m_consumable_limit)
			{
				amount = Mathf.Max(0, m_consumable_limit - CurrentConsumables);
			}
			SoundManager sound_manager = SoundManager.get_instance();
			if (sound_manager)
			{
				sound_manager.play_sound(SoundItem.SoundEnum.SOUND_GRAB_REGENERATED, false);
			}
		}
		CurrentConsumables += amount;
		
		if (on_grabs_gained_event != null)
		{
			// Listeners receive the amount after any trimming.
			on_grabs_gained_event(amount, reward_type);
		}

		SaveSystem.set_int("scene" + m_current_scene + "::m_current_consumable_count", CurrentConsumables);
		
		if (on_consumables_changed_event != null)
		{
			on_consumables_changed_event();
		}
	}
	
	public int get_max_consumable_limit()
	{
		return m_consumable_limit;
	}
	
	public void increment_max_consumable_limit(int increment_amount)
	{
		// Saved at once, unlike level and XP, which are saved by gain_xp or save_instance_data.
		m_consumable_limit += increment_amount;
		SaveSystem.set_int("scene" + m_current_scene + "::max_consumables", m_consumable_limit);
	}

	public void save_instance_data(int scene)
	{
		SaveSystem.set_float("scene" + scene + "::m_current_xp", CurrentXP);
		SaveSystem.set_int("scene" + scene + "::m_current_level", CurrentLevel);
		SaveSystem.set_int("scene" + scene + "::m_current_consumable_count", CurrentConsumables);
		SaveSystem.set_int("scene" + scene + "::max_consumables", m_consumable_limit);
		// Currency uses a key with no scene number, so one balance is shared by all scenes.
		SaveSystem.set_int("Player::bonus_currency", CurrentCurrency);
	}

	public void load_instance_data(BonusManager bonus_mgr, GameClawz game_clawz, int scene)
	{
		// The debug label is Bedroom for scene 0 and Space for any other scene.
		DebugMenuDisplay.Instance.add_current_state("Scene", scene == 0 ? "Bedroom" : "Space");


		m_current_scene = scene;
		
		CurrentXP = SaveSystem.get_float("scene" + scene + "::m_current_xp", CurrentXP);
		CurrentLevel = Mathf.Max(SaveSystem.get_int("scene" + scene + "::m_current_level", CurrentLevel), 1); // Never let your level be 0!
		// The thresholds come from m_level_manager, so init must have run first.
		m_current_xp_to_next_level.set_value(m_level_manager.get_xp_to_next(CurrentLevel));
		m_current_xp_to_prev_level.set_value(m_level_manager.get_xp_to_prev(CurrentLevel));

		// The saved limit can raise the limit passed to init but never lower it. Example: an init
		// limit of 40 with a saved 30 keeps 40, and a saved 50 gives 50.
		m_consumable_limit = Mathf.Max(SaveSystem.get_int ("scene" + m_current_scene + "::max_consumables", m_consumable_limit), m_consumable_limit);
		CurrentConsumables = SaveSystem.get_int("scene" + scene + "::m_current_consumable_count", CurrentConsumables);
		
		// A new save starts with m_starting_bonus_currency_amounts, whose field default is 30.
		CurrentCurrency = SaveSystem.get_int("Player::bonus_currency", m_starting_bonus_currency_amounts );
		int bonus_xp = SaveSystem.get_int("scene" + scene + "::" + "bonus_xp", 0);
		if (bonus_xp > 0)
		{
			// Pending bonus XP is granted two seconds later and only then cleared from the save,
			// so leaving before that keeps it for the next load.
			StartCoroutine(gain_bonus_xp_after_time(bonus_xp, 2.0f, scene));
		}
	}
	
	private IEnumerator gain_bonus_xp_after_time(int bonus_xp, float time, int scene)
	{
		yield return new WaitForSeconds(time);
		
		gain_xp(bonus_xp, false);
		// Delete the bonus XP after we've given them the xp
		SaveSystem.set_int("scene" + scene + "::" + "bonus_xp", 0);
	}
	
	public void gain_xp(float gained_xp, bool can_be_double, string reward_source = "GameActivity")
	{
		// The static guard rejects re-entrant calls, for example from a level effect or an
		// on_level_changed_event handler while levels are being applied. The other events fire
		// after the guard is released, so their handlers may call gain_xp again.
		if (s_gained_xp_guard)
		{
			Debug.LogError ("gain_xp called while guard was active!");
			return;
		}
		if (can_be_double) 
		{
			BonusManager bonus_mgr = BonusManager.get_instance();
			if (bonus_mgr) 
			{
				gained_xp *= bonus_mgr.get_money_and_xp_multiplier();
			}
		}
		s_gained_xp_guard = true;

		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly!");
			s_gained_xp_guard = false;
			return;
		}
		
		int max_level = m_level_manager.get_level_cap();
		// At or above the cap, no XP is added and nothing fires or is saved.
		if (CurrentLevel >= max_level)
		{
			s_gained_xp_guard = false;
			return;
		}

		float previous_xp = CurrentXP;
		CurrentXP += gained_xp;

		float before_leveling_up_xp = CurrentXP;

		// xp_to_next is the XP needed to leave the current level, and CurrentXP counts from the
		// start of that level. A threshold of 0 ends the call with the XP already added but no
		// level-up, events or save.
		float xp_to_next = m_level_manager.get_xp_to_next(CurrentLevel);
		if (xp_to_next == 0.0f) 
		{
			s_gained_xp_guard = false;
			return;
		}
		int num_levels_gained = 0;
		// Example: at level 3 with 80 XP, a gain of 50, where level 3 needs 100 and level 4 needs
		// 150. XP becomes 130, the loop raises the level to 4 and leaves 30, then stops because 30
		// is below 150. Reaching the cap breaks out early and keeps any leftover XP.
		while (CurrentXP >= xp_to_next)
		{
			// The effect is applied for the level being left, before the level number changes.
			m_level_manager.activate_level_effect(this, CurrentLevel);
			CurrentLevel++;
			if (on_level_changed_event != null)
			{
				on_level_changed_event(CurrentLevel, Mathf.FloorToInt(xp_to_next));
			}

			CurrentXP -= xp_to_next;
			num_levels_gained++;
			if (CurrentLevel >= max_level) 
			{
				break;
			}

			xp_to_next = m_level_manager.get_xp_to_next(CurrentLevel);
			m_current_xp_to_next_level.set_value(xp_to_next);
			m_current_xp_to_prev_level.set_value(m_level_manager.get_xp_to_prev(CurrentLevel));
		}
		if (num_levels_gained > 0)
		{
			SoundManager sound_manager = SoundManager.get_instance();
			if (sound_manager)
			{
				sound_manager.play_sound(SoundItem.SoundEnum.SOUND_LEVEL_UP, false);
			}

			FXManager fx_mgr = FXManager.get_instance ();
			if (fx_mgr)
			{
				fx_mgr.activate_fx(FXManager.FXTypes.FX_LEVEL_UP, 0, 0, 0);
			}
		}
		s_gained_xp_guard = false;
		if (num_levels_gained > 0) 
		{
			if (on_level_gained_event != null) 
			{
				on_level_gained_event(CurrentLevel);
			}
			if (on_gained_levels_event != null) 
			{
				on_gained_levels_event(num_levels_gained);
			}
		}
		if (on_xp_gained_event != null) 
		{
			on_xp_gained_event (gained_xp, previous_xp, before_leveling_up_xp, CurrentXP, xp_to_next, reward_source);
		}
		
		// Every gain that gets past the early returns saves the whole player state for the current
		// scene.
		save_instance_data(m_current_scene);
	}

	public int get_current_level()
	{
		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly!");
			return 0;
		}
		// The reported level never goes above the cap, even if the stored value does.
		return Mathf.Min(CurrentLevel, m_level_manager.get_level_cap());
	}
	
	public float get_current_xp()
	{
		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly!");
			return 0.0f;
		}
		
		// If we're at the max, just return the xp to the next time
		int max_level = m_level_manager.get_level_cap();
		if (CurrentLevel < max_level)
		{
			return CurrentXP;
		}
		// At the cap, XP is reported as the last level's threshold, so get_xp_ratio returns 1
		// whenever that threshold is positive.
		return m_level_manager.get_xp_to_next(max_level - 1);
	}
	
	public float get_xp_to_next()
	{
		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly!");
			return 0.0f;
		}
		
		int max_level = m_level_manager.get_level_cap();
		if (CurrentLevel < max_level)
		{
			return m_level_manager.get_xp_to_next(CurrentLevel);
		}
		return m_level_manager.get_xp_to_next(max_level - 1);
	}
	
	public float get_xp_ratio()
	{
		float xp_to_next = get_xp_to_next();
		// A threshold below float.Epsilon, including 0, gives a ratio of 0 instead of a division.
		if (xp_to_next < float.Epsilon)
		{
			return 0.0f;
		}
		return (get_current_xp() / xp_to_next);
	}
	
	public static void set_log_off_time(int scene)
	{
		// The time is stored as two ints in PlayerPrefs, not SaveSystem, under keys for each
		// scene.
		TimeHelper.TimeStruct time = TimeHelper.get_current_time_struct();
		PlayerPrefs.SetInt("scene" + scene + "::last_logoff_top", time.top_half);
		PlayerPrefs.SetInt("scene" + scene + "::last_logoff_bot", time.bottom_half);
	}

	public int get_num_consumables_regenerated_offline()
	{
		return m_num_consumables_regened_offline;
	}

	public void register_bonus_currency_gained_callback(CurrencyCallback cb)
	{
		m_currency_gained += cb;
	}
	
	public void unregister_bonus_currency_gained_callback(CurrencyCallback cb)
	{
		m_currency_gained -= cb;
	}
	
	public bool change_current_bonus_currency(int delta, bool can_be_double, bool can_callback, string change_source_type, string item_bought = "")
	{
		// The balance check uses the delta before any multiplier; a change that would go below
		// zero is refused, and nothing fires.
		if (CurrentCurrency + delta < 0)
		{
			return false;
		}
		if (delta > 0)
		{
			// Example: a delta of 10 with a multiplier of 2 adds 20, and both kinds of gain
			// listener receive 20.
			if (can_be_double)
			{
				BonusManager bonus_mgr = BonusManager.get_instance();
				if (bonus_mgr)
				{
					delta *= bonus_mgr.get_money_and_xp_multiplier();
				}
			}
			
			CurrentCurrency += delta;
			
			if (on_currency_earned_event != null) 
			{
				on_currency_earned_event(delta, change_source_type);
			}
			
			if (can_callback && m_currency_gained != null)
			{
				m_currency_gained(delta);
			}
			
		}
		else
		{
			// A delta of 0 also takes this branch and reports a spend of 0; spent listeners
			// receive the amount as a positive number.
			CurrentCurrency += delta;

			if (on_currency_spent_event != null) 
			{
				on_currency_spent_event(-delta, change_source_type, item_bought);
			}
		}
		
		return true;
	}

	// CurrencySpent
	public bool can_spend_bonus_currency_amount(int amount)
	{
		// An amount equal to the whole balance can be spent.
		if (amount > CurrentCurrency)
		{
			return false;
		}
		return true;
	}	
	
	public void actually_spend_amount(int amount, string spend_source_type, string item_bought)
	{
		// The result of the change is not checked, so m_on_currency_spent_event fires even when
		// the balance was too small and nothing was deducted; can_spend_bonus_currency_amount
		// tells beforehand whether the spend will go through.
		change_current_bonus_currency(-amount, false, true, spend_source_type, item_bought);

		if (m_on_currency_spent_event != null) 
		{
			m_on_currency_spent_event ();
		}
	}
}
