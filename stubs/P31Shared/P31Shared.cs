// Stand-in for the namespace of the P31 shared library (P31.Shared): CryptoUtilities_Test imports it and calls nothing from it, so it only has to exist.
namespace P31.Shared
{
	internal static class NamespaceMarker
	{
	}
}
