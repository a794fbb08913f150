// Stand-in for the Tapjoy SDK's TJActionRequest (TapjoyUnity): the request a placement passes with a purchase or reward request.
// The stand-in's placements make no such requests, so it carries nothing.
namespace TapjoyUnity
{
	public class TJActionRequest
	{
	}
}
