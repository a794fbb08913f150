// Stand-in for the namespace of the Engagement plug-in (Engagement): MainMenu imports it and calls nothing from it, so it only has to exist.
namespace Engagement
{
	internal static class NamespaceMarker
	{
	}
}
