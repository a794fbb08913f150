// The start: plays the Unity player's part. It registers the scenes and Resources paths, starts the
// scene Boot, runs the player loop at a fixed step and feeds it the commands read on standard input.
using System;
using System.IO;

namespace Host
{
	using Player = UnityEngine.Hosting.Player;

	public static class Program
	{
		public const string FIRST_SCENE = "Boot";

		public static int Main(string[] args)
		{
			string data_path = "data";
			for (int i = 0; i < args.Length; ++i)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					data_path = args[++i];
				}
				else
				{
					Console.Error.WriteLine("usage: Host [--data DIR]");
					return 2;
				}
			}

			start(Path.GetFullPath(data_path));

			string line;
			while (!Player.quit_requested && (line = Console.ReadLine()) != null)
			{
				Commands.run(line, Console.Out);
			}

			if (!Player.quit_requested)
			{
				Player.quit();
			}
			return 0;
		}

		/// <summary>
		/// A new player on that data folder: the scenes and Resources registered, then the first scene.
		/// </summary>
		public static void start(string data_path)
		{
			Player.reset(data_path);
			Scenes.register();
			Player.start(FIRST_SCENE);
		}
	}
}
