namespace Galnerel.MainUI
{
	/// <summary>
	/// The highlight of the HUD's free grabs button while the player runs low on grabs. GameUIManager turns it on and off;
	/// the HUD shows it through the bindings of the named value "FreeGrabsAlert.active".
	/// </summary>
	public static class FreeGrabsAlert
	{
		private const string ACTIVE_VALUE_NAME = "FreeGrabsAlert.active";

		private static NamedValueBool s_active = null;

		// Called when the machine's UI starts: the alert starts off.
		public static void init()
		{
			s_active = NamedValueRegistry.Root.set_bool(ACTIVE_VALUE_NAME, false);
		}

		public static void activate()
		{
			set_active(true);
		}

		public static void deactivate()
		{
			set_active(false);
		}

		private static void set_active(bool active)
		{
			if (s_active == null)
			{
				init();
			}

			s_active.set_value(active);
		}
	}
}
