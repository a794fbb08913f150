/*
 * Keeps one persistent UI manager that places the 3D cameras for the screen's aspect ratio and
 * fades a shared dimming background in and out. Awake registers the instance, picks the aspect
 * bucket and positions the cameras; refresh_camera_position can run again later and notifies
 * listeners through on_ui_camera_reposition_event. Fade requests are kept per background type as
 * requester strings in a static table. The 2D or 3D fade shows when its first requester arrives
 * and hides only after its last one leaves. While a 2D fade is shown, an active 3D world fade is
 * dismissed, and it is shown again when the 2D fade goes away.
 */
using System.Collections.Generic;
using UnityEngine;


public class UIManager : MonoBehaviourSingleton<UIManager>
{
    
    public const int STARTING_RENDER_QUEUE = 3000;
    public const float FADE_ALPHA = 0.8f;
    public const float TIMER_POLL_RATE = 0.5f;
    public const float UI_REFRESH_RATE = 0.10f;

    public static readonly YieldInstruction WAIT_FOR_TIMER = new WaitForSeconds(TIMER_POLL_RATE);            // A timer that waits 0.5 seconds. Use this to avoid GC allocs
    public static readonly YieldInstruction WAIT_FOR_UI_REFRESH = new WaitForSeconds(UI_REFRESH_RATE);       // Another timer that waits 0.1 seconds. Use this to avoid GC allocs

    /// <summary>
    /// Depth given to the 2D fade panel for the highest-priority active request. World has no entry
    /// because get_faded_target_depth never looks it up.
    /// </summary>
    static readonly Dictionary<FadedBackgroundType, int> FADED_PANEL_DEPTH = new Dictionary<FadedBackgroundType, int> 
    {
        { FadedBackgroundType.Popup, 40 },
        { FadedBackgroundType.Tutorial, 50 },
        { FadedBackgroundType.Loading, 100 }
    };

    /// <summary>
    /// Active requesters per fade type. The table is static, so every UIManager shares it. None and
    /// Invalid have no list and are rejected before any lookup, which would otherwise throw.
    /// </summary>
    static Dictionary<FadedBackgroundType, List<string>> s_faded_requests = new Dictionary<FadedBackgroundType, List<string>> 
    {
        { FadedBackgroundType.Popup, new List<string>() },
        { FadedBackgroundType.World, new List<string>() },
        { FadedBackgroundType.Tutorial, new List<string>() },
        { FadedBackgroundType.Loading, new List<string>() }
    };

    [SerializeField] protected Camera m_camera_2D;
    [SerializeField] protected Camera m_camera_3D;
    [SerializeField] protected Camera m_camera_3D_focus;
    [SerializeField] protected UIPanel m_panel_fade_background_2D;
    [SerializeField] protected TweenAlpha m_tween_fade_background_2D_show;
    [SerializeField] protected TweenAlpha m_tween_fade_background_2D_dismiss;
    [SerializeField] protected TweenAlpha m_tween_fade_background_3D_show;
    [SerializeField] protected TweenAlpha m_tween_fade_background_3D_dismiss;

    /// <summary>
    /// Local positions for both 3D cameras, one for each aspect ratio bucket chosen in Awake.
    /// </summary>
    [SerializeField] protected Vector3 m_camera_3D_position_3_4 = Vector3.zero;
    [SerializeField] protected Vector3 m_camera_3D_position_9_16 = Vector3.zero;
    [SerializeField] protected Vector3 m_camera_3D_position_9_18 = Vector3.zero;

    public static AspectRatio AspectRatio { get; private set; }
    public Camera Camera2D { get { return m_camera_2D; } }
    public Camera Camera3D { get { return m_camera_3D; } }

#region System Events
    public void Awake()
    {
        MonoBehaviourSingleton<UIManager>.Instance = this;
        MonoBehaviour.DontDestroyOnLoad(this);

        // Width over height, bucketed: 0.75 or more is 3:4, 0.5 or less is 9:18, anything between
        // is 9:16. Example: 1080x1920 gives 0.5625, so 9:16, and 1080x2160 gives exactly 0.5, so
        // 9:18.
        float screen_ratio = ((float)Screen.width) / ((float)Screen.height);
        if (screen_ratio > 0.75f || Mathf.Approximately(screen_ratio, 0.75f))
            UIManager.AspectRatio = AspectRatio.Ratio_3_4;
        else if (screen_ratio < 0.5f || Mathf.Approximately(screen_ratio, 0.5f))
            UIManager.AspectRatio = AspectRatio.Ratio_9_18;
        else UIManager.AspectRatio = AspectRatio.Ratio_9_16;

        refresh_camera_position();
    }

    /// <summary>
    /// Copies the stored position for the current AspectRatio onto both 3D cameras so they stay
    /// aligned, activates them, then raises the reposition event. If AspectRatio matches no case,
    /// the 3D camera keeps its current position and the focus camera is moved onto it.
    /// </summary>
    public void refresh_camera_position()
    {
        Vector3 local_position = m_camera_3D.transform.localPosition;

        switch (AspectRatio)
        {
            case AspectRatio.Ratio_3_4:
                local_position = m_camera_3D_position_3_4;
                break;
            case AspectRatio.Ratio_9_16:
                local_position = m_camera_3D_position_9_16;
                break;
            case AspectRatio.Ratio_9_18:
                local_position = m_camera_3D_position_9_18;
                break;
        }
        
        m_camera_3D.transform.localPosition = local_position;
        m_camera_3D_focus.transform.localPosition = local_position;
        NGUITools.SetActive(m_camera_3D, true);
        NGUITools.SetActive(m_camera_3D_focus, true);

        if (on_ui_camera_reposition_event != null)
            on_ui_camera_reposition_event();
    }

