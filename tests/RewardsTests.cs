using System;
using System.IO;
using Xunit;

namespace Tests
{
	public class RewardsTests
	{
		/// <summary>
		/// A second start, into the main menu, with these A/B overrides and saved values; with fill, the ad stand-in
		/// fills the placements that the start requests, each shown one earning that much currency.
		/// </summary>
		static Game restarted(Game game, string overrides, Action<dynamic> before_start = null, int fill = 0)
		{
			game.run("wait 1");
			game.restart(before =>
			{
				if (overrides != null)
				{
					File.WriteAllText(Path.Combine(before.DataPath, "ab_variable_overrides.json"), overrides);
				}
				if (before_start != null)
				{
					before_start(before);
				}
				before.type("UnityEngine.PlayerPrefs").Save();
			});
			if (fill > 0)
			{
				game.type("TapjoyUnity.TJPlacement").fill_next_requests(true, fill);
			}
			return game;
		}

		static Game arcade(string overrides, Action<dynamic> before_start = null, int fill = 0)
		{
			Game game = restarted(new Game(), overrides, before_start, fill);
			game.run("wait 1", "tap LoadArcade", "wait 2");
			return game;
		}

		static int saved(Game game, string key)
		{
			return (int)game.type("SaveSystem").get_int(key, -1);
		}

		[Fact]
		public void a_filled_offerwall_from_the_free_grabs_button_grants_its_grabs_and_saves_them()
		{
			using (Game game = new Game())
			{
				game.type("TapjoyUnity.TJPlacement").fill_next_requests(true, 7);
				string output = game.run("wait 2", "tap FreeGrabsButton", "wait 2", "screen");

				Assert.Contains("AdSystem: reward of 7 from Tapjoy for 'offer_wall'", output);
				Assert.Contains("TotalGrabs=7", output);
				Assert.Contains("Grabs: \"GRABS 27\"", output);
				Assert.DoesNotContain("FREE GRABS!", output);
				Assert.Equal(27, saved(game, "scene0::m_current_consumable_count"));
			}
		}

		[Fact]
		public void the_video_variant_grants_its_set_amount_the_coins_offerwall_pays_only_other_networks_and_no_fill_grants_nothing()
		{
			using (Game game = arcade("{\"FreeGrabs.HUDButton.RewardedVideoEnabled\": true}", null, 40))
			{
				Assert.Contains("reward of 40 from Tapjoy for 'free_grabs'", game.run("tap FreeGrabsButton", "wait 2"));
				Assert.Equal(26, saved(game, "scene0::m_current_consumable_count"));

				string output = game.run("tap FreeCoinsButton", "wait 2", "screen");
				Assert.Contains("reward of 40 from Tapjoy for 'menu_coins_offer_wall'", output);
				Assert.Contains("Coins: \"COINS 30\"", output);
				Assert.Contains("Grabs: \"GRABS 26\"", output);
			}
			using (Game game = new Game())
			{
				string output = game.run("wait 2", "tap FreeGrabsButton", "wait 2", "screen");
				Assert.Contains("Incentivized 'offer_wall' failed (FailedToLoad)", output);
				Assert.Contains("Grabs: \"GRABS 20\"", output);
			}
		}

		[Fact]
		public void a_filled_video_doubles_the_grabs_regenerated_offline()
		{
			using (Game game = restarted(new Game(), null, before =>
			{
				dynamic an_hour_ago = before.type("TimeHelper").get_time_struct(DateTime.Now.AddHours(-1));
				before.type("UnityEngine.PlayerPrefs").SetInt("scene0::last_logoff_top", (int)an_hour_ago.top_half);
				before.type("UnityEngine.PlayerPrefs").SetInt("scene0::last_logoff_bot", (int)an_hour_ago.bottom_half);
				before.type("SaveSystem").set_int("scene0::m_current_consumable_count", 5);
			}, 3))
			{
				game.run("wait 1");
				Assert.Equal(9, saved(game, "scene0::m_current_consumable_count"));
				Assert.Contains("reward of 3 from Tapjoy for 'welcome_back'", game.run("tap DoubleArcade", "wait 2"));
				Assert.Equal(13, saved(game, "scene0::m_current_consumable_count"));
			}
		}

		static Action<dynamic> last_midnight(double hours_ago, int days_in_a_row)
		{
			return before =>
			{
				dynamic prefs = before.type("UnityEngine.PlayerPrefs");
				dynamic midnight = before.type("TimeHelper").get_time_struct(DateTime.Now.AddHours(-hours_ago));
				prefs.SetInt("midnight_top", (int)midnight.top_half);
				prefs.SetInt("midnight_bot", (int)midnight.bottom_half);
				prefs.SetInt("days_in_a_row", days_in_a_row);
				prefs.Save();
			};
		}

