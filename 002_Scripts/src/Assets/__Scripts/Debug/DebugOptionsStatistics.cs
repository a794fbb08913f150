/*
 * Adds a "[Statistics]" debug page with FPS and Profiling sub-pages. The FPS page currently shows
 * only a label. The FPS helpers all work on one static FPSDisplay reference and do nothing while
 * it is null or destroyed. When the display is shown they place it by scene: one position and size
 * for the main-screen and loading scenes, another with a tilt for every other scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[DebugMenuMainFunctionClass]
public static class DebugOptionsStatistics
{
	/// <summary>
	/// Used for "Clawz_MainScreen" and "Loading", together with identity rotation and
	/// FPS_CHARACTER_SIZE_MAIN_MENU.
	/// </summary>
	private static readonly Vector3 FPS_POSITION_MAIN_MENU = new Vector3(1.55f, 18.8f, -2f);
	/// <summary>
	/// Used for every other scene, together with FPS_ROTATION_GAME_SCENE and
	/// FPS_CHARACTER_SIZE_GAME_SCENE.
	/// </summary>
	private static readonly Vector3 FPS_POSITION_GAME_SCENE = new Vector3(-0.137f, 0.132f, -8.53f);
	private static readonly Quaternion FPS_ROTATION_GAME_SCENE = new Quaternion(0.2f, 0f, 0f, 1f);

	private const float FPS_CHARACTER_SIZE_MAIN_MENU = 0.5f;
	private const float FPS_CHARACTER_SIZE_GAME_SCENE = 0.023f;

	/// <summary>
	/// Shared by all FPS helpers. Each one tests it with Unity's implicit bool, which is false both
	/// for null and for a destroyed object.
	/// </summary>
	[SerializeField]
	private static FPSDisplay m_fps_display = null;

	//---------------------------------------------------------------------------------------------------
	[DebugMenuMainFunction("[Statistics]", 8)]
	private static void debug_menu_statistics()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_statistics);
		function.insert("[FPS]", debug_menu_fps);
		function.insert("[Profiling]", debug_menu_profiling);

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_fps()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_fps);
		// A label with no action.
		function.insert("TODO: FIX FPS FOR NEW DEBUG MENU");

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void resize_fps_display()
	{
		if (m_fps_display)
		{
			// Any scene whose name is not one of these two gets the game-scene layout.
			if (SceneManager.GetActiveScene().name == "Clawz_MainScreen" || SceneManager.GetActiveScene().name == "Loading")
			{
				m_fps_display.transform.rotation = Quaternion.identity;
				m_fps_display.transform.position = FPS_POSITION_MAIN_MENU;

				// The text mesh is checked on its own, so the transform is still placed when the
				// mesh is missing.
				if (m_fps_display.m_fps_text_mesh)
				{
					m_fps_display.m_fps_text_mesh.characterSize = FPS_CHARACTER_SIZE_MAIN_MENU;
				}
			}
			else
			{
				m_fps_display.transform.rotation = FPS_ROTATION_GAME_SCENE;
				m_fps_display.transform.position = FPS_POSITION_GAME_SCENE;
				if (m_fps_display.m_fps_text_mesh)
				{
					m_fps_display.m_fps_text_mesh.characterSize = FPS_CHARACTER_SIZE_GAME_SCENE;
				}
			}
		}
	}
	//---------------------------------------------------------------------------------------------------
	private static void show_or_hide_fps()
	{
		if (m_fps_display)
		{
			// Toggles from activeInHierarchy. Under an inactive parent this reads false, so the
			// object is set active but still reads inactive afterwards, and the resize below is
			// skipped.
			m_fps_display.gameObject.SetActive(!m_fps_display.gameObject.activeInHierarchy);
			if (m_fps_display.gameObject.gameObject.activeInHierarchy)
			{
				// Runs each time the display is shown, so it uses the layout of the scene that is
				// active then.
				resize_fps_display();
			}
		}
	}
	//---------------------------------------------------------------------------------------------------
	private static void cycle_fps_display()
	{
		if (m_fps_display)
		{
			m_fps_display.cycle_display_mode();
		}
	}
	//---------------------------------------------------------------------------------------------------
	private static void reset_fps()
	{
		if (m_fps_display)
		{
			m_fps_display.reset();
		}
	}

	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_profiling()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_profiling);
		// Each entry calls one of the profiling methods below.
		function.insert("Start/Reset Profiling", start_or_reset_profiling);
		function.insert("Pause/Resume Profiling", pause_or_resume_profiling);
		function.insert("Finish Profiling", finish_profiling);

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void start_or_reset_profiling()
	{
	}
	//---------------------------------------------------------------------------------------------------
	private static void pause_or_resume_profiling()
	{
	}
	//---------------------------------------------------------------------------------------------------
	private static void finish_profiling()
	{
	}
}
