/*
 * Loads every case study during init and registers each selected case's metrics value as global
 * metrics data. Later case-study events are reported as tracked metrics events.
 */
using UnityEngine;

public class CaseStudyManagerPrizeClaw : CaseStudyManager
{
	public static CaseStudyManager PrizeClawInstance
	{
		// Null when the singleton is a different CaseStudyManager subclass.
		get { return CaseStudyManager.s_instance as CaseStudyManagerPrizeClaw; }
	}

	protected override void init()
	{
		base.init();
		pass_cases_to_metrics_manager();
	}

	private void pass_cases_to_metrics_manager()
	{
		load_case_study_manager();

		for (int i = 0; i < m_all_case_studies.Length; ++i)
		{
			if (m_all_case_studies[i].get_selected_case() != null)
			{
				Metrics.add_global_event_data(m_all_case_studies[i].get_metrics_key(),
					m_all_case_studies[i].get_selected_case().m_metrics_value);
			}
		}
	}

	protected override void on_case_study_event(string event_name, string parameter)
	{
		Metrics.track_event(new MetricEventData(event_name, parameter));
	}
}
