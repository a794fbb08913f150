// Stand-in for the namespace of the SimpleJson library (SimpleJson, not SimpleJSON): the IAP offers (IAPOffer_Coins, _Grabs, _Machine, _NoAds) import it and call nothing from it, so it only has to exist.
namespace SimpleJson
{
	internal static class NamespaceMarker
	{
	}
}
