using System.Collections.Generic;




public class ABVariables
{

#region Enumerations



#endregion
#region Identifiers

    // Bedroom PrizeLine identifiers:
    private static readonly string BEAR_PRIZE_LINE_IDENTIFIER        = "Bear";
    /// <summary>
    /// These identifiers are read by the static dictionary initializers further down. Static
    /// readonly fields are set in text order, so moving these below PRIZE_LINES_REQUIRED_LEVEL
    /// would leave them null when it is built, and adding a null key makes the type initializer
    /// throw.
    /// </summary>
    private static readonly string PET_PRIZE_LINE_IDENTIFIER         = "Pet";
    private static readonly string ZOO_PRIZE_LINE_IDENTIFIER         = "Zoo";
    private static readonly string CAR_PRIZE_LINE_IDENTIFIER         = "Car";
    private static readonly string DOLL_PRIZE_LINE_IDENTIFIER        = "Doll";
    private static readonly string GC_PRIZE_LINE_IDENTIFIER          = "DalraTec";
    private static readonly string INFLATABLE_PRIZE_LINE_IDENTIFIER  = "Inflatable";
    private static readonly string CANDY_PRIZE_LINE_IDENTIFIER       = "Candy";
    private static readonly string HAT_PRIZE_LINE_IDENTIFIER         = "Hat";
    private static readonly string MARINE_LIFE_PRIZE_LINE_IDENTIFIER = "MarineLife";
    private static readonly string MARINE_TOY_PRIZE_LINE_IDENTIFIER  = "MarineToy";
    private static readonly string DINOSAUR_PRIZE_LINE_IDENTIFIER    = "Dinosaur";

    // Space PrizeLine identifiers:
    private static readonly string INVADER_PRIZE_LINE_IDENTIFIER       = "Invader";
    private static readonly string SPACESUIT_PRIZE_LINE_IDENTIFIER     = "Spacesuit";
    private static readonly string CONSTELLATION_PRIZE_LINE_IDENTIFIER = "Constellation";
    private static readonly string MOON_PRIZE_LINE_IDENTIFIER          = "Moon";
    private static readonly string SPACESHIP_PRIZE_LINE_IDENTIFIER     = "Spaceship";
    /// <summary>
    /// The key here is "SpaceWeapon", not "Weapon", so its variable is
    /// PrizeLines_UnlockLevel_Space_SpaceWeapon and callers must pass "SpaceWeapon".
    /// </summary>
    private static readonly string WEAPON_PRIZE_LINE_IDENTIFIER        = "SpaceWeapon";
    private static readonly string VISITOR_PRIZE_LINE_IDENTIFIER       = "Visitor";
    private static readonly string ROBOT_PRIZE_LINE_IDENTIFIER         = "Robot";
    private static readonly string ROVER_PRIZE_LINE_IDENTIFIER         = "Rover";

#endregion

#region PlacementName

    // Interstitial PlacementNames:
    private static readonly string SWITCH_MACHINE_PLACEMENT = "switch_machine";
    /// <summary>
    /// Callers must pass these exact strings to the placement accessors. The dictionaries use the
    /// default string comparer, which is case-sensitive, so "Idle" finds nothing and falls back to
    /// the not-found result.
    /// </summary>
    private static readonly string OUT_OF_GRABS_PLACEMENT   = "out_of_grabs";
    private static readonly string GAME_LAUNCH_PLACEMENT    = "game_launch";
    private static readonly string GAME_QUIT_PLACEMENT      = "game_quit";
    private static readonly string IDLE_PLACEMENT           = "idle";

#endregion
#region IronSourceIdentifiers



#endregion
#region ToastIdentifiers

    // VideoRewardItemToast Identifiers:
    private static readonly string TOAST_REWARD_COINS  = "Coins";
    /// <summary>
    /// These are only dictionary keys for VIDEO_TOAST_ITEMS. The weight variable names there are
    /// written out in full, so renaming a key here does not rename its remote variable.
    /// </summary>
    private static readonly string TOAST_REWARD_XP     = "XP";
    private static readonly string TOAST_REWARD_GRABS  = "Grabs";
    private static readonly string TOAST_REWARD_ENERGY = "Energy";

