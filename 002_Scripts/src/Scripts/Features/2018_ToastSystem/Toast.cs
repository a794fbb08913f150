/*
 * Shows one promotional "toast" at a time in the game's UI. Toast is the base class for each
 * prompt, and ToastManager is a scene singleton that drives them. Once ToastManager.init has run,
 * Update counts up to RefreshFrequency, builds a weighted pool from the toasts whose can_show
 * passes, picks one and shows it. A hide coroutine removes it after that toast's Duration, unless
 * a registered UI click removes it first. The current toast is published as an integer through a
 * named value, and a scene without "bedroom" or "spaceland" in its name shuts the system down.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Globalization;
using Debug = UnityEngine.Debug;

public abstract class Toast : MonoBehaviour
{
    /// <summary>
    /// Raised from show with the subclass's metric dictionary each time a toast is displayed.
    /// </summary>
    public static event Action<Dictionary<string, string>> on_toast_displayed_event;

    /// <summary>
    /// Raised from click, before the toast's action runs, but only when the internet check passes.
    /// </summary>
    public static event Action<Dictionary<string, string>> on_toast_pressed_event;

    /// <summary>
    /// Links a subclass to its ToastType, which ToastManager uses to look toasts up and to build
    /// its pool.
    /// </summary>
    public abstract ToastManager.ToastType Identifier { get; }

    public float Duration
    {
        get
        {
            return this.m_duration;
        }
    }

    /// <summary>
    /// Caches the player and this toast's transform. It also flags space levels by a
    /// case-insensitive "space" match on the active scene name, which lets subclasses bypass their
    /// level gates there.
    /// </summary>
    public virtual void init()
    {
        this.m_start_trans = base.gameObject.transform;
        this.m_player = Player.get_instance();
        string name = SceneManager.GetActiveScene().name;
        if (name.contains("space", StringComparison.OrdinalIgnoreCase))
        {
            this.m_is_on_space_level = true;
        }
    }

    public virtual bool can_show()
    {
        return true;
    }

    /// <summary>
    /// When the toast needs internet and the device is offline, this shows a no-connection message
    /// and returns before the pressed event and do_action. ToastManager still hides the toast
    /// afterwards.
    /// </summary>
    public void click()
    {
        if (this.m_requires_internet && !NetworkStateManager.is_connected())
        {
            GameUIManager gameUIManager = GameUIManager.get_instance();
            bool flag = gameUIManager;
            if (flag)
            {
                gameUIManager.display_no_internet_connection_message();
            }
            return;
        }
        this.m_is_clickable = false;
        if (on_toast_pressed_event != null)
        {
            on_toast_pressed_event(generate_metric_data());
        }
        this.do_action();
    }

    /// <summary>
    /// Marks the toast clickable and reports it as displayed. Overrides should call this base
    /// method.
    /// </summary>
    public virtual void show()
    {
        this.m_is_clickable = true;

        if (on_toast_displayed_event != null)
        {
            on_toast_displayed_event(generate_metric_data());
        }
    }

    public virtual void hide()
    {
        this.m_is_clickable = false;
    }

    /// <summary>
    /// The subclass-specific response to a successful press.
    /// </summary>
    protected abstract void do_action();

    /// <summary>
    /// Builds the key/value payload sent with the displayed and pressed events.
    /// </summary>
    protected abstract Dictionary<string, string> generate_metric_data();

    protected const float FREE_TEXT_PULSATE_SCALE_MODIFIER = 1.24f;

    protected const float TEXT_PULSE_DURATION_INVERSE = 1.5f;

    /// <summary>
    /// Seconds a shown toast stays up before ToastManager's hide coroutine removes it.
    /// </summary>
    [SerializeField]
    protected float m_duration = 15f;

    protected Player m_player;

    protected Transform m_start_trans;

    protected bool m_is_on_space_level;

    protected bool m_is_clickable;

    /// <summary>
    /// Defaults to true, so every subclass shown here blocks presses while offline.
    /// </summary>
    protected bool m_requires_internet = true;
}

public class ToastManager : MonoBehaviour
{
    /// <summary>
    /// The integer values of this enum are registered as click callback arguments and written to
    /// the current-toast named value, with -1 meaning none. COUNT is not a real toast.
    /// </summary>
    public enum ToastType
    {
        INVALID = -1,
        Offerwall,
        RateUs,
        VideoItem,
        COUNT
    }

    /// <summary>
    /// The toast on screen now, or null. While it is null, Update advances the refresh timer.
    /// </summary>
    public Toast CurrentToast { get; private set; }

    public float CurrentRefreshTime { get; private set; }

    public bool SystemActive { get; private set; }

    public float RefreshFrequency
    {
        get
        {
            return this.m_toast_frequency;
        }
    }

    public static ToastManager get_instance()
    {
        return ToastManager.s_instance;
    }

    /// <summary>
    /// The first instance becomes the singleton and subscribes to scene changes. Any later instance
    /// only logs an error and is never returned by get_instance.
    /// </summary>
    private void Awake()
    {
        bool flag = !ToastManager.s_instance;
        if (flag)
        {
            ToastManager.s_instance = this;
            SceneManager.activeSceneChanged += this.on_active_scene_changed_listener;
        }
        else
        {
            Debug.LogError("More than one ToastManager in scene!");
        }
    }

    /// <summary>
    /// Must run before Update does anything, since SystemActive starts false. Seeding the timer at
    /// RefreshFrequency - 2 makes the first toast appear about two seconds after init. With the
    /// default frequency of 30, later toasts wait a full 30 seconds after the previous one hides.
    /// </summary>
    public void init(Player player)
    {
        foreach (Toast toast in this.m_toasts)
        {
            toast.init();
        }
        this.CurrentToast = null;
        this.SystemActive = true;
        this.CurrentRefreshTime = this.RefreshFrequency - 2f;
        CallbackRegistry.register_callback("ToastManager.click_toast", new CallbackRegistryDelegate(this.on_toast_click));
        // The current-toast named value starts at -1, meaning no toast is shown.
        this.m_current_enabled_toast = NamedValueRegistry.Root.set_int("ToastManager.current_toast", -1);
        this.m_toast_prefab = ResourceManager.create(this.m_toast_resource, base.gameObject.transform, true);
    }

    /// <summary>
    /// Callback for "ToastManager.click_toast". An integer that matches no toast's Identifier makes
    /// toast_from_type return null, so nothing happens.
    /// </summary>
    private void on_toast_click(int toast_value, GameObject game_object)
    {
        ToastManager.ToastType toast_type = ToastManager.ToastType.INVALID;
        try
        {
            toast_type = (ToastManager.ToastType)toast_value;
        }
        catch (Exception)
        {
            return;
        }
        Toast toast = this.toast_from_type(toast_type);
        bool flag2 = toast == null;
        if (!flag2)
        {
            toast.click();
            this.hide_toast();
        }
    }

    /// <summary>
    /// Linear search of the serialized toasts. It returns the first toast with the given
    /// identifier, or null.
    /// </summary>
    private Toast toast_from_type(ToastManager.ToastType which)
    {
        foreach (Toast toast in this.m_toasts)
        {
            bool flag = toast.Identifier == which;
            if (flag)
            {
                return toast;
            }
        }
        return null;
    }

    /// <summary>
    /// Leaving for any scene whose name contains neither "bedroom" nor "spaceland" turns the system
    /// off, hides the toast and destroys the toast prefab. Nothing in this listener turns
    /// SystemActive back on, so a later init call is needed.
    /// </summary>
    private void on_active_scene_changed_listener(Scene replaced, Scene incoming)
    {
        bool flag = !incoming.name.contains("bedroom", StringComparison.InvariantCultureIgnoreCase) && !incoming.name.contains("spaceland", StringComparison.InvariantCultureIgnoreCase);
        if (flag)
        {
            this.SystemActive = false;
            this.hide_toast();
            UnityEngine.Object.Destroy(this.m_toast_prefab);
            this.m_toast_prefab = null;
        }
    }

    /// <summary>
    /// The refresh timer only advances while no toast is showing, so it measures the gap after a
    /// hide, not the time between shows.
    /// </summary>
    public void Update()
    {
        bool flag = !this.SystemActive;
        if (!flag)
        {
            bool flag2 = this.CurrentToast == null;
            if (flag2)
            {
                this.CurrentRefreshTime += Time.deltaTime;
                bool flag3 = this.CurrentRefreshTime >= this.RefreshFrequency;
                if (flag3)
                {
                    // The timer is reset even when choose_toast finds nothing. In that case
                    // show_toast returns early and the next try comes one full RefreshFrequency
                    // later.
                    this.CurrentRefreshTime = 0f;
                    this.choose_toast();
                    this.show_toast();
                }
            }
        }
    }

    /// <summary>
    /// Returns a copy of the list, so callers can change it without touching the serialized array.
    /// </summary>
    public List<Toast> get_toasts()
    {
        return new List<Toast>(this.m_toasts);
    }

    /// <summary>
    /// Each showable toast is added once per unit of its A/B weight, keyed by its identifier name.
    /// For example, weights Offerwall 3 and RateUs 1 give the pool [Offerwall, Offerwall,
    /// Offerwall, RateUs]. A weight of 0 leaves a toast out. If the pool is empty, CurrentToast
    /// stays null.
    /// </summary>
    private void choose_toast()
    {
        this.m_toast_pool.Clear();
        foreach (Toast toast in this.m_toasts)
        {
            bool flag = toast.can_show();
            if (flag)
            {
                for (int i = 0; i < ABVariables.TOAST_WEIGHTS[toast.Identifier.ToString()].Value; i++)
                {
                    this.m_toast_pool.Add(toast.Identifier);
                }
            }
        }
        bool flag2 = this.m_toast_pool.Count < 1;
        if (!flag2)
        {
            ToastManager.ToastType toast_type = this.m_toast_pool.get_random_entry<ToastManager.ToastType>();
            this.CurrentToast = this.toast_from_type(toast_type);
        }
    }

    /// <summary>
    /// Recreates the prefab if a scene change destroyed it. It then publishes the toast's
    /// identifier and starts the timed hide, keeping that coroutine so hide_toast can cancel it.
    /// </summary>
    public void show_toast()
    {
        bool flag = this.CurrentToast == null;
        if (!flag)
        {
            bool flag2 = this.m_toast_prefab == null;
            if (flag2)
            {
                this.m_toast_prefab = ResourceManager.create(this.m_toast_resource, base.gameObject.transform, true);
            }
            try
            {
                this.m_current_enabled_toast.set_value((int)this.CurrentToast.Identifier);
            }
            catch (KeyNotFoundException)
            {
                this.m_current_enabled_toast.set_value(-1);
            }
            this.CurrentToast.show();
            this.m_current_hide_coroutine = base.StartCoroutine(this.hide_toast_coroutine());
        }
    }

    /// <summary>
    /// Resets the published identifier to -1, tells the toast to hide and clears CurrentToast,
    /// which lets Update start counting again. It also stops any pending timed hide, so a click
    /// cannot be followed by a second hide for the same toast.
    /// </summary>
    private void hide_toast()
    {
        bool flag = this.CurrentToast == null;
        if (!flag)
        {
            this.m_current_enabled_toast.set_value(-1);
            this.CurrentToast.hide();
            this.CurrentToast = null;
            bool flag2 = this.m_current_hide_coroutine != null;
            if (flag2)
            {
                base.StopCoroutine(this.m_current_hide_coroutine);
                this.m_current_hide_coroutine = null;
            }
        }
    }

    /// <summary>
    /// Reads Duration when it starts, so changing Duration later does not affect a toast already
    /// showing.
    /// </summary>
    public System.Collections.IEnumerator hide_toast_coroutine()
    {
        bool current_toast_is_null = this.CurrentToast == null;
        if (!current_toast_is_null)
        {
            yield return new WaitForSeconds(this.CurrentToast.Duration);
            this.hide_toast();
        }
        yield break;
    }

    /// <summary>
    /// Because of the Conditional attributes, the compiler drops calls to this method unless DEBUG
    /// or UNITY_EDITOR is defined.
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void force_show_toast(Toast toast)
    {
        bool flag = this.CurrentToast == null;
        if (flag)
        {
            this.CurrentToast = toast;
            this.show_toast();
        }
        else
        {
            this.hide_toast();
            base.StartCoroutine(this.force_display_toast(toast));
        }
    }

    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void force_hide_toast()
    {
        this.hide_toast();
    }

    private System.Collections.IEnumerator force_display_toast(Toast toast)
    {
        yield return new WaitForSeconds(1f);
        this.CurrentToast = toast;
        this.show_toast();
        yield break;
    }

    private const float TIME_BETWEEN_NETWORK_CHECKS = 5f;

    [SerializeField]
    private ResourceID m_toast_resource;

    [SerializeField]
    private float m_toast_frequency = 30f;

    [SerializeField]
    private Toast[] m_toasts;

    private GameObject m_toast_prefab;

    private NamedValueInt m_current_enabled_toast;

    private Coroutine m_current_hide_coroutine;

    private List<ToastManager.ToastType> m_toast_pool = new List<ToastManager.ToastType>();

    private static ToastManager s_instance = null;
}

/// <summary>
/// Offers the offerwall to players whose chosen resource is low. Pressing it opens the offerwall
/// for m_placement.
/// </summary>
public class ToastOfferwall : Toast
{
    public override ToastManager.ToastType Identifier
    {
        get
        {
            return ToastManager.ToastType.Offerwall;
        }
    }

    /// <summary>
    /// Checks run in this order: the level gate (skipped on space levels), then the resource
    /// threshold, then connectivity. It shows only when all three pass.
    /// </summary>
    public override bool can_show()
    {
        bool flag = !this.m_is_on_space_level && !this.is_sufficient_level();
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            bool flag2 = !this.is_player_resource_low_enough();
            if (flag2)
            {
                result = false;
            }
            else
            {
                bool flag3 = !NetworkStateManager.is_connected();
                result = !flag3;
            }
        }
        return result;
    }

    /// <summary>
    /// An unlock level of -1 turns the gate off entirely, so off space levels this toast never
    /// shows. For example, with an unlock level of 5, a level-4 player fails and a level-5 player
    /// passes.
    /// </summary>
    private bool is_sufficient_level()
    {
        bool flag = ABVariables.OFFERWALL_TOAST_UNLOCK_LEVEL.Value == -1;
        return !flag && this.m_player.get_current_level() >= ABVariables.OFFERWALL_TOAST_UNLOCK_LEVEL.Value;
    }

    /// <summary>
    /// Compares the balance for m_reward_type against the threshold, which is strict. With the
    /// default of 500, 499 coins passes and 500 fails. Any reward type other than Coins, Energy or
    /// Grabs returns false.
    /// </summary>
    private bool is_player_resource_low_enough()
    {
        IncentivizedRewards.REWARD_TYPE reward_type = this.m_reward_type;
        if (reward_type == IncentivizedRewards.REWARD_TYPE.Coins)
        {
            return this.m_player.CurrentCurrency < this.m_player_resource_threshold;
        }
        if (reward_type == IncentivizedRewards.REWARD_TYPE.Energy)
        {
            return BonusManager.get_instance().get_current_display_energy() < this.m_player_resource_threshold;
        }
        return reward_type == IncentivizedRewards.REWARD_TYPE.Grabs && this.m_player.CurrentConsumables < this.m_player_resource_threshold;
    }

    protected override void do_action()
    {
        IncentivizedRewards.show_offerwall(this.m_placement, null);
    }

    protected override Dictionary<string, string> generate_metric_data()
    {
        return new Dictionary<string, string>
        {
            {
                "Type",
                "Offerwall"
            },
            {
                "Provider",
                "IronSource"
            }
        };
    }

    [SerializeField]
    private string m_placement = "toast_coins_offer_wall";

    /// <summary>
    /// Picks which player balance is_player_resource_low_enough compares against the threshold.
    /// </summary>
    [SerializeField]
    private IncentivizedRewards.REWARD_TYPE m_reward_type = IncentivizedRewards.REWARD_TYPE.Coins;

    [SerializeField]
    private int m_player_resource_threshold = 500;

}

/// <summary>
/// Asks the player to rate the app until they accept once. That acceptance is saved, so the toast
/// never shows again afterwards.
/// </summary>
public class ToastRateUs : Toast
{
    public override ToastManager.ToastType Identifier
    {
        get
        {
            return ToastManager.ToastType.RateUs;
        }
    }

    /// <summary>
    /// Loads the saved completion flag under the key "Toast::RateUs::completed".
    /// </summary>
    public override void init()
    {
        base.init();
        this.m_has_been_tapped = SaveSystem.get_bool("Toast::" + this.Identifier.ToString() + "::completed", false);
    }

    /// <summary>
    /// Shows only when the player has not accepted before, is online and is at or above
    /// m_level_trigger_amount (default 10).
    /// </summary>
    public override bool can_show()
    {
        bool flag = !base.can_show();
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            bool has_been_tapped = this.m_has_been_tapped;
            if (has_been_tapped)
            {
                result = false;
            }
            else
            {
                bool flag2 = !NetworkStateManager.is_connected();
                if (flag2)
                {
                    result = false;
                }
                else
                {
                    bool flag3 = this.m_player.get_current_level() < this.m_level_trigger_amount;
                    result = !flag3;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Pressing the toast only opens a native confirm dialog. The completed flag is set only by the
    /// OK callback, so pressing Cancel lets the toast come back later.
    /// </summary>
    protected override void do_action()
    {
        DeviceUtilities.show_native_dialog("Rate Us", "Would you like to rate us now?", "OK!", "Cancel", false, new Action(this.rate_us_clicked), null);
    }

    /// <summary>
    /// Saves completion before opening the store URL, so the toast is suppressed even if the URL
    /// fails to open.
    /// </summary>
    private void rate_us_clicked()
    {
        this.m_has_been_tapped = true;
        SaveSystem.set_bool("Toast::" + this.Identifier.ToString() + "::completed", true);
        Application.OpenURL(URLData.Instance.get_url_by_app_type(AppType.PrizeClaw));
    }

    protected override Dictionary<string, string> generate_metric_data()
    {
        return new Dictionary<string, string>
        {
            {
                "Type",
                "RateUs"
            }
        };
    }

    [SerializeField]
    protected int m_level_trigger_amount = 10;

    private bool m_has_been_tapped;
}

/// <summary>
/// Offers a rewarded video for a random resource, up to a daily limit. The watch count and the next
/// reset time are saved, and the time is stored in "yy-MM-dd-HH" format.
/// </summary>
public class ToastVideoItem : Toast
{
    public override ToastManager.ToastType Identifier
    {
        get
        {
            return ToastManager.ToastType.VideoItem;
        }
    }

    public int VideosWatched { get; private set; }

    public ToastVideoItem.RewardTypes CurrentRewardType { get; private set; }

    /// <summary>
    /// Reading this property can reset the daily count, because it runs the cooldown check first.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            this.check_for_video_cooldown();
            return this.VideosWatched < ABVariables.VIDEO_TOAST_VIDEO_LIMIT.Value;
        }
    }

    public string VideoWatchResetDate
    {
        get
        {
            return this.m_next_reset_time;
        }
    }

    /// <summary>
    /// Counts finished videos through the ad system's reward event. The listener is removed only in
    /// Destroy.
    /// </summary>
    public void Awake()
    {
        AdSystem.OnRewardGrantedEvent += this.on_reward_granted_listener;
    }

    /// <summary>
    /// Loads the saved state. When no reset time is saved, the default is 23:00 today. It also
    /// seeds the sprite and label named values with the Coins entries and builds the reward pool
    /// once.
    /// </summary>
    public override void init()
    {
        base.init();
        this.VideosWatched = SaveSystem.get_int("Toast::" + this.Identifier.ToString() + "::m_videos_watched", 0);
        this.m_next_reset_time = SaveSystem.get_string("Toast::" + this.Identifier.ToString() + "::next_reset", DateTime.Today.AddHours(23.0).ToString("yy-MM-dd-HH"));
        this.m_reward_sprite = NamedValueRegistry.Root.set_string("Toast.Video.RewardSprite", ToastVideoItem.REWARD_SPRITE_NAMES[ToastVideoItem.RewardTypes.Coins]);
        this.m_reward_type = NamedValueRegistry.Root.set_string("Toast.Video.RewardType", ToastVideoItem.RewardTypes.Coins.ToString());
        this.establish_reward_pool();
    }

    /// <summary>
    /// Requires base checks, connectivity, the level gate (skipped on space levels), an unspent
    /// daily limit and a non-empty reward pool.
    /// </summary>
    public override bool can_show()
    {
        bool flag = !base.can_show();
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            bool flag2 = !NetworkStateManager.is_connected();
            if (flag2)
            {
                result = false;
            }
            else
            {
                bool flag3 = !this.m_is_on_space_level && !this.is_sufficient_level();
                if (flag3)
                {
                    result = false;
                }
                else
                {
                    bool flag4 = !this.IsAvailable;
                    if (flag4)
                    {
                        result = false;
                    }
                    else
                    {
                        bool flag5 = this.m_reward_pool.Count < 1;
                        result = !flag5;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Requests an incentivized video on the "video_item_toast" placement, using the resource type
    /// and amount from the tables for the chosen reward. For example, Grabs grants 5 and the other
    /// rewards grant 25.
    /// </summary>
    protected override void do_action()
    {
        IncentivizedRewards.show_incentivized("video_item_toast", ToastVideoItem.REWARD_RESOURCES[this.CurrentRewardType], ToastVideoItem.REWARD_AMOUNTS[this.CurrentRewardType], null, IncentivizedRewards.MACHINE_TYPE.Invalid);
    }

    /// <summary>
    /// Only runs once the limit has been reached. It parses the saved reset time with the invariant
    /// culture and resets the count once the local time reaches it.
    /// </summary>
    private void check_for_video_cooldown()
    {
        bool flag = this.VideosWatched < ABVariables.VIDEO_TOAST_VIDEO_LIMIT.Value;
        if (!flag)
        {
            DateTime next_refreshed_time = DateTime.ParseExact(this.m_next_reset_time, "yy-MM-dd-HH", CultureInfo.InvariantCulture);
            bool flag2 = DateTime.Now >= next_refreshed_time;
            if (flag2)
            {
                this.reset_videos_watched();
            }
        }
    }

    /// <summary>
    /// Sets the next reset to 23:00 today, or to 23:00 tomorrow if the current hour is already 23.
    /// For example, a reset at 10:15 gives today at 23:00, and a reset at 23:40 gives the next day
    /// at 23:00.
    /// </summary>
    private void reset_videos_watched()
    {
        this.VideosWatched = 0;
        SaveSystem.set_int("Toast::" + this.Identifier.ToString() + "::m_videos_watched", this.VideosWatched);
        DateTime next_refresh = DateTime.Today;
        bool flag = DateTime.Now.Hour >= 23;
        if (flag)
        {
            next_refresh = next_refresh.AddDays(1.0);
            next_refresh = next_refresh.AddHours(23.0);
        }
        else
        {
            next_refresh = next_refresh.AddHours(23.0);
        }
        SaveSystem.set_string("Toast::" + this.Identifier.ToString() + "::next_reset", next_refresh.ToString("yy-MM-dd-HH"));
        this.m_next_reset_time = next_refresh.ToString("yy-MM-dd-HH");
    }

    /// <summary>
    /// Publishes the sprite name and label text for the current reward so the toast prefab can show
    /// them.
    /// </summary>
    private void activate_sprite()
    {
        this.m_reward_sprite.set_value(ToastVideoItem.REWARD_SPRITE_NAMES[this.CurrentRewardType]);
        this.m_reward_type.set_value(ToastVideoItem.REWARD_TO_LABEL_TEXT[this.CurrentRewardType]);
    }

    /// <summary>
    /// Each A/B entry adds its reward type as many times as its value, which weights the random
    /// pick. Every key must appear in REWARD_NAMES, or the dictionary indexer throws.
    /// </summary>
    private void establish_reward_pool()
    {
        foreach (KeyValuePair<string, ABVariableInt> reward_pair in ABVariables.VIDEO_TOAST_ITEMS)
        {
            for (int i = 0; i < reward_pair.Value.Value; i++)
            {
                this.m_reward_pool.Add(ToastVideoItem.REWARD_NAMES[reward_pair.Key]);
            }
        }
    }

    private void choose_reward()
    {
        this.CurrentRewardType = this.m_reward_pool.get_random_entry<ToastVideoItem.RewardTypes>();
    }

    /// <summary>
    /// Only rewards on the "video_item_toast" placement count. Each one adds one watch and saves
    /// the count right away.
    /// </summary>
    private void on_reward_granted_listener(ref RewardInfo reward_info)
    {
        bool flag = reward_info.m_placement_alias == "video_item_toast";
        if (flag)
        {
            this.VideosWatched++;
            SaveSystem.set_int("Toast::" + this.Identifier.ToString() + "::m_videos_watched", this.VideosWatched);
        }
    }

    /// <summary>
    /// An unlock level of -1 disables this gate in the same way as the offerwall toast.
    /// </summary>
    private bool is_sufficient_level()
    {
        bool flag = ABVariables.VIDEO_TOAST_UNLOCK_LEVEL.Value == -1;
        return !flag && this.m_player.get_current_level() >= ABVariables.VIDEO_TOAST_UNLOCK_LEVEL.Value;
    }

    protected override Dictionary<string, string> generate_metric_data()
    {
        return new Dictionary<string, string>
        {
            {
                "Type",
                "Video"
            },
            {
                "Resources",
                this.CurrentRewardType.ToString()
            }
        };
    }

    /// <summary>
    /// base.show raises the displayed event before choose_reward runs. So the "Resources" metric
    /// carries the reward from the previous showing, or Coins the first time.
    /// </summary>
    public override void show()
    {
        base.show();
        this.choose_reward();
        this.activate_sprite();
    }

    /// <summary>
    /// Removes the reward listener that Awake added.
    /// </summary>
    public void Destroy()
    {
        AdSystem.OnRewardGrantedEvent -= this.on_reward_granted_listener;
    }

    /// <summary>
    /// Debug-only. It walks forward through the pool with wraparound and applies each visited type,
    /// stopping once the type differs from the starting one or the walk returns to the starting
    /// index.
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void cycle_current_reward()
    {
        ToastVideoItem.RewardTypes current_reward = this.CurrentRewardType;
        int current_index = this.m_reward_pool.IndexOf(current_reward);
        int initial_index = current_index;
        current_index++;
        while (this.CurrentRewardType == current_reward && current_index != initial_index)
        {
            if (current_index < 0 || current_index == this.m_reward_pool.Count - 1)
            {
                current_index = 0;
            }
            else
            {
                current_index++;
            }
            this.CurrentRewardType = this.m_reward_pool[current_index];
            this.activate_sprite();
        }
    }

    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void force_reset_videos_watched()
    {
        this.reset_videos_watched();
    }

    /// <summary>
    /// Maps the A/B item keys used by establish_reward_pool to reward types.
    /// </summary>
    private static readonly Dictionary<string, ToastVideoItem.RewardTypes> REWARD_NAMES = new Dictionary<string, ToastVideoItem.RewardTypes>
    {
        {
            "Coins",
            ToastVideoItem.RewardTypes.Coins
        },
        {
            "XP",
            ToastVideoItem.RewardTypes.XP
        },
        {
            "Grabs",
            ToastVideoItem.RewardTypes.Grabs
        },
        {
            "Energy",
            ToastVideoItem.RewardTypes.Energy
        }
    };

    private static readonly Dictionary<ToastVideoItem.RewardTypes, int> REWARD_AMOUNTS = new Dictionary<ToastVideoItem.RewardTypes, int>
    {
        {
            ToastVideoItem.RewardTypes.Coins,
            25
        },
        {
            ToastVideoItem.RewardTypes.XP,
            25
        },
        {
            ToastVideoItem.RewardTypes.Grabs,
            5
        },
        {
            ToastVideoItem.RewardTypes.Energy,
            25
        }
    };

    private static readonly Dictionary<ToastVideoItem.RewardTypes, IncentivizedRewards.REWARD_TYPE> REWARD_RESOURCES = new Dictionary<ToastVideoItem.RewardTypes, IncentivizedRewards.REWARD_TYPE>
    {
        {
            ToastVideoItem.RewardTypes.Coins,
            IncentivizedRewards.REWARD_TYPE.Coins
        },
        {
            ToastVideoItem.RewardTypes.XP,
            IncentivizedRewards.REWARD_TYPE.Xp
        },
        {
            ToastVideoItem.RewardTypes.Grabs,
            IncentivizedRewards.REWARD_TYPE.Grabs
        },
        {
            ToastVideoItem.RewardTypes.Energy,
            IncentivizedRewards.REWARD_TYPE.Energy
        }
    };

    private static readonly Dictionary<ToastVideoItem.RewardTypes, string> REWARD_SPRITE_NAMES = new Dictionary<ToastVideoItem.RewardTypes, string>
    {
        {
            ToastVideoItem.RewardTypes.Coins,
            "Icon_Bonus_Coins"
        },
        {
            ToastVideoItem.RewardTypes.XP,
            "Icon_Bonus_XP"
        },
        {
            ToastVideoItem.RewardTypes.Grabs,
            "Icon_Bonus_Grab"
        },
        {
            ToastVideoItem.RewardTypes.Energy,
            "Icon_Bonus_Mana"
        }
    };

    private static readonly Dictionary<ToastVideoItem.RewardTypes, string> REWARD_TO_LABEL_TEXT = new Dictionary<ToastVideoItem.RewardTypes, string>
    {
        {
            ToastVideoItem.RewardTypes.Coins,
            "Coins"
        },
        {
            ToastVideoItem.RewardTypes.XP,
            "XP+"
        },
        {
            ToastVideoItem.RewardTypes.Grabs,
            "Grabs"
        },
        {
            ToastVideoItem.RewardTypes.Energy,
            "Energy"
        }
    };

    private const string VIDEO_TOAST_PLACEMENT = "video_item_toast";

    private const string m_date_format_string = "yy-MM-dd-HH";

    private const int m_reset_hour = 23;

    private NamedValueString m_reward_sprite;

    private NamedValueString m_reward_type;

    private List<ToastVideoItem.RewardTypes> m_reward_pool = new List<ToastVideoItem.RewardTypes>();

    /// <summary>
    /// Replaced in init by the saved reset time or the computed default.
    /// </summary>
    private string m_next_reset_time = "00-01-01-00";

    public enum RewardTypes
    {
        INVALID = -1,
        Coins,
        XP,
        Grabs,
        Energy,
        COUNT
    }
}
