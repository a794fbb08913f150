// Stand-in for Unity's legacy iPhoneSettings and iPhoneGeneration (UnityEngine): the player is not an iPhone, so its generation is Unknown.
namespace UnityEngine
{
	public enum iPhoneGeneration
	{
		Unknown,
		iPhone3GS,
		iPhone4,
		iPhone4S,
		iPhone5,
		iPodTouch4Gen,
		iPodTouch5Gen,
		iPad2Gen,
		iPad3Gen,
		iPad4Gen,
		iPadMini1Gen,
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation
		{
			get { return iPhoneGeneration.Unknown; }
		}
	}
}
