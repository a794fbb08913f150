/*
 * Adapts an interstitial provider that takes the placement alias directly for both show and cache.
 * initialize is skipped in the editor and requires both an ID and a secret. Only then does it
 * register callbacks, init the bridge and set m_initialized. shutdown checks that flag before
 * stopping and destroying the bridge.
 */
using UnityEngine;
using System.Collections;

public sealed class UpsightAdapter : AdWrapperBase, IInterstitial
{
    private bool m_initialized = false;


    /// IInterstitial ///////////////////////////////////////////////////////////

    void                    IInterstitial.show(string placement_alias)
    {
        // Not gated on m_initialized; the alias goes straight to the bridge.
        GCUpsightInterstitial.show_interstitial( placement_alias );
    }

    void                    IInterstitial.cache(string placement_alias)
    {
        GCUpsightInterstitial.cache_interstitial( placement_alias );
    }

    void                    IInterstitial.on_pause()
    {
    }

    void                    IInterstitial.on_unpause()
    {
        GCUpsightInterstitial.unpaused();
    }

    void                    IInterstitial.on_quit()
    {
    }


    /// AdWrapper ///////////////////////////////////////////////////////////////

    #region AdWrapperBase

    public override string  get_identity()
    {
        return "Upsight";
    }

    public override void    initialize( string callback_handler )
    {
        if ( UnityEngine.Application.isEditor )
        {
            return;
        }

        // Either value missing leaves the bridge uninitialized and m_initialized false.
        if ( !AppIDs.has_string_id( ValidAppIDs.PlayhavenID ) || !AppIDs.has_string_id( ValidAppIDs.PlayhavenSecret ) )
        {
            return;
        }

        GCUpsightInterstitial.set_callback_handler( callback_handler );
        // The secret is passed before the ID, the reverse of the order checked above.
        GCUpsightInterstitial.init( AppIDs.PlayhavenSecret, AppIDs.PlayhavenID );

        m_initialized = true;
    }

    public override void    shutdown()
    {
        // Teardown stops the bridge before destroying it, and only after a completed initialize.
        if ( m_initialized )
        {
            GCUpsightInterstitial.stop();
            GCUpsightInterstitial.destroy();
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
        GCUpsightInterstitial.create_platform_interstitial( value_table );
    }

    #endregion //AdWrapperBase
}