    public static event System.Action on_ui_camera_reposition_event = null;
#endregion

    public void shut_down()
    {
        NGUITools.SetActive(this, false);
    }

    /// <summary>
    /// Passes this component to GameHelper.wait_to_call to run action after delay seconds, or at
    /// the end of the frame.
    /// </summary>
    public void ui_wait_to_call(System.Action action, float delay = 0, bool end_of_frame = false)
    {
        GameHelper.wait_to_call(this, action, delay, end_of_frame);
    }

#region Faded Background
    /// <summary>
    /// Unknown or empty requesters are ignored, so a stray disable cannot remove another caller's
    /// request. Hiding is never instant from this path.
    /// </summary>
    public void disable_faded_background(string requester, FadedBackgroundType faded_background_type)
    {
        if (FadedBackgroundType.None == faded_background_type || FadedBackgroundType.Invalid == faded_background_type)
            return;

        if (string.IsNullOrEmpty(requester) || !s_faded_requests[faded_background_type].Contains(requester))
            return;

        s_faded_requests[faded_background_type].Remove(requester);

        toggle_faded_background(false, faded_background_type, false);
    }

    /// <summary>
    /// A repeated enable from the same requester is ignored, so a single disable always balances
    /// it.
    /// </summary>
    public void enable_faded_background(string requester, FadedBackgroundType faded_background_type, bool is_instant = false)
    {
        if (FadedBackgroundType.None == faded_background_type || FadedBackgroundType.Invalid == faded_background_type)
            return;

        if (string.IsNullOrEmpty(requester) || s_faded_requests[faded_background_type].Contains(requester))
            return;

        s_faded_requests[faded_background_type].Add(requester);

        toggle_faded_background(true, faded_background_type, is_instant);
    }

    /// <summary>
    /// Popup, Tutorial and Loading all share the one 2D panel, so their counts are summed; the 3D
    /// layer counts only World.
    /// </summary>
    int get_faded_request_count(bool is_3D)
    {
        if (is_3D)
            return get_faded_request_count(FadedBackgroundType.World);

        return get_faded_request_count(FadedBackgroundType.Popup) + 
               get_faded_request_count(FadedBackgroundType.Tutorial) + 
               get_faded_request_count(FadedBackgroundType.Loading);
    }

    int get_faded_request_count(FadedBackgroundType faded_background_type)
    {
        return s_faded_requests[faded_background_type].Count;
    }

    /// <summary>
    /// Priority is Loading (100), then Tutorial (50), then Popup (40). With no active 2D request it
    /// still returns Popup's 40.
    /// </summary>
    int get_faded_target_depth()
    {
        if (get_faded_request_count(FadedBackgroundType.Loading) > 0)
            return FADED_PANEL_DEPTH[FadedBackgroundType.Loading];

        if (get_faded_request_count(FadedBackgroundType.Tutorial) > 0)
            return FADED_PANEL_DEPTH[FadedBackgroundType.Tutorial];
        
        return FADED_PANEL_DEPTH[FadedBackgroundType.Popup];
    }

    /// <summary>
    /// All four tweens are stopped first so a show and a dismiss never run at once. The chosen
    /// tween targets FADE_ALPHA to show or 0 to hide.
    /// </summary>
    void play_faded_background_tweens(bool visible, bool is_3D, bool is_instant)
    {
        TweenHelper.stop(m_tween_fade_background_2D_dismiss);
        TweenHelper.stop(m_tween_fade_background_2D_show);
        TweenHelper.stop(m_tween_fade_background_3D_dismiss);
        TweenHelper.stop(m_tween_fade_background_3D_show);

        TweenAlpha show_tween = null;
        TweenAlpha dismiss_tween = null;
        TweenAlpha tween_ref = null;

        if (is_3D)
        {
            dismiss_tween = m_tween_fade_background_3D_dismiss;
            show_tween = m_tween_fade_background_3D_show;
        }
        else 
        {
            dismiss_tween = m_tween_fade_background_2D_dismiss;
            show_tween = m_tween_fade_background_2D_show;
        }

        tween_ref = visible ? show_tween : dismiss_tween;
        tween_ref.to = visible ? FADE_ALPHA : 0;
        
        // Instant requests, and a tween whose current value is about 0.10, go to TweenHelper.skip
        // instead of being played.
        if (is_instant || Mathf.Approximately(tween_ref.value, 0.10f))
        {
            TweenHelper.skip(tween_ref);
            return;
        }

        // Starting from the current value lets an interrupted fade continue from where it stopped
        // instead of jumping.
        tween_ref.from = tween_ref.value;
        TweenHelper.play(tween_ref, true, true);
    }

    void toggle_faded_background(bool visible, FadedBackgroundType faded_background_type, bool is_instant)
    {
        // Depth is updated on every call, even when visibility does not change. For example,
        // adding a Loading request raises an already visible Tutorial fade from 50 to 100.
        m_panel_fade_background_2D.depth = get_faded_target_depth();

        bool is_3D = faded_background_type.Equals(FadedBackgroundType.World);

        // Only transitions act: a show plays when this layer's count has just become 1, and a hide
        // plays when it has just reached 0. Example: two Popup requests followed by one disable
        // leave a count of 1, so the fade stays.
        if (visible && get_faded_request_count(is_3D) != 1)
            return;
        else if (!visible && get_faded_request_count(is_3D) != 0)
            return;

        // A 2D change plays the opposite change on an active World fade, so the two backgrounds
        // are not shown together.
        if (!is_3D && get_faded_request_count(true) > 0)
            play_faded_background_tweens(!visible, true, is_instant);

        play_faded_background_tweens(visible, is_3D, is_instant);
    }
#endregion

}
