using UnityEngine;

public class CaseStudyPrizeClawFirstSession : CaseStudy
{
	[SerializeField] private int m_first_session_grabs_definition = 50;

	public override bool are_case_study_conditions_met()
	{
		// The game's own first-session check takes priority. The saved grab count is used only
		// when GameBase isn't a GameClawz.
		GameClawz merch_man = GameBase.get_instance() as GameClawz;
		if (merch_man)
		{
			return merch_man.is_first_session();
		}

		//if game base isn't a game clawz, fall back on the total grab count
		int total_grabs = SaveSystem.get_int("PrizeClawManager::times_grabbed", 0);
		// With the default of 50, saves with 0..49 grabs count as a first session.
		if (total_grabs < m_first_session_grabs_definition)
		{
			return true;
		}

		return false;
	}
}
