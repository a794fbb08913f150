/*
 * Forwards each IBanner call directly to the static GCiAdBanner bridge. initialize registers the
 * callback handler and initializes the bridge with no editor or ID check. shutdown disables the
 * banner unconditionally. Only enable has an editor guard, and it returns false there.
 */
using UnityEngine;
using System.Collections;


public sealed class IAdAdapter2 : AdWrapperBase, IBanner
{
    /// IBanner - ///////////////////////////////////////////////////////////////

    bool									IBanner.enable( int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in )
    {
        // In the editor no banner is created and false is returned; params_in is ignored.
        if ( UnityEngine.Application.isEditor )
        {
            return false;
        }

        GCiAdBanner.create_banner( refresh_frequency_in_sec, position );
        return true;
    }

    void									IBanner.disable()
    {
        GCiAdBanner.destroy_banner();
    }

    void									IBanner.show()
    {
        GCiAdBanner.show_banner();
    }

    void									IBanner.hide()
    {
        GCiAdBanner.hide_banner();
    }

    void									IBanner.next()
    {
        GCiAdBanner.refresh_banner();
    }

    #region AdWrapper

    public override string    get_identity()
    {
        return "iAd";
    }

    public override void initialize( string callback_handler )
    {
        GCiAdBanner.set_callback_handler( callback_handler );
        GCiAdBanner.init();
    }

    /// <summary>
    /// The IBanner members are explicit implementations, so disable is reached through a cast.
    /// </summary>
    public override void shutdown()
    {
        ( this as IBanner ).disable();
    }

    public override void enable_test_mode()
    {
    }

    public override void create_platform_banner( Hashtable value_table )
    {
        GCiAdBanner.create_platform_banner( value_table );
    }

    public override void create_platform_interstitial( Hashtable value_table )
    {
    }

    #endregion //AdWrapperBase
}
