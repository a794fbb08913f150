// Stand-in for Unity's legacy iPhoneSettings and iPhoneGeneration (UnityEngine): the player is not an iPhone, so its generation is Unknown.
namespace UnityEngine
{
	public enum iPhoneGeneration
	{
		Unknown,
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation
		{
			get { return iPhoneGeneration.Unknown; }
		}
	}
}
