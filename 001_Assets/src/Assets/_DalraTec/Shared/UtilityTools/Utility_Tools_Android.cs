/*
 * Defines two immutable structs for a granted or failed reward, plus a static Android helper that
 * opens a store page through a Java plugin. The static constructor fetches the plugin instance
 * once, and only on Android. openMarket also returns early off Android, so _plugin is used only on
 * the platform where it is set.
 */
using UnityEngine;

public struct RewardGrantedInfo
{
    public readonly string m_provider_name;
    /// <summary>
    /// A plain int, so the amount has no fractional part.
    /// </summary>
    public readonly int    m_reward_amount;
    public readonly string m_placement_id;

    public RewardGrantedInfo( string provider_name, int reward_amount, string placement_id )
    {
        m_provider_name = provider_name;
        m_reward_amount = reward_amount;
        m_placement_id  = placement_id;
    }
}

public struct RewardFailedInfo
{
    public readonly string m_provider_name;
    public readonly string m_error_message;

    public RewardFailedInfo( string provider_name, string error_message )
    {
        m_provider_name = provider_name;
        m_error_message = error_message;
    }
}

public class UtilityToolsAndroid
{
    private static AndroidJavaObject _plugin = null;

    /// <summary>
    /// Runs once, before the first use of the class; on other platforms _plugin stays null.
    /// </summary>
    static UtilityToolsAndroid()
    {
        if( Application.platform != RuntimePlatform.Android )
        {
            return;
        }

        using( AndroidJavaClass javaClass = new AndroidJavaClass( "com.dalratec.UtilityToolsPlugin" ) )
        {
            _plugin = javaClass.CallStatic<AndroidJavaObject>( "instance" );
        }
    }

    public static void openMarket( string packageName, bool isAmazon )
    {
        if( Application.platform != RuntimePlatform.Android )
        {
            return;
        }

        // The bool is sent as an int, so isAmazon true passes 1 and false passes 0.
        _plugin.Call( "OpenMarket", packageName, ( isAmazon? 1 : 0 ) );
    }
}
