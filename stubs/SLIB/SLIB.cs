// Stand-in for the namespace of the SLIB library (SLIB): CryptoUtilities_Test imports it and calls nothing from it, so it only has to exist.
namespace SLIB
{
	internal static class NamespaceMarker
	{
	}
}
