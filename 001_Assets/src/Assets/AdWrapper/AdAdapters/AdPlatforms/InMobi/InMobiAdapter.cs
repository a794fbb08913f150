/*
 * Adapts a provider offering both banners and interstitials through two static bridges that share
 * one callback handler. initialize is skipped in the editor. It records for each ad kind whether
 * an ID is configured and initializes only those bridges. The same two flags decide what shutdown
 * tears down. Interstitial show and cache ignore the placement alias and differ only in the bool
 * passed to request_interstitial. enable_test_mode reaches both bridges regardless of the flags.
 */
using UnityEngine;
using System.Collections;


public sealed class InMobiAdapter : AdWrapperBase, IBanner, IInterstitial
{
    /// <summary>
    /// True only if a banner ID was configured when initialize ran; shutdown disables the banner
    /// only then.
    /// </summary>
    private bool m_banner_initialized = false;
    /// <summary>
    /// True only if an interstitial ID was configured; shutdown stops and destroys the interstitial
    /// bridge only then.
    /// </summary>
    private bool m_interstitial_initialized = false;


    /// IInterstitial ///////////////////////////////////////////////////////////
    void                IInterstitial.show( string placement_alias )
    {
        // The alias is not used; false shows, while cache passes true.
        GCInMobiInterstitial.request_interstitial( false );
    }

    void                IInterstitial.cache( string placement_alias )
    {
        GCInMobiInterstitial.request_interstitial( true );
    }

    void                IInterstitial.on_pause()
    {
    }

    void                IInterstitial.on_unpause()
    {
        GCInMobiInterstitial.unpaused();
    }

    void                IInterstitial.on_quit()
    {
    }


    /// IBanner - ///////////////////////////////////////////////////////////////

    bool									IBanner.enable( int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in )
    {
        // In the editor no banner is created and false is returned; params_in is ignored.
        if ( UnityEngine.Application.isEditor )
        {
            return false;
        }

        GCInMobiBanner.create_banner( refresh_frequency_in_sec, position );
        return true;
    }

    void									IBanner.disable()
    {
        GCInMobiBanner.destroy_banner();
    }

    void									IBanner.show()
    {
        GCInMobiBanner.show_banner();
    }

    void									IBanner.hide()
    {
        GCInMobiBanner.hide_banner();
    }

    void									IBanner.next()
    {
        GCInMobiBanner.refresh_banner();
    }

    #region IPlatform

    public override string  get_identity()
    {
        return "InMobi";
    }

    public override void    initialize( string callback_handler )
    {
        if ( UnityEngine.Application.isEditor )
        {
            return;
        }

        // Both handlers are registered before the ID checks, so they are set even when neither
        // kind is configured.
        GCInMobiInterstitial.set_callback_handler( callback_handler );
        GCInMobiBanner.set_callback_handler( callback_handler );

        // Each flag is set before the init it gates, so a missing ID means that bridge is never
        // initialized.
        m_banner_initialized = AppIDs.has_string_id( ValidAppIDs.InMobiBannerID );
        m_interstitial_initialized = AppIDs.has_string_id( ValidAppIDs.InMobiInterstitialID );

        if ( m_interstitial_initialized )
        {
            GCInMobiInterstitial.init( AppIDs.InMobiInterstitialID );
        }

        if ( m_banner_initialized )
        {
            GCInMobiBanner.init( AppIDs.InMobiBannerID );
        }
    }

    public override void    shutdown()
    {
        // The cast is needed because disable is an explicit IBanner implementation.
        if ( m_banner_initialized )
        {
            ( this as IBanner ).disable();
        }
        if ( m_interstitial_initialized )
        {
            // The bridge is stopped before it is destroyed.
            GCInMobiInterstitial.stop();
            GCInMobiInterstitial.destroy();
        }
    }

    public override void    enable_test_mode()
    {
        GCInMobiInterstitial.enable_test_mode();
        GCInMobiBanner.enable_test_mode();
    }

    public override void    create_platform_banner( Hashtable value_table )
    {
        GCInMobiBanner.create_platform_banner( value_table );
    }

    public override void    create_platform_interstitial( Hashtable value_table )
    {
        GCInMobiInterstitial.create_platform_interstitial( value_table );
    }
    #endregion //IPlatform
}
