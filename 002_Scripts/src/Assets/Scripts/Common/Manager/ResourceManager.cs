using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Public interface used to create a GameObject,
/// Also provides a basic experimental pooling system.
/// </summary>
public class ResourceManager : MonoBehaviourSingleton<ResourceManager>
{
	/// <summary>
	/// Pooled components, keyed by the GUID of their resource.
	/// </summary>
	private static Dictionary<string, List<Component>> s_pool_objects = new Dictionary<string, List<Component>>();
	/// <summary>
	/// This list is to prevent a component from being destroyed
	/// while it is returned to the pool during a yield action
	/// </summary>
	private static List<Component> s_pooling_objects = new List<Component>(20);
	/// <summary>
	/// Holds the pending end-of-frame unload so that a repeat request restarts it instead of
	/// queueing a second; the coroutine clears it when done.
	/// </summary>
	private static Coroutine s_unload_unused_assets_coroutine = null;
		
	/// <summary>
	/// Clear eveything in the lists.
	/// </summary>
	public static void flush()
	{
		// Destroys every pooled object and empties each list, but keeps the GUID keys; objects
		// handed out to callers are not touched.
		foreach (KeyValuePair<string, List<Component>> pair in s_pool_objects)
		{
			for (int index = 0; index < pair.Value.Count; index++)
			{
				GameHelper.destroy_object(pair.Value[index]);
			}
			pair.Value.Clear();
		}
	}
	
	/// <summary>
	/// Instantiate a pool resource with a specific parent.
	/// </summary>
	/// <param name="resource_id">ResourceID</param>
	/// <param name="parent">Parent.</param>
	/// <typeparam name="T">Specific type of Component</typeparam>
	public static T create<T>(ResourceID resource_id, Transform parent, bool reset_transform = true) where T : Component, IPoolResource
	{
		// A null id yields null rather than throwing; callers must check the result.
		if (resource_id == null)
		{
			return null;
		}
		
		T instance = fetch_pool_resource<T>(resource_id);
		if (instance == null)
		{
			return null;
		}
		// Unlike the non-generic create, a null parent is assigned here too, which moves a reused
		// instance to the scene root.
		instance.transform.parent = parent;
		if (reset_transform)
		{
			instance.transform.reset_locals();
		}
		
		return instance;
	}
	
	/// <summary>
	/// Instantiate a game object with a specific parent
	/// Optional start up arguments
	/// </summary>
	/// <param name="resource_id">ResourceID of the specified resource, not the dynamic game object</param>
	/// <param name="parent">Specific parent</param>
	/// <param name="reset_transform">reset local position, rotation and scale</param>
	public static GameObject create(ResourceID resource_id, Transform parent = null, bool reset_transform = true)
	{
		if (resource_id == null)
		{
			return null;
		}
		
		GameObject game_object = null;
		// A pooled object is reused first; a prefab is instantiated only when the pool for this
		// GUID is empty.
		Component component = fetch_pool_resource(resource_id.GUID);
		if (component == null)
		{
			GameObject prefab = load_prefab(resource_id);
			if (prefab == null)
			{
				return null;
			}
			game_object = GameObject.Instantiate(prefab) as GameObject;
			// Removes Unity's "(Clone)" suffix so the instance keeps the prefab's name.
			game_object.name = game_object.name.Replace("(Clone)", null);
			// Every IPoolResource on the object gets the id, so return_to_pool finds the same pool
			// whichever component is passed back.
			IPoolResource[] pool_resource = game_object.GetComponents<IPoolResource>();
			for (int index = 0; index < pool_resource.Length; index++)
			{
				pool_resource[index].ResourceID = resource_id;
			}
			// A prefab with no IPoolResource gets a ResourceBase so the instance still carries its
			// ResourceID.
			if (pool_resource.Length == 0)
			{
				ResourceBase resource_base = game_object.AddComponent<ResourceBase>();
				resource_base.ResourceID = resource_id;
			}
		}
		else
		{
			game_object = component.gameObject;
		}
		
		// A null parent keeps the current parent, which is the scene root for a new instance.
		if (parent != null)
		{
			game_object.transform.parent = parent;
		}
		if (reset_transform)
		{
			game_object.transform.reset_locals();
		}
		
		return game_object;
	}
	
