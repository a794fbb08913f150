using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One A/B test. It picks a child Case by weighted roll, saves that Case's id in PlayerPrefs, and
/// restores it on later loads.
/// </summary>
public class CaseStudy : MonoBehaviour
{
	[SerializeField] private Platform[] m_affected_platforms = null;
	[SerializeField] private bool m_affects_amazon = false;
	[SerializeField] private string m_case_study_name = string.Empty;
	[SerializeField] private string m_metrics_key = string.Empty;
	[SerializeField] private string m_player_pref_key = string.Empty;
	private List<Case> m_all_cases = new List<Case>();
	private Case m_my_case = null;
	private bool m_loaded_profile_case = false;

	public static event Action<string, string> on_new_ab_case_event = null;

	public void init()
	{
		// Cases come from this object and its children in hierarchy order. That order decides
		// which slice of the 0..99 roll each case owns.
		Component[] comps = GetComponentsInChildren<Case>();
		if (comps.Length == 0)
		{
			Debug.LogError(gameObject.name + ": no Case components found!");
		}

		foreach (Component comp in comps)
		{
			Case temp_case = comp as Case;
			m_all_cases.Add(temp_case);
		}
	}

	private bool is_case_correct_platform()
	{
		// On Amazon only m_affects_amazon counts, and the platform list is ignored.
		if (Platforms.IsAmazon)
		{
			return m_affects_amazon;
		}

		//if there are no restrictions logged, pass all
		if (m_affected_platforms.Length == 0)
		{
			return true;
		}

		for (int i = 0; i < m_affected_platforms.Length; i++)
		{
			if (m_affected_platforms[i] == Platforms.platform)
			{
				return true;
			}
		}
		return false;
	}

	public string get_case_study_name()
	{
		return m_case_study_name;
	}

	public string get_metrics_key()
	{
		return m_metrics_key;
	}

	/// <summary>
	/// Returns null off-platform, or when no case could be restored or generated.
	/// </summary>
	public Case get_selected_case()
	{
		if (!is_case_correct_platform())
		{
			return null;
		}

		// Loads lazily on first access. Any later call returns whatever that single load produced.
		if (!did_load_profile_case())
		{
			Debug.LogWarning(gameObject.name + ": Trying to get profile without calling load first");
			load_profile_case(); //attempt to load
		}
		return m_my_case;
	}

	private bool did_load_profile_case()
	{
		return m_loaded_profile_case;
	}

	private void send_event()
	{
		//if we aren't on a valid platform, we're done
		if ( ! is_case_correct_platform())
		{
			return;
		}

		//this sends out an event with an A/B testing case
		if (!did_load_profile_case())
		{
			Debug.LogError("Trying to get profile without calling load first");
			return;
		}

		//send the event telling everyone who is in this case
		if (m_my_case && on_new_ab_case_event != null)
		{
			on_new_ab_case_event(m_metrics_key, m_my_case.m_metrics_value);
		}
	}

	private bool save_profile_case()
	{
		if (!is_case_correct_platform())
		{
			return false;
		}

		if (!did_load_profile_case())
		{
			Debug.LogError("Trying to save profile without calling load first");
			return false;
		}

		if ( ! m_my_case)
		{
			Debug.LogError("m_my_case is null");
			return false;
		}

		if (m_player_pref_key.Length == 0)
		{
			Debug.LogError("m_player_pref_key is empty");
			return false;
		}

		//set in memory
		PlayerPrefs.SetInt(m_player_pref_key, m_my_case.m_playerpref_id);
		return true;
	}

	///public so children can call on demand if needed
	public bool load_profile_case()
	{
		if (!is_case_correct_platform())
		{
			return false;
		}

		// Loading runs at most once per instance. Later calls only report whether a case was
		// chosen.
		if (did_load_profile_case())
		{
			Debug.LogError(gameObject.name + ": Trying to load profile more than once");
			return m_my_case != null; //if we had a valid case before we still return true even if we're being asked to load again
		}

		//we only want to load or generate a profile once, we dont want to switch back and forth after the game has started
		m_loaded_profile_case = true;

		// The flag is set before any outcome is known. A load that fails is never retried, so
		// m_my_case stays null for the session.
		if (PlayerPrefs.HasKey(m_player_pref_key))
		{
			//did our conditions change? or are we good to go still?
			if (are_case_study_conditions_still_met())
			{
				// If the stored id matches no Case (a missing key reads as -1), the method returns
				// false without rolling again.
				Case a_case = get_case(PlayerPrefs.GetInt(m_player_pref_key, -1));
				if (a_case != null)
				{
					m_my_case = a_case;
					//don't send the event when loading saved state
					return true;//we have it and it's all good, return!
				}
			}
		}
		else
		{
			//this is where we create a new profile, if we're not already assigned
			//(ie: if we dont have an old profile to load)
			if (are_case_study_conditions_met())
			{
				// Only a freshly generated case is saved and announced. A case restored from
				// PlayerPrefs never raises the event.
				generate_new_profile_case();
				return true;
			}
		}

		return false;
	}

	private Case get_case(int id)
	{
		for (int i = 0; i < m_all_cases.Count; i++)
		{
			if (id == m_all_cases[i].m_playerpref_id)
			{
				return m_all_cases[i];
			}
		}

		return null;
	}


	///the following functions are virtual
	///children should override these virtuals
	///to run their own tests and determine if case should change
	public virtual bool are_case_study_conditions_met()
	{
		//when we didnt have a profile saved out before, this function is called
		//we want to allow/disallow creating a new profile using any custom conditions
		//the base class doesn't have it's own conditions, it just allows it always
		return true;
	}

	public virtual bool are_case_study_conditions_still_met()
	{
		//when we had a profile before and we're loading the old one,
		//we want to allow/disallow loading the old profile
		return true;
	}
	//end of virtuals


	private void generate_new_profile_case()
	{
		Case new_profile_case = create_profile_case();

		if ( ! new_profile_case) //we didnt get one, bail
		{
			return;
		}
		m_my_case = new_profile_case;
		save_profile_case();
		send_event();
	}

	private Case create_profile_case()
	{
		// The int overload excludes 100, giving 0..99. With chances 30 and 70, a roll of 29 picks
		// the first case (29-30<0). A roll of 30 picks the second (30-30=0, then 0-70<0). If the
		// chances sum below 100, high rolls pick nothing.
		int total_cases = UnityEngine.Random.Range(0, 100);

		for (int i = 0; i < m_all_cases.Count; i++)
		{
			total_cases -= m_all_cases[i].m_proc_chance; //subtract from the total
			if (total_cases < 0)
			{
				return m_all_cases[i];
			}
		}

		//should never get here if the case percentages are adding up to 100%
		Debug.LogError(gameObject.name + ": random generation failed", gameObject);
		return null;
	}

	///this is a future proofing function
	///so that case studies can change code when selected
	public virtual void patch_code()
	{
		//intentionally empty
		//to be overridden
	}
}
