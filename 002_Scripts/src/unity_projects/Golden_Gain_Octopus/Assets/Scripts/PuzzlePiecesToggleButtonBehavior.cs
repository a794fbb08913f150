/*
 * Syncs a toggle button's state with the puzzle manager's piece visibility for one puzzle id.
 */
using UnityEngine;

public class PuzzlePiecesToggleButtonBehavior : MonoBehaviour
{
	[SerializeField]
	private int m_puzzle_id;

	/// <summary>
	/// A state named "On" sets toggle index 1 and passes true to the puzzle manager; any other
	/// state sets 0 and passes false.
	/// </summary>
	private void TogglePuzzlePieces()
	{
		string curState = string.Empty;
		UIStateToggleBtn toggleButton = gameObject.GetComponent<UIStateToggleBtn>();
		if (toggleButton)
		{
			curState = (toggleButton).StateName;
		}

		PuzzleManager puzzleManager = PuzzleManager.get_instance();
		if (!puzzleManager)
		{
			Debug.Log("No puzzle manager exists.");
			return;
		}

		// Back to the cardboard box, rewire signal to always be on user touch.
		if (curState == "On")
		{
			toggleButton.SetToggleState(1);
		}
		else
		{
			toggleButton.SetToggleState(0);
		}

		puzzleManager.toggle_all_puzzle_pieces(curState == "On", m_puzzle_id);
	}
}
