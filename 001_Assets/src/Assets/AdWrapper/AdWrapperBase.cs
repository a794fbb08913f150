using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of every ad network adapter. AdSystem finds the adapters in the scene, hands each the name of the
/// GameObject that receives its callbacks (sent with SendMessage), and drives them through the ad interfaces
/// they implement: IBanner, IInterstitial, IIncentivized.
/// </summary>
public abstract class AdWrapperBase : MonoBehaviour
{
	// The provider name the adapter reports in its callbacks ("Tapjoy", ...).
	public abstract string get_identity();

	public abstract void initialize(string callback_handler);
	public abstract void shutdown();
	public abstract void enable_test_mode();

	// Network-specific ads described by a table of values ("GC_PLACEMENT_ALIAS", "GC_PLACEMENT_ID", ...).
	public abstract void create_platform_banner(Dictionary<string, object> value_table);
	public abstract void create_platform_interstitial(Dictionary<string, object> value_table);
	public abstract void create_platform_incentivized(Dictionary<string, object> value_table);
}
