/*
 * Completes when the GameUIManager reports the configured panel change. start registers a handler
 * keyed by m_panel_changed and pause removes it with the same key. Without a manager instance
 * nothing is registered and progress stays unchanged.
 */
using UnityEngine;

public class OpenGUIItemMission : Mission
{
	[SerializeField] private GameUIManager.PanelChange m_panel_changed;

	public override void init (int mission_id)
	{
		base.init (mission_id);
	}

	// Called when mission begins
	public override void start (bool restart)
	{
		base.start (restart);
		
		GameUIManager game_ui_manager = GameUIManager.get_instance ();
		if (game_ui_manager) {
			game_ui_manager.register_panel_change_delegate (panel_change_handler, m_panel_changed);
		}
	}
	
	// Pauses mission
	public override void pause ()
	{
		base.pause ();
		
		GameUIManager game_ui_manager = GameUIManager.get_instance ();
		if (game_ui_manager) {
			game_ui_manager.unregister_panel_change_delegate (panel_change_handler, m_panel_changed);
		}
	}

	// Get name of mission for menu display
	public override string get_descriptive_name ()
	{
		return "OpenGUIItem";
	}
	
	/// <summary>
	/// Any callback sets full progress at once.
	/// </summary>
	void panel_change_handler() {
		set_progress (1.0f);
	}
}
