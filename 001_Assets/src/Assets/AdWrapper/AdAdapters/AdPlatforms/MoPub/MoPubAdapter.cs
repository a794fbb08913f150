/*
 * Adapts a provider offering banners, interstitials and rewarded ads through three static bridges.
 * initialize is skipped in the editor. It stores this instance in s_instance, records which IDs
 * are configured, registers the shared handler on all three bridges and inits the configured ones.
 * The static override methods let other code init the banner or interstitial bridge with another
 * ID at run time and mark that kind available. shutdown then honors those flags. Because the
 * overrides go through s_instance, initialize must have run outside the editor first.
 */
using UnityEngine;
using System.Collections;


public sealed class MoPubAdapter : AdWrapperBase, IBanner, IInterstitial, IIncentivized
{
    /// <summary>
    /// Assigned only in initialize; the static override methods reach the instance flags through
    /// it.
    /// </summary>
    private static MoPubAdapter s_instance = null;
    private bool m_banner_available = false;
    private bool m_interstitial_available = false;
    /// <summary>
    /// Used only to gate the rewarded init in initialize.
    /// </summary>
    private bool m_incentivized_available = false;

    /// IInterstitial ///////////////////////////////////////////////////////////
    void                IInterstitial.show( string placement_alias )
    {
        GCMoPubInterstitial.request_interstitial( false );
    }

    void                IInterstitial.cache( string placement_alias )
    {
        GCMoPubInterstitial.request_interstitial( true );
    }

    void                IInterstitial.on_pause()
    {
    }

    void                IInterstitial.on_unpause()
    {
        GCMoPubInterstitial.unpaused();
    }

    void                IInterstitial.on_quit()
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

        GCMoPubBanner.create_banner( refresh_frequency_in_sec, position );
        return true;
    }

    void									IBanner.disable()
    {
        GCMoPubBanner.destroy_banner();
    }

    void									IBanner.show()
    {
        GCMoPubBanner.show_banner();
    }

    void									IBanner.hide()
    {
        GCMoPubBanner.hide_banner();
    }

    void									IBanner.next()
    {
        GCMoPubBanner.refresh_banner();
    }


    /// IIncentivized ///////////////////////////////////////////////////////////
    void                IIncentivized.show( string placement_alias )
    {
        // The alias is ignored; false shows, while cache passes true.
        GCMoPubIncentivized.request_incentivized( false );
    }

    void                IIncentivized.cache( string placement_alias )
    {
        GCMoPubIncentivized.request_incentivized( true );
    }

    void                IIncentivized.on_pause()
    {
    }

    void                IIncentivized.on_unpause()
    {
    }

    void                IIncentivized.on_quit()
    {
    }


    /// IAdWrapper - ////////////////////////////////////////////////////////////

    #region IPlatform

    public override string  get_identity()
    {
        return "MoPub";
    }

    public override void    initialize( string callback_handler )
    {
        if ( UnityEngine.Application.isEditor )
        {
            return;
        }

        // Stored before any other setup, so the override methods can reach this instance.
        s_instance = this;

        // Each flag is the has_string_id result for the matching ID.
        m_banner_available			= AppIDs.has_string_id( ValidAppIDs.MoPubBannerID );
        m_interstitial_available	= AppIDs.has_string_id( ValidAppIDs.MoPubInterstitialID );
        m_incentivized_available	= AppIDs.has_string_id( ValidAppIDs.MoPubIncentivizedID );


        GCMoPubInterstitial.set_callback_handler( callback_handler );
        GCMoPubIncentivized.set_callback_handler( callback_handler );
        GCMoPubBanner.set_callback_handler( callback_handler );

        if ( m_interstitial_available )
        {
            GCMoPubInterstitial.init( AppIDs.MoPubInterstitialID );
        }

        if ( m_banner_available )
        {
            GCMoPubBanner.init( AppIDs.MoPubBannerID );
        }

        if ( m_incentivized_available )
        {
            GCMoPubIncentivized.init( AppIDs.MoPubIncentivizedID );
        }
    }

    public override void    shutdown()
    {
        if ( m_banner_available )
        {
            ( this as IBanner ).disable();
        }
        if ( m_interstitial_available )
        {
            GCMoPubInterstitial.stop();
            GCMoPubInterstitial.destroy();
        }
    }

    public override void    enable_test_mode()
    {
    }

    public override void    create_platform_banner( Hashtable value_table )
    {
    }

    public override void    create_platform_interstitial( Hashtable value_table )
    {
    }

    public override void    create_platform_incentivized( Hashtable value_table )
    {
    }

    #endregion

    /// <summary>
    /// Precondition: initialize must have run outside the editor, since s_instance is set nowhere
    /// else.
    /// </summary>
    public static void  set_mopub_interstitial_override( string interstitial_id )
    {
        // Marking it available makes shutdown stop and destroy the interstitial bridge even if no
        // ID was configured at initialize.
        s_instance.m_interstitial_available = true;
        GCMoPubInterstitial.init( interstitial_id );
    }

    public static void  set_mopub_banner_override( string banner_id )
    {
        // Marking it available makes shutdown disable the banner even if no banner ID was
        // configured at initialize.
        s_instance.m_banner_available = true;
        GCMoPubBanner.init( banner_id );
    }
}
