/*
 * A static facade the banner adapter calls. Each call is forwarded unchanged to
 * GCAdMobBannerAndroid, which does the JNI work.
 */
using System.Collections;


public class GCAdMobBanner
{
    public static void set_callback_handler( string target )
    {
        GCAdMobBannerAndroid.set_callback_handler( target );
    }


    public static void init( string appId )
    {
        GCAdMobBannerAndroid.init( appId );
    }

    // Banners
    public static void create_banner( int refresh_frequency, AdSystemBannerPosition position )
    {
        // The position enum passes through as is; the Android class converts it to an int.
        GCAdMobBannerAndroid.create_banner( refresh_frequency, position );
    }

    public static void show_banner()
    {
        GCAdMobBannerAndroid.show_banner();
    }

    public static void hide_banner()
    {
        GCAdMobBannerAndroid.hide_banner();
    }

    public static void refresh_banner()
    {
        GCAdMobBannerAndroid.refresh_banner();
    }

    public static void destroy_banner()
    {
        GCAdMobBannerAndroid.destroy_banner();
    }
    public static void create_platform_banner( Hashtable value_table )
    {
        //delegate platform specific creation call
        GCAdMobBannerAndroid.create_platform_banner( value_table );
    }

    /// <summary>
    /// The flag is forwarded as a bool; the adapter calls this right after init.
    /// </summary>
    public static void use_smart_banners( bool enable )
    {
        GCAdMobBannerAndroid.use_smart_banners( enable );
    }
}
