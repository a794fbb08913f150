// Stand-in for the Tapjoy SDK's Unity bridge (TapjoyUnity.Internal.UnityCompat): the delegates and scene notices that
// TapjoyUnityInit hands the SDK, so that the SDK can ask about scenes. The stand-in keeps the delegates; the scene notices need no answer.
namespace TapjoyUnity.Internal.UnityCompat
{
	public delegate TResult TapjoyFunc<TResult>();
	public delegate TResult TapjoyFunc<T, TResult>(T arg);

	public sealed class SceneCompat
	{
		public SceneCompat(object scene, bool is_valid, int build_index, string name, string path)
		{
		}
	}

	public static class UnityDependency
	{
		public static TapjoyFunc<int> sceneCount;
		public static TapjoyFunc<SceneCompat> GetActiveScene;
		public static TapjoyFunc<int, SceneCompat> GetSceneAt;
		public static TapjoyFunc<object, string> ToJson;

		public static void OnActiveSceneChanged(SceneCompat old_scene, SceneCompat new_scene)
		{
		}

		public static void OnSceneLoaded(SceneCompat scene, int mode)
		{
		}

		public static void OnSceneUnloaded(SceneCompat scene)
		{
		}
	}
}
