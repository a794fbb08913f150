// Stand-in for the namespace of the RestKit library (RestKit): CryptoUtilities_Test imports it and calls nothing from it, so it only has to exist.
namespace RestKit
{
	internal static class NamespaceMarker
	{
	}
}
