/*
 * Pays rewarded-ad and offer-wall rewards. When an ad is requested, the pending reward type,
 * amount and machine are saved in SaveSystem, and they are read back when AdSystem raises
 * OnRewardGrantedEvent, whose listener the static constructor attaches. Offer walls from two
 * providers replace the pending reward with the provider's own amount. give_reward pays by type
 * and then clears the pending values, so one request pays at most once. Energy and grabs go
 * straight into save keys on the main and loading screens, and through live managers elsewhere.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public static class IncentivizedRewards
{
    private const string SAVE_KEY_REWARD_AMOUNT = "IncentivizedRewards::RewardAmount";
    private const string SAVE_KEY_REWARD_TYPE = "IncentivizedRewards::REWARD_TYPE";
    private const string SAVE_KEY_MACHINE_TYPE = "IncentivizedRewards::MACHINE_TYPE";

    public enum Placement
    {
        Menu,
        HUD,
        OutOfGrabs,
        NotEnoughCurrency,
        Toast,
        Invalid = -1
    }
    public enum REWARD_TYPE
    {
        /// <summary>
        /// Invalid is 0, so a missing key, read with default 0, means no pending reward.
        /// </summary>
        Invalid = 0,
        Coins,
        Energy,
        Grabs,
        Xp
    }
    public enum MACHINE_TYPE
    {
        /// <summary>
        /// -1 means no machine was chosen, and get_machine_id_number then falls back to the last
        /// machine played.
        /// </summary>
        Invalid = -1,
        Arcade,
        Space
    }

    public static REWARD_TYPE CurrentRewardType
    {
        get
        {
            return (REWARD_TYPE)SaveSystem.get_int(SAVE_KEY_REWARD_TYPE, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_REWARD_TYPE, (int)value);
        }
    }

    public static int CurrentRewardAmount
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_REWARD_AMOUNT, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_REWARD_AMOUNT, value);
        }
    }

    public static int CurrentMachineType
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_MACHINE_TYPE, -1);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_MACHINE_TYPE, value);
        }
    }

    /// <summary>
    /// A C# static constructor runs on first use of the class, so rewards are not heard until
    /// something touches IncentivizedRewards.
    /// </summary>
    static IncentivizedRewards()
    {
        AdSystem.OnRewardGrantedEvent += incentivized_reward_listener;
    }

    public static void show_incentivized(string placement_alias, REWARD_TYPE reward_type, int reward_amount, Dictionary<string, string> additional_data = null, MACHINE_TYPE machine_type = MACHINE_TYPE.Invalid)
    {
        // Saved before the ad is requested so the grant listener can find them; the machine type
        // is stored as Arcade 0, Space 1.
        CurrentRewardType = reward_type;
        CurrentMachineType = (int)machine_type;
        CurrentRewardAmount = reward_amount;

        AdSystem.show_incentivized(placement_alias, additional_data);
    }

    public static void show_offerwall(string placement_alias, Dictionary<string, string> additional_data = null)
    {
        // No pending reward is set here; the offer-wall payout comes from the provider branches in
        // the listener.
        AdSystem.show_incentivized(placement_alias, additional_data);
    }

    static void incentivized_reward_listener(ref RewardInfo info)
    {
        // A Tapjoy "offer_wall" grant pays grabs, and an IronSource placement containing
        // "DefaultOfferWall" (any case) pays coins, each with the provider's amount.
        if(info.m_placement_id == "offer_wall" && info.m_provider_name == "Tapjoy")
        {
            CurrentRewardType = IncentivizedRewards.REWARD_TYPE.Grabs;
            CurrentRewardAmount = info.m_reward_amount;
            give_reward(ref info);
        }
        else if(info.m_placement_id.contains("DefaultOfferWall", StringComparison.OrdinalIgnoreCase) && info.m_provider_name == "IronSource")
        {
            CurrentRewardType = IncentivizedRewards.REWARD_TYPE.Coins;
            CurrentRewardAmount = info.m_reward_amount;
            give_reward(ref info);
        }
        else if(CurrentRewardType != IncentivizedRewards.REWARD_TYPE.Invalid && CurrentRewardAmount >= 1)
        {
            give_reward(ref info);
        }
    }

    static void give_reward(ref RewardInfo info)
    {
        // An amount of zero or less clears the type and amount but leaves the machine type saved.
        if(CurrentRewardAmount <= 0)
        {
            CurrentRewardType = IncentivizedRewards.REWARD_TYPE.Invalid;
            CurrentRewardAmount = 0;
            return;
        }

        switch(CurrentRewardType)
        {
            case REWARD_TYPE.Coins:
                give_reward_coins(ref info);
                break;

            case REWARD_TYPE.Energy:
                give_reward_energy(ref info);
                break;

            case REWARD_TYPE.Grabs:
                give_reward_grabs(ref info);
                break;

            case REWARD_TYPE.Xp:
                give_reward_xp(ref info);
                break;
        }

        // Clears the pending reward even when a payer returned early because there was no player.
        CurrentRewardType = IncentivizedRewards.REWARD_TYPE.Invalid;
        CurrentMachineType = -1;
        CurrentRewardAmount = 0;
    }

    /// <summary>
    /// Example: a saved machine type of 1 gives 1, while -1 reads "Main::last_machine_played",
    /// which defaults to 0.
    /// </summary>
    static int get_machine_id_number()
    {
        int machine_id_number = CurrentMachineType;
        if(machine_id_number == -1)
        {
            machine_id_number = SaveSystem.get_int("Main::last_machine_played", 0);
        }
        return machine_id_number;
    }

    static void give_reward_coins(ref RewardInfo info)
    {
        Player player = Player.get_instance();
        if (player == null)
        {
            return;
        }
        player.change_current_bonus_currency(CurrentRewardAmount, false, true, info.m_placement_alias, string.Empty);
    }

    static void give_reward_energy(ref RewardInfo info)
    {
        Scene active_scene = SceneManager.GetActiveScene();
        if (active_scene.name.Contains("MainScreen") || active_scene.name.Contains("Loading"))
        {
            //main screen will unpack it at start!
            int machine_id_number = get_machine_id_number();

            // Example: on machine 1 with 10 saved mana and a reward of 5,
            // "BonusManager::scene_1::current_mana" becomes 15, and 15 is reported to metrics.
            int original_current_mana = SaveSystem.get_int("BonusManager::scene_" + machine_id_number + "::current_mana", 0);
            int new_current_mana = CurrentRewardAmount + original_current_mana;
            SaveSystem.set_int("BonusManager::scene_" + machine_id_number + "::current_mana", new_current_mana);

            Singleton<CentralMetricsHandler>.Instance.on_energy_gained_listener(new_current_mana, info.m_placement_alias);
        }
        else
        {
            // Outside those screens the live BonusManager adds the energy.
            BonusManager bonus_manager = BonusManager.get_instance();
            bonus_manager.increment_energy(CurrentRewardAmount, info.m_placement_alias);
        }
    }

    static void give_reward_grabs(ref RewardInfo info)
    {
        Scene active_scene = SceneManager.GetActiveScene();
        if (active_scene.name.Contains("MainScreen") || active_scene.name.Contains("Loading"))
        {
            //main screen will unpack it at start!
            int machine_id_number = get_machine_id_number();

            // A missing count defaults to 20, so a reward of 5 on machine 0 with nothing saved
            // writes 25.
            int original_current_consumables = SaveSystem.get_int("scene" + machine_id_number + "::m_current_consumable_count", 20);
            int new_current_consumable = CurrentRewardAmount + original_current_consumables;
            SaveSystem.set_int("scene" + machine_id_number + "::m_current_consumable_count", new_current_consumable);

            Singleton<CentralMetricsHandler>.Instance.on_grabs_gained_listener(new_current_consumable, info.m_placement_alias);
        }
        else
        {
            Player player = Player.get_instance();
            player.increment_current_consumable(CurrentRewardAmount, false, info.m_placement_alias);
        }
    }

    static void give_reward_xp(ref RewardInfo info)
    {
        Player player = Player.get_instance();
        if (player == null)
        {
            return;
        }
        player.gain_xp(CurrentRewardAmount, false, info.m_placement_alias);
    }
}