		[Fact]
		public void a_new_day_gives_the_streaks_daily_bonus_with_its_popup()
		{
			using (Game game = restarted(new Game(), null, last_midnight(1, 0)))
			{
				string screen = game.run("wait 1", "screen");
				Assert.Contains("DailyBonusAmount: \"DAILY BONUS: 25\"", screen);
				Assert.Equal(55, saved(game, "Player::bonus_currency"));
				Assert.Equal(1, (int)game.type("UnityEngine.PlayerPrefs").GetInt("days_in_a_row"));
				Assert.DoesNotContain("DAILY BONUS", game.run("tap DismissDailyBonus", "wait 1", "screen"));
			}
		}

		[Fact]
		public void the_streak_goes_on_to_the_repeating_bonuses_and_a_missed_day_resets_it()
		{
			using (Game game = restarted(new Game(), null, last_midnight(1, 2)))
			{
				Assert.Contains("DAILY BONUS: 50", game.run("wait 1", "screen"));
				Assert.Equal(50, saved(game, "scene0::bonus_xp"));

				game.restart(last_midnight(48, 3));
				Assert.DoesNotContain("DAILY BONUS", game.run("wait 1", "screen"));
				Assert.Equal(0, (int)game.type("UnityEngine.PlayerPrefs").GetInt("days_in_a_row"));
			}
		}

		const string VIDEO_TOAST = "{\"Toast.VideoItemToast.UnlockLevel\": 1, \"Toast.VideoItemToast.Coins.Weight\": 1";

		[Fact]
		public void a_video_toast_clicked_with_a_fill_grants_its_reward_and_counts_the_video()
		{
			using (Game game = arcade(VIDEO_TOAST + "}", null, 4))
			{
				Assert.Contains("VideoItemText: \"WATCH A VIDEO FOR FREE Coins\"", game.run("wait 2", "screen"));
				string output = game.run("tap ToastVideoItem", "wait 2", "screen");

				Assert.Contains("reward of 4 from Tapjoy for 'video_item_toast'", output);
				Assert.Contains("ToastVideoItem (disabled)", output);
				Assert.Contains("Coins: \"COINS 55\"", output);
				Assert.Equal(1, saved(game, "Toast::VideoItem::m_videos_watched"));
			}
		}

		static Action<dynamic> videos_watched(int count, DateTime reset)
		{
			return before =>
			{
				before.type("SaveSystem").set_int("Toast::VideoItem::m_videos_watched", count);
				before.type("SaveSystem").set_string("Toast::VideoItem::next_reset", reset.ToString("yy-MM-dd-HH"));
				before.type("UnityEngine.PlayerPrefs").Save();
			};
		}

		[Fact]
		public void the_video_toast_waits_at_its_limit_until_its_reset_time_and_hides_after_its_duration()
		{
			using (Game game = arcade(VIDEO_TOAST + ", \"Toast.VideoItemToast.VideoLimit\": 1}", videos_watched(1, DateTime.Today.AddDays(1))))
			{
				Assert.Contains("ToastVideoItem (disabled)", game.run("wait 3", "screen"));

				game.restart(videos_watched(1, DateTime.Today.AddDays(-1)));
				game.run("wait 1", "tap LoadArcade", "wait 2");
				Assert.DoesNotContain("ToastVideoItem (disabled)", game.run("wait 3", "screen"));
				Assert.Equal(0, saved(game, "Toast::VideoItem::m_videos_watched"));
				Assert.Contains("ToastVideoItem (disabled)", game.run("wait 15", "screen"));
			}
		}

		[Fact]
		public void the_rate_us_toast_opens_its_dialog_and_once_rated_never_shows_again()
		{
			Action<dynamic> level_10 = before => before.type("SaveSystem").set_int("scene0::m_current_level", 10);
			using (Game game = arcade("{\"Toast.Weight.VideoItem\": 0}", level_10))
			{
				Assert.Contains("RateUsText: \"ENJOYING PRIZE CLAW? RATE US!\"", game.run("wait 2", "screen"));
				Assert.Contains("OpenURL: ", game.run("tap ToastRateUs", "gui OK!", "wait 1"));

				game.restart();
				game.run("wait 1", "tap LoadArcade", "wait 2");
				Assert.Contains("ToastRateUs (disabled)", game.run("wait 3", "screen"));
			}
		}

