/*
 * Runs the boot sequence. First it requests any queued Android permissions one at a time. Then
 * start_loading initializes core systems and races the A/B download event against a timeout.
 * Whichever fires first runs gdpr_verification, which either loads immediately or waits for the
 * GDPR prompt. load_level is the single exit. Each step is chained through static events, and
 * every handler unsubscribes before moving on so that only one subscription is live at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class LoadScene : MonoBehaviour
{
    /// <summary>
    /// Scene name handed to SceneManager.LoadSceneAsync once every gate has passed.
    /// </summary>
    [SerializeField]
    private string m_scene_to_load = "Loading";
    
    /// <summary>
    /// Only on_downloads_finished_listener sets this. The timeout coroutine reads it so that
    /// gdpr_verification does not run twice.
    /// </summary>
    private bool m_var_downloads_finished;
    private int m_leanplum_download_timeout = 15; //seconds

    private const bool ENABLE_METRICS_TEST_MODE = false;
    private Queue<CyleBex.NativeUtilities.AndroidDangerousPermissions> m_pending_android_permissions = new Queue<CyleBex.NativeUtilities.AndroidDangerousPermissions>();

    private void Awake()
    {
        if(Debug.isDebugBuild)
        {
            DebugManager.LogLevel = LogLevel.LogNone;
        }
        
        // Only debug builds queue a permission. In other builds the queue is empty and
        // request_pending_android_permission goes straight to start_loading.
        if (Debug.isDebugBuild)
        {
            m_pending_android_permissions.Enqueue(
                CyleBex.NativeUtilities.AndroidDangerousPermissions.
                    ACCESS_COARSE_LOCATION);
        }

        request_pending_android_permission();
    }

    private void request_pending_android_permission()
    {
        // Removing both listeners first means that re-entering from either callback never stacks a
        // second subscription.
        NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted -= on_request_permissions_result_granted_listener;
        NativeUtilitiesCallbackManager.OnRequestPermissionsResultDenied -= on_request_permissions_result_denied_listener;
        // Drops already-granted permissions from the front, stopping at the first one that still
        // has to be asked for.
        while (m_pending_android_permissions.Count > 0)
        {
            CyleBex.NativeUtilities.AndroidDangerousPermissions permission =
                m_pending_android_permissions.Peek();
            if(DeviceUtilities.is_permission_granted(permission))
            {
                m_pending_android_permissions.Dequeue();
            }
            else
            {
                break;
            }
        }

        if (m_pending_android_permissions.Count <= 0)
        {
            start_loading();
            return;
        }

        // Listeners are attached before the request is made, so a result delivered at once is
        // still caught. The permission is dequeued as it is requested, so each result moves on to
        // the next entry.
        NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted += 
            on_request_permissions_result_granted_listener;
        NativeUtilitiesCallbackManager.OnRequestPermissionsResultDenied +=
            on_request_permissions_result_denied_listener;
        DeviceUtilities.check_and_request_permission(
            m_pending_android_permissions.Dequeue());
    }

    private void on_request_permissions_result_granted_listener(CyleBex.NativeUtilities.AndroidDangerousPermissions permission)
    {
        request_pending_android_permission();
    }

    /// <summary>
    /// A denial continues exactly like a grant, so a refused permission never halts the boot.
    /// </summary>
    private void on_request_permissions_result_denied_listener(CyleBex.NativeUtilities.AndroidDangerousPermissions permission)
    {
        request_pending_android_permission();
    }

    private void start_loading()
    {
        ErrorDisplay.Instance.initialize();

        SaveSystem.initialize();
        Singleton<CentralMetricsHandler>.Instance.init();
        CyleBex.TimerManager.init();
        IAPManager.Instance.initialize(false);

        // A missing run count reads as 0 and marks a first run. The lambda below captures this
        // value.
        bool first_run = (PlayerPrefs.GetInt("GameBase::number_of_runs", 0) == 0);

        ABTestManager.OnDownloadsFinished += on_downloads_finished_listener;

        // A/B tests and metrics start only when the advertiser ID arrives, which can be after
        // start_loading returns.
        DeviceUtilities.OnAdvertiserIDObtained += (string advertiser_id) => {
            Singleton<ABTestManager>.Instance.initialize(advertiser_id, null);
            Metrics.initialize(advertiser_id, first_run, false);
        };

        StartCoroutine(leanplum_timeout_coroutine());

    }

    IEnumerator leanplum_timeout_coroutine()
    {
        yield return new WaitForSeconds(m_leanplum_download_timeout);

        //If Leanplum Downloads are done, no timeout
        if (m_var_downloads_finished)
        {
            yield break;
        }

        // Unsubscribing here stops a late download event from calling gdpr_verification a second
        // time.
        ABTestManager.OnDownloadsFinished -= on_downloads_finished_listener;
        gdpr_verification();
    }


    private void on_downloads_finished_listener()
    {
        m_var_downloads_finished = true;
        ABTestManager.OnDownloadsFinished -= on_downloads_finished_listener;
        gdpr_verification();
    }

    private void gdpr_verification()
    {
        if(ABVariables.GDPR_PROMPT_ENABLED.Value)
        {
            //Wait for ABVariable to determine gdpr value
            TermsOfServiceManager.OnGDPRPermissionObtained += on_gdpr_prompt_resolved;
        }
        else
        {
            load_level();
        }
    }

    private void on_gdpr_prompt_resolved(bool is_prompt_accepted)
    {
        // Unsubscribing first lets the retry through gdpr_verification subscribe again without
        // adding a duplicate handler.
        TermsOfServiceManager.OnGDPRPermissionObtained -= on_gdpr_prompt_resolved;
        
        if (is_prompt_accepted)
        {
            load_level();
        }
        else
        {
            // A declined prompt does not load. Instead, gdpr_verification is handed to
            // GameHelper.wait_to_call with 1.0f.
            GameHelper.wait_to_call(this, gdpr_verification, 1.0f,false);
        }
    }

    private void load_level()
    {
        AdSystemForPrizeClaw.Instance.initialize();
        AdSystem.AdSystemBusyTimeout = ABVariables.AD_SYSTEM_BUSY_TIMEOUT.Value;
        Metrics.Instance.MetricsLevel = ABVariables.MetricsLevel;

        // Opens the load interval that PerformanceMonitor.end_load_timer later closes.
        PerformanceMonitor.start_load_timer();
        SceneManager.LoadSceneAsync(m_scene_to_load);
    }

    private static int s_user_denied_permission_access_coarse_location_count = 0;
}
