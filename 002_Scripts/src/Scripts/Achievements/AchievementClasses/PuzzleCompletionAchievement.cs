/*
 * Counts completions of one puzzle toward an achievement by listening to the puzzle manager. On
 * init, an unachieved achievement whose puzzle has already been completed at least the target
 * number of times is filled at once. Otherwise it subscribes update_counter_progress to
 * completions of that puzzle index. Completion and application quit both remove that subscription.
 */
using UnityEngine;

public class PuzzleCompletionAchievement : CounterAchievement
{
    [SerializeField] private int m_puzzle_index = -1;

    protected override void init()
    {
        if (!m_achieved)
        {
            PuzzleManager puzzle_manager = PuzzleManager.get_instance();
            if (puzzle_manager)
            {
                int times_completed = puzzle_manager.get_times_puzzle_completed(m_puzzle_index);
                // Example: with a target of 3 and 5 past completions, progress is set straight to
                // 3 rather than to 5.
                if (times_completed >= m_target_progress)
                {
                    update_counter_progress(m_target_progress);
                }
                else
                {
                    puzzle_manager.register_on_puzzle_complete_event(update_counter_progress, m_puzzle_index);
                }
            }
        }
    }

    protected override void on_complete()
    {
        PuzzleManager puzzle_manager = PuzzleManager.get_instance();
        if (puzzle_manager)
        {
            puzzle_manager.unregister_on_puzzle_complete_event(update_counter_progress, m_puzzle_index);
        }
    }

    public override void on_application_quit()
    {
        PuzzleManager puzzle_manager = PuzzleManager.get_instance();
        if (puzzle_manager)
        {
            puzzle_manager.unregister_on_puzzle_complete_event(update_counter_progress, m_puzzle_index);
        }
    }
}
