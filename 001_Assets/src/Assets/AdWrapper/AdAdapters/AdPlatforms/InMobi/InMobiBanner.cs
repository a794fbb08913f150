/*
 * A static facade that forwards every banner call unchanged to GCInMobiBannerAndroid, giving the
 * adapter one entry point per operation with no added logic.
 */
using System.Collections;

/// pure statics to make this porting super easy
public class GCInMobiBanner
{
    public static void set_callback_handler( string target )
    {
        GCInMobiBannerAndroid.set_callback_handler( target );
    }


    public static void enable_sdk_logging()
    {
        GCInMobiBannerAndroid.enable_sdk_logging();
    }

    public static void enable_test_mode()
    {
        GCInMobiBannerAndroid.enable_test_mode();
    }

    public static void init( string appId )
    {
        GCInMobiBannerAndroid.init( appId );
    }

    // Banners
    public static void create_banner( int refresh_frequency, AdSystemBannerPosition position )
    {
        // Arguments pass through as given; the enum-to-int conversion happens in the Android
        // class.
        GCInMobiBannerAndroid.create_banner( refresh_frequency, position );
    }

    public static void show_banner()
    {
        GCInMobiBannerAndroid.show_banner();
    }

    public static void hide_banner()
    {
        GCInMobiBannerAndroid.hide_banner();
    }

    public static void refresh_banner()
    {
        GCInMobiBannerAndroid.refresh_banner();
    }

    public static void destroy_banner()
    {
        GCInMobiBannerAndroid.destroy_banner();
    }

    public static void create_platform_banner( Hashtable value_table )
    {
        GCInMobiBannerAndroid.create_platform_banner( value_table );
    }
}