    // Identifiers to reference each Toast type for usage/weighting:
    private static readonly string TOAST_RATE_US      = "RateUs";
    /// <summary>
    /// TOAST_OFFERWALL maps to the variable "Toast.Weight.IronSource", whose default weight is 0.
    /// TOAST_VIDEO_ITEM defaults to 2 and TOAST_RATE_US to 1.
    /// </summary>
    private static readonly string TOAST_VIDEO_ITEM   = "VideoItem";
    private static readonly string TOAST_OFFERWALL    = "Offerwall";

#endregion



#region AB Variables

    /////////////////////
    // REGEN PARAMETER //
    /////////////////////

    // Regen rate while the game is running (online).
    public static readonly ABVariableFloat ONLINE_REGEN_RATE = new ABVariableFloat("RegenRate_Online", 50.000000f, 1f, 86400f);

    // Regen rate while the game is not running (offline).
    public static readonly ABVariableFloat OFFLINE_REGEN_RATE = new ABVariableFloat("RegenRate_Offline", 900.000000f, 1f, 86400f);



    //////////////////
    // GRAB SYSTEMS //
    //////////////////

    // Amount of grabs that player be begin the game with.
    public static readonly ABVariableInt STARTING_GRAB_AMOUNT = new ABVariableInt("StartingGrabAmount", 20, 1, null);

    // Maximum amount of grabs that player will begin with.
    public static readonly ABVariableInt STARTING_GRAB_LIMIT = new ABVariableInt("StartingGrabLimit", 20, 1, null);

    // Level at which Space unlocks - [2, 300].
    public static readonly ABVariableInt SPACE_MACHINE_UNLOCK_LEVEL = new ABVariableInt("SpaceMachineUnlockLevel", 50, 2, 300);

    public static readonly ABVariableBool SPACE_PURCHASE_BUTTON_PROMPT_ENABLED = new ABVariableBool("SpacePurchaseButtonPromptEnabled", true);

    /////////////////////////////
    // PRIZE LINE VISIBILITY //
    /////////////////////////////

