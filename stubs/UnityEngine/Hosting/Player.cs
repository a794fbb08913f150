// The host's driver of the engine stand-in (not Unity API): it plays the Unity player's part, registering scenes and resources, running frames and feeding input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.Hosting
{
	public static class Player
	{
		public const float FRAME_TIME = Time.FRAME_TIME;

		// forget every object, scene, resource, prefab, coroutine, input and time; set Application.persistentDataPath
		// to the folder (created if missing) and load PlayerPrefs from it. Scenes and resources registered are cleared too.
		public static void reset(string persistent_data_path)
		{
			string folder = Path.GetFullPath(persistent_data_path);
			Directory.CreateDirectory(folder);
			PlayerLoop.reset();
			Coroutines.reset();
			Time.reset();
			Input.reset();
			GUI.reset();
			SceneManager.reset();
			Resources.reset();
			Application.reset(folder);
			PlayerPrefs.load();
		}

		public static void register_scene(string name, Action build)
		{
			SceneManager.register(name, build);
		}

		public static void register_resource(string path, Func<Object> load)
		{
			Resources.register(path, load);
		}

		// SceneManager.LoadScene(first_scene), then one frame
		public static void start(string first_scene)
		{
			SceneManager.LoadScene(first_scene);
			PlayerLoop.end_of_frame();
			step();
		}

		// one frame: input, FixedUpdate (+ physics), coroutines, Update, LateUpdate, OnGUI, end of frame (destroys, scene loads)
		public static void step()
		{
			PlayerLoop.frame();
		}

		// steps until that much (unscaled) time passed or quit was asked
		public static void run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FRAME_TIME);
			for (int index = 0; index < frames && !quit_requested; index++)
			{
				step();
			}
		}

		public static bool quit_requested
		{
			get { return PlayerLoop.s_quit_requested; }
		}

		// OnApplicationPause(paused) and OnApplicationFocus(!paused) to every behaviour on active objects
		public static void pause(bool paused)
		{
			PlayerLoop.send_to_all("OnApplicationPause", paused, true);
			PlayerLoop.send_to_all("OnApplicationFocus", !paused, true);
		}

		public static void quit()
		{
			Application.Quit();
		}

		// the next frame sees one touch in that phase (and the mouse button 0 accordingly, mousePosition there)
		public static void touch(TouchPhase phase, Vector2 position)
		{
			Input.queue_touch(phase, position);
		}

		// down in the next frame, up in the one after
		public static void key(KeyCode key)
		{
			Input.queue_key(key);
		}

		// true if the last OnGUI pass drew a control with that text; then that Button returns true on the next pass
		public static bool click_gui(string text)
		{
			return GUI.click(text);
		}

		// text of every control drawn in the last OnGUI pass, e.g. "Button: Delete data"
		public static IList<string> gui_controls
		{
			get { return GUI.last_controls; }
		}

		// every GameObject active in hierarchy in the loaded scenes (incl. DontDestroyOnLoad), in hierarchy order
		public static IEnumerable<GameObject> active_objects
		{
			get { return PlayerLoop.objects_in_scenes(false); }
		}
	}
}
