/*
 * Adapts a rewarded-ad provider whose setup is deferred. initialize registers the callback handler
 * and subscribes init_internal to DeviceUtilities.OnAdvertiserIDObtained. The bridge is
 * initialized and the static s_initialized flag set only when that event delivers the advertiser
 * ID. Until then show requests are ignored. Amazon builds skip setup entirely.
 */
using UnityEngine;
using System.Collections;

public sealed class FyberAdapter : AdWrapperBase, IIncentivized
{
    /// <summary>
    /// Static and shared; read by IsInitialized and by show, and set only in init_internal.
    /// </summary>
    private static bool s_initialized = false;
    /// <summary>
    /// Inspector value applied in init_internal right after the bridge is initialized.
    /// </summary>
    [SerializeField] private bool m_show_toast_notification = false;


    /// IIncentivized ///////////////////////////////////////////////////////////

    void                    IIncentivized.show( string placement_alias )
    {
        if ( !s_initialized )
        {
            return;
        }

        // The alias is passed through unchanged as the placement.
        GCFyberIncentivized.show_incentivized(placement_alias);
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


    /// FyberAdapter Methods ////////////////////////////////////////////////////

    public bool IsInitialized
    {
        get { return s_initialized; }
    }

    /// AdWrapper ///////////////////////////////////////////////////////////////

    #region AdWrapperBase

    public override string get_identity()
    {
        return "Fyber";
    }

    public override void initialize( string callback_handler )
    {
        // On Amazon, neither the handler nor the event subscription is set up, so s_initialized
        // stays false and show does nothing.
        if ( Platforms.IsAmazon )
        {
            return;
        }

        GCFyberIncentivized.set_callback_handler( callback_handler );
        // Bridge initialization waits for the advertiser ID, which arrives as the event argument.
        DeviceUtilities.OnAdvertiserIDObtained += this.init_internal;
    }

    public override void shutdown()
    {
    }

    public override void enable_test_mode()
    {
    }

    public override void create_platform_banner( Hashtable value_table )
    {
    }

    public override void create_platform_interstitial( Hashtable value_table )
    {
    }

    #endregion //AdWrapperBase


    /// Helpers /////////////////////////////////////////////////////////////////
    private void init_internal( string advertiser_id )
    {
        // SDK logging is enabled only in debug builds, and before init.
        if ( Debug.isDebugBuild )
        {
            GCFyberIncentivized.enable_sdk_logging();
        }

        // The advertiser ID from the event is passed along with the configured app ID and key; no
        // has_string_id check is made on these values.
        GCFyberIncentivized.init( AppIDs.FyberAppID, AppIDs.FyberSecurityKey, advertiser_id );
        GCFyberIncentivized.set_show_toast_notification( m_show_toast_notification );
        s_initialized = true;
    }
}