    // A mapping of a prize line id to its data ab variable.
    private static readonly Dictionary<string, ABVariableInt> PRIZE_LINES_REQUIRED_LEVEL = new Dictionary<string, ABVariableInt>
    {
        // Bedroom PrizeLines:
        { BEAR_PRIZE_LINE_IDENTIFIER,        new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + BEAR_PRIZE_LINE_IDENTIFIER) },
        { GC_PRIZE_LINE_IDENTIFIER,          new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + GC_PRIZE_LINE_IDENTIFIER) },
        { INFLATABLE_PRIZE_LINE_IDENTIFIER,  new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + INFLATABLE_PRIZE_LINE_IDENTIFIER) },
        { CANDY_PRIZE_LINE_IDENTIFIER,       new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + CANDY_PRIZE_LINE_IDENTIFIER) },
        { HAT_PRIZE_LINE_IDENTIFIER,         new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + HAT_PRIZE_LINE_IDENTIFIER) },
        { MARINE_LIFE_PRIZE_LINE_IDENTIFIER, new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + MARINE_LIFE_PRIZE_LINE_IDENTIFIER) },
        { DOLL_PRIZE_LINE_IDENTIFIER,        new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + DOLL_PRIZE_LINE_IDENTIFIER,        5) },
        { PET_PRIZE_LINE_IDENTIFIER,         new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + PET_PRIZE_LINE_IDENTIFIER,         8) },
        { MARINE_TOY_PRIZE_LINE_IDENTIFIER,  new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + MARINE_TOY_PRIZE_LINE_IDENTIFIER,  10) },
        { ZOO_PRIZE_LINE_IDENTIFIER,         new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + ZOO_PRIZE_LINE_IDENTIFIER,         20) },
        { CAR_PRIZE_LINE_IDENTIFIER,         new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + CAR_PRIZE_LINE_IDENTIFIER,         25) },
        { DINOSAUR_PRIZE_LINE_IDENTIFIER,    new ABVariableInt("PrizeLines_UnlockLevel_Bedroom_" + DINOSAUR_PRIZE_LINE_IDENTIFIER,    30) },

        // Space PrizeLines:
        { INVADER_PRIZE_LINE_IDENTIFIER,       new ABVariableInt("PrizeLines_UnlockLevel_Space_" + INVADER_PRIZE_LINE_IDENTIFIER) },
        { SPACESUIT_PRIZE_LINE_IDENTIFIER,     new ABVariableInt("PrizeLines_UnlockLevel_Space_" + SPACESUIT_PRIZE_LINE_IDENTIFIER) },
        { CONSTELLATION_PRIZE_LINE_IDENTIFIER, new ABVariableInt("PrizeLines_UnlockLevel_Space_" + CONSTELLATION_PRIZE_LINE_IDENTIFIER) },
        { MOON_PRIZE_LINE_IDENTIFIER,          new ABVariableInt("PrizeLines_UnlockLevel_Space_" + MOON_PRIZE_LINE_IDENTIFIER) },
        { SPACESHIP_PRIZE_LINE_IDENTIFIER,     new ABVariableInt("PrizeLines_UnlockLevel_Space_" + SPACESHIP_PRIZE_LINE_IDENTIFIER) },
        { WEAPON_PRIZE_LINE_IDENTIFIER,        new ABVariableInt("PrizeLines_UnlockLevel_Space_" + WEAPON_PRIZE_LINE_IDENTIFIER) },
        { VISITOR_PRIZE_LINE_IDENTIFIER,       new ABVariableInt("PrizeLines_UnlockLevel_Space_" + VISITOR_PRIZE_LINE_IDENTIFIER) },
        { ROBOT_PRIZE_LINE_IDENTIFIER,         new ABVariableInt("PrizeLines_UnlockLevel_Space_" + ROBOT_PRIZE_LINE_IDENTIFIER) },
        { ROVER_PRIZE_LINE_IDENTIFIER,         new ABVariableInt("PrizeLines_UnlockLevel_Space_" + ROVER_PRIZE_LINE_IDENTIFIER) },
    };



    //////////////////////////////
    // FREE GRABS BUTTON SYSTEM //
    //////////////////////////////

    // Amount of grabs for the FreeGrabs button to highlight and become interactable.
    public static readonly ABVariableInt FREE_GRABS_HIGHLIGHT_THRESHOLD = new ABVariableInt("FreeGrabs.HUDButton.LowGrabsUXTrigger", 10, 0, null);

    // Amount of grabs for the FreeGrabs button to swap back to default styling.
    public static readonly ABVariableInt FREE_GRABS_HIGHLIGHT_DEACTIVATE_THRESHOLD = new ABVariableInt("FreeGrabs.HUDButton.LowGrabsUXDeactivateTrigger", 10, 0, null);

    // Determines if the free grabs hud button leads to VideoAds or Tapjoy offerwall.
    public static readonly ABVariableBool FREE_GRABS_REWARDED_VIDEO_ENABLED = new ABVariableBool("FreeGrabs.HUDButton.RewardedVideoEnabled", false);



    ///////////////////////////////
    // REWARDED VIDEO / OFFERWALL // 
    ///////////////////////////////

    // Amount of grabs that is rewarded from a completed Incentivized Video ad, or after a 24 hour burn rate of Rewarded Videos or Offerwall.
    public static readonly ABVariableInt INCENTIVIZED_REWARD_AMOUNT = new ABVariableInt("Incentivized_RewardAmount", 6, 1, null);



    /////////////////
    // AD SETTINGS //
    /////////////////

    // Amount of time to wait before canceling an pending/in progress ad request....
    public static readonly ABVariableFloat AD_SYSTEM_BUSY_TIMEOUT = new ABVariableFloat("AdSystemBusyTimeout", 6.000000f);

    // Cooldown between Interstitials, across all placements...
    public static readonly ABVariableInt GLOBAL_INTERSTITIAL_COOLDOWN = new ABVariableInt("Interstitials_GlobalCooldown", 120);

    // Max amount of times Interstitials can be shown per session, across all placements....
    public static readonly ABVariableInt GLOBAL_INTERSTITIAL_MAX_PER_SESSION = new ABVariableInt("Interstitials_GlobalMaxPerSession", 4);



    // Interstitials - Idle
    public static readonly ABVariableInt IDLE_INTERSTITIAL_TIME = new ABVariableInt("Interstitials_Idle_IdleTime", 90);



    /////////////////////////////////
    // INTERSTITIAL ENABLED FLAGS //
    ///////////////////////////////

    // A mapping of an interstitial placement to its enable ab variable.
    private static readonly Dictionary<string, ABVariableBool> INTERSTITIAL_PLACEMENTS_ENABLED = new Dictionary<string, ABVariableBool>
    {
        {SWITCH_MACHINE_PLACEMENT, new ABVariableBool("Interstitials_SwitchMachine_Enabled", false) },
        {OUT_OF_GRABS_PLACEMENT,   new ABVariableBool("Interstitials_OutOfGrabs_Enabled", true) },
        {GAME_LAUNCH_PLACEMENT,    new ABVariableBool("Interstitials_GameLaunch_Enabled", false) },
        {GAME_QUIT_PLACEMENT,      new ABVariableBool("Interstitials_GameQuit_Enabled", true) },
        {IDLE_PLACEMENT,           new ABVariableBool("Interstitials_Idle_Enabled", false) },
    };



    //////////////////////////////////
    // INTERSTITIAL LEVEL REQUIRED //
    ////////////////////////////////

    // A mapping of an interstitial placement to its required level to be unlocked ab variable.
    private static readonly Dictionary<string, ABVariableInt> INTERSTITIAL_PLACEMENTS_REQUIRED_LEVEL = new Dictionary<string, ABVariableInt>
    {
        {SWITCH_MACHINE_PLACEMENT, new ABVariableInt("Interstitials_SwitchMachine_MinLevel", 3) },
        {OUT_OF_GRABS_PLACEMENT,   new ABVariableInt("Interstitials_OutOfGrabs_MinLevel", 3) },
        {GAME_LAUNCH_PLACEMENT,    new ABVariableInt("Interstitials_GameLaunch_MinLevel", 3) },
        {GAME_QUIT_PLACEMENT,      new ABVariableInt("Interstitials_GameQuit_MinLevel", 0) },
        {IDLE_PLACEMENT,           new ABVariableInt("Interstitials_Idle_MinLevel", 3) },
    };



    ////////////////////////////////
    // INTERSTITIAL VIDEO ENABLED //
    ///////////////////////////////

    // A mapping of an interstitial placement to the video enabled flag ab variable.
    private static readonly Dictionary<string, ABVariableBool> INTERSTITIAL_PLACEMENTS_VIDEO_ENABLED = new Dictionary<string, ABVariableBool>
    {
        {SWITCH_MACHINE_PLACEMENT, new ABVariableBool("Interstitials_SwitchMachine_VideoEnabled", false) },
        {OUT_OF_GRABS_PLACEMENT,   new ABVariableBool("Interstitials_OutOfGrabs_VideoEnabled", false) },
        {GAME_LAUNCH_PLACEMENT,    new ABVariableBool("Interstitials_GameLaunch_VideoEnabled", false) },
        {GAME_QUIT_PLACEMENT,      new ABVariableBool("Interstitials_GameQuit_VideoEnabled", false) },
        {IDLE_PLACEMENT,           new ABVariableBool("Interstitials_Idle_VideoEnabled", false) },
    };



    /////////////////////////
    // Video Reward - Toast //
    ///////////////////////////////

    // Level where the VideoRewardItem toast may be unlocked.
    public static readonly ABVariableInt VIDEO_TOAST_UNLOCK_LEVEL = new ABVariableInt("Toast.VideoItemToast.UnlockLevel", -1);

    // Level where the Offerwall toast may be unlocked.
    public static readonly ABVariableInt OFFERWALL_TOAST_UNLOCK_LEVEL = new ABVariableInt("Toast.Offerwall.IronSource.UnlockLevel", -1);



    // A mapping of a video reward item toast identifier to its weight ab variable.
    public static readonly Dictionary<string, ABVariableInt> VIDEO_TOAST_ITEMS = new Dictionary<string, ABVariableInt>
    {
        {TOAST_REWARD_COINS,  new ABVariableInt("Toast.VideoItemToast.Coins.Weight") },
        {TOAST_REWARD_XP,     new ABVariableInt("Toast.VideoItemToast.XP.Weight") },
        {TOAST_REWARD_GRABS,  new ABVariableInt("Toast.VideoItemToast.Grabs.Weight") },
        {TOAST_REWARD_ENERGY, new ABVariableInt("Toast.VideoItemToast.Energy.Weight") },
    };



    // A mapping of a toast identifier to its weight ab variable.
    public static readonly Dictionary<string, ABVariableInt> TOAST_WEIGHTS = new Dictionary<string, ABVariableInt> 
    {
        {TOAST_VIDEO_ITEM, new ABVariableInt("Toast.Weight.VideoItem", 2) },
        {TOAST_RATE_US,    new ABVariableInt("Toast.Weight.RateUs", 1) },
        {TOAST_OFFERWALL,  new ABVariableInt("Toast.Weight.IronSource", 0) },
    };

    // Maximum times a video toast can be shown per session.
    public static readonly ABVariableInt VIDEO_TOAST_VIDEO_LIMIT = new ABVariableInt("Toast.VideoItemToast.VideoLimit", 5);



    ///////////////////
    // METRIC ENGINE //
    //////////////////

    private static readonly ABVariableInt METRICS_LEVEL = new ABVariableInt("CyleBex_MetricsLevel", 30);

    // Flag to enable/disable whether Leanplum is being used for metrics..
    public static readonly ABVariableBool LEANPLUM_METRICS_ENABLED = new ABVariableBool("SendLeanplumMetrics", true);

    // CSV of event names that will not be reported to Leanplum.
    public static readonly ABVariableString LEANPLUM_DISABLED_EVENTS = new ABVariableString("DisabledMetricEvents", string.Empty);


    // Value from [1-100] that represents a percentage of sessions, by device, that is sampled based upon platform...
    public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_LEANPLUM = new ABVariableInt("CyleBex.Metrics.RandomSamplingThreshold.Leanplum", 100);
    // Value from [1-100] that represents a percentage of sessions, by device, that is sampled based upon platform...
    public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_GCMETRICS = new ABVariableInt("CyleBex.Metrics.RandomSamplingThreshold.GCMetrics", 100);


    ///////////////////////
    // GDPR CONSIDERATION // 
    ///////////////////////
    
    private static bool s_initialize_called = false;

    public static readonly ABVariableBool GDPR_PROMPT_ENABLED = new ABVariableBool("CyleBex.GDPR.PermissionDialogEnabled", false);
    public static readonly ABVariableBool GDPR_DECLINE_BUTTON_ENABLED = new ABVariableBool("CyleBex.GDPR.ButtonDeclineEnabled", false);
    
    public static readonly ABVariableInt GDPR_MESSAGE_VERSION = new ABVariableInt("CyleBex.GDPR.MessageVersion", 0);
    public static readonly ABVariableString GDPR_MESSAGE_TEXT = new ABVariableString("CyleBex.GDPR.MessageText", " is a free game that is supported by the ads we and others display. To do this, we work with a variety of online advertising partners who collect data from users of our games and other games to show you ads that are relevant to your interests. Do not install or launch our games unless you consent to this use and sharing of data, as further explained in our Privacy Policy. https://studio.example/privacy");
    public static readonly ABVariableString GDPR_UPDATE_TEXT = new ABVariableString("CyleBex.GDPR.UpdateText", "We have updated our Privacy Policy.  Please take a few minutes to review these updates before continuing.  By Accepting, you acknowlege and consent to our updated Privacy Policy.  https://studio.example/privacy");

    ///////////////////////
    // PROPERTY ACCESSORS //
    ///////////////////////

    public static MetricsLevel MetricsLevel
    {
        // The A/B value is read again on every get, so a change to METRICS_LEVEL shows up on the
        // next access.
        get
        {
            // The remote value is a plain int, and casting any int to an enum succeeds even when
            // no member has that value. The IsDefined check below catches such values.
            MetricsLevel metrics_level = (MetricsLevel)METRICS_LEVEL.Value;
            // Validate:
            if (false == System.Enum.IsDefined(typeof(MetricsLevel), metrics_level)) {
                // Any number with no matching MetricsLevel member falls back to Normal rather than
                // passing an undefined enum value on.
                metrics_level = MetricsLevel.Normal;
            }
            return metrics_level;
        }
    }

