/*
 * Adapts a provider offering banners, interstitials and tracking, each set up only when its ID is
 * configured. initialize is skipped in the editor. It fills three availability flags from AppIDs,
 * registers the callback handler on the banner and interstitial bridges, then inits the parts
 * whose flags are set. shutdown uses the banner and interstitial flags to decide what to tear
 * down. Banner enable also returns false when NetworkStateManager reports no connection.
 */
using UnityEngine;
using System.Collections;


public sealed class MillennialAdapter : AdWrapperBase, IBanner, IInterstitial
{
    /// <summary>
    /// Defaults to false and is assigned only in initialize, so it stays false in the editor.
    /// </summary>
    private bool m_banner_available;
    private bool m_interstitial_available;
    /// <summary>
    /// Used only to decide whether tracking is initialized.
    /// </summary>
    private bool m_tracking_available;


    /// IInterstitial ///////////////////////////////////////////////////////////

    void                        IInterstitial.show( string placement_alias )
    {
        GCMillennialInterstitial.request_interstitial( false );
    }

    void                        IInterstitial.cache( string placement_alias )
    {
        GCMillennialInterstitial.request_interstitial( true );
    }

    void                        IInterstitial.on_pause()
    {
    }

    void                        IInterstitial.on_unpause()
    {
        GCMillennialInterstitial.unpaused();
    }

    void                        IInterstitial.on_quit()
    {
    }


    /// IBanner - ///////////////////////////////////////////////////////////////

    bool									IBanner.enable( int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in )
    {
        if ( UnityEngine.Application.isEditor )
        {
            return false;
        }
        // When offline, false is returned without calling the bridge.
        if ( !NetworkStateManager.isConnected )
        {
            return false;
        }

        GCMillennialBanner.create_banner( refresh_frequency_in_sec, position );
        return true;
    }

    void									IBanner.disable()
    {
        GCMillennialBanner.destroy_banner();
    }

    void									IBanner.show()
    {
        GCMillennialBanner.show_banner();
    }

    void									IBanner.hide()
    {
        GCMillennialBanner.hide_banner();
    }

    void									IBanner.next()
    {
        GCMillennialBanner.refresh_banner();
    }

    #region IPlatform

    public override string  get_identity()
    {
        return "Millennial";
    }

    public override void    initialize( string callback_handler )
    {
        if ( UnityEngine.Application.isEditor )
        {
            return;
        }

        // Each flag is the has_string_id result for that ID, read before any bridge is touched.
        m_banner_available = AppIDs.has_string_id( ValidAppIDs.MillennialMediaBannerID );
        m_interstitial_available = AppIDs.has_string_id( ValidAppIDs.MillennialMediaInterstitialID );
        m_tracking_available = AppIDs.has_string_id( ValidAppIDs.MillennialMediaTrackingID );

        // Handlers are registered regardless of the flags.
        GCMillennialInterstitial.set_callback_handler( callback_handler );
        GCMillennialBanner.set_callback_handler( callback_handler );

        if ( m_interstitial_available )
        {
            GCMillennialInterstitial.init( AppIDs.MillennialMediaInterstitialID );
        }

        if ( m_banner_available )
        {
            GCMillennialBanner.init( AppIDs.MillennialMediaBannerID );
        }

        if ( m_tracking_available )
        {
            GCMillennialTracking.init( AppIDs.MillennialMediaTrackingID );
        }
    }

    public override void    shutdown()
    {
        // The cast is needed because disable is an explicit IBanner implementation.
        if ( m_banner_available )
        {
            ( this as IBanner ).disable();
        }
        if ( m_interstitial_available )
        {
            // The bridge is stopped before it is destroyed.
            GCMillennialInterstitial.stop();
            GCMillennialInterstitial.destroy();
        }
    }

    public override void    enable_test_mode()
    {
    }

    public override void    create_platform_banner( Hashtable value_table )
    {
        GCMillennialBanner.create_platform_banner( value_table );
    }

    public override void    create_platform_interstitial( Hashtable value_table )
    {
        GCMillennialInterstitial.create_platform_interstitial( value_table );
    }

    #endregion //IPlatform
}
