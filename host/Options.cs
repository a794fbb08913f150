// Options, help and the debug tools of the machine scenes: the options screen and the help carousel that
// GameUIManager loads, the help tip HelpTipManager shows, SoundManager's audio sources, the FPS display and the
// cheats; and the case studies that Boot holds.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void register_options()
		{
			resource("options_menu", "Popups/Options", build_options_screen);
			resource("help_screen", "Popups/Help", build_help_screen);
			resource("help_tip", "Popups/HelpTip", () =>
			{
				GameObject tip = new GameObject("HelpTip");
				add<HelpTipItem>(tip);
				bound_label(tip, "TipText", "Tips.tip_text", null);
				button(tip, "DismissTip", "Tips.dismiss_help_tip", 0);
				return tip;
			});
		}

		/// <summary>
		/// The machine's options and help loaders, the FPS display and the cheat starter with its cheat menu prefab.
		/// </summary>
		static void build_options(GameObject ui, GameObject prefabs)
		{
			GameObject loaders = child(ui, "OptionsLoaders");
			add<ResourceLoader>(child(loaders, "OptionsLoader"), "m_resource_id", new ResourceID("options_menu"), "m_is_screen", true);
			add<ResourceLoader>(child(loaders, "HelpLoader"), "m_resource_id", new ResourceID("help_screen"), "m_is_screen", true);
			button(ui, "Options", "GameUIManager.open_options_screen", 0);
			button(ui, "Help", "GameUIManager.open_help_screen", 0);

			GameObject fps = child(ui, "FPSDisplay");
			add<TextMesh>(fps);
			add<MeshRenderer>(fps);
			add<FPSDisplay>(fps);

			// the cheat button: a small image in the lower left corner of the screen
			GameObject cheat_menu = child(prefabs, "CheatMenu");
			add<CheatMenu>(cheat_menu);
			GUITexture cheat_texture = add<GUITexture>(cheat_menu);
			cheat_texture.texture = new Texture2D(64, 64);
			add<CheatButton>(cheat_menu, "m_cheats_enabled", true, "m_cheat_texture", cheat_texture);
			add<CheatStarter>(root("CheatStarter"), "m_cheat_menu", cheat_menu);
		}

		/// <summary>
		/// SoundManager's sources for sounds, looping sounds and music, and a sound for the claw's drop and a collected coin.
		/// </summary>
		static void build_sound_manager()
		{
			GameObject sounds = root("SoundManager");
			sound_item(sounds, "ClawDrop", SoundItem.SoundEnum.SOUND_CLAW_DROP);
			sound_item(sounds, "CoinCollected", SoundItem.SoundEnum.SOUND_COIN_COLLECTED);
			AudioSource looping = add<AudioSource>(child(sounds, "LoopingSounds"));
			looping.loop = true;
			AudioSource music = add<AudioSource>(child(sounds, "Music"));
			music.clip = new AudioClip();
			music.loop = true;
			add<SoundManager>(sounds, "m_audio_source", add<AudioSource>(child(sounds, "Sounds")), "m_looping_audio_source", looping, "m_music_source", music);
		}

		static void sound_item(GameObject parent, string name, SoundItem.SoundEnum play_event)
		{
			add<SoundItem>(child(parent, name), "m_sound_file", new AudioClip(), "m_sound_play_event", play_event);
		}

		static GameObject build_options_screen()
		{
			GameObject screen = new GameObject("Options");
			add<OptionsScreen>(screen);
			label(screen, "OptionsTitle", "OPTIONS");
			toggle(screen, "ToggleSound", "OptionsScreen.toggle_sound", "Options.sound_enabled", "Sound", "SOUND");
			toggle(screen, "ToggleNotifications", "OptionsScreen.toggle_notifications", "Options.notifications_enabled", "Notifications", "NOTIFICATIONS");
			bound_label(screen, "Version", "Options.version", null);
			link(screen, "PrivacyPolicy", 1);
			link(screen, "TermsOfService", 2);
			button(screen, "DismissOptions", "OptionsScreen.dismiss", 0);
			return screen;
		}

		/// <summary>
		/// A button with a label for each state of a named bool, shown while the bool has that state.
		/// </summary>
		static void toggle(GameObject parent, string name, string callback, string named_value, string state_name, string text)
		{
			GameObject toggle_object = button(parent, name, callback, 0);
			add<ValueVisibilityBinding>(label(toggle_object, state_name + "On", text + " ON").gameObject, "m_named_value", named_value);
			add<ValueVisibilityBinding>(label(toggle_object, state_name + "Off", text + " OFF").gameObject, "m_named_value", named_value, "m_invert", true);
		}

		// url_type: OnClickOpenURL.URLType (1 privacy policy, 2 terms of service)
		static void link(GameObject parent, string name, int url_type)
		{
			GameObject link_object = child(parent, name);
			add<BoxCollider>(link_object);
			add<UIButton>(link_object);
			Type type = typeof(OnClickOpenURL).GetNestedType("URLType", System.Reflection.BindingFlags.NonPublic);
			add<OnClickOpenURL>(link_object, "m_url_type", Enum.ToObject(type, url_type));
		}

		/// <summary>
		/// The help carousel: its items, the page shown, the arrows that change it and a slide whose end shows the new page.
		/// </summary>
		static GameObject build_help_screen()
		{
			GameObject screen = new GameObject("Help");
			HelpScreen help = add<HelpScreen>(screen, "m_help_items", new HelpScreen.HelpItem[]
			{
				new HelpScreen.HelpItem { Description = "Drag across the screen to move the claw over a prize." },
				new HelpScreen.HelpItem { Description = "Tap the Grab button to drop the claw and grab the prize." },
				new HelpScreen.HelpItem { Description = "Prizes dropped in the chute go into their prize lines." },
			});
			label(screen, "HelpTitle", "HELP");
			bound_label(screen, "HelpPage", "HelpScreen.current_help_item", "TIP ");
			bound_label(screen, "HelpPages", "HelpScreen.num_help_items", "OF ");
			GameObject description = bound_label(screen, "HelpDescription", "HelpScreen.current_help_item_description", null).gameObject;
			add<ValueVisibilityBinding>(description, "m_named_value", "HelpScreen.current_help_item_description_visible");

			TweenAlpha slide = add<TweenAlpha>(child(screen, "HelpSlide"), "from", 0f, "to", 1f, "duration", 0.3f);
			slide.enabled = false;
			slide.onFinished.Add(new EventDelegate(help, "on_tween_finished"));
			add<OnClickPlayTweens>(button(screen, "PrevTip", "HelpScreen.change_tip", -1), "m_tweens", new UITweener[] { slide }, "m_restart_on_play", true);
			GameObject next = button(screen, "NextTip", "HelpScreen.change_tip", 1);
			add<OnClickPlayTweens>(next, "m_tweens", new UITweener[] { slide }, "m_restart_on_play", true);
			add<ValueVisibilityBinding>(next, "m_named_value", "HelpScreen.next_arrow_visible");
			button(screen, "DismissHelp", "HelpScreen.dismiss", 0);
			return screen;
		}

		/// <summary>
		/// Boot's case study manager, kept across scenes: the first-session case study with its two cases, half the
		/// players each.
		/// </summary>
		static void build_case_studies()
		{
			GameObject manager = root("CaseStudyManager");
			GameObject first_session = child(manager, "FirstSession");
			add<Case>(child(first_session, "Control"), "m_playerpref_id", 0, "m_proc_chance", 50, "m_parameter_name", "control", "m_metrics_value", "Control");
			add<Case>(child(first_session, "Variant"), "m_playerpref_id", 1, "m_proc_chance", 50, "m_parameter_name", "variant", "m_metrics_value", "Variant");
			add<CaseStudyPrizeClawFirstSession>(first_session,
				"m_case_study_name", "FirstSession", "m_metrics_key", "FirstSessionCase", "m_player_pref_key", "CaseStudy::FirstSession");
			add<CaseStudyManagerPrizeClaw>(manager);
		}
	}
}
