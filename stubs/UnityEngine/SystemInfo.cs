// Stand-in for Unity's SystemInfo (UnityEngine): fixed descriptions of the editor machine the player stands in for.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Editor Player"; } }
		public static string deviceUniqueIdentifier { get { return "0000000000000000000000000000000000000000"; } }
	}
}
