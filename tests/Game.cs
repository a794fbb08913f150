// A player started on a new data folder, through the host's own start and commands.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public sealed class Game : IDisposable
	{
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "prize-claw-tests-" + Guid.NewGuid().ToString("N"));

		public Game()
		{
			Host.Program.start(DataPath);
		}

		/// <summary>
		/// Runs host commands and returns what they printed.
		/// </summary>
		public string run(params string[] lines)
		{
			StringWriter output = new StringWriter();
			foreach (string line in lines)
			{
				Host.Commands.run(line, output);
			}
			return output.ToString();
		}

		/// <summary>
		/// A new start on the same data folder, as the second run of the game.
		/// </summary>
		public void restart()
		{
			UnityEngine.Hosting.Player.quit();
			Host.Program.start(DataPath);
		}

		public void Dispose()
		{
			if (Directory.Exists(DataPath))
			{
				Directory.Delete(DataPath, true);
			}
		}
	}
}
