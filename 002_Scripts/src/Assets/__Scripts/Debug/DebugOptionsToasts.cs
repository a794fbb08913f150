/*
 * Adds a "[UI]" debug page that leads to a toast inspector and to bonus-timer buttons. The toast
 * page reads the ToastManager singleton and lists its settings and toasts. Each toast entry opens
 * a detail page for that toast, with the manager and the toast captured in its delegate. The
 * toast, detail and bonus pages all pass 1f as auto_refresh_interval, and the bonus page calls the
 * BonusManager's debug activators.
 */
using System.Collections.Generic;

[DebugMenuMainFunctionClass]
public static class DebugOptionsToasts
{
	//---------------------------------------------------------------------------------------------------
	[DebugMenuMainFunction("[UI]", 1)]
	private static void debug_menu_items()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_items);
		function.insert("[Toasts]", debug_menu_toasts);
		
		function.insert("[Bonus Timers]", debug_menu_bonus_timers);

		DebugMenuDisplay.Instance.open_sub_menu(function);

	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_toasts()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_toasts, auto_refresh_interval: 1f);

		ToastManager toast_manager = ToastManager.get_instance();
		// toasts is null when there is no manager. The || test below then stops at its first
		// operand.
		List<Toast> toasts = toast_manager != null ? toast_manager.get_toasts() : null;

		if (toast_manager == null || toasts.is_null_or_empty<Toast>())
		{
			function.insert("No Toasts Available");
			DebugMenuDisplay.Instance.open_sub_menu(function);
			return;
		}

		function.insert("Refresh Time: " + toast_manager.RefreshFrequency);
		function.insert("Current Refresh: " + toast_manager.CurrentRefreshTime);
		// Shows "NONE" when no toast is current.
		function.insert("Current Toast: " + (toast_manager.CurrentToast == null ? "NONE" : toast_manager.CurrentToast.Identifier.ToString()));
		
		function.insert("TOASTS-- ");

		foreach (Toast toast in toasts)
		{
			// The foreach variable is fresh on each pass, so each delegate opens its own toast.
			function.insert("[" + toast.Identifier + "]", delegate { debug_menu_toast(toast_manager, toast); });
		}
		
		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_toast(ToastManager toast_manager, Toast toast)
	{
		DebugMenuFunction function = new DebugMenuFunction(delegate { debug_menu_toast(toast_manager, toast); }, auto_refresh_interval: 1f);

		function.insert("Show", delegate { });
		
		// The Hide entry is added only for the toast the manager currently holds.
		if (toast_manager.CurrentToast == toast )
		{
			function.insert("Hide", delegate { });
		}
		
		// The as-cast gives null for toasts that are not ToastVideoItem, so the video-only entries
		// here and below are left out for them.
		ToastVideoItem video_toast = toast as ToastVideoItem;
		
		if (video_toast != null)
		{
			function.insert("Reset Video Limit", delegate { });
			function.insert("Cycle Reward", delegate { });
		}
		
		function.insert("INFO --");
		function.insert("Identifier: " + toast.Identifier);
		function.insert("CanShow: " + toast.can_show());

		if (video_toast != null)
		{
			// The limit comes from the shared A/B variable and is not stored on the toast.
			function.insert("WatchedLimit: " + ABVariables.VIDEO_TOAST_VIDEO_LIMIT.Value);
			function.insert("VideosWatched: " + video_toast.VideosWatched);
			function.insert("VideoWatchResetDate: " + video_toast.VideoWatchResetDate);
			function.insert("CurrentRewardType: " + video_toast.CurrentRewardType);
		}

		function.insert("DisplayTime: " + toast.Duration);

		// The weight is looked up in ABVariables.TOAST_WEIGHTS by the string form of the toast's
		// Identifier.
		function.insert("Weight: " + ABVariables.TOAST_WEIGHTS[toast.Identifier.ToString()].Value.ToString());
		 		
		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_bonus_timers()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_bonus_timers, auto_refresh_interval: 1f);

		// Read once, when the page is built; every button below calls this same instance.
		BonusManager bonus_manager = BonusManager.get_instance();
		
		function.insert("BONUS TIMERS--");

		function.insert("[x2 Coins/XP]", delegate { bonus_manager.debug_activate_x2_coins_xp_bonus(); });
		function.insert("[x5 Coins/XP]", delegate { bonus_manager.debug_activate_x5_coins_xp_bonus(); });
		function.insert("[x2 Energy]", delegate { bonus_manager.debug_activate_x2_energy_bonus(); });
		function.insert("[Gem Boost]", delegate { bonus_manager.debug_activate_gem_boost_bonus(); });
		function.insert("[Fast Claw]", delegate { bonus_manager.debug_activate_fast_claw_bonus(); });


		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
}
