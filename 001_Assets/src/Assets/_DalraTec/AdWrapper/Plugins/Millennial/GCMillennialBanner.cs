/*
 * A static facade that forwards every banner call unchanged to GCMillennialBannerAndroid, so the
 * adapter calls one static class per operation.
 */
using UnityEngine;

using System.Collections;



/// pure statics to make this porting super easy
public class GCMillennialBanner
{
    public static void set_callback_handler(string target)
    {
        GCMillennialBannerAndroid.set_callback_handler(target);
    }


    public static void enable_sdk_logging()
    {
        GCMillennialBannerAndroid.enable_sdk_logging();
    }

    public static void init(string appId)
    {
        GCMillennialBannerAndroid.init(appId);
    }

    // Banners
    public static void create_banner(int refresh_frequency, AdSystemBannerPosition position)
    {
        // The position enum passes through unconverted; any int conversion is left to the Android
        // class.
        GCMillennialBannerAndroid.create_banner(refresh_frequency, position);
    }

    public static void show_banner()
    {
        GCMillennialBannerAndroid.show_banner();
    }

    public static void hide_banner()
    {
        GCMillennialBannerAndroid.hide_banner();
    }

    public static void refresh_banner()
    {
        GCMillennialBannerAndroid.refresh_banner();
    }

    public static void destroy_banner()
    {
        GCMillennialBannerAndroid.destroy_banner();
    }

    public static void create_platform_banner( Hashtable value_table )
    {
        GCMillennialBannerAndroid.create_platform_banner( value_table );
    }
}
