/*
 * Represents an unlockable cosmetic choice in the shop and applies it through the matching manager
 * singleton. init places the item in the ShopItemGroup whose id is its unlock type cast to int,
 * which keeps claws, joysticks, backgrounds and machine frames in separate sets. turn_on_off_item
 * updates the group's active flags and then forwards the stored index to the claw, joystick,
 * puzzle frame or machine frame manager; is_on reads the same managers back for check_checkbox.
 * init must run before turn_on_off_item, since m_group is assigned only there.
 */
using UnityEngine;

public class ShopItemUnlocked : MonoBehaviour
{
    private const string EQUIP_STR = "EQUIP";
    private const string ON_STR = "ON";

    [SerializeField]
    private int m_shop_item_id;
    [SerializeField]
    private int m_unlock_index;
    /// <summary>
    /// Cast to int as the group id: with the ShopItem enum, UNLOCK_CLAW gives group 1 and the
    /// default UNLOCK_NONE gives group -1.
    /// </summary>
    [SerializeField]
    private ShopItem.UnlockType m_unlock_type = ShopItem.UnlockType.UNLOCK_NONE;
    [SerializeField]
    private bool m_default_item_in_set;
    private ShopItemGroup m_group;
    /// <summary>
    /// Written only through set_is_active, which the group calls; set_active changes
    /// m_can_be_active instead.
    /// </summary>
    private bool m_is_active;
    private bool m_can_be_active = true;

    public void init()
    {
        m_group = ShopItemGroup.add_to_group(this, (int)m_unlock_type);
        if(m_default_item_in_set)
        {
            m_group.set_default(this);
        }
    }

    public void set_active(bool active)
    {
        m_can_be_active = active;
    }

    public int get_unlocked_item_index() 
    {
        return m_unlock_index;
    }

    public int get_unlocked_item_identifier()
    {
        return m_shop_item_id;
    }

    public ShopItem.UnlockType get_unlock_item_type() 
    {
        return m_unlock_type;
    }

    public bool is_default()
    {
        return m_default_item_in_set;
    }

    public void turn_on_off_item()
    {
        // If active, only a background item clears its flag and hands activity to the group
        // default; otherwise every sibling is deactivated first. The manager call below runs in
        // both branches, so tapping an active claw again re-applies the same index.
        if(m_is_active)
        {
            if(is_type_togglable(m_unlock_type))
            {
                set_active(false);
                m_group.activate_default();
            }
        }
        else
        {
            m_group.deactivate_all_but(this);
            set_active(true);
        }

        switch (m_unlock_type)
        {
            case ShopItem.UnlockType.UNLOCK_CLAW:
                PrizeClawManager claw_man = PrizeClawManager.get_instance();
                if (claw_man)
                {
                    claw_man.switch_claw(m_unlock_index);
                }
                break;
            case ShopItem.UnlockType.UNLOCK_JOYSTICK:
                JoystickManager joystick_man = JoystickManager.get_instance();
                if (joystick_man)
                {
                    joystick_man.toggle_joystick(m_unlock_index);
                }
                break;
            case ShopItem.UnlockType.UNLOCK_BACKGROUND:
                PuzzleFrameManager puzzle_frame_man = PuzzleFrameManager.get_instance();
                if (puzzle_frame_man)
                {
                    puzzle_frame_man.set_frame(m_unlock_index);
                }
                break;
            case ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES:
                MachineFrameManager machine_frame_man = MachineFrameManager.get_instance();
                if (machine_frame_man)
                {
                    machine_frame_man.toggle_machine_frame(m_unlock_index);
                }
                break;
        }
    }

    private bool is_type_togglable(ShopItem.UnlockType unlock_type)
    {
        return unlock_type == ShopItem.UnlockType.UNLOCK_BACKGROUND ? true : false;
    }

    private bool is_on()
    {
        // Returns false when the manager singleton is missing or the type has no case here, such
        // as UNLOCK_GRABS or UNLOCK_NONE.
        switch (m_unlock_type)
        {
            case ShopItem.UnlockType.UNLOCK_CLAW:
                PrizeClawManager claw_man = PrizeClawManager.get_instance();
                if (claw_man)
                {

                    return m_unlock_index == claw_man.get_current_claw_idx();
                }
                break;
            case ShopItem.UnlockType.UNLOCK_JOYSTICK:
                JoystickManager joystick_man = JoystickManager.get_instance();
                if (joystick_man)
                {
                    return m_unlock_index == joystick_man.get_current_joystick_idx();
                }
                break;
            case ShopItem.UnlockType.UNLOCK_BACKGROUND:
                PuzzleFrameManager puzzle_frame_man = PuzzleFrameManager.get_instance();
                if (puzzle_frame_man)
                {
                    return m_unlock_index == puzzle_frame_man.get_current_puzzle_frame_idx();
                }
                break;
            case ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES:
                MachineFrameManager machine_frame_man = MachineFrameManager.get_instance();
                if (machine_frame_man)
                {
                    return m_unlock_index == machine_frame_man.get_current_machine_frame_idx();
                }
                break;
        }

        return false;
    }

    public void set_is_active(bool active)
    {
        m_is_active = active;
    }

    public void check_checkbox()
    {
        // Only ever raises m_can_be_active; an item that is not current is left unchanged.
        if (is_on())
        {
            set_active(true);
        }
    }

    public void OnDestroy()
    {
        // Clears the registry for every group, not just this item's, so surviving items keep
        // references to groups that add_to_group will no longer find.
        ShopItemGroup.empty_static_variables();
    }
}
