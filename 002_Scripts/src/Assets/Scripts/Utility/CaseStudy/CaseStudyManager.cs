/*
 * Keeps a single persistent manager that gathers the CaseStudy components under its object,
 * initializes them and routes their shared event to a subclass handler. The static lookups load
 * each study's profile case lazily, only once per manager, then find studies by name.
 */
using UnityEngine;
using System;


public abstract class CaseStudyManager : MonoBehaviour 
{
	protected CaseStudy[] m_all_case_studies;

	protected bool m_loaded_case_study_manager = false;
	protected static CaseStudyManager s_instance = null;
	public static CaseStudyManager Instance
	{
		get { return s_instance; }
	}

	private void Awake()
	{
		// A second manager logs an error and skips init, so only the first instance's studies are
		// used.
		if (!s_instance)
		{
			s_instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Debug.LogError("More than one Case Study Manager in scene!");
			return;
		}

		init();
	}

	protected virtual void init()
	{
		m_all_case_studies = gameObject.GetComponentsInChildren<CaseStudy>();

		for (int i = 0; i < m_all_case_studies.Length; ++i)
		{
			m_all_case_studies[i].init();
		}
		// The event is static on CaseStudy, and subclasses decide what to do in
		// on_case_study_event.
		CaseStudy.on_new_ab_case_event += on_case_study_event;
	}

	protected void load_case_study_manager()
	{
		if (m_loaded_case_study_manager)
		{
			return;
		}

		for (int i = 0; i < m_all_case_studies.Length; ++i)
		{
			m_all_case_studies[i].load_profile_case();
		}

		m_loaded_case_study_manager = true; //dont load this manager again
	}

	protected abstract void on_case_study_event(string event_name, string parameter);

	public static CaseStudy get_case_study(string case_name)
	{
		if (s_instance)
		{
			if (!s_instance.m_loaded_case_study_manager)
			{
				s_instance.load_case_study_manager();
			}

			for (int i = 0; i < s_instance.m_all_case_studies.Length; ++i)
			{
				// Both names are lowercased, so "Intro" matches "intro"; the first match in child
				// order wins.
				if (s_instance.m_all_case_studies[i].get_case_study_name().ToLower() == case_name.ToLower())
				{
					return s_instance.m_all_case_studies[i];
				}
			}
		}

		// Null means no manager exists or no study has that name.
		return null;
	}

	public static CaseStudy[] get_all_case_studies()
	{
		if (s_instance)
		{
			if (!s_instance.m_loaded_case_study_manager)
			{
				s_instance.load_case_study_manager();
			}
			return s_instance.m_all_case_studies;
		}
		return null;
	}

	public static Case get_current_case_study_case(string case_name)
	{
		CaseStudy temp = get_case_study(case_name);
		if(temp)
		{
			return temp.get_selected_case();
		}
		return null;
	}
}
