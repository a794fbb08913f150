// The version of this build of the game (the options screen shows "v<Version>.<Revision>").
public class AppInfo
{
	private const int VERSION = 1;
	private const int REVISION = 0;

	private static AppInfo s_instance = null;

	public static AppInfo Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new AppInfo(VERSION, REVISION);
			}
			return s_instance;
		}
	}

	public int Version { get; private set; }
	public int Revision { get; private set; }

	private AppInfo(int version, int revision)
	{
		Version = version;
		Revision = revision;
	}
}
