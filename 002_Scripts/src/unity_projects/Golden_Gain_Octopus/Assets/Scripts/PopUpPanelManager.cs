/*
 * Pop-up panel manager that tells GameUIManager which sub-panel is showing and whether the main
 * panel counts as active. Moving forward, back or bringing a panel in marks the main panel
 * inactive; dismissing clears the sub-panel and marks it active again, with OK and cancel variants
 * that play a sound first.
 */
using UnityEngine;
using System.Collections;

public class PopUpPanelManager : UIPanelManager
{
	private GameUIManager m_game_ui_manager;
	
	/// <summary>
	/// The manager reference must be set here before any dismiss handler runs, since
	/// on_panel_dismiss uses it directly.
	/// </summary>
	public void init(GameUIManager gui_mgr)
	{
		if (gui_mgr) m_game_ui_manager = gui_mgr;
		else Debug.LogWarning("initializing popup panel manager with invalid GameUIManager reference");
	}
	
	public void on_panel_dismiss()
	{
		m_game_ui_manager.set_consider_main_panel_active(true);
	}
	
	public void on_panel_dismiss_with_ok()
	{
		SoundManager sm = SoundManager.get_instance();
		if (sm) sm.play_sound(SoundItem.SoundEnum.SOUND_OK, false);
		on_panel_dismiss();
	}
	
	public void on_panel_dismiss_with_cancel()
	{
		SoundManager sm = SoundManager.get_instance();
		if (sm) sm.play_sound(SoundItem.SoundEnum.SOUND_CANCEL, false);
		on_panel_dismiss();
	}
	
	/// <summary>
	/// Polls each frame until no panel is current, so a caller can yield on it to wait for the
	/// pop-up to close.
	/// </summary>
	public IEnumerator wait_until_pop_up_is_dismissed()
	{
		while (CurrentPanel != null) yield return new WaitForEndOfFrame();
	}

	public override bool MoveForward()
	{
		// The base result is returned unchanged; the manager is told the panel now current after
		// the move.
		bool ret = base.MoveForward();
		if (m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(curPanel);
			m_game_ui_manager.set_consider_main_panel_active(false);
		}
		return ret;
	}

	public override bool MoveBack()
	{
		bool ret = base.MoveBack();
		if (m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(curPanel);
			m_game_ui_manager.set_consider_main_panel_active(false);
		}
		return ret;
	}
	
	public override void BringIn(UIPanelBase panel, UIPanelManager.MENU_DIRECTION dir)
	{
		base.BringIn(panel, dir);
		if (m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(panel);
			m_game_ui_manager.set_consider_main_panel_active(false);
		}
	}
	
	public override void Dismiss(UIPanelManager.MENU_DIRECTION dir)
	{
		base.Dismiss(dir);
		if (m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(null);
			on_panel_dismiss();
		}
	}
}
