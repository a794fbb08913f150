/*
 * On Awake, publishes sound, notification and version values to the named-value registry and
 * registers three callbacks: toggle sound, toggle notifications and close the options panel. The
 * callbacks ignore their index and object arguments.
 */
using UnityEngine;

public class OptionsScreen : MonoBehaviour
{
	private NamedValueBool    m_sound_enabled;
	private NamedValueBool    m_notifications_enabled;
	private NamedValueString  m_version_string;
	private void Awake()
	{
		// Starts as false and is replaced with the SoundManager's state only if a SoundManager
		// exists.
		m_sound_enabled             = NamedValueRegistry.Root.set_bool("Options.sound_enabled", false);

		m_notifications_enabled     = NamedValueRegistry.Root.set_bool("Options.notifications_enabled", NotificationsManager.Instance.NotificationsEnabled);
		
		// Built as "v", the version, ".", then the revision; for example, version "1.2" with
		// revision 5 gives "v1.2.5".
		m_version_string            = NamedValueRegistry.Root.set_string("Options.version", "v" + AppInfo.Instance.Version.ToString() + "." + AppInfo.Instance.Revision.ToString());

		SoundManager sfx = SoundManager.get_instance();
		if(sfx != null)
		{
			m_sound_enabled.set_value(sfx.is_sound_on());
		}
        
		CallbackRegistry.register_callback("OptionsScreen.toggle_sound", on_sound_toggle_pressed);
		CallbackRegistry.register_callback("OptionsScreen.toggle_notifications", on_notifications_toggle_pressed);
		CallbackRegistry.register_callback("OptionsScreen.dismiss", on_dismiss_pressed);
	}

	private void on_sound_toggle_pressed(int index, GameObject game_object)
	{
		SoundManager sfx = SoundManager.get_instance();
		if(sfx == null)
		{
			return;
		}

		sfx.toggle_sound();
		// Reads the state back after toggling, so the named value matches the manager instead of
		// being flipped on its own.
		m_sound_enabled.set_value(sfx.is_sound_on());
	}

	private void on_notifications_toggle_pressed(int index, GameObject game_object)
	{
		// Flips the manager's setting first, then copies the result into the named value.
		NotificationsManager.Instance.NotificationsEnabled = !NotificationsManager.Instance.NotificationsEnabled;
		m_notifications_enabled.set_value(NotificationsManager.Instance.NotificationsEnabled);
	}
	
	private void on_dismiss_pressed(int index, GameObject game_object)
	{
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr)
		{
			gui_mgr.set_options_panel_active(false);
		}
	}
} // class OptionsScreen
