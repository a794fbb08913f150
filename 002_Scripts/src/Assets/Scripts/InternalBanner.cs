using System;
using UnityEngine;

/// <summary>
/// A banner of the studio's own, promoting one of its apps. A click on it tells the listeners which app it promotes
/// (metrics, the ad system) and opens that app's page when the device is online.
/// </summary>
public class InternalBanner : MonoBehaviour
{
    public static event Action<AppType> OnTouchedBannerEvent;

    [SerializeField] private AppType m_app_type = AppType.NONE;

    private void OnClick()
    {
        if (!enabled)
        {
            return;
        }

        if (OnTouchedBannerEvent != null)
        {
            OnTouchedBannerEvent(m_app_type);
        }

        string url = URLData.Instance.get_url_by_app_type(m_app_type);
        if (!string.IsNullOrEmpty(url) && NetworkStateManager.is_connected())
        {
            Application.OpenURL(url);
        }
    }
}
