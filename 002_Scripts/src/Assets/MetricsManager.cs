/*
 * Collects UI and gameplay analytics events and sends them to an analytics backend in small timed
 * batches. Callers use static entry points that forward to the singleton set up by init. Each
 * event becomes a QueuedEvent on a locked queue, and the process_event_queue coroutine drains it
 * to FlurryGeneric or KontagentBinding depending on the shared logging state; that coroutine must
 * be started separately. Aggregate events count up per value and emit one event for each threshold
 * reached, and their remainders are saved to a binary file between sessions. A separate category
 * tree gathers text or totals that write_metrics_to_file dumps as an indented text report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MetricsManager : MonoBehaviour
{
	////////
	//  DATA
	////////
	private Dictionary<string, Dictionary<string, Dictionary<string, string>>> m_categories = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
	/// <summary>
	/// One tracked value of an aggregate event: str is the value being counted, and val is the
	/// amount added since the last emitted event, which the emit loop reduces below the threshold.
	/// </summary>
	public class AggregateDescription
	{
		public string str;
		public int val;
		public AggregateDescription(string new_string, int new_int)
		{
			str = new_string;
			val = new_int;
		}
	}
	/// <summary>
	/// Maps an event name to its tracked values. The aggregate path caps each list at 500 values,
	/// and the lists are restored from and saved to AggregateMetrics.dat.
	/// </summary>
	private Dictionary<string, List<AggregateDescription>> m_aggregate_events = new Dictionary<string, List<AggregateDescription>>();
	/// <summary>
	/// Start time for each timed event name; restarting an event overwrites its entry.
	/// </summary>
	private Dictionary<string, TimeHelper.TimeStruct> m_timed_events = new Dictionary<string, TimeHelper.TimeStruct>();
	private bool m_logging_with_flurry;
	/// <summary>
	/// Set only while the report file is being written, so a nested call skips the write instead of
	/// reopening the file.
	/// </summary>
	private bool m_is_writing;
	private bool m_metrics_enabled = true;

	/// <summary>
	/// Queue entry; parameters stays null for the name-only constructor, and the drain loop uses
	/// that to choose the name-only FlurryGeneric call.
	/// </summary>
	private class QueuedEvent
	{
		public QueuedEvent(string name)
		{
			this.name = name;
		}

		public QueuedEvent(string name, Dictionary<string, string> parameters)
		{
			this.name = name;
			this.parameters = parameters;
		}

		public string name = string.Empty;
		public Dictionary<string, string> parameters = null;
	}
	
	/// <summary>
	/// Shared by every producer and the drain coroutine; every access is made under m_queue_lock.
	/// </summary>
	private Queue<QueuedEvent> m_event_queue = new Queue<QueuedEvent>();
	private readonly object m_queue_lock = new object();
	/// <summary>
	/// With 5 events per 0.5 s tick, 12 queued events take three ticks (5, 5, 2), about 1.5 s.
	/// </summary>
	private int m_max_events_per_update = 5;
	private float m_time_between_updates = 0.5f; // seconds
	
	////////
	//  METHODS
	////////
	private enum LoggingStates
	{
		LOG_TO_FILE = 1,
		LOG_TO_FLURRY = 2,
		LOG_TO_KONTAGENT = 3
	}
	/// <summary>
	/// Static, so one state is shared by every instance. Most logging paths enqueue only in
	/// LOG_TO_FLURRY, while the six-argument log_event enqueues in any state.
	/// </summary>
	private static LoggingStates m_logging_state = LoggingStates.LOG_TO_FLURRY;
	
	private static MetricsManager s_instance;
	public static MetricsManager get_instance()
	{
		return s_instance;
	}
	
	/// <summary>
	/// The first caller becomes the singleton, survives scene loads, hooks UI button presses and
	/// restores saved aggregate remainders. A second object logs an error and destroys its own
	/// GameObject.
	/// </summary>
	public void init()
	{
		if (!s_instance)
		{
			DontDestroyOnLoad(this);
			s_instance = this;
			UIButton.register_button_pressed_delegate(button_pressed);
			
			load_aggregate_events();
		}
		else if (s_instance != this)
		{
			Debug.LogError("More than one MetricsManager in scene");
			Destroy(gameObject);
		}
		
		
		// Runs after either branch, so every call, even one from a destroyed duplicate, switches
		// the shared state to Kontagent until enable_flurry_logging is called.
		m_logging_state = LoggingStates.LOG_TO_KONTAGENT;
	}
	
	/// <summary>
	/// Needs init to have run first; otherwise it only logs a message and no drain loop starts.
	/// </summary>
	public static void start_process_event_coroutine_static()
	{
		if (s_instance)
		{
			s_instance.start_process_event_coroutine();
		}
		else
		{
			Debug.Log("No Metrics Manager! start_process_event_coroutine()");
		}
	}
	
	public void start_process_event_coroutine()
	{
		// Stops any earlier drain loop on this component, so repeated calls keep one loop instead
		// of doubling the rate; it also stops every other coroutine on this component.
		StopAllCoroutines();
		StartCoroutine(process_event_queue());
	}
	
	/// <summary>
	/// The first matching branch wins, and the Contains branches match any name that holds the
	/// substring. A button named "MachineMenuButton2" reaches only the last branch and queues
	/// SwitchMachineButton with st1 "UI" and st2 "Menu". A name that matches no branch logs
	/// nothing.
	/// </summary>
	public void button_pressed(GameObject button)
	{
		if (m_metrics_enabled)
		{
			if (button.name.Contains("FreeGrabsButton"))
			{
				log_event("FreeGrabsButton", "UI", "Menu");
			}
			else if (button.name == "HelpButton")
			{
				log_event("HelpButton", "UI", "Menu");
			}
			else if (button.name == "ShopButton")
			{
				log_event("ShopButton", "UI");
			}
			else if (button.name == "GoToClawsShopButton")
			{
				log_event("ClawsShopButton", "UI", "Shop");
			}
			else if (button.name == "GoToIAPShopButton")
			{
				log_event("IAPShopButton", "UI", "Shop");
			}
			else if (button.name == "GoToJoystickShopButton")
			{
				log_event("JoystickShopButton", "UI", "Shop");
			}
			else if (button.name == "GoToMachinesShopButton")
			{
				log_event("MachinesShopButton", "UI", "Shop");
			}
			else if (button.name == "GoToFramesShopButton")
			{
				log_event("FramesShopButton", "UI", "Shop");
			}
			else if (button.name == "ButtonsButton")
			{
				log_event("MenuButton", "UI");
			}
			else if (button.name.Contains("MoreGamesButton"))
			{
				log_event("MoreGamesButton", "UI");
			}
			else if (button.name == "OptionsButton")
			{
				log_event("OptionsButton", "UI", "Menu");
			}
			else if (button.name == "SwitchToPrizesButton")
			{
				log_event("PrizeButton", "UI", "Menu");
			}
			else if (button.name.Contains("MenuButton"))
			{
				log_event("SwitchMachineButton", "UI", "Menu");
			}
		}
	}

	public static void enable_flurry_logging()
	{
		m_logging_state = LoggingStates.LOG_TO_FLURRY;
	}

	/// <summary>
	/// For example, log_event("ShopButton", "UI") queues "ShopButton" with {st1: "UI"}.
	/// </summary>
	public static void log_event(string event_name = null, string st1 = null, string st2 = null, string st3 = null, string v_value = null, string level_value = null)
	{
		if (s_instance)
		{
			s_instance.log_event_internal(event_name, st1, st2, st3, v_value, level_value);
		}
		else
		{
			Debug.LogWarning("No Metrics Manager! Cannot log: " + event_name);	
		}
	}
	
	/// <summary>
	/// Builds the parameter map and queues it without checking m_metrics_enabled or the logging
	/// state.
	/// </summary>
	private void log_event_internal(string event_name, string st1, string st2, string st3, string v_value, string level_value)
	{
		var keyValues = new Dictionary<string, string>();

		// Added even when null or empty, so every event from this path carries an st1 key.
		keyValues.Add("st1", st1);

		if (!String.IsNullOrEmpty(st2))
		{
			keyValues.Add("st2", st2);

			// st3 is considered only when st2 is present, so ("X", "UI", null, "Z") drops "Z".
			if (!String.IsNullOrEmpty(st3))
			{
				keyValues.Add("st3", st3);
			}
		}

		if (!String.IsNullOrEmpty(level_value))
		{
			keyValues.Add("l", level_value);
		}

		// optional Value
		if (!String.IsNullOrEmpty(v_value))
		{
			keyValues.Add("v", v_value);
		}

			QueuedEvent queued_event = new QueuedEvent(event_name, keyValues);
			// The drain coroutine dequeues under the same lock.
			lock (m_queue_lock)
			{
				m_event_queue.Enqueue(queued_event);
			}
	}
	
	public static void log_event(string event_name)
	{
	}
	
	/// <summary>
	/// Queues an event with no parameter map.
	/// </summary>
	private void log_event_internal(string event_name)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			QueuedEvent queued_event = new QueuedEvent(event_name);
			lock (m_queue_lock)
			{
				m_event_queue.Enqueue(queued_event);
			}		
		}
	}
	
	// TIMED EVENTS
	public static void log_event(string event_name, bool timed)
	{
	}
	
	/// <summary>
	/// Records or overwrites the start time. Nothing is queued until end_timed_event_internal is
	/// called.
	/// </summary>
	public void log_event_internal(string event_name, bool timed)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			if (timed)
			{
				if (m_timed_events.ContainsKey(event_name))
				{
					m_timed_events[event_name] = TimeHelper.get_current_time_struct();
				}
				else
				{
					m_timed_events.Add(event_name, TimeHelper.get_current_time_struct());
				}
			}
		}
	}
	
	public static void end_timed_event(string event_name)
	{
	}
	
	private void end_timed_event_internal(string event_name)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			if (m_timed_events.ContainsKey(event_name))
			{	
				// Elapsed seconds since the stored start, sent as text under the "Time" key; a
				// name that was never started logs nothing.
				int total_time = TimeHelper.get_time_difference_in_seconds(m_timed_events[event_name]);
				log_event_with_parameters_internal(event_name, "Time", string.Empty + total_time);
			}
		}
	}
		
	public static void log_aggregate_event(string event_name, string key_name, int aggregate_min, string value_to_aggregate, int amount_to_add)
	{
	}
	
	/// <summary>
	/// Counts amount_to_add toward aggregate_min for each (event, value) pair and emits one event
	/// for each full threshold reached, keeping the remainder for later calls and sessions.
	/// </summary>
	private void log_aggregate_event_internal(string event_name, string key_name, int aggregate_min, string value_to_aggregate, int amount_to_add)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			// A non-positive threshold skips counting and logs the amount at once under "Amount".
			if (aggregate_min <= 0)
			{
				log_event_with_parameters_internal(event_name, key_name, value_to_aggregate, "Amount", string.Empty + amount_to_add);
				return;
			}
			
			List<AggregateDescription> add_desc;
			AggregateDescription int_desc;
			if (m_aggregate_events.ContainsKey(event_name))
			{
				add_desc = m_aggregate_events[event_name];
				// Linear search for the value by string equality.
				int_desc = add_desc.Find(delegate(AggregateDescription ad) { return ad.str.Equals(value_to_aggregate); });
				if (int_desc == null)
				{
					// New values stop being tracked at 500 per event and are dropped with a
					// warning; values already in the list keep counting.
					if (add_desc.Count < 500)
					{
						int_desc = new AggregateDescription(value_to_aggregate, 0);
						add_desc.Add(int_desc);
					}
					else
					{
						Debug.LogWarning("Metrics Manager: trying to add " + value_to_aggregate + " to " + event_name + " which is over 500 entries");
						return;
					}
				}
			}
			else
			{
				add_desc = new List<AggregateDescription>();
				int_desc = new AggregateDescription(value_to_aggregate, 0);
				add_desc.Add(int_desc);
				m_aggregate_events.Add(event_name, add_desc);
			}
			
			int_desc.val += amount_to_add;
			
			// Example: threshold 10 and a fresh value given 25 emits two events and leaves val at
			// 5; a later call adding 5 reaches 10 and emits one more.
			while (int_desc.val >= aggregate_min)
			{
				// An empty key or value emits a name-only event for each threshold reached.
				if (key_name.Length > 0 && value_to_aggregate.Length > 0)
				{
					if(event_name.Contains("Distribution"))
					{
						// Distribution events report the threshold as the amount for each
						// emission.
						log_event_with_parameters_internal(event_name, key_name, value_to_aggregate, "Amount", string.Empty + aggregate_min);
					}
					else
					{
						log_event_with_parameters_internal(event_name, key_name, value_to_aggregate);
					}
				}
				else
				{
					log_event_internal(event_name);
				}
				int_desc.val -= aggregate_min;
			}
		}
	}
	
	// EVENT WITH PARAMS
	public static void log_event_with_parameters(string event_name, string key1, string value1)
	{
	}
	
	private void log_event_with_parameters_internal(string event_name, string key1, string value1)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			// Empty strings make the later key slots skip in the three-pair overload.
			log_event_with_parameters_internal(event_name, key1, value1, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}
	
	public static void log_event_with_parameters(string event_name, string key1, string value1, string key2, string value2)
	{
	}
	
	private void log_event_with_parameters_internal(string event_name, string key1, string value1, string key2, string value2)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			log_event_with_parameters_internal(event_name, key1, value1, key2, value2, string.Empty, string.Empty);
		}
	}
	
	public static void log_event_with_parameters(string event_name, string key1, string value1, string key2, string value2, string key3, string value3)
	{
	}
	
	/// <summary>
	/// Keys with length zero are left out. Two equal non-empty keys make Dictionary.Add throw
	/// ArgumentException.
	/// </summary>
	private void log_event_with_parameters_internal(string event_name, string key1, string value1, string key2, string value2, string key3, string value3)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			if (key1.Length > 0)
			{
				map.Add(key1, value1);
			}
			if (key2.Length > 0)
			{
				map.Add(key2, value2);
			}
			if (key3.Length > 0)
			{
				map.Add(key3, value3);
			}
			
			QueuedEvent queued_event = new QueuedEvent(event_name, map);
			lock (m_queue_lock)
			{
				m_event_queue.Enqueue(queued_event);
			}
		}
	}	
	
	public static void log_event_with_parameters(string event_name, Dictionary<string, string> parameters)
	{
	}
	
	private void log_event_with_parameters_internal(string event_name, Dictionary<string, string> parameters)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			// Stores the caller's dictionary itself, so changes made to it before the drain runs
			// change what is sent.
			QueuedEvent queued_event = new QueuedEvent(event_name, parameters);
			lock (m_queue_lock)
			{
				m_event_queue.Enqueue(queued_event);
			}
		}
	}
	
	/// <summary>
	/// m_categories is a tree of category to subcategory to event name to text. Add throws on a
	/// name that already exists, so the callers check ContainsKey first.
	/// </summary>
	public void register_category(string category_name)
	{
		m_categories.Add(category_name, new Dictionary<string, Dictionary<string, string>>());
	}
	
	/// <summary>
	/// Creates the category if needed; an existing subcategory is left unchanged, so repeat calls
	/// are harmless.
	/// </summary>
	public void register_subcategory(string category_name, string subcategory_name)
	{
		if (!m_categories.ContainsKey(category_name))
		{
			register_category(category_name);
		}
		
		Dictionary<string, Dictionary<string, string>> sub_category_event_names = get_subcategories_by_category(category_name);
		if (sub_category_event_names != null)
		{
			if (!sub_category_event_names.ContainsKey(subcategory_name))
			{
				sub_category_event_names.Add(subcategory_name, new Dictionary<string, string>());
			}
		}
	}
	
	private Dictionary<string, Dictionary<string, string>> get_subcategories_by_category(string category_name)
	{
		if (m_categories.ContainsKey(category_name))
		{
			return m_categories[category_name];
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null when either level is missing.
	/// </summary>
	private Dictionary<string, string> get_events_by_subcategory(string category_name, string subcategory_name)
	{
		if (m_categories.ContainsKey(category_name))
		{
			Dictionary<string, Dictionary<string, string>> sub_category_event_names = get_subcategories_by_category(category_name);
			if (sub_category_event_names != null && sub_category_event_names.ContainsKey(subcategory_name))
			{
				return sub_category_event_names[subcategory_name];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Both Metrics.txt and AggregateMetrics.dat live under this directory.
	/// </summary>
	private string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}
	
	//printing stuff
	public static void log_event_to_file(string category_name, string subcategory_name, string event_name, string evnt, bool needs_timestamp)
	{
	}
	
	/// <summary>
	/// Works only in LOG_TO_FILE. It appends the time since logon, then uses the text overload.
	/// </summary>
	private void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, string evnt, bool needs_timestamp)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FILE)
		{
			evnt += " Timestamp: " + TimeHelper.get_timestamp_since_logon();
			
			log_event_to_file_internal(category_name, subcategory_name, event_name, evnt);
		}
	}
	
	public static void log_event_to_file(string category_name, string subcategory_name, string event_name, string evnt)
	{
	}
	
	/// <summary>
	/// Creates missing levels, then appends the text. Two calls with "a" and "b" leave "a\n
	/// b\n      ", which indents later entries under the key in the report.
	/// </summary>
	private void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, string evnt)
	{
		if (!m_categories.ContainsKey(category_name))
		{
			register_category(category_name);
		}
		
		Dictionary<string, Dictionary<string, string>> sub_category = get_subcategories_by_category(category_name);
		if (sub_category != null)
		{
			if (!sub_category.ContainsKey(subcategory_name))
			{
				register_subcategory(category_name, subcategory_name);
			}
			
			Dictionary<string, string> events = get_events_by_subcategory(category_name, subcategory_name);
			if (events != null)
			{
				if (events.ContainsKey(event_name))
				{
					events[event_name] += (evnt + "\n      ");
				}
				else
				{
					events.Add(event_name, evnt + "\n      ");
				}
			}
		}
	}
	
	public static void log_event_to_file(string category_name, string subcategory_name, string event_name, int add_to_total)
	{
	}
	
	/// <summary>
	/// Keeps a running total as text: adding 3 and then 4 stores "7". The stored string is parsed
	/// as an int, so an event name that is also written by the text overload makes int.Parse throw
	/// FormatException.
	/// </summary>
	private void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, int add_to_total)
	{
		if (!m_categories.ContainsKey(category_name))
		{
			register_category(category_name);
		}
		
		Dictionary<string, Dictionary<string, string>> sub_category = get_subcategories_by_category(category_name);
		if (sub_category != null)
		{
			if (!sub_category.ContainsKey(subcategory_name))
			{
				register_subcategory(category_name, subcategory_name);
			}
			
			Dictionary<string, string> events = get_events_by_subcategory(category_name, subcategory_name);
			if (events != null)
			{
				if (events.ContainsKey(event_name))
				{
					events[event_name] = string.Empty + (int.Parse(events[event_name]) + add_to_total);
				}
				else
				{
					events.Add(event_name, string.Empty + add_to_total);
				}
			}
		}
	}
	
	public static void log_metrics()
	{
	}
	
	
	/// <summary>
	/// Writes the report or ends the FlurryGeneric session according to the state; aggregate
	/// remainders are saved in every state.
	/// </summary>
	private void log_metrics_internal()
	{
		if (m_logging_state == LoggingStates.LOG_TO_FILE)
		{
			write_metrics_to_file();
		}
		else if (m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			log_metrics_with_flurry();
		}
		
		save_aggregate_events();
	}
		
	/// <summary>
	/// Rebuilds Metrics.txt from scratch: a header line, then each category, two-space
	/// subcategories and four-space "name :: value" lines, with blank lines after each group.
	/// </summary>
	private void write_metrics_to_file()
	{
		if (!m_is_writing)
		{
			m_is_writing = true;
			string file_path = GetDocumentsPath() + "/Metrics.txt";
			
			if (File.Exists(file_path))
			{
				File.Delete(file_path);
			}
			
			TextWriter text_writer = File.CreateText(file_path);
			
			text_writer.WriteLine("::METRICS::");
			
			foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, string>>> cat in m_categories)
			{
				text_writer.WriteLine(cat.Key);
				
				foreach (KeyValuePair<string, Dictionary<string, string>> sub_cat in cat.Value)
				{
					text_writer.WriteLine("  " + sub_cat.Key);
					
					foreach (KeyValuePair<string, string> events in sub_cat.Value)
					{
						text_writer.WriteLine("    " + events.Key + " :: " + events.Value);
					}
					
					text_writer.WriteLine();
				}
				
				text_writer.WriteLine();
			}
			
			text_writer.Close();
			
			m_is_writing = false;
		}
	}
	
	/// <summary>
	/// The flag keeps a nested call from ending the session twice. The save runs before
	/// onEndSession.
	/// </summary>
	private void log_metrics_with_flurry()
	{
		if (!m_logging_with_flurry)
		{	
			m_logging_with_flurry = true;
						
			save_aggregate_events();
			FlurryGeneric.onEndSession();

			m_logging_with_flurry = false;
		}
	}
	
	/// <summary>
	/// File layout: an Int32 count, then that many length-prefixed strings of the form
	/// "event,value,count".
	/// </summary>
	private void save_aggregate_events()
	{
		string file_path = GetDocumentsPath() + "/AggregateMetrics.dat";
		if (File.Exists(file_path))
		{
			File.Delete(file_path);
		}
		
		try
		{
			BinaryWriter bw = new BinaryWriter(File.Create(file_path));
			// A zero count is written first and patched at the end, once the number of stored
			// entries is known.
			int len_start = (int)bw.BaseStream.Position;
			int stored_count = 0;
			bw.Write(stored_count);
			
			foreach (KeyValuePair<string, List<AggregateDescription>> evt in m_aggregate_events)
			{
				if (evt.Value != null && evt.Value.Count > 0)
				{
					foreach (AggregateDescription desc in evt.Value)
					{
						// Only positive remainders are stored, so a map of {Grab: [(red, 3),
						// (blue, 0)]} writes a count of 1 and "Grab,red,3".
						if (desc != null && desc.val > 0)
						{
							++stored_count;
							bw.Write(evt.Key + "," + desc.str + "," + desc.val);
						}
					}
				}
			}
			bw.Seek(len_start, SeekOrigin.Begin);
			bw.Write(stored_count);
			bw.Close();
		}
		catch (Exception ex)
		{
			Debug.Log("MetricsManager::save_aggregate_events - " + ex);
		}
	}
	
	/// <summary>
	/// Merges saved remainders into m_aggregate_events; a missing file leaves the map unchanged.
	/// </summary>
	private void load_aggregate_events()
	{
		string file_path = GetDocumentsPath() + "/AggregateMetrics.dat";
		if (!File.Exists(file_path))
		{
			return;
		}
		
		BinaryReader br = new BinaryReader(File.Open(file_path, FileMode.Open));
		Int32 num_entries = 0;
		try
		{
			num_entries = br.ReadInt32();
			for (int i = 0; i < num_entries; i++)
			{
				string n = br.ReadString();
				// Splits on commas, so an event name or value that contains a comma is read back
				// in the wrong fields.
				string[] spl = n.Split(',');
				if (spl.Length > 1)
				{
					List<AggregateDescription> add_desc;
					if (m_aggregate_events.ContainsKey(spl[0]))
					{
						add_desc = m_aggregate_events[spl[0]];
					}
					else
					{
						add_desc = new List<AggregateDescription>();
						m_aggregate_events.Add(spl[0], add_desc);
					}
					
					AggregateDescription int_desc = null;
					if (add_desc.Count > 0)
					{
						int_desc = add_desc.Find(delegate(AggregateDescription ad) { return ad.str.Equals(spl[1]); });
					}
					if (int_desc == null)
					{
						int_desc = new AggregateDescription(spl[1], int.Parse(spl[2]));
						add_desc.Add(int_desc);
					}
					else
					{
						// A value already in the list has the saved count added to it rather than
						// replacing it.
						int_desc.val += int.Parse(spl[2]);
					}
				}
			}
			br.Close();
		}
		catch (Exception ex)
		{
			// Entries read before a failure stay in the map.
			Debug.LogWarning("MetricsManager::load_aggregate_events - " + ex.ToString());
		}
	}
	
	/// <summary>
	/// Every 0.5 s, takes up to five events under the lock and sends each to the backend chosen by
	/// the current state.
	/// </summary>
	private IEnumerator process_event_queue()
	{
		while (true)
		{
			yield return new WaitForSeconds(m_time_between_updates);
			lock (m_queue_lock)
			{
				if (m_event_queue.Count > 0)
				{
					int num_events_to_log = Mathf.Min(m_event_queue.Count, m_max_events_per_update);
					for (int i = 0; i < num_events_to_log; ++i)
					{						
						if (m_event_queue.Peek() != null)
						{
							QueuedEvent queued_event = m_event_queue.Dequeue();
							
							// In LOG_TO_FILE the event is dequeued and dropped.
							if (m_logging_state == LoggingStates.LOG_TO_FLURRY)
							{
								if (queued_event.parameters == null)
								{
									FlurryGeneric.logEvent(queued_event.name);
								}
								else
								{
									FlurryGeneric.logEvent(queued_event.name, queued_event.parameters);
								}
							}
							else if (m_logging_state == LoggingStates.LOG_TO_KONTAGENT)
							{
								// KontagentBinding receives the parameter map as queued, which is
								// null for name-only events.
								KontagentBinding.customEvent(queued_event.name, queued_event.parameters);
							}
						}
					}
				}
			}
		}
	}
}
