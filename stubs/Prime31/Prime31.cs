// Stand-in for the namespace of the Prime31 plug-ins (Prime31): the timer files (TimerDate, TimerManager, TimerStopwatch) and GameUIManager import it and call nothing from it, so it only has to exist.
namespace Prime31
{
	internal static class NamespaceMarker
	{
	}
}