	/// <summary>
	/// Preload a resource by requirement
	/// This method will create a certain amount of game objects
	/// that have IPoolResource script auto return to pool method in control.
	/// </summary>
	public static void preload<T>(ResourceID resource_id, Transform parent = null) where T : Component, IPoolResource
	{
		if (resource_id == null || resource_id.PreloadCount <= 0)
		{
			return;
		}
		// Only tops the pool up: with a PreloadCount of 5 and 2 pooled, 3 are created.
		// fetch_pool_list creates an empty list if none exists, so Count is always readable.
		int create_count = resource_id.PreloadCount - fetch_pool_list(resource_id.GUID).Count;
		if (create_count <= 0)
		{
			return;
		}
		
		List<T> temp_pool = new List<T>(create_count);
		// All instances are created before any is returned. Returning inside this loop would let
		// the next create pop the same instance back out, and the pool would never grow.
		while (create_count-- > 0)
		{
			T instance = create<T>(resource_id, parent, false);
			if (instance != null)
			{
				temp_pool.Add(instance);
			}
		}
		while (temp_pool.Count > 0)
		{
			T instance = temp_pool.pop();
			return_to_pool(instance);
		}
	}
	
	/// <summary>
	/// Unloads a resource by requirement
	/// This method will destroy a certain amount correlated
	/// to the resource's preload amount.
	/// </summary>
	public static void unload(ResourceID resource_id)
	{
		if (resource_id == null || resource_id.PreloadCount <= 0)
		{
			return;
		}
		List<Component> pool = fetch_pool_list(resource_id.GUID);
		if (pool == null)
		{
			return;
		}
		// Destroys at most PreloadCount pooled objects, fewer if the pool holds fewer; instances
		// in use are left alone.
		for (int index = 0; index < resource_id.PreloadCount && pool.Count > 0; index++)
		{
			GameHelper.destroy_object(pool.pop());
		}
	}
	
	/// <summary>
	/// load a prefab file.
	/// NGUI widget no need to have IPoolResource script by prefab object is provided.
	/// Developer needs to manage to destroy a game object.
	/// </summary>
	/// <returns>the prefab file to instantiate.</returns>
	/// <param name="resource_id">ResourceID of the prefab.</param>
	public static GameObject load_prefab(ResourceID resource_id)
	{
		return load<GameObject>(resource_id);
	}
	
	public static IEnumerator wait_for_resource_load_coroutine<T>(ResourceRequest request, AsyncResult<T> result) where T : class
	{
		yield return request;
		// The asset is cast to T, so a wrong type completes the result with null.
		result.complete(request.asset as T);
	}
	
	public static AsyncResult<T> load_async<T>(ResourceID resource_id, System.Action<T> callback) where T : class
	{
		if (resource_id == null)
		{
			return AsyncResult<T>.failure();
		}
		string path = ResourceRecords.Instance.get_path(resource_id);
		if (string.IsNullOrEmpty(path))
		{
			return AsyncResult<T>.failure();
		}
		// Loads by type, unlike load<T>, which loads untyped and casts; there a mismatched asset
		// at the path gives null.
		ResourceRequest request = Resources.LoadAsync(path, typeof(T));
		AsyncResult<T> result = AsyncResult<T>.loading(request, callback);
		// Needs the singleton assigned in Awake; the coroutine runs on that instance.
		MonoBehaviourSingleton<ResourceManager>.Instance.StartCoroutine(wait_for_resource_load_coroutine<T>(request, result));
		return result;
	}
	
	/// <summary>
	/// General method used to sync load a resource.
	/// </summary>
	/// <typeparam name="T">The type of the object to load.</typeparam>
	public static T load<T>(ResourceID resource_id) where T : class
	{
		if (resource_id == null)
		{
			return null;
		}
		string path = ResourceRecords.Instance.get_path(resource_id);
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		T asset = Resources.Load(path) as T;

		return asset;
	}
	
	/// <summary>
	/// Unload the unused assets at the end of the frame.
	/// </summary>
	public static void unload_unused_assets_next_frame()
	{
		// Several requests in one frame collapse into a single UnloadUnusedAssets call.
		if (s_unload_unused_assets_coroutine != null)
		{
			MonoBehaviourSingleton<ResourceManager>.Instance.StopCoroutine(s_unload_unused_assets_coroutine);
		}
		s_unload_unused_assets_coroutine = MonoBehaviourSingleton<ResourceManager>.Instance.StartCoroutine(unload_unused_assets_next_frame_coroutine());
	}
	