#endregion

#region Other Accessors

    // For interstitial placements, returns if it is enabled...
    public static bool get_interstitial_placement_enabled(string placement)
    {
        // The initial null is replaced by TryGetValue either way. Value is read only when the
        // lookup succeeds.
        ABVariableBool ab_variable = null;

        // TryGetValue throws ArgumentNullException for a null key, so a null placement fails here
        // instead of returning false.
        if (ABVariables.INTERSTITIAL_PLACEMENTS_ENABLED.TryGetValue(placement, out ab_variable)) {
            return ab_variable.Value;
        }
        return false;
    }

    // For interstitial placements, returns the minimum required level for it to be unlocked...
    // Return max level if an invalid placement is given....
    public static int get_interstitial_placement_min_level_required(string placement)
    {
        ABVariableInt ab_variable = null;

        // Only placements listed in INTERSTITIAL_PLACEMENTS_REQUIRED_LEVEL reach this line.
        // GAME_QUIT is the one placement whose default minimum is 0 instead of 3.
        if (ABVariables.INTERSTITIAL_PLACEMENTS_REQUIRED_LEVEL.TryGetValue(placement, out ab_variable)) {
            return ab_variable.Value;
        }

        // An unknown placement gets int.MaxValue, so a check such as player level >= required
        // never passes and the placement stays locked rather than showing.
        return int.MaxValue;
    }

    // For interstitial placements, returns if Video is enabled for that placement....
    public static bool is_interstitial_placement_video_enabled(string placement)
    {
        ABVariableBool ab_variable = null;

        // A placement missing from INTERSTITIAL_PLACEMENTS_VIDEO_ENABLED reports video as
        // disabled, the same as every listed default.
        if (ABVariables.INTERSTITIAL_PLACEMENTS_VIDEO_ENABLED.TryGetValue(placement, out ab_variable)) {
            return ab_variable.Value;
        }
        return false;
    }

    // Get the level required for a prize line of the given identifier to be unlocked:
    public static int get_prizeline_level_unlocked(string prizeline_identifier)
    {
        ABVariableInt ab_variable = null;

        // The first six Bedroom lines and all Space lines are built without a default value, so
        // their level comes from whatever ABVariableInt uses when none is given.
        if (ABVariables.PRIZE_LINES_REQUIRED_LEVEL.TryGetValue(prizeline_identifier, out ab_variable)) {
            return ab_variable.Value;
        }

        // An unknown prize line returns 0, so it counts as unlocked from level 0 onward. This is
        // the opposite fallback to the interstitial one above.
        return 0;
    }

