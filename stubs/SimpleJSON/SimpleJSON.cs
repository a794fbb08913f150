// Stand-in for the namespace of the SimpleJSON library (SimpleJSON): NotificationDay imports it and calls it only in Android device code, which is not built here, so it only has to exist.
namespace SimpleJSON
{
	internal static class NamespaceMarker
	{
	}
}