	/// <summary>
	/// Return to pool methods used to deactivate a game object.
	/// This is used cuz some widget and scripts might need to cache the game object.
	/// </summary>
	public static void return_to_pool(IPoolResource pool_resource)
	{
		// 'as' on a null reference gives null, so casting before the null check does not throw.
		Component component = pool_resource as Component;
		if (pool_resource == null || component == null)
		{
			// returning an object that is NOT a pool resource is not allowed!
			return;
		}
		if (s_pooling_objects.Contains(component))
		{
			return;
		}
		
		// Relies on ResourceID having been set by create or preload; the GUID picks the pool.
		List<Component> pool_list = fetch_pool_list(pool_resource.ResourceID.GUID);
		if (pool_list.Contains(component))
		{
			// this should NEVER happen!
			GameHelper.destroy_object(component);
		}
		else
		{
			pool_list.Add(component);
		}
	}
	
	/// <summary>
	/// return a pool resource that is going to be destroyed.
	/// </summary>
	/// <param name="game_object">Game object containing resource component.</param>
	public static void return_to_pool(GameObject game_object)
	{
		if (game_object == null)
		{
			return;
		}
		IPoolResource pool_resource = game_object.GetComponent<IPoolResource>();
		if (pool_resource == null)
		{
			return;
		}
		return_to_pool(pool_resource);
	}
	
	public static bool resource_exists_in_pool<T>(T pool_resource) where T : Component, IPoolResource
	{

		if (pool_resource == null)
		{
			return false;
		}
		if (s_pooling_objects.Contains(pool_resource))
		{
			return true;
		}
		List<Component> pool_list = null;
		// TryGetValue rather than fetch_pool_list, so a query never adds an empty pool entry.
		if (!s_pool_objects.TryGetValue(pool_resource.ResourceID.GUID, out pool_list))
		{
			return false;
		}
		return pool_list.Contains(pool_resource);
	}
	
	private static IEnumerator unload_unused_assets_next_frame_coroutine()
	{
		yield return GameHelper.WAIT_FOR_END_OF_FRAME;
		Resources.UnloadUnusedAssets();
		s_unload_unused_assets_coroutine = null;
	}
	
	/// <summary>
	/// Fetch the game object from the pool system.
	/// If the pool is empty return null,
	/// Or else pop the top in the stack and return it.
	/// </summary>
	/// <returns>The pool GameObject or null.</returns>
	private static T fetch_pool_resource<T>(ResourceID resource_id) where T : Component, IPoolResource
	{
		T instance = fetch_pool_resource(resource_id.GUID) as T;
		if (instance != null)
		{
			return instance;
		}
		
		GameObject prefab = load_prefab(resource_id);
		if (prefab == null)
		{
			return null;
		}
		GameObject game_object = GameObject.Instantiate(prefab) as GameObject;
		game_object.name = game_object.name.Replace("(Clone)", null);
		// A prefab without a T component is destroyed at once and null is returned.
		instance = game_object.GetComponent<T>();
		if (instance == null)
		{
			GameHelper.destroy(game_object);
			return null;
		}
		instance.ResourceID = resource_id;
		
		return instance;
	}
	
	private static Component fetch_pool_resource(string pool_key)
	{
		List<Component> pool_list = fetch_pool_list(pool_key);
		if (pool_list.Count == 0)
		{
			return null;
		}
		return pool_list.pop();
	}
	
	private static List<Component> fetch_pool_list(string pool_key)
	{
		List<Component> pool_object = null;
		if (!s_pool_objects.TryGetValue(pool_key, out pool_object))
		{
			// The initial capacity of 50 avoids early regrowth; the pool has no upper limit.
			pool_object = new List<Component>(50);
			s_pool_objects[pool_key] = pool_object;
		}
		return pool_object;
	}
	
	private void on_low_memory_listener()
	{
		// Pooled objects are destroyed first so their assets count as unused when the end-of-frame
		// unload runs.
		flush();
		unload_unused_assets_next_frame();
	}
	
	private void Awake()
	{
		MonoBehaviourSingleton<ResourceManager>.Instance = this;
		Application.lowMemory += on_low_memory_listener;
		// Keeps the manager, and the coroutines it runs, alive across scene loads.
		DontDestroyOnLoad(this);
	}
}
