/*
 * Adapts an interstitial provider and routes each show or cache request by placement alias. The
 * alias equal to m_more_apps_name goes to the more-apps request and any other alias goes to the
 * plain interstitial request. In both methods, false means show and true means cache. initialize
 * needs a non-editor run plus both an ID and a signature. Only then does it store the static
 * instance, register callbacks, init the bridge and mark m_initialized. shutdown stops and
 * destroys the bridge and clears the static instance only in that state.
 */
using UnityEngine;
using System.Collections;

public sealed class ChartboostAdapter : AdWrapperBase, IInterstitial
{
    /// <summary>
    /// Assigned by initialize and cleared by shutdown.
    /// </summary>
    private static ChartboostAdapter s_instance = null;
    private bool m_initialized = false;
    /// <summary>
    /// Until this is set in the inspector, no real placement is likely to equal the default value,
    /// so every request takes the plain interstitial path.
    /// </summary>
    [SerializeField] private string m_more_apps_name = "UNINITIALIZED_MORE_APPS";


    /// IInterstitial ///////////////////////////////////////////////////////////

    void                        IInterstitial.show( string placement_alias )
    {
        // Ordinal string equality; a null alias does not match the default field value and falls
        // to the interstitial branch.
        if ( placement_alias == m_more_apps_name )
        {
            GCChartboostInterstitial.request_more_apps( false );
        }
        else
        {
            GCChartboostInterstitial.request_interstitial( false );
        }
    }

    /// <summary>
    /// Same alias routing as show, but passing true selects caching instead of display.
    /// </summary>
    void                        IInterstitial.cache( string placement_alias )
    {
        if ( placement_alias == m_more_apps_name )
        {
            GCChartboostInterstitial.request_more_apps( true );
        }
        else
        {
            GCChartboostInterstitial.request_interstitial( true );
        }
    }

    void                        IInterstitial.on_pause()
    {
    }

    void                        IInterstitial.on_unpause()
    {
        // Only the resume notification is forwarded; pause is not.
        GCChartboostInterstitial.unpaused();
    }

    void                        IInterstitial.on_quit()
    {
    }


    /// AdWrapper ///////////////////////////////////////////////////////////////

    #region AdWrapperBase

    public override string      get_identity()
    {
        return "Chartboost";
    }

    public override void        initialize( string callback_handler )
    {
        if ( UnityEngine.Application.isEditor )
        {
            return;
        }
        // Either value missing leaves the adapter uninitialized and the bridge untouched.
        if ( !AppIDs.has_string_id( ValidAppIDs.ChartboostID ) || !AppIDs.has_string_id( ValidAppIDs.ChartboostSignature ) )
        {
            return;
        }

        s_instance = this;
        GCChartboostInterstitial.set_callback_handler( callback_handler );
        GCChartboostInterstitial.init( AppIDs.ChartboostID, AppIDs.ChartboostSignature );

        m_initialized = true;
    }

    public override void        shutdown()
    {
        if ( !m_initialized || UnityEngine.Application.isEditor )
        {
            return;
        }

        // The bridge is stopped before it is destroyed.
        GCChartboostInterstitial.stop();
        GCChartboostInterstitial.destroy();
        s_instance = null;
    }

    public override void        enable_test_mode()
    {
        // Unlike initialize, this is not gated on the editor or on m_initialized.
        GCChartboostInterstitial.enable_sdk_logging();
    }

    public override void        create_platform_banner( Hashtable value_table )
    {
    }

    public override void        create_platform_interstitial( Hashtable value_table )
    {
        GCChartboostInterstitial.create_platform_interstitial( value_table );
    }

    #endregion //AdWrapperBase
}
