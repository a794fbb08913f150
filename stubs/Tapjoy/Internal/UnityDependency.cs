// Stand-in for the Tapjoy SDK's Unity bridge (TapjoyUnity.Internal.UnityCompat): the delegates and scene notices that
// TapjoyUnityInit hands the SDK, so that the SDK can ask about scenes. The stand-in keeps them and the last scenes it was told of.
namespace TapjoyUnity.Internal.UnityCompat
{
	public delegate TResult TapjoyFunc<TResult>();
	public delegate TResult TapjoyFunc<T, TResult>(T arg);

	public sealed class SceneCompat
	{
		private readonly object m_scene;
		private readonly bool m_is_valid;
		private readonly int m_build_index;
		private readonly string m_name;
		private readonly string m_path;

		public SceneCompat(object scene, bool is_valid, int build_index, string name, string path)
		{
			m_scene = scene;
			m_is_valid = is_valid;
			m_build_index = build_index;
			m_name = name;
			m_path = path;
		}
	}

	public static class UnityDependency
	{
		public static TapjoyFunc<int> sceneCount;
		public static TapjoyFunc<SceneCompat> GetActiveScene;
		public static TapjoyFunc<int, SceneCompat> GetSceneAt;
		public static TapjoyFunc<object, string> ToJson;

		private static SceneCompat s_active_scene = null;
		private static SceneCompat s_last_loaded_scene = null;
		private static SceneCompat s_last_unloaded_scene = null;

		public static void OnActiveSceneChanged(SceneCompat old_scene, SceneCompat new_scene)
		{
			s_active_scene = new_scene;
		}

		public static void OnSceneLoaded(SceneCompat scene, int mode)
		{
			s_last_loaded_scene = scene;
		}

		public static void OnSceneUnloaded(SceneCompat scene)
		{
			s_last_unloaded_scene = scene;
		}
	}
}
