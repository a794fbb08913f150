// Stand-in for the Tapjoy SDK's ApiBindingAndroid (TapjoyUnity.Internal): binds the SDK's calls to its Android library.
// The player here is not Android, so there is nothing native to bind.
namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		public static void Install()
		{
		}
	}
}
