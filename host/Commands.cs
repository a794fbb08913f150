// The host's commands, one a line, each an input event that the Unity player would deliver.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
	using Player = UnityEngine.Hosting.Player;

	/// <summary>
	/// Each command line is a command word and an argument, split at the first space. Each input
	/// command steps the player so that its effect lands before the next line runs.
	/// </summary>
	public static class Commands
	{
		public const string HELP =
			"tap NAME | touch began|moved|ended X Y | key NAME | gui TEXT | wait SECONDS | pause | resume | screen | quit";

		/// <summary>
		/// Runs one command line; false when it was not understood.
		/// </summary>
		public static bool run(string line, TextWriter output)
		{
			line = line.Trim();
			// Blank lines and lines starting with # count as understood, so a script can hold
			// comments without failing.
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return true;
			}

			output.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string command = (space < 0) ? line : line.Substring(0, space);
			// The argument keeps its inner spaces, so "gui Start Game" looks for the control
			// "Start Game".
			string argument = (space < 0) ? "" : line.Substring(space + 1).Trim();

			switch (command)
			{
				case "tap":
					return tap(argument, output);
				case "touch":
					return touch(argument, output);
				case "key":
					return key(argument, output);
				case "gui":
					if (!Player.click_gui(argument))
					{
						output.WriteLine("no GUI control \"" + argument + "\"");
						return false;
					}
					// A clicked GUI control gets one frame to act before the next command.
					Player.step();
					return true;
				case "wait":
					float seconds;
					// A negative or unparsable time is rejected with the usage line; "wait 0.5"
					// runs the player for half a second.
					if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
					{
						output.WriteLine("wait SECONDS");
						return false;
					}
					Player.run(seconds);
					return true;
				case "pause":
				case "resume":
					// Pause and resume share one call, and the flag is true only for pause.
					Player.pause(command == "pause");
					Player.step();
					return true;
				case "screen":
					output.Write(screen());
					return true;
				case "quit":
					Player.quit();
					return true;
			}

			output.WriteLine("unknown command; commands: " + HELP);
			return false;
		}

		/// <summary>
		/// Press, release and click on the active GameObject of that name, as NGUI's camera sends them.
		/// </summary>
		static bool tap(string name, TextWriter output)
		{
			GameObject target = find_active(name);
			if (target == null)
			{
				output.WriteLine("no active object \"" + name + "\"");
				return false;
			}
			Collider collider = target.GetComponent<Collider>();
			// An object whose collider is present but disabled refuses the tap, while an object
			// with no collider is still tapped.
			if (collider != null && !collider.enabled)
			{
				output.WriteLine("\"" + name + "\" is disabled");
				return false;
			}

			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Player.step();
			// The press frame may destroy the target, and Unity's == on a destroyed object then
			// gives null, so each later message is sent only if it still exists.
			if (target != null)
			{
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			}
			if (target != null)
			{
				target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			}
			Player.step();
			return true;
		}

		static bool touch(string argument, TextWriter output)
		{
			string[] parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float x = 0, y = 0;
			TouchPhase phase;
			// TouchPhase parses ignoring case, so "Began" and "began" both work; stationary and
			// canceled are refused by name.
			bool valid = parts.Length == 3
				&& parts[0] != "stationary" && parts[0] != "canceled"
				&& Enum.TryParse(parts[0], true, out phase)
				&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
			if (!valid)
			{
				output.WriteLine("touch began|moved|ended X Y");
				return false;
			}

			// The compiler cannot see that phase was set inside the && chain, so it is parsed
			// again to assign it for certain.
			Enum.TryParse(parts[0], true, out phase);
			Player.touch(phase, new Vector2(x, y));
			Player.step();
			return true;
		}

		static bool key(string name, TextWriter output)
		{
			KeyCode code;
			if (!Enum.TryParse(name, true, out code))
			{
				output.WriteLine("no key \"" + name + "\"");
				return false;
			}

			Player.key(code);
			Player.step();
			Player.step();
			return true;
		}

		public static GameObject find_active(string name)
		{
			// The first object of that name in Player.active_objects wins.
			foreach (GameObject game_object in Player.active_objects)
			{
				if (game_object.name == name)
				{
					return game_object;
				}
			}
			return null;
		}

		/// <summary>
		/// The active objects, one a line, indented by depth, with the text their labels, text meshes and
		/// GUI controls show.
		/// </summary>
		public static string screen()
		{
			StringBuilder text = new StringBuilder();
			text.AppendLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			foreach (GameObject game_object in Player.active_objects)
			{
				int depth = 0;
				for (Transform parent = game_object.transform.parent; parent != null; parent = parent.parent)
				{
					++depth;
				}
				// The indent is two spaces per level plus two, so a root object gets 2 and its
				// child 4.
				text.Append(' ', 2 * (depth + 1)).Append(game_object.name);
				string shown = Scenes.shown_text(game_object);
				if (shown != null)
				{
					text.Append(": \"").Append(shown).Append('"');
				}
				Collider collider = game_object.GetComponent<Collider>();
				// A disabled collider is marked, which matches the objects tap refuses.
				if (collider != null && !collider.enabled)
				{
					text.Append(" (disabled)");
				}
				text.AppendLine();
			}
			// GUI controls follow the objects, each at the root indent.
			foreach (string control in Player.gui_controls)
			{
				text.AppendLine("  GUI " + control);
			}
			return text.ToString();
		}
	}
}
