// Stand-in for the Tapjoy SDK's ApiBindingAndroid (TapjoyUnity.Internal): binds the SDK's calls to its Android library.
// The player here is not Android, so there is nothing native to bind; it only notes that it was asked.
namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		private static bool s_installed = false;

		public static void Install()
		{
			s_installed = true;
		}
	}
}
