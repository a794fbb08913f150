/*
 * Counts uses of one bonus type toward an achievement. While unachieved, init hooks
 * update_counter_progress to the bonus manager's used event for m_bonus_type. There is no catch-up
 * from earlier uses, so progress comes only from events after init. on_complete and
 * on_application_quit both remove the hook.
 */
using UnityEngine;

public class UsePowerAchievement : CounterAchievement
{
    [SerializeField] private BonusManager.BonusTypes m_bonus_type;

    protected override void init()
    {
        if (!m_achieved)
        {
            BonusManager bonus_manager = BonusManager.get_instance();

            if (bonus_manager)
            {
                bonus_manager.register_on_bonus_used_event(update_counter_progress, m_bonus_type);
            }
        }
    }

    protected override void on_complete()
    {
        BonusManager bonus_manager = BonusManager.get_instance();

        if (bonus_manager)
        {
            bonus_manager.unregister_on_bonus_used_event(update_counter_progress, m_bonus_type);
        }
    }

    public override void on_application_quit()
    {
        BonusManager bonus_manager = BonusManager.get_instance();

        if (bonus_manager)
        {
            bonus_manager.unregister_on_bonus_used_event(update_counter_progress, m_bonus_type);
        }
    }
}
