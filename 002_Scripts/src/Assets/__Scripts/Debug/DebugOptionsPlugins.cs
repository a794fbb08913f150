/*
 * Builds the plugin section of the debug menu: ad, IAP, save-system and A/B-variable pages. Each
 * page method creates a DebugMenuFunction, passing its own method or a delegate that calls it
 * again with the same arguments, fills it with entries, and passes it to
 * DebugMenuDisplay.Instance.open_sub_menu. An entry's callback either opens a deeper page the same
 * way or runs an action. The A/B-variable pages share a static dictionary, built on the first
 * visit, that groups variables by the part of their LeanplumName before the first dot. A
 * variable's page shows its dashboard value and, when a live variable of that name exists, its
 * current value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[DebugMenuMainFunctionClass]
public static class DebugOptionsPlugins
{
	/// <summary>
	/// Rich-text colour put around a variable's value when its override is enabled, through
	/// VARIABLE_VALUE_OVERRIDE_FORMAT.
	/// </summary>
	private const string COLOR_ACTIVE = "#ff00ffff";
	private const string COLOR_INACTIVE = "#CD2900";
	private const string COLOR_GREYED_OUT = "#b4b4b4";

	/// <summary>
	/// Inserted as a plain entry with no action, to split a page into groups.
	/// </summary>
	private const string SEPARATOR = "-----";

	/// <summary>
	/// Both formats get the same two arguments, so the plain format ignores {0}; with override on
	/// and value 3 this gives "Current Value = &lt;color=#ff00ffff&gt;3&lt;/color&gt;".
	/// </summary>
	private const string VARIABLE_VALUE_OVERRIDE_FORMAT = "Current Value = <color={0}>{1}</color>";
	private const string VARIABLE_VALUE_FORMAT = "Current Value = {1}";

	//---------------------------------------------------------------------------------------------------
	[DebugMenuMainFunction("[Plugins]", 10)]
	private static void debug_menu_plugins()
	{
		// Each entry below opens its page by calling that page's builder.
		var function = new DebugMenuFunction(debug_menu_plugins);

		function.insert("[Ads]", debug_menu_ads);
		function.insert("[IAP]", debug_menu_iap);
		function.insert("[SaveSystem]", debug_menu_save_system);

		function.insert("[ABVariables]", debug_menu_ab_variables);

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_iap()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_iap);

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_ads()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_ads);

		function.insert("[Banner]", debug_menu_banners);
		function.insert("[Interstitial]", debug_menu_interstitials);
		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_banners()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_banners);

		// Selecting this entry calls AdSystem.next_banner directly, with no sub-page.
		function.insert("Next Banner", AdSystem.next_banner);

		DebugMenuDisplay.Instance.open_sub_menu(function);

	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_interstitials()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_interstitials);

		// These three are labels with no action; the placement and status are read once, when the
		// page is built.
		function.insert("Last Shown:");
		function.insert("PLACEMENT - " + AdSystemForPrizeClaw.LastInterstitialPlacement);
		function.insert("STATUS - " + AdSystemForPrizeClaw.LastInterstitialStatus);

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_save_system()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_save_system);

		function.insert("Force Save", delegate { SaveSystem.save_game_state(); });

		function.insert(SEPARATOR);
		// The entry only creates a new GameObject and adds a DebugDataWipe component to it; the
		// work happens in that component.
		function.insert("Delete Data & Quit", delegate { new GameObject().AddComponent<DebugDataWipe>(); });

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_ab_variables()
	{
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_ab_variables);

		function.insert("Variables...", debug_menu_variables_info_menu);
		// The two export entries differ only in the VariableValueType they pass, Dashboard or
		// Local.
		function.insert("Export Dashboard Variable State", delegate { ABVariableFileOverrides.Instance.export_variable_state(string.Empty, ABTestManager.VariableValueType.Dashboard); });
		function.insert("Export Local Variable State", delegate { ABVariableFileOverrides.Instance.export_variable_state(string.Empty, ABTestManager.VariableValueType.Local); });

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------

	private static Dictionary<string, List<ABTestManager.ABVariableData>> s_ab_variables = null;

	/// <summary>
	/// Lists the variable groups held in s_ab_variables; the dictionary is kept for the rest of the
	/// run, so variables added later do not appear here.
	/// </summary>
	private static void debug_menu_variables_info_menu()
	{
		var function = new DebugMenuFunction(debug_menu_variables_info_menu);

		if (s_ab_variables == null)
		{
			s_ab_variables = new Dictionary<string, List<ABTestManager.ABVariableData>>(100);

			// Sorting by LeanplumName keeps each group's list in name order.
			List<ABTestManager.ABVariableData> sorted_variables = ABTestManager.all_ab_variable_data;
			sorted_variables.Sort((x, y) =>
			{
				return x.LeanplumName.CompareTo(y.LeanplumName);
			});


			for (int i = 0; i < sorted_variables.Count; i++)
			{
				ABTestManager.ABVariableData data = sorted_variables[i];

				string name = data.LeanplumName;
				// For "Ads.BannerDelay" the dot is at index 3, so the key is "Ads"; a name with no
				// dot (-1) or a leading dot (0) keeps its full text as the key.
				int dot_pos = name.IndexOf('.');
				if (dot_pos > 0)
				{
					name = name.Substring(0, dot_pos);
				}

				List<ABTestManager.ABVariableData> data_list = null;
				// The out value is not used; this only creates the list the first time a key
				// appears.
				if (s_ab_variables.TryGetValue(name, out data_list) == false)
				{
					s_ab_variables[name] = new List<ABTestManager.ABVariableData>(5);
				}

				s_ab_variables[name].Add(sorted_variables[i]);
			}

		}

		foreach (var pair in s_ab_variables)
		{
			var data_list = pair.Value;
			// A group with one variable opens that variable's page directly, and a larger group
			// gets a "..." label and opens a list page.
			if (data_list.Count == 1)
			{
				// data_list is declared inside the loop, so each delegate keeps its own group's
				// list.
				function.insert(pair.Key, delegate { debug_menu_variable(data_list[0]); });
			}
			else
			{
				function.insert(pair.Key + "...", delegate { debug_menu_variable_list(data_list); });
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_variable_list(List<ABTestManager.ABVariableData> list)
	{
		var function = new DebugMenuFunction(delegate { debug_menu_variable_list(list); }, 0f, "on_leanplum_list_menu");

		for (int i = 0; i < list.Count; i++)
		{
			var variable_data = list[i];
			// Drops the group prefix: "Ads.BannerDelay" becomes "BannerDelay", and a name with no
			// dot gives IndexOf -1, so it starts at 0 and stays whole.
			string name = variable_data.LeanplumName.Substring(variable_data.LeanplumName.IndexOf('.') + 1);
			// variable_data is a fresh local on each pass, so each entry opens its own variable.
			function.insert(name, delegate { debug_menu_variable(variable_data); });

		}

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void debug_menu_variable(ABTestManager.ABVariableData variable_data)
	{
		var function = new DebugMenuFunction(delegate { debug_menu_variable(variable_data); }, 0f, "on_leanplum_variable_menu");

		function.insert(variable_data.LocalName);
		function.insert(variable_data.LeanplumName);

		// The dashboard raw value may span several entries; see print_data.
		print_data(function, variable_data.RawValue, "DashboardValue: ");

		// Looked up by LeanplumName; when nothing is found the page shows only the names and the
		// dashboard value, without the separator or current value.
		var ab_variable = ABVariableBase.find(variable_data.LeanplumName);
		if (ab_variable == null)
		{
			DebugMenuDisplay.Instance.open_sub_menu(function);
			return;
		}

		function.insert(SEPARATOR);

		// Only string, bool, int and float variables get a current-value line; any other type
		// leaves the page ending at the separator.
		if (ab_variable is ABVariableString)
		{
			ABVariableString ab_string = ab_variable as ABVariableString;
			function.insert(string.Format(ab_string.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
											ab_string.OverrideEnabled ? COLOR_ACTIVE : string.Empty,
											ab_string.Value.ToString()
				));

		}
		else if (ab_variable is ABVariableBool)
		{
			ABVariableBool ab_bool = ab_variable as ABVariableBool;
			function.insert(string.Format(ab_bool.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
											ab_bool.OverrideEnabled ? COLOR_ACTIVE : string.Empty,
											ab_bool.Value.ToString()
				),
				delegate { DebugMenuDisplay.Instance.refresh_menu(); }
			);
		}
		else if (ab_variable is ABVariableInt)
		{
			ABVariableInt ab_int = ab_variable as ABVariableInt;
			function.insert(string.Format(ab_int.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
											ab_int.OverrideEnabled ? COLOR_ACTIVE : string.Empty,
											ab_int.Value.ToString("N0")
				));
		}
		else if (ab_variable is ABVariableFloat)
		{
			ABVariableFloat ab_float = ab_variable as ABVariableFloat;
			function.insert(string.Format(ab_float.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
											ab_float.OverrideEnabled ? COLOR_ACTIVE : string.Empty,
											ab_float.Value.ToString("N0")
				));
		}

		DebugMenuDisplay.Instance.open_sub_menu(function);
	}
	//---------------------------------------------------------------------------------------------------
	private static void print_data(DebugMenuFunction 	menu,
								   object 				raw_data,
								   string 				prefix = "")
	{
		// Gives one entry per line of a string, one per element of an object[], and one from
		// ToString for anything else; each entry starts with the prefix, so "a\nb" with
		// "DashboardValue: " gives two entries.
		if (raw_data is string)
		{
			string raw_string = raw_data as string;
			var split = raw_string.Split(new char[] { '\n' });
			for (int i = 0; i < split.Length; i++)
			{
				menu.insert(prefix + split[i]);
			}
		}
		else if (raw_data is object[])
		{
			var array = raw_data as object[];
			for (int i = 0; i < array.Length; i++)
			{
				menu.insert(prefix + (array[i].ToString()));
			}
		}
		else
		{
			// A null raw_data matches neither type test and reaches this branch.
			menu.insert(prefix + raw_data.ToString());
		}
	}
}
