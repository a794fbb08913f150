// Stand-in for Unity's player loop (UnityEngine, internal): keeps the live objects and scenes, runs the script callbacks (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy) and the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// finds a script's callbacks and messages by name, private or public, inherited; cached per type
	internal static class Callbacks
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo find(Type type, string name, int parameter_count)
		{
			var key = (type, name, parameter_count);
			MethodInfo found;
			if (s_cache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type current = type; current != null && current != typeof(Object); current = current.BaseType)
			{
				foreach (MethodInfo method in current.GetMethods(FLAGS))
				{
					if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == parameter_count)
					{
						found = method;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_cache[key] = found;
			return found;
		}

		// a message receiver: with one parameter when a value is sent (else without), falling back to the other form
		internal static MethodInfo find_message(Type type, string name, bool has_value)
		{
			return find(type, name, has_value ? 1 : 0) ?? find(type, name, has_value ? 0 : 1);
		}

		// calls a method on a script; an exception it throws is logged and the caller goes on, as in Unity
		internal static object invoke(object target, MethodInfo method, object[] arguments)
		{
			if (arguments == null && method.GetParameters().Length == 1)
			{
				Type parameter_type = method.GetParameters()[0].ParameterType;
				arguments = new object[] { parameter_type.IsValueType ? Activator.CreateInstance(parameter_type) : null };
			}
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException exception)
			{
				Debug.LogException(exception.InnerException ?? exception);
			}
			catch (ArgumentException exception)
			{
				Debug.LogException(exception);
			}
			return null;
		}

		// runs a lifecycle callback if the script has it; an IEnumerator Start runs as a coroutine
		internal static void call(MonoBehaviour behaviour, string name)
		{
			MethodInfo method = find(behaviour.GetType(), name, 0);
			if (method == null)
			{
				return;
			}
			object result = invoke(behaviour, method, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !behaviour.m_destroyed && behaviour.gameObject.activeInHierarchy)
			{
				Coroutines.start(behaviour, routine, null);
			}
		}

		internal static void call(MonoBehaviour behaviour, string name, object argument)
		{
			MethodInfo method = find(behaviour.GetType(), name, 1);
			if (method != null)
			{
				invoke(behaviour, method, new object[] { argument });
			}
		}
	}

	internal static class PlayerLoop
	{
		private struct PendingDestroy
		{
			internal Object m_target;
			internal double m_time;
		}

		private static HashSet<Object> s_tracked = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		private static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static List<PendingDestroy> s_destroy_queue = new List<PendingDestroy>();
		internal static List<SceneData> s_scenes = new List<SceneData>();
		internal static SceneData s_active_scene;
		internal static SceneData s_dont_destroy_scene;
		private static int s_next_scene_handle = 1;
		// above zero while a resource is being loaded: the objects made then are prefabs, kept outside every scene
		internal static int s_prefab_depth;
		internal static bool s_building_scene;	// a scene's objects wake up once all of them exist, as after Unity's scene load
		internal static bool s_in_frame;
		internal static bool s_quit_requested;
		internal static bool s_has_quit;

		internal static void reset()
		{
			foreach (Object obj in s_tracked)
			{
				obj.m_destroyed = true;
			}
			s_tracked = new HashSet<Object>(ReferenceEqualityComparer.Instance);
			s_behaviours = new List<MonoBehaviour>();
			s_destroy_queue = new List<PendingDestroy>();
			s_scenes = new List<SceneData>();
			s_dont_destroy_scene = null;
			s_prefab_depth = 0;
			s_in_frame = false;
			s_quit_requested = false;
			s_has_quit = false;
			s_active_scene = new_scene("", -1);
			s_scenes.Add(s_active_scene);
		}

		internal static void track(Object obj)
		{
			s_tracked.Add(obj);
		}

		internal static SceneData new_scene(string name, int build_index)
		{
			SceneData scene = new SceneData();
			scene.m_handle = s_next_scene_handle++;
			scene.m_name = name;
			scene.m_build_index = build_index;
			return scene;
		}

		internal static void place_new_root(GameObject game_object)
		{
			if (s_prefab_depth > 0)
			{
				return;
			}
			if (s_active_scene == null)
			{
				s_active_scene = new_scene("", -1);
				s_scenes.Add(s_active_scene);
			}
			game_object.m_scene = s_active_scene;
			s_active_scene.m_roots.Add(game_object);
		}

		// places a finished copy (see ObjectCloner) and lets its scripts wake up
		internal static void place_clone(GameObject clone, Transform parent)
		{
			if ((object)parent != null && !parent.m_destroyed)
			{
				parent.m_children.Add(clone.m_transform);
				clone.m_transform.m_parent = parent;
			}
			else
			{
				place_new_root(clone);
			}
			refresh_hierarchy(clone);
		}

		internal static void reparent(Transform transform, Transform new_parent)
		{
			GameObject game_object = transform.m_game_object;
			SceneData old_scene = game_object.scene_data;
			if ((object)transform.m_parent != null)
			{
				transform.m_parent.m_children.Remove(transform);
			}
			else if (game_object.m_scene != null)
			{
				game_object.m_scene.m_roots.Remove(game_object);
			}
			transform.m_parent = new_parent;
			if ((object)new_parent != null)
			{
				game_object.m_scene = null;
				new_parent.m_children.Add(transform);
			}
			else
			{
				game_object.m_scene = old_scene;
				if (old_scene != null)
				{
					old_scene.m_roots.Add(game_object);
				}
			}
			refresh_hierarchy(game_object);
		}

		internal static void move_to_dont_destroy_on_load(GameObject game_object)
		{
			if (game_object.m_scene == null || game_object.m_scene == s_dont_destroy_scene)
			{
				return;
			}
			if (s_dont_destroy_scene == null)
			{
				s_dont_destroy_scene = new_scene("DontDestroyOnLoad", -1);
			}
			game_object.m_scene.m_roots.Remove(game_object);
			game_object.m_scene = s_dont_destroy_scene;
			s_dont_destroy_scene.m_roots.Add(game_object);
		}

		internal static void on_component_added(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ((object)behaviour != null)
			{
				s_behaviours.Add(behaviour);
				refresh_component(behaviour);
			}
		}

		// runs Awake, OnEnable and OnDisable on the object and every object below it as their state asks
		internal static void refresh_hierarchy(GameObject game_object)
		{
			if (game_object.m_destroyed)
			{
				return;
			}
			foreach (Component component in game_object.m_components.ToArray())
			{
				Behaviour behaviour = component as Behaviour;
				if ((object)behaviour != null)
				{
					refresh_component(behaviour);
				}
			}
			foreach (Transform child in game_object.m_transform.m_children.ToArray())
			{
				refresh_hierarchy(child.m_game_object);
			}
		}

		internal static void refresh_component(Behaviour component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ((object)behaviour == null || behaviour.m_destroyed || s_building_scene)
			{
				return;
			}
			GameObject game_object = behaviour.m_game_object;
			if (game_object.activeInHierarchy && !behaviour.m_awoken)
			{
				behaviour.m_awoken = true;
				Callbacks.call(behaviour, "Awake");
				if (behaviour.m_destroyed)
				{
					return;
				}
			}
			bool active = game_object.activeInHierarchy;
			bool live = active && behaviour.m_enabled && behaviour.m_awoken;
			if (live && !behaviour.m_enable_called)
			{
				behaviour.m_enable_called = true;
				Callbacks.call(behaviour, "OnEnable");
			}
			else if (!live && behaviour.m_enable_called)
			{
				behaviour.m_enable_called = false;
				Callbacks.call(behaviour, "OnDisable");
			}
			if (!active)
			{
				Coroutines.stop_all(behaviour);
			}
		}

		internal static bool is_live(MonoBehaviour behaviour)
		{
			return !behaviour.m_destroyed && behaviour.m_enable_called && behaviour.m_enabled;
		}

		internal static void destroy_later(Object target, float delay)
		{
			PendingDestroy pending = new PendingDestroy();
			pending.m_target = target;
			pending.m_time = delay > 0f ? Time.s_time + delay : double.NegativeInfinity;
			s_destroy_queue.Add(pending);
		}

		internal static void run_destroy_queue()
		{
			if (s_destroy_queue.Count == 0)
			{
				return;
			}
			List<PendingDestroy> queue = s_destroy_queue;
			s_destroy_queue = new List<PendingDestroy>();
			foreach (PendingDestroy pending in queue)
			{
				if (pending.m_time <= Time.s_time + 1e-9)
				{
					destroy_now(pending.m_target);
				}
				else if (!pending.m_target.m_destroyed)
				{
					s_destroy_queue.Add(pending);
				}
			}
		}

		internal static void destroy_now(Object target)
		{
			if (target.m_destroyed)
			{
				return;
			}
			GameObject game_object = target as GameObject;
			if ((object)game_object != null)
			{
				destroy_game_object(game_object);
				return;
			}
			Component component = target as Component;
			if ((object)component == null)
			{
				// An Object that is neither a GameObject nor a Component is only marked destroyed,
				// with no callbacks. This differs from Unity, which calls OnDisable and OnDestroy
				// on a destroyed ScriptableObject.
				untrack(target);
				return;
			}
			if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ((object)behaviour != null)
			{
				if (behaviour.m_enable_called)
				{
					behaviour.m_enable_called = false;
					Callbacks.call(behaviour, "OnDisable");
				}
				if (behaviour.m_awoken)
				{
					Callbacks.call(behaviour, "OnDestroy");
				}
			}
			remove_component(component);
		}

		private static void remove_component(Component component)
		{
			if ((object)component.m_game_object != null)
			{
				component.m_game_object.m_components.Remove(component);
			}
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ((object)behaviour != null)
			{
				s_behaviours.Remove(behaviour);
				Coroutines.forget(behaviour);
			}
			untrack(component);
		}

		private static void untrack(Object target)
		{
			target.m_destroyed = true;
			s_tracked.Remove(target);
		}

		private static void destroy_game_object(GameObject game_object)
		{
			List<GameObject> hierarchy = new List<GameObject>();
			collect_hierarchy(game_object, hierarchy);
			foreach (GameObject member in hierarchy)
			{
				foreach (Component component in member.m_components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if ((object)behaviour != null && !behaviour.m_destroyed && behaviour.m_enable_called)
					{
						behaviour.m_enable_called = false;
						Callbacks.call(behaviour, "OnDisable");
					}
				}
			}
			foreach (GameObject member in hierarchy)
			{
				foreach (Component component in member.m_components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if ((object)behaviour != null && !behaviour.m_destroyed && behaviour.m_awoken)
					{
						Callbacks.call(behaviour, "OnDestroy");
					}
				}
			}
			Transform transform = game_object.m_transform;
			if ((object)transform.m_parent != null)
			{
				transform.m_parent.m_children.Remove(transform);
			}
			else if (game_object.m_scene != null)
			{
				game_object.m_scene.m_roots.Remove(game_object);
			}
			foreach (GameObject member in hierarchy)
			{
				foreach (Component component in member.m_components.ToArray())
				{
					if (component is MonoBehaviour)
					{
						s_behaviours.Remove((MonoBehaviour)component);
						Coroutines.forget((MonoBehaviour)component);
					}
					untrack(component);
				}
				untrack(member);
			}
		}

		private static void collect_hierarchy(GameObject game_object, List<GameObject> hierarchy)
		{
			hierarchy.Add(game_object);
			foreach (Transform child in game_object.m_transform.m_children)
			{
				collect_hierarchy(child.m_game_object, hierarchy);
			}
		}

		// every object in the loaded scenes (and those kept by DontDestroyOnLoad), in hierarchy order
		internal static List<GameObject> objects_in_scenes(bool include_inactive)
		{
			List<GameObject> found = new List<GameObject>();
			List<SceneData> scenes = new List<SceneData>(s_scenes);
			if (s_dont_destroy_scene != null)
			{
				scenes.Add(s_dont_destroy_scene);
			}
			foreach (SceneData scene in scenes)
			{
				foreach (GameObject root in scene.m_roots)
				{
					collect_objects(root, include_inactive, found);
				}
			}
			return found;
		}

		private static void collect_objects(GameObject game_object, bool include_inactive, List<GameObject> found)
		{
			if (!include_inactive && !game_object.m_active_self)
			{
				return;
			}
			found.Add(game_object);
			foreach (Transform child in game_object.m_transform.m_children)
			{
				collect_objects(child.m_game_object, include_inactive, found);
			}
		}

		internal static Object[] find_objects(Type type, bool first_only)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject game_object in objects_in_scenes(false))
			{
				if (type.IsInstanceOfType(game_object))
				{
					found.Add(game_object);
				}
				foreach (Component component in game_object.m_components)
				{
					if (!component.m_destroyed && type.IsInstanceOfType(component))
					{
						found.Add(component);
					}
				}
				if (first_only && found.Count > 0)
				{
					break;
				}
			}
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		// a snapshot of the scripts whose callbacks run this phase
		private static MonoBehaviour[] behaviours()
		{
			return s_behaviours.ToArray();
		}

		internal static void run_starts()
		{
			foreach (MonoBehaviour behaviour in behaviours())
			{
				if (!behaviour.m_started && is_live(behaviour))
				{
					behaviour.m_started = true;
					Callbacks.call(behaviour, "Start");
				}
			}
		}

		private static void call_started(string callback)
		{
			foreach (MonoBehaviour behaviour in behaviours())
			{
				if (behaviour.m_started && is_live(behaviour))
				{
					Callbacks.call(behaviour, callback);
				}
			}
		}

		// to every script on an active object, enabled or not (application messages)
		internal static void send_to_all(string callback, object argument, bool has_argument)
		{
			foreach (MonoBehaviour behaviour in behaviours())
			{
				if (behaviour.m_destroyed || !behaviour.m_awoken || !behaviour.m_game_object.activeInHierarchy)
				{
					continue;
				}
				if (has_argument)
				{
					Callbacks.call(behaviour, callback, argument);
				}
				else
				{
					Callbacks.call(behaviour, callback);
				}
			}
		}

		// one frame of the player
		internal static void frame()
		{
			if (s_has_quit)
			{
				return;
			}
			s_in_frame = true;
			try
			{
				Time.begin_frame();
				Input.begin_frame();
				run_starts();
				int fixed_steps = 0;
				// At most ten fixed steps run in one frame in this stub. Unity has no such step
				// count and limits catching up through Time.maximumDeltaTime instead.
				while (Time.s_fixed_time + Time.fixedDeltaTime <= Time.s_time + 1e-6 && fixed_steps < 10)
				{
					fixed_steps++;
					Time.begin_fixed_step();
					call_started("FixedUpdate");
					try
					{
						Physics.simulate(Time.fixedDeltaTime);
					}
					catch (Exception exception)
					{
						Debug.LogException(exception);
					}
					Coroutines.resume_fixed();
					Time.end_fixed_step();
				}
				run_starts();
				call_started("Update");
				Coroutines.resume_update();
				Coroutines.run_invokes();
				call_started("LateUpdate");
				GUI.begin_pass();
				// OnGUI runs once per frame here. Unity calls it at least twice per frame, for a
				// layout event and a repaint event, and once more for each input event.
				call_started("OnGUI");
				GUI.end_pass();
				Coroutines.resume_end_of_frame();
				end_of_frame();
			}
			finally
			{
				s_in_frame = false;
			}
		}

		internal static void end_of_frame()
		{
			run_destroy_queue();
			SceneManager.run_pending_loads();
			Resources.run_pending_requests();
			if (s_quit_requested)
			{
				quit_now();
			}
		}

		internal static void request_quit()
		{
			s_quit_requested = true;
			if (!s_in_frame)
			{
				quit_now();
			}
		}

		private static void quit_now()
		{
			if (s_has_quit)
			{
				return;
			}
			s_has_quit = true;
			send_to_all("OnApplicationQuit", null, false);
			foreach (GameObject game_object in objects_in_scenes(true))
			{
				if ((object)game_object.m_transform.m_parent == null)
				{
					destroy_now(game_object);
				}
			}
			PlayerPrefs.Save();
		}
	}
}
