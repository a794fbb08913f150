/*
 * Runs the first scene. On Start it records logon time, turns off screen autorotation, initializes
 * saving and notifications, and shows a random hint. It then starts an asynchronous load of the
 * chosen scene. The scene comes from a one-shot PlayerPrefs request if there is one, and otherwise
 * from the first-run or default inspector scene depending on the stored run count. Meanwhile,
 * Update cycles the dot text frames every half second.
 */
using UnityEngine;

using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;


public class LoadingScreen : MonoBehaviour 
{
	[SerializeField]
	private string m_initial_scene_to_load;
	[SerializeField]
	private string m_default_scene_to_load;
	[SerializeField]
	private TextMesh m_hint_text_mesh;
	[SerializeField]
	private string[] m_hint_strings;
	
	[SerializeField]
	private bool m_turn_off_loading;
	
	[SerializeField]
	private TextMesh m_dotdotdot;
	
	[SerializeField]
	private string[] dot_text;
	
	private const int MAX_LINE_LENGTH = 25;
	
	private const float TIME_BETWEEN_TICKS = 0.5f;
	
	private float time_count = 0.0f;
	private int animation_index = 0;
	
	void Start()
	{
		// This code in Start because I want the other classes to initialize before this happens.
		// This has to be called in order for the logon time to work
		
		TimeHelper.register_logon_time();
		
		Screen.autorotateToPortrait				= false;
		Screen.autorotateToPortraitUpsideDown	= false;
		Screen.autorotateToLandscapeRight		= false;
		Screen.autorotateToLandscapeLeft		= false;
		
		SaveSystem.initialize();
		
		// I want this class to init on the loading screen
		NotificationsManager noti = NotificationsManager.Instance;
		
		m_hint_text_mesh.GetComponent<Renderer>().material.color = Color.black;
		if(m_hint_strings.Length > 0)
		{
			// Random.Range with int arguments excludes the upper bound, so the index is always
			// valid; the chosen hint goes through format_string with a line length of 25.
			m_hint_text_mesh.text = UnityHelper.format_string(m_hint_strings[UnityEngine.Random.Range(0, m_hint_strings.Length)], MAX_LINE_LENGTH);
		}
		else
		{
			m_hint_text_mesh.text = string.Empty;
		}
		
		string scene_name_to_load = PlayerPrefs.GetString("LoadingScreen::SceneToLoad", string.Empty);
		// The request is cleared as soon as it is read, so a later launch falls back to the
		// run-count choice instead of repeating the same scene.
		PlayerPrefs.SetString("LoadingScreen::SceneToLoad", string.Empty);
		if(scene_name_to_load == string.Empty)
		{
			int number_of_runs = PlayerPrefs.GetInt("GameBase::number_of_runs", 0);
			if(number_of_runs == 0)
			{
				scene_name_to_load = m_initial_scene_to_load;
			}
			else
			{
				scene_name_to_load = m_default_scene_to_load;
			}
		}
		
		if(!PerformanceMonitor.is_monitor_on())
		{
			PerformanceMonitor.start_load_timer();
		}
		
		if(!m_turn_off_loading)
		{
			UnitySceneManager.LoadSceneAsync(scene_name_to_load);
		}
		else
		{
			Debug.LogError("LOADING TURNED OFF!");
		}
	}
	
	void Update()
	{
		time_count += Time.deltaTime;
		if(time_count > TIME_BETWEEN_TICKS)
		{
			time_count = 0;
			
			m_dotdotdot.text = dot_text[animation_index];
			// After the last frame the index returns to the first; with three frames the shown
			// sequence is 0, 1, 2, 0, 1 and so on.
			if(animation_index + 1 >= dot_text.Length)
			{
				animation_index = 0;
			}
			else
			{
				animation_index += 1;
			}
		}
		
	}
}
