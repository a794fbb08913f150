/*
 * Starts a FlurryAndroid session on start and on resume, and ends it on pause or quit.
 */
using UnityEngine;

public class Flurry : MonoBehaviour
{
    void Start()
    {

        start_flurry();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused) {
            end_flurry();
        } else {
            start_flurry();
        }
    }
	
    void OnApplicationQuit() {
        end_flurry();
    }

	/// <summary>
	/// Limits onEndSession to one call per session, since a pause followed by quit would otherwise
	/// end the session twice.
	/// </summary>
	private bool flurry_sent;

	private void start_flurry() {
		//NEW: Assigns your API key with your app

		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY");
		flurry_sent = false;

	}

	private void end_flurry() {
		if (!flurry_sent)
		{
			FlurryAndroid.onEndSession();
			flurry_sent = true;
		}
	}
}
