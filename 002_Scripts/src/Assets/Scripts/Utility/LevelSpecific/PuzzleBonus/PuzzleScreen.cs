/*
 * Puzzle screen singleton that sends rightward swipes back to the main menu and shows per-puzzle
 * completion counts. init runs first: it hooks on_input onto the swipe button and every child
 * UIButton, and stores the PuzzleManager that update later reads. update is a plain public method,
 * not Unity's Update, so it runs only when other code calls it.
 */
using UnityEngine;

public class PuzzleScreen : MonoBehaviour 
{
	/// <summary>
	/// Minimum rightward x delta of one drag event, in the pointer's delta units, before the drag
	/// counts as a back swipe.
	/// </summary>
	private const float DRAG_THRESHOLD = 50f;

	private static PuzzleScreen s_instance = null;
	public static PuzzleScreen instance { get { return s_instance; } }

	[SerializeField] private UIButton m_swipe_catch_btn = null;
	[SerializeField] private TextMesh[]	m_times_puzzle_completed_text_meshes;
	private PuzzleManager m_puzzle_mgr = null;


	private void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one PuzzleManager in the scene!");
			Destroy(gameObject);
		}
	}
	
	public void init(PuzzleManager puzzle_manager)
	{
		if (m_swipe_catch_btn)
		{
			m_swipe_catch_btn.AddInputDelegate(this.on_input);
		}
		else
		{
			Debug.LogError("m_swipe_catch_btn not hooked up in PuzzleScreen!");
		}

		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		if (buttons != null && buttons.Length > 0)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].AddInputDelegate(this.on_input);
			}
		}

		m_puzzle_mgr = puzzle_manager;
	}

	/// <summary>
	/// When this panel is touched, if it's a drag to the right
	/// then go back to main menu
	/// </summary>
	/// <param name="ptr"></param>
	public void on_input(ref POINTER_INFO ptr)
	{
		// Only a single drag event whose x delta exceeds 50 triggers this; e.g. a delta of 60 goes
		// back, while leftward drags or smaller steps do nothing.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG &&
	       ptr.inputDelta.x > DRAG_THRESHOLD)
		{
			GameUIManager manager = GameUIManager.get_instance();
			if(manager)
			{
				manager.BringIn("MainPanel", UIPanelManager.MENU_DIRECTION.Forwards);
			}
		}
	}

	public void update()
	{
		if(!gameObject.active)
		{
			return;
		}

		if (m_puzzle_mgr && m_times_puzzle_completed_text_meshes.Length > 0)
		{
			for (int i = 0; i < m_times_puzzle_completed_text_meshes.Length; ++i)
			{
				if (m_times_puzzle_completed_text_meshes[i])
				{
					int text = m_puzzle_mgr.get_times_puzzle_completed_by_position_in_array(i);
					// A count of zero clears the text and hides the mesh, so only completed
					// puzzles show a number.
					m_times_puzzle_completed_text_meshes[i].text = (text > 0) ? text.ToString() : string.Empty;
					m_times_puzzle_completed_text_meshes[i].gameObject.SetActiveRecursively(text > 0);
				}
			}
		}
        else
        {
            if (!m_puzzle_mgr) Debug.LogError("m_puzzle_manager is null!");

            if (m_times_puzzle_completed_text_meshes.Length < 1) Debug.LogError("m_times_puzzle_completed_text_meshes[] is empty!");
        }
	}
}
