// Stand-in for the namespaces of the game cloud services library (GC.P31.Game.CloudServices and its Internal part): MessageAuth and CryptoUtilities_Test import them; they call CryptoUtilities, which is the game's own class, nothing from the library, so the namespaces only have to exist.
namespace GC.P31.Game.CloudServices
{
	internal static class NamespaceMarker
	{
	}
}

namespace GC.P31.Game.CloudServices.Internal
{
	internal static class NamespaceMarker
	{
	}
}