		[Fact]
		public void a_grabbed_prize_shows_its_fly_off_message_which_then_goes()
		{
			using (Game game = new Game())
			{
				string screen = game.run("wait 2", "tap Grab", "wait 7", "screen");
				Assert.Contains("Text: \"PRIZE COLLECTED!\"", screen);
				Assert.DoesNotContain("Message", game.run("wait 2", "screen").Replace("MessageManager", ""));
			}
		}

		[Fact]
		public void notifications_are_scheduled_on_pause_and_cancelled_on_resume()
		{
			using (Game game = restarted(new Game(), null))
			{
				string output = game.run("wait 1", "pause");
				Assert.Contains("[LocalNotifications] scheduled #1 at " + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"), output);
				Assert.DoesNotContain("scheduled #2", output);
				Assert.Contains("cancelled 1 scheduled notification(s)", game.run("resume"));
			}
		}

		[Fact]
		public void a_machine_not_full_gets_its_full_reminder_not_the_days_and_none_when_turned_off()
		{
			using (Game game = restarted(new Game(), null, before => before.type("SaveSystem").set_int("scene0::m_current_consumable_count", 15)))
			{
				string output = game.run("wait 1", "pause");
				Assert.Contains("Your Arcade grabs are full", output);
				Assert.DoesNotContain("Space", output);
				Assert.Contains("cancelled 1 ", game.run("resume"));
			}
			using (Game game = restarted(new Game(), null, before => before.type("UnityEngine.PlayerPrefs").SetInt("NotificationsManager::notifications_enabled", 0)))
			{
				Assert.DoesNotContain("scheduled", game.run("wait 1", "pause"));
			}
		}

		static string out_of_grabs(Game game)
		{
			return game.run("tap Grab", "wait 8", "screen");
		}

		[Fact]
		public void out_of_grabs_asks_for_an_interstitial_from_its_minimum_level_then_opens_the_screen()
		{
			Action<dynamic> one_grab = before => before.type("SaveSystem").set_int("scene0::m_current_consumable_count", 1);
			using (Game game = arcade(null, one_grab))
			{
				string output = out_of_grabs(game);
				Assert.DoesNotContain("Interstitial", output);
				Assert.Equal("BLOCKED - Min Level Req", (string)game.type("AdSystemForPrizeClaw").LastInterstitialStatus);
				Assert.Contains("FreeGrabsAlert: \"FREE GRABS!\"", output);
				Assert.Contains("OUT OF GRABS!", output);
			}
			using (Game game = arcade(null, before => { one_grab(before); before.type("SaveSystem").set_int("scene0::m_current_level", 3); }))
			{
				string output = out_of_grabs(game);
				Assert.Contains("AdSystem: Interstitial 'out_of_grabs' failed (NoProvider)", output);
				Assert.Contains("OUT OF GRABS!", output);
			}
		}

		[Fact]
		public void the_placements_that_the_ab_variables_turn_on_are_asked_for_at_launch_when_idle_and_back_from_a_machine()
		{
			using (Game game = restarted(new Game(), "{\"Interstitials_GameLaunch_Enabled\": true, \"Interstitials_SwitchMachine_Enabled\": true, "
				+ "\"Interstitials_Idle_Enabled\": true, \"Interstitials_Idle_IdleTime\": 5}", before => before.type("SaveSystem").set_int("scene0::m_current_level", 3)))
			{
				Assert.Contains("Interstitial 'game_launch' failed (NoProvider)", game.run("wait 3"));
				Assert.Contains("Interstitial 'idle' failed (NoProvider)", game.run("tap LoadArcade", "wait 7"));
				Assert.Contains("Interstitial 'switch_machine' failed (NoProvider)", game.run("tap ChangeMachine", "tap ConfirmChangeMachine", "wait 2"));
			}
		}

		[Fact]
		public void after_no_ads_is_paid_no_interstitial_is_asked_for()
		{
			using (Game game = restarted(new Game(), null, before => before.type("SaveSystem").set_int("scene0::m_current_level", 3)))
			{
				game.run("wait 1");
				game.type("Store").pay_next_purchase();
				dynamic iap = game.find_type("Singleton`1").MakeGenericType(game.find_type("IAPManager")).GetProperty("Instance").GetValue(null);
				iap.get_offer_by_name("remove_ads").purchase(null, null);
				game.type("SaveSystem").set_int("scene0::m_current_consumable_count", 1);

				string output = game.run("tap LoadArcade", "wait 2") + out_of_grabs(game);
				Assert.Contains(".NoAds", output);
				Assert.DoesNotContain("Interstitial", output);
				Assert.Contains("OUT OF GRABS!", output);
			}
		}
	}
}
