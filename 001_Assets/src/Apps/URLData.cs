using System.Collections.Generic;

// The web addresses the game opens: the privacy policy, the terms of service and each app's store page, by AppType.
public class URLData
{
	private const string STUDIO_URL = "https://studio.example/";
	private const string APP_PAGES_URL = STUDIO_URL + "apps/";

	public const string PrivacyPolicyURL = STUDIO_URL + "privacy";
	public const string TermsOfServiceURL = STUDIO_URL + "terms";

	private static URLData s_instance = null;

	private readonly Dictionary<AppType, string> m_urls_by_app_type = new Dictionary<AppType, string>()
	{
		{ AppType.NONE, string.Empty },
		{ AppType.PrivacyPolicy, PrivacyPolicyURL },
		{ AppType.TermsOfService, TermsOfServiceURL },
	};

	public static URLData Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new URLData();
			}
			return s_instance;
		}
	}

	public string get_url_by_app_type(AppType app_type)
	{
		string url;
		if (m_urls_by_app_type.TryGetValue(app_type, out url))
		{
			return url;
		}
		return APP_PAGES_URL + app_type.ToString();
	}
}
