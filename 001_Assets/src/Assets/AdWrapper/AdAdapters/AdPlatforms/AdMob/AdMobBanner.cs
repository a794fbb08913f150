/*
 * Forwards each IBanner call to the static GCAdMobBanner bridge so the ad wrapper can drive one
 * banner provider. initialize must run first. It registers the callback handler, initializes the
 * bridge with the configured app ID and applies the smart-banner setting. It returns early in the
 * editor or when no app ID is configured, which leaves m_initialized false. shutdown tears the
 * banner down only after a completed initialize.
 */
using UnityEngine;
using System.Collections;

public sealed class AdMobAdapter : AdWrapperBase, IBanner
{
    /// <summary>
    /// Set only as the last step of initialize; shutdown checks it so an adapter that never
    /// finished setup doesn't destroy a banner.
    /// </summary>
    private bool m_initialized = false;
    /// <summary>
    /// Editable in the inspector and read only inside initialize, so a change takes effect at the
    /// next initialize.
    /// </summary>
    [SerializeField] private bool m_use_smart_banners = true;


    /// IBanner - ///////////////////////////////////////////////////////////////

    bool                     IBanner.enable( int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in )
    {
        // The editor has no native plugin, so returning false tells the caller no banner was
        // created; params_in is not used.
        if ( UnityEngine.Application.isEditor )
        {
            return false;
        }

        GCAdMobBanner.create_banner( refresh_frequency_in_sec, position );
        return true;
    }

    void                     IBanner.disable()
    {
        GCAdMobBanner.destroy_banner();
    }

    void                     IBanner.show()
    {
        GCAdMobBanner.show_banner();
    }

    void                     IBanner.hide()
    {
        GCAdMobBanner.hide_banner();
    }

    void                     IBanner.next()
    {
        GCAdMobBanner.refresh_banner();
    }

    #region AdWrapperBase

    public override string    get_identity()
    {
        return "AdMob";
    }

    public override void    initialize( string callback_handler )
    {
        if ( UnityEngine.Application.isEditor )
        {
            return;
        }

        // With no configured ID the bridge is never touched and m_initialized stays false.
        if ( !AppIDs.has_string_id( ValidAppIDs.AdMobID ) )
        {
            return;
        }

        GCAdMobBanner.set_callback_handler( callback_handler );
        GCAdMobBanner.init( AppIDs.AdMobID );
        GCAdMobBanner.use_smart_banners( m_use_smart_banners );

        m_initialized = true;
    }

    public override void    shutdown()
    {
        // Skips teardown whenever initialize returned early, which covers every editor run. The
        // cast below is needed because the IBanner members are explicit interface implementations.
        if ( !m_initialized || UnityEngine.Application.isEditor )
        {
            return;
        }

        ( this as IBanner ).disable();
    }

    public override void    enable_test_mode()
    {
    }

    public override void    create_platform_banner( Hashtable value_table )
    {
        // The table is passed straight through; this path does not check m_initialized.
        GCAdMobBanner.create_platform_banner( value_table );
    }

    public override void    create_platform_interstitial( Hashtable value_table )
    {
    }

    #endregion //AdWrapperBase
}