#endregion

    // Performs a one-time initialization; later calls do nothing.
    public static void initialize()
    { 
        // Only the first call gets past this check; every later call returns at once.
        if(s_initialize_called) {
            return;
        }
        // The flag is set before any further setup would run, so a re-entrant call made during
        // that setup would return early.
        s_initialize_called = true;
    }



/******************************************************************************\
 *   H E L P E R   F U N C T I O N S
\******************************************************************************/

    // A helper function to find a specific ab variable on iterative use...
    // this is a shortcut to save one from having to do a lot of looping over and over again..
    public static ABVariableBase find(string name)
    {
        // This only forwards to ABVariableBase.find. The typed getters below call that directly
        // and then cast the result to the wanted type.
        return ABVariableBase.find(name);
    }

    // Search for a variable by its name and return the value if found, otherwise on failure
    // return the value provided by you (on_fail_value) or in the worst case fail to the default
    // value reported by C#
    //
    // on_fail_value --> A value you choose to return if and when the specific value requested does
    // not exist...
    public static bool get_bool(string name, bool? on_fail_value=null)
    {
        // The "as" cast yields null both when no variable has this name and when the name belongs
        // to a variable of another type. For example, asking get_bool for an int variable returns
        // the fallback, not a converted value.
        ABVariableBool ab = ABVariableBase.find(name) as ABVariableBool;
        if (null == ab) {
            // Without on_fail_value the fallback is default(bool), which is false. A missing
            // variable and one set to false therefore look the same to the caller.
            return (!on_fail_value.HasValue ? default(bool) : on_fail_value.Value);
        }
        return ab.Value;
    }
    public static int get_int(string name, int? on_fail_value=null)
    {
        ABVariableInt ab = ABVariableBase.find(name) as ABVariableInt;
        if (null == ab) {
            // The fallback is 0 when on_fail_value is null, which cannot be told apart from a real
            // value of 0.
            return (!on_fail_value.HasValue ? default(int) : on_fail_value.Value);
        }
        return ab.Value;
    }
    public static float get_float(string name, float? on_fail_value=null)
    {
        ABVariableFloat ab = ABVariableBase.find(name) as ABVariableFloat;
        if (null == ab) {
            // The fallback is 0f when on_fail_value is null.
            return (!on_fail_value.HasValue ? default(float) : on_fail_value.Value);
        }
        return ab.Value;
    }
    public static string get_string(string name, string on_fail_value=null)
    {
        ABVariableString ab = ABVariableBase.find(name) as ABVariableString;
        if (null == ab) {
            // on_fail_value defaults to null, so callers that omit it must handle a null string.
            return on_fail_value;
        }
        return ab.Value;
    }
    public static string[] get_string_array(string name, string[] on_fail_value=null)
    {
        ABVariableArrayString ab = ABVariableBase.find(name) as ABVariableArrayString;
        if (null == ab) {
            // As with strings, a missing variable or a type mismatch returns on_fail_value, null
            // by default. Otherwise the array comes straight from the variable's Value.
            return on_fail_value;
        }
        return ab.Value;
    }
    public static int[] get_int_array(string name, int[] on_fail_value=null)
    {
        ABVariableArrayInt ab = ABVariableBase.find(name) as ABVariableArrayInt;
        if (null == ab) {
            return on_fail_value;
        }
        return ab.Value;
    }
    public static float[] get_float_array(string name, float[] on_fail_value=null)
    {
        ABVariableArrayFloat ab = ABVariableBase.find(name) as ABVariableArrayFloat;
        if (null == ab) {
            return on_fail_value;
        }
        return ab.Value;
    }
    public static bool[] get_bool_array(string name, bool[] on_fail_value=null)
    {
        ABVariableArrayBool ab = ABVariableBase.find(name) as ABVariableArrayBool;
        if (null == ab) {
            return on_fail_value;
        }
        return ab.Value;
    }
}
