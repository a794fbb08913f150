using UnityEngine;

public enum Platform
{
    Android,
    iPhone,
    iPad,
}

// The device family and store this build is for. The game is built for Android (Google Play, or the Amazon
// Appstore when built with the AMAZON symbol, and its "unlocked" edition with AMAZON_UNLOCKED as well); the
// editor plays as that Android build.
public static class Platforms
{
#if AMAZON
    private const bool AMAZON_BUILD = true;
#else
    private const bool AMAZON_BUILD = false;
#endif

#if AMAZON_UNLOCKED
    private const bool AMAZON_UNLOCKED_BUILD = true;
#else
    private const bool AMAZON_UNLOCKED_BUILD = false;
#endif

    public static Platform platform
    {
        get
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return SystemInfo.deviceModel.StartsWith("iPad") ? Platform.iPad : Platform.iPhone;
            }
            return Platform.Android;
        }
    }

    public static bool IsAmazon
    {
        get { return platform == Platform.Android && AMAZON_BUILD; }
    }

    public static bool IsAmazonUnlocked
    {
        get { return IsAmazon && AMAZON_UNLOCKED_BUILD; }
    }
}
