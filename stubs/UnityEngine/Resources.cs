// Stand-in for Unity's Resources and ResourceRequest (UnityEngine): the assets the host registered by path (prefabs are kept outside every scene), loaded at once or on the next frame; null for a path nothing was registered under, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;

		public Object asset
		{
			get { return m_asset; }
		}
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Func<Object>> s_loaders = new Dictionary<string, Func<Object>>();
		private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
		private static List<ResourceRequest> s_pending = new List<ResourceRequest>();

		internal static void reset()
		{
			s_loaders.Clear();
			s_loaded.Clear();
			s_pending = new List<ResourceRequest>();
		}

		internal static void register(string path, Func<Object> load)
		{
			s_loaders[path] = load;
			s_loaded.Remove(path);
		}

		public static Object Load(string path)
		{
			if (path == null)
			{
				return null;
			}
			Object asset;
			if (s_loaded.TryGetValue(path, out asset) && Object.is_alive(asset))
			{
				return asset;
			}
			Func<Object> loader;
			if (!s_loaders.TryGetValue(path, out loader))
			{
				return null;
			}
			PlayerLoop.s_prefab_depth++;
			try
			{
				asset = loader();
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
				asset = null;
			}
			finally
			{
				PlayerLoop.s_prefab_depth--;
			}
			s_loaded[path] = asset;
			return asset;
		}

		public static Object Load(string path, Type system_type)
		{
			Object asset = Load(path);
			return (object)asset != null && system_type.IsInstanceOfType(asset) ? asset : null;
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.m_asset = Load(path, type);
			s_pending.Add(request);
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.complete();
			return operation;
		}

		// at the end of a frame: the requests made before it are done
		internal static void run_pending_requests()
		{
			List<ResourceRequest> pending = s_pending;
			s_pending = new List<ResourceRequest>();
			foreach (ResourceRequest request in pending)
			{
				request.complete();
			}
		}
	}
}
