/*
 * Holds the inspector data for one purchasable bonus (name, description, cost, required player
 * level and sprite) and forwards activation to the BonusManager bound through init. Subclasses
 * override Identifier, the trade-in tier methods and activation to add tiered behaviour, while the
 * base treats a bonus as having a single tier. set_button_enabled compares the player's level with
 * the unlock level and toggles the lock overlay. The first time it finds the bonus unlocked, it
 * also shows a one-time help tip. That first-time flag is stored per scene through
 * save_instance_data and load_instance_data.
 */
using UnityEngine;

public class BonusItem : MonoBehaviour
{
    [SerializeField] protected BonusManager.BonusTypes m_bonus_type;
    [SerializeField] private GameObject m_level_locked_object;

    [SerializeField] private string m_name;
    [SerializeField] private string m_bonus_description;
    [SerializeField] protected string[] m_custom_description;
    [SerializeField] private int m_cost;
    [SerializeField] private int m_level_unlocked;
    [SerializeField] protected bool m_can_be_used_during_grab = true;
    [SerializeField] private string m_ngui_sprite_name = string.Empty;

    /// <summary>
    /// Set by init; activate_bonus does nothing while it is unset.
    /// </summary>
    protected BonusManager m_bonus_manager;

    /// <summary>
    /// Id passed in by init and returned unchanged by get_associated_collection_id.
    /// </summary>
    private int m_associated_collection_id;

    // Used in determining if we need to display explination messages;
    // 0 = not unlocked; node: the first time it is unlocked will also be 0
    // 1 = unlocked
    private int m_unlocked_state;

    /// <summary>
    /// Enum name of the bonus type, for example "Bomb"; subclasses append to it to build longer
    /// keys.
    /// </summary>
    public virtual string Identifier
    {
        get { return m_bonus_type.ToString(); }
    }

    public string NGUISpriteName
    {
        get { return m_ngui_sprite_name;
    }
        private set {}
    }

    public void init(int id, BonusManager bonus_mgr)
    {
        m_associated_collection_id = id;
        m_bonus_manager = bonus_mgr;
    }

    public virtual string get_trade_in_text(int trade_in_tier) { return null; }

    public virtual void activate_bonus()
    {
        if (m_bonus_manager)
        {
            // The second argument is the inverse of m_can_be_used_during_grab, and the third is
            // always 0 here.
            m_bonus_manager.activate_bonus(m_bonus_type,
                                              (!m_can_be_used_during_grab), 0);
        }
    }

    public virtual void set_current_trade_in_tier(int new_tier) { ; }

    public virtual int get_num_trade_in_tiers() { return 1; }

    /// <summary>
    /// A base bonus has one tier, so the tier is ignored.
    /// </summary>
    public virtual void activate_bonus(int trade_in_level)
    {
        activate_bonus();
    }

    public enum ButtonStates
    {
        Normal = 0,
        Over = 1,
        Active = 2,
        Disabled = 3
    }

    public string get_name()
    {
        return m_name;
    }

    public string get_bonus_description()
    {
        return m_bonus_description;
    }

    public string[] get_custom_description()
    {
        return m_custom_description;
    }

    /// <summary>
    /// Returns the description for a tier that MathHelper.within accepts, otherwise an empty
    /// string.
    /// </summary>
    public virtual string get_custom_description(int tier)
    {
        if (MathHelper.within(tier, 0, m_custom_description.Length))
        {
            return m_custom_description[tier];
        }

        return string.Empty.ToString();
    }

    public BonusManager.BonusTypes get_bonus_type()
    {
        return m_bonus_type;
    }

    public int get_associated_collection_id()
    {
        return m_associated_collection_id;
    }

    public int get_bonus_cost()
    {
        return m_cost;
    }

    public int get_level_unlocked()
    {
        return m_level_unlocked;
    }

    public bool set_button_enabled(bool enabled, int player_level)
    {
        // Below the unlock level only the lock overlay is shown; the help tip and the state change
        // wait until the level is reached.
        if (player_level < m_level_unlocked)
        {
            if (m_level_locked_object && !m_level_locked_object.gameObject.activeInHierarchy)
            {
                m_level_locked_object.gameObject.SetActive(true);
            }
        }
        else
        {
            // First time the bonus is seen unlocked. After the increment, the tip is not shown
            // again unless a lower saved state is loaded.
            if (m_unlocked_state == 0)
            {
                GameUIManager ui_mgr = GameUIManager.get_instance();
                if (ui_mgr)
                {
                    switch (m_bonus_type)
                    {
                        // Bomb, LaserSight and any type not listed get no tip but still count as
                        // seen.
                        case BonusManager.BonusTypes.Bomb:
                            break;
                        case BonusManager.BonusTypes.TossPrize:
                            ui_mgr.display_help_message(HelpTipManager.HelpItemTypes.FLICK);
                            break;
                        case BonusManager.BonusTypes.MagnetClaw:
                            ui_mgr.display_help_message(HelpTipManager.HelpItemTypes.MAGNET_CLAW);
                            break;
                        case BonusManager.BonusTypes.StrongClaw:
                            ui_mgr.display_help_message(HelpTipManager.HelpItemTypes.STRONG_CLAW);
                            break;
                        case BonusManager.BonusTypes.LaserSight:
                            break;
                        case BonusManager.BonusTypes.PhaseOut:
                            ui_mgr.display_help_message(HelpTipManager.HelpItemTypes.PHASE_OUT);
                            break;
                        case BonusManager.BonusTypes.TractorBeam:
                            ui_mgr.display_help_message(HelpTipManager.HelpItemTypes.TRACTOR_BEAM);
                            break;
                        case BonusManager.BonusTypes.BlackHole:
                            ui_mgr.display_help_message(HelpTipManager.HelpItemTypes.BLACK_HOLE);
                            break;
                        default:
                            break;
                    }
                }

                // Runs even when no GameUIManager exists, so a missing UI still marks the tip as
                // seen.
                ++m_unlocked_state;
            }

            if (m_level_locked_object && m_level_locked_object.gameObject.activeInHierarchy)
            {
                m_level_locked_object.gameObject.SetActive(false);
            }
        }

        // Example: with unlock level 5, this returns false at player level 4 and true at 5.
        return player_level >= m_level_unlocked;
    }

    public void save_instance_data(int scene)
    {
        // The key combines the scene index and the GameObject name: scene 2 and object "Magnet"
        // give "Bonus_item::scene_2::Magnetunlocked_state".
        SaveSystem.set_int("Bonus_item::scene_" + scene + "::" + name + "unlocked_state", m_unlocked_state);
    }

    public void load_instance_data(int scene)
    {
        // The current value is the default, so a missing key leaves the state unchanged.
        m_unlocked_state = SaveSystem.get_int("Bonus_item::scene_" + scene + "::" + name + "unlocked_state", m_unlocked_state);
    }
}
