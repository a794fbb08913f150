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
				float before = UnityEngine.Time.time;
				string output = game.run("wait 1", "screen", "quit");

				Assert.True(UnityEngine.Time.time >= before + 1.0f);
				Assert.Contains("scene Boot", output);
				Assert.True(UnityEngine.Hosting.Player.quit_requested);
			}
		}

		[Fact]
		public void unknown_command_and_missing_object_are_refused()
		{
			using (Game game = new Game())
			{
				Assert.False(Host.Commands.run("jump", new System.IO.StringWriter()));
				Assert.False(Host.Commands.run("tap Nothing", new System.IO.StringWriter()));
			}
		}
	}
}
