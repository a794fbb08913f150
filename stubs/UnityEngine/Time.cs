// Stand-in for Unity's Time (UnityEngine): game time advanced by the player loop at a fixed step of 0.02 s a frame, scaled by timeScale; not the wall clock, so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FRAME_TIME = 0.02f;

		internal static double s_time;
		internal static double s_unscaled_time;
		internal static double s_fixed_time;
		internal static float s_delta_time;
		internal static float s_fixed_delta_time = FRAME_TIME;
		internal static float s_time_scale = 1f;
		internal static int s_frame_count;
		internal static long s_fixed_step_count;
		internal static bool s_in_fixed_step;

		internal static void reset()
		{
			s_time = 0;
			s_unscaled_time = 0;
			s_fixed_time = 0;
			s_delta_time = 0f;
			s_fixed_delta_time = FRAME_TIME;
			s_time_scale = 1f;
			s_frame_count = 0;
			s_fixed_step_count = 0;
			s_in_fixed_step = false;
		}

		internal static void begin_frame()
		{
			s_frame_count++;
			s_unscaled_time += FRAME_TIME;
			s_delta_time = FRAME_TIME * s_time_scale;
			s_time += s_delta_time;
		}

		internal static void begin_fixed_step()
		{
			s_fixed_step_count++;
			s_fixed_time += s_fixed_delta_time;
			s_in_fixed_step = true;
		}

		internal static void end_fixed_step()
		{
			s_in_fixed_step = false;
		}

		public static float time
		{
			get { return s_in_fixed_step ? (float)s_fixed_time : (float)s_time; }
		}

		// the unscaled time since the player started, advanced by the loop like the rest
		public static float realtimeSinceStartup
		{
			get { return (float)s_unscaled_time; }
		}

		public static float deltaTime
		{
			get { return s_in_fixed_step ? s_fixed_delta_time : s_delta_time; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixed_delta_time; }
		}

		public static float timeScale
		{
			get { return s_time_scale; }
		}
	}
}
