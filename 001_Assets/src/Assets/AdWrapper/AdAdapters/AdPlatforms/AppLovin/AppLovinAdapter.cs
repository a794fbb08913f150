/*
 * Adapts a rewarded-ad provider to the ad wrapper. initialize registers the callback handler,
 * initializes the bridge and enables its logging. It does no editor or app-ID check and then sets
 * the static s_initialized flag. IIncentivized.show ignores requests until that flag is set.
 * Otherwise it hands the bridge a Hashtable carrying the placement alias and this adapter's
 * identity string.
 */
using UnityEngine;
using System.Collections;

public sealed class AppLovinAdapter : AdWrapperBase, IIncentivized, IInterstitial
{
    /// <summary>
    /// Static, so it is shared by every instance and stays true once any instance has initialized;
    /// nothing in this class resets it.
    /// </summary>
    private static bool s_initialized = false;


    /// IInterstitial ///////////////////////////////////////////////////////////

    void                    IInterstitial.show(string placement_alias)
    {
    }

    void                    IInterstitial.cache(string placement_alias)
    {
    }

    void                    IInterstitial.on_pause()
    {
    }

    void                    IInterstitial.on_unpause()
    {
    }

    void                    IInterstitial.on_quit()
    {
    }


    /// IIncentivized ///////////////////////////////////////////////////////////

    void                    IIncentivized.show( string placement_alias )
    {
        // Requests made before initialize are dropped without any callback.
        if ( !s_initialized )
        {
            return;
        }

        // For example, show("level_end") builds a table with PLACEMENT_ID = "level_end" and
        // GC_PLATFORM_NAME = the string returned by get_identity.
        var hashtable = new Hashtable();
        hashtable[ "PLACEMENT_ID" ] = placement_alias;
        hashtable[ "GC_PLATFORM_NAME" ] = this.get_identity();

        GCAppLovin.show_incentivized( hashtable );
    }

    void                    IIncentivized.cache( string placement_alias )
    {
    }

    void                    IIncentivized.on_pause()
    {
    }

    void                    IIncentivized.on_unpause()
    {
    }

    void                    IIncentivized.on_quit()
    {
    }


    /// AdWrapper ///////////////////////////////////////////////////////////////

    #region AdWrapperBase

    public override string      get_identity()
    {
        return "AppLovin";
    }

    public override void        initialize( string callback_handler )
    {
        GCAppLovin.set_callback_handler( callback_handler );
        GCAppLovin.init();
        GCAppLovin.enable_logging();
        // Set on every call, including editor runs, since initialize has no guard.
        s_initialized = true;
    }

    public override void        shutdown()
    {
    }

    public override void        enable_test_mode()
    {
    }

    public override void        create_platform_banner( Hashtable value_table )
    { 
    }

    public override void        create_platform_interstitial( Hashtable value_table )
    {
    }

    public override void        create_platform_incentivized( Hashtable value_table )
    {
        GCAppLovin.create_platform_incentivized( value_table );
    }

    #endregion //AdWrapperBase
}
