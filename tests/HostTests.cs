using Xunit;

namespace Tests
{
	public class HostTests
	{
		[Fact]
		public void host_runs_the_loop_and_answers_wait_screen_and_quit()
		{
			using (Game game = new Game())
			{
				float before = game.type("UnityEngine.Time").time;
				string output = game.run("wait 1", "screen", "quit");

				Assert.True(game.type("UnityEngine.Time").time >= before + 1.0f);
				Assert.Contains("scene ", output);
				Assert.True(game.type("UnityEngine.Hosting.Player").quit_requested);
			}
		}

		[Fact]
		public void unknown_command_and_missing_object_are_refused()
		{
			using (Game game = new Game())
			{
				Assert.Contains("unknown command", game.run("jump"));
				Assert.Contains("no active object", game.run("tap Nothing"));
			}
		}
	}
}
