// Stand-in for the namespace of the LitJson library (LitJson): the IAP offers (IAPOffer_Coins, _Grabs, _Machine, _NoAds) import it and call nothing from it, so it only has to exist.
namespace LitJson
{
	internal static class NamespaceMarker
	{
	}
}
