/*
 * Shows native alerts and reacts to the button pressed. One instance lives across scene loads; the
 * Singleton property finds one or creates one. ShowAlertOfType records alertType and sets
 * alertBeingShown before calling the native side. AlertViewCanceled or DidDismissWithButtonIndex
 * then clears the flag, and the latter acts on alertType using the button index, which arrives as
 * a string.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class iPhoneUtilities : MonoBehaviour 
{
	public bool alertBeingShown = false;
	public int alertType = 0;
	
	static iPhoneUtilities singleton;
	
	[DllImport ("__Internal")]
	static extern void ext_ShowAlert(int type);
	
	[DllImport ("__Internal")]
	static extern void ext_LaunchGameCenter();

	public void ShowAlertOfType (int type) 
	{
		// Only one alert at a time; later requests are dropped while one is open. On non-iOS
		// platforms nothing is shown and the flag stays false.
		if (alertBeingShown)
		{
			Debug.Log("An alert is already in progress.");
			return;
		}
		
		if (Utilities.IsiOS)
		{
			alertBeingShown = true;
			alertType = type;
			ext_ShowAlert(type);
		}
	}
	
	public static iPhoneUtilities Singleton
	{
		get
		{
		    // Looks for an existing component first and otherwise creates a new GameObject to hold
		    // one.
		    if (singleton == null)
			{
		    	singleton = FindObjectOfType(typeof(iPhoneUtilities)) as iPhoneUtilities;
		    
				if (singleton == null)
				{
					GameObject go = new GameObject("iPhoneUtilities");
		        	singleton = go.AddComponent(typeof (iPhoneUtilities)) as iPhoneUtilities;
					return singleton;
				}
				else
				{
					return singleton;
				}
		    }
		    else
			{
				return singleton;
			}
		}
	}
	
	void Awake()
	{
		// The first instance is kept across scene loads, and any later one destroys its whole
		// GameObject.
		if (singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
		}
	}
	
	public void AlertViewCanceled(string message)
	{
		alertBeingShown = false;
	}
	
	public void DidDismissWithButtonIndex(string message)
	{
		// The message must be an integer string, or int.Parse throws.
		int buttonIndex = int.Parse(message);
		
		if (alertType == iPhoneAlerts.ResetGame)
		{
			if (buttonIndex == 1 && MainMenu.singleton)
			{
				MainMenu.singleton.ResetGame();
			}
		}
		else if (alertType == 1)
		{
			
			// Rating alert: button 1 opens the store page matching the platform, 2 sets the rating
			// countdown to 20, and 0 sets it to int.MaxValue.
			if (buttonIndex == 1)
			{
				//yes rate it
				if (Utilities.platform == Platform.iPad)
					Application.OpenURL("http://www.itunes.com/app/SmuggleTruckHD");
				else if (Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)
					Application.OpenURL("http://www.itunes.com/app/SmuggleTruck");
			}
			else if (buttonIndex == 2)
			{
				//remind me later
				PlayerPrefs.SetInt("numTimesUntilShowRating", 20);
			}
			else if (buttonIndex == 0)
			{
				//no thanks
				PlayerPrefs.SetInt("numTimesUntilShowRating", int.MaxValue);
			}
			else
			{
				Debug.Log("Unknown index: " + buttonIndex + " for alert type: " + alertType);
			}
		}
		else if (alertType == AlertType.GAME_CENTER)
		{
			//yes launch game center
			if (buttonIndex == 1)
				ext_LaunchGameCenter();
		}
		
		// Cleared after every branch, including unknown alert types.
		alertBeingShown = false;
	}
}
