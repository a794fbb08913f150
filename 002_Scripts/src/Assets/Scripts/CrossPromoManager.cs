/*
 * Connects the game to a Java cross-promotion manager and credits cross-promotion points. Start
 * creates the Java instance and keeps the handle that OnApplicationPause and start_cross_promo
 * call through, so both need Start to have run first. points_from_server either passes points to
 * the Player object or adds them to saved consumables.
 */
using UnityEngine;
using System;

public class CrossPromoManager : MonoBehaviour{

	public AndroidJavaClass crossPromoManager;
	public AndroidJavaObject crossPromoManagerInstance;
	public AndroidJavaObject currentActivity;
	private static CrossPromoManager s_instance = null;
	/// <summary>
	/// Cleared once a featured app is shown and set again on resume, so each resume allows at most
	/// one showing.
	/// </summary>
	bool m_should_poll_crosspromo_featured_app = true;

	string app_id = "YOUR_CROSSPROMO_APP_ID";
	
	
	// Use this for initialization
	void Start () {
		s_instance = this;
		GameObject.DontDestroyOnLoad (this);
		name = "CrossPromoManager";
		JavaVM.AttachCurrentThread();
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		crossPromoManager = new AndroidJavaClass("com.dalratec.crosspromo.CrossPromoManager");
		crossPromoManager.CallStatic ("createInstance", currentActivity, app_id, SystemInfo.deviceUniqueIdentifier);
		crossPromoManagerInstance = crossPromoManager.CallStatic<AndroidJavaObject> ("getInstance");
		
	}

	public void points_from_server(string a_points){
		int points = int.Parse(a_points);

		// In gameplay scenes the parsed value goes straight to the Player object. int.Parse throws
		// if the string is not a whole number.
		if(!Application.loadedLevelName.Contains("MainScreen") && !Application.loadedLevelName.Contains("Loading"))
		{

			GameObject player = GameObject.Find("Player");
			player.SendMessage("redeem_crosspromo_points", points);

		}
		else
		{
			string m_cross_promo_string = "CrossPromo Points Used";

			int used_crosspromo_points =  Mathf.Max(PlayerPrefs.GetInt(m_cross_promo_string, 0), 0);

			// Only the part above the stored total counts. With 50 from the server and 30 already
			// used, 20 is added to the last machine's count (default 20, giving 40) and 50 is
			// stored. A value of 10 adds nothing and leaves 30 stored.
			int new_crosspromo_points = Mathf.Max(points - used_crosspromo_points, 0);

			int machine_for_awarding = PlayerPrefs.GetInt("Main::last_machine_played", 0);

			int m_current_consumable_count =  (int)Mathf.Max(PlayerPrefs.GetInt("scene"+machine_for_awarding+"::m_current_consumable_count", 20), 0);


			PlayerPrefs.SetInt(m_cross_promo_string, Mathf.Max(points, used_crosspromo_points));
			PlayerPrefs.SetInt("scene"+machine_for_awarding+"::m_current_consumable_count", m_current_consumable_count + new_crosspromo_points);

		}

	}

	
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			crossPromoManagerInstance.Call ("sleep");

		}
		else
		{
			crossPromoManagerInstance.Call ("wakeUp");

			//Should poll server to re-config new featured app messages
			m_should_poll_crosspromo_featured_app = true;
		}
	}

	public static CrossPromoManager get_instance(){


		return s_instance;
	}


	public void start_cross_promo(){


		if(m_should_poll_crosspromo_featured_app  && crossPromoManagerInstance.Call<bool>("isFeaturedAppAvailable"))
		{
			crossPromoManagerInstance.Call("showFeaturedApp");
			m_should_poll_crosspromo_featured_app = false;
	

		}
	}

}
