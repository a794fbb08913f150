/*
 * Components that create a prefab from their ResourceID under their own transform, keep the
 * instance, and later hide or destroy it. Static registries hold every loader by object name, the
 * IDs of active screens, and a stack of loaders that the hardware back button can close. load
 * reuses or creates the instance, then registers screen and back-stack entries and a scene-change
 * hook. unload, done at once or at the end of the frame, hides the instance and destroys it unless
 * the loader caches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResourceLoader : MonoBehaviour
{
	public static event Action on_screen_loaded_event = null;
	public static event Action on_screen_unloaded_event = null;

	private static Dictionary<string, ResourceLoader> s_all_loaders = new Dictionary<string, ResourceLoader>();
	private static List<ResourceID> s_active_screens = new List<ResourceID>();
	private static List<ResourceLoader> s_hardware_back_resource_stack = new List<ResourceLoader>();
	
	[SerializeField] private bool m_wait_for_end_of_frame_to_unload = false;

	[SerializeField] private bool m_is_caching = false;

	[SerializeField] private bool m_is_screen = false;

	[SerializeField] private bool m_unload_on_hardware_back = false;

	[SerializeField] private bool m_destroy_on_unload = false;

	[SerializeField] private ResourceID m_resource_id = null;
	[SerializeField] private bool m_unload_on_scene_switch = true;
	
	private bool m_unload_from_scene_switch = false;

	public GameObject CachedResource { get; private set; }
	public static bool IsScreenActive { get { return s_active_screens.is_null_or_empty() == false; } }
	public bool IsActive { get { return CachedResource != null && CachedResource.activeInHierarchy; } }
	
	public bool IsCaching { get {return m_is_caching;} set {m_is_caching = value;} }
	public bool DestroyLoaderOnUnload { get {return m_destroy_on_unload;} set {m_destroy_on_unload = value;} }
	public ResourceID ResourceID { get { return m_resource_id; } }

	public void Awake() {

		if (m_resource_id == null)
		{
			m_resource_id = new ResourceID(string.Empty);
		}

		// The registry is keyed by GameObject name, so a second loader with the same name replaces
		// the first.
		s_all_loaders[name] = this;
	}
	public void OnDestroy() {
		s_all_loaders.Remove(gameObject.name);
	}

	public static ResourceLoader get_loader_from_id(ResourceID resource_id) {

		// Invalid IDs return null without scanning; otherwise the first loader whose GUID matches
		// is returned.
		if (!resource_id.IsValid) {
			return null;
		}

		foreach (ResourceLoader loader in s_all_loaders.Values)
		{
			if (loader.m_resource_id.GUID == resource_id.GUID)
			{
				return loader;
			}
		}
		
		return null;
	}

	public static ResourceLoader get_loader_from_name(string loader_name) {
		
		foreach(string key in s_all_loaders.Keys) {
			// The "Loader" suffix is added unless already present, so "Shop" and "ShopLoader" both
			// match only the key "ShopLoader".
			if(key == loader_name + (loader_name.EndsWith("Loader") ? string.Empty : "Loader") ) {
				return s_all_loaders[key];
			}
		}
		
		return null;
	}
	
	public GameObject load(bool reset_transform = false) {

		// An instance that is already active is returned without registering anything again; an
		// inactive cached instance is reused; otherwise a new one is created.
		if (IsActive) {
			return CachedResource;
		} else if (CachedResource == null && m_resource_id != null && m_resource_id.IsValid) {
			CachedResource = ResourceManager.create(m_resource_id, transform, reset_transform);
		}

		if (CachedResource == null) {
			return null;
		}

		// This runs before SetActive, because IsActive only turns true afterwards.
		if(m_unload_on_scene_switch && IsActive == false) {
			SceneManager.activeSceneChanged += on_active_scene_changed_listener;
		}
		
		CachedResource.SetActive(true);
		
		if(m_is_screen)
		{
			// add_unique keeps one entry per screen ID.
			s_active_screens.add_unique(m_resource_id);

			if (on_screen_loaded_event != null)
			{
				on_screen_loaded_event();
			}
		}

		if (m_unload_on_hardware_back) {
			s_hardware_back_resource_stack.Add(this);
		}

		return CachedResource;
	}

	public void unload() {

		if(!m_wait_for_end_of_frame_to_unload) {
			unload_internal();
		} else {
			StartCoroutine(unload_coroutine());
		}
	}

	private IEnumerator unload_coroutine() {
		yield return new WaitForEndOfFrame();
		unload_internal();
	}

	private void unload_internal()
	{
		if (CachedResource == null) {
			return;
		}
		
		CachedResource.SetActive(false);
		
		// The instance is destroyed when the loader is not caching, when the loader itself will be
		// destroyed, or when a scene change triggered the unload; otherwise it stays hidden for
		// the next load.
		if(IsCaching == false || DestroyLoaderOnUnload || m_unload_from_scene_switch) {
			Destroy(CachedResource);
			CachedResource = null;
			
			if(m_unload_on_scene_switch) {
				SceneManager.activeSceneChanged -= on_active_scene_changed_listener;
			}
		}
		
		if(DestroyLoaderOnUnload) {
			Destroy(gameObject);
		}
		
		if(ResourceID != null && ResourceID.IsValid) {
			ResourceManager.unload_unused_assets_next_frame();
		}
		
		if(m_is_screen)
		{
			s_active_screens.Remove(m_resource_id);

			if (on_screen_unloaded_event != null)
			{
				on_screen_unloaded_event();
			}
		}

		if (m_unload_on_hardware_back)
		{
			// RemoveAll drops every entry for this loader, including any duplicates added by
			// repeated loads.
			s_hardware_back_resource_stack.RemoveAll(new Predicate<ResourceLoader>((x) => { return x == this; }));
		}

		// The flag is cleared so that a later ordinary unload of a caching loader keeps the
		// instance again.
		m_unload_from_scene_switch = false;
	}

	public static bool try_handle_hardware_back_button_pressed()
	{
		if (s_hardware_back_resource_stack.is_null_or_empty())
		{
			return false;
		}

		// The stack is walked from the top; entries whose instance is no longer active are popped
		// until an active one is unloaded, which returns true.
		ResourceLoader last_resource_loader = s_hardware_back_resource_stack.last();
		while (s_hardware_back_resource_stack.Count > 0)
		{
			if (last_resource_loader.is_active())
			{
				last_resource_loader.unload();
				return true;
			}
			else
			{
				s_hardware_back_resource_stack.RemoveAt(s_hardware_back_resource_stack.Count - 1);
				last_resource_loader = s_hardware_back_resource_stack.last();
			}
		}

		return false;
	}
	
	public static ResourceLoader create_new_loader(string base_name, GameObject parent_object, ResourceID id) {
		ResourceLoader loader = create_new_loader(base_name, parent_object);
		loader.m_resource_id = id;
		return loader;
	}
	
	public static ResourceLoader create_new_loader(string base_name, GameObject parent_object) {
		return create_new_loader(base_name, parent_object.transform);
	}

	public static ResourceLoader create_new_loader(string base_name, Transform parent_object) {
		GameObject new_game_object = new GameObject(base_name + "Loader");
		Transform new_game_object_transform = new_game_object.transform;
		
		new_game_object_transform.parent = parent_object;
		new_game_object_transform.localPosition = MathHelper.VECTOR3_ZERO;
		new_game_object_transform.localEulerAngles = MathHelper.VECTOR3_ZERO;
		new_game_object_transform.localScale = MathHelper.VECTOR3_ONE;
		ResourceLoader loader = new_game_object.AddComponent<ResourceLoader>();
		// Loaders created in code destroy their own GameObject when they unload.
		loader.DestroyLoaderOnUnload = true;
		return loader;
	}

	private void on_active_scene_changed_listener(Scene old_scene, Scene new_scene) {
		// The flag forces destruction even on a caching loader, so the instance does not outlive
		// the scene change.
		m_unload_from_scene_switch = true;
		unload();
	}
}

public static class ResourceLoaderExtensions
{
	public static bool is_active(this ResourceLoader loader)
	{
		// A null loader counts as inactive instead of throwing.
		return loader != null && loader.IsActive;
	}
}
