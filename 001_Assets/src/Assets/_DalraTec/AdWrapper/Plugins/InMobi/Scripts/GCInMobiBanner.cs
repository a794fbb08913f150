/*
 * A JNI bridge for the banner plugin. A lazily created Java object, cached in s_plugin, receives
 * each call by Java method name with boxed arguments. The first call looks up the class and calls
 * its static "instance" method; later calls reuse the cached object. Positions cross as integers
 * and tables as JSON strings.
 */
using UnityEngine;
using System.Collections;


public class GCInMobiBannerAndroid
{
    private static AndroidJavaObject s_plugin;

    private static AndroidJavaObject plugin_instance()
    {
		// The lookup runs only while the cache is null, so a null result from Java is retried on
		// the next call.
		if ( s_plugin == null )
		{
			// The using block releases the class handle; only the returned instance is kept.
			using (AndroidJavaClass pluginObject = new AndroidJavaClass("com.dalratec.GCInMobiAndroid"))
			{
				s_plugin = pluginObject.CallStatic<AndroidJavaObject>("instance",new object[0]);
			}
		}

        return s_plugin;
    }


    public static void set_callback_handler( string target )
    {
        plugin_instance().Call( "set_callback_object", new object[] { target } );
    }

    public static void enable_sdk_logging()
    {
        // The Java method name here is specific to banner logging, unlike the shared names used by
        // the other calls.
        plugin_instance().Call( "enable_sdk_logging_banner", new object[] { } );
    }

    public static void enable_test_mode()
    {
        plugin_instance().Call( "enable_test_mode", new object[] { } );
    }

    public static void init( string appId )
    {
        plugin_instance().Call( "init_banner", new object[] { appId } );
    }

    // Banners
    public static void create_banner( int refresh_frequency, AdSystemBannerPosition position )
    {
        // The enum is cast to its underlying int so Java receives a plain integer.
        plugin_instance().Call( "banner_enable", new object[] { refresh_frequency, ( int ) position } );
    }

    public static void show_banner()
    {
        plugin_instance().Call( "banner_show", new object[] { } );
    }

    public static void hide_banner()
    {
        plugin_instance().Call( "banner_hide", new object[] { } );
    }

    public static void refresh_banner()
    {
        plugin_instance().Call( "banner_next", new object[] { } );
    }

    public static void destroy_banner()
    {
        plugin_instance().Call( "banner_disable", new object[] { } );
    }

    public static void create_platform_banner( Hashtable value_table )
    {
        // The table is serialized with the to_json extension into a single string argument.
        plugin_instance().Call( "create_platform_banner", new object[] { value_table.to_json() } );
    }
}
