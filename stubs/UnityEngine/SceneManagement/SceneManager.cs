// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): loads the scenes the host registered by name at the end of the frame, destroying the objects of the current scene that DontDestroyOnLoad did not keep, and raises the scene events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private sealed class PendingLoad
		{
			internal string m_name;
			internal AsyncOperation m_operation;
			internal int m_frame;
		}

		private static readonly List<string> s_scene_names = new List<string>();
		private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		private static List<PendingLoad> s_pending = new List<PendingLoad>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static void reset()
		{
			s_scene_names.Clear();
			s_builders.Clear();
			s_pending = new List<PendingLoad>();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}

		internal static void register(string name, Action build)
		{
			if (!s_builders.ContainsKey(name))
			{
				s_scene_names.Add(name);
			}
			s_builders[name] = build;
		}

		public static int sceneCount
		{
			get { return PlayerLoop.s_scenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(PlayerLoop.s_active_scene);
		}

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= PlayerLoop.s_scenes.Count)
			{
				throw new ArgumentException("Invalid scene index " + index);
			}
			return new Scene(PlayerLoop.s_scenes[index]);
		}

		public static void LoadScene(string scene_name)
		{
			request(scene_name, null);
		}

		public static AsyncOperation LoadSceneAsync(string scene_name)
		{
			AsyncOperation operation = new AsyncOperation();
			return request(scene_name, operation) ? operation : null;
		}

		private static bool request(string scene_name, AsyncOperation operation)
		{
			if (scene_name == null)
			{
				return false;
			}
			if (!s_builders.ContainsKey(scene_name))
			{
				Debug.LogError("Scene '" + scene_name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return false;
			}
			PendingLoad pending = new PendingLoad();
			pending.m_name = scene_name;
			pending.m_operation = operation;
			pending.m_frame = Time.s_frame_count;
			s_pending.Add(pending);
			return true;
		}

		// at the end of a frame: a LoadScene happens now; a LoadSceneAsync on a following frame, once its activation is allowed
		internal static void run_pending_loads()
		{
			while (s_pending.Count > 0)
			{
				PendingLoad pending = s_pending[0];
				if (pending.m_operation != null)
				{
					if (pending.m_frame >= Time.s_frame_count && PlayerLoop.s_in_frame)
					{
						// Progress is fixed at 0.5 until the frame after the request, then at 0.9
						// while activation is held back. Unity instead reports real loading
						// progress up to 0.9.
						pending.m_operation.m_progress = 0.5f;
						return;
					}
					if (!pending.m_operation.allowSceneActivation)
					{
						pending.m_operation.m_progress = 0.9f;
						return;
					}
				}
				s_pending.RemoveAt(0);
				load(pending.m_name);
				if (pending.m_operation != null)
				{
					pending.m_operation.complete();
				}
			}
		}

		private static void load(string scene_name)
		{
			SceneData old_active = PlayerLoop.s_active_scene;
			foreach (SceneData scene in PlayerLoop.s_scenes.ToArray())
			{
				foreach (GameObject root in scene.m_roots.ToArray())
				{
					PlayerLoop.destroy_now(root);
				}
				PlayerLoop.s_scenes.Remove(scene);
				if (scene.m_build_index >= 0)
				{
					raise_unloaded(new Scene(scene));
				}
			}
			SceneData loaded = PlayerLoop.new_scene(scene_name, s_scene_names.IndexOf(scene_name));
			PlayerLoop.s_scenes.Add(loaded);
			PlayerLoop.s_active_scene = loaded;
			PlayerLoop.s_building_scene = true;
			try
			{
				s_builders[scene_name]();
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
			PlayerLoop.s_building_scene = false;
			foreach (GameObject root in loaded.m_roots.ToArray())
			{
				PlayerLoop.refresh_hierarchy(root);
			}
			UnityAction<Scene, Scene> changed = activeSceneChanged;
			if (changed != null)
			{
				try
				{
					changed(new Scene(old_active), new Scene(loaded));
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
			UnityAction<Scene, LoadSceneMode> loaded_handlers = sceneLoaded;
			if (loaded_handlers != null)
			{
				try
				{
					loaded_handlers(new Scene(loaded), LoadSceneMode.Single);
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		private static void raise_unloaded(Scene scene)
		{
			UnityAction<Scene> handlers = sceneUnloaded;
			if (handlers == null)
			{
				return;
			}
			try
			{
				handlers(scene);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
	}
}
