/*
 * On iOS, this wraps a native plugin and reacts to it. Awake keeps a single instance and calls
 * Initialize, which sets up and enables the plugin and starts two polling coroutines. CheckRoutine
 * polls the connection status once a second and, when it changes, loads the controller scene or
 * returns to the main menu. GetString polls for incoming text every 0.1 seconds and turns known
 * commands into screen changes on BrassMonkeyMenuController.singleton. SendString passes outgoing
 * text to the plugin; on other platforms it does nothing.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class BrassMonkeyController : MonoBehaviour 
{
	/// <summary>
	/// Last status seen by CheckRoutine; comparing against it makes Connected or Disconnected run
	/// once per change rather than on every poll.
	/// </summary>
	public bool isConnected = false;
	/// <summary>
	/// Both coroutines loop while this is true; clearing it ends each one after its current wait.
	/// </summary>
	public bool keepChecking = true;
	
	public static BrassMonkeyController singleton;
	
	#region Native Methods
	[DllImport ("__Internal")]
	private static extern void BMSetupBrassMonkey();
	
	[DllImport ("__Internal")]
	private static extern void EnableBrassMonkey();
	
	[DllImport ("__Internal")]	
	private static extern void DisableBrassMonkey();
	
	[DllImport ("__Internal")]
	private static extern int BMConnectionStatus();
	
	[DllImport ("__Internal")]
	private static extern void BMSendString (string str);
	
	[DllImport ("__Internal")]
	private static extern string BMGetStringMessage ();
	#endregion
	
	#region Init
	void Awake () {
		
		if(singleton == null) {
			singleton = this; 
		} else if (singleton != this) {
			// Destroying the component leaves its GameObject in place; the return keeps a
			// duplicate from starting the plugin or its coroutines.
			Destroy(this);    
			return;
		}
		
		Initialize();
	}
	
	public void Initialize() {
		if (Application.platform != RuntimePlatform.IPhonePlayer) return;	// the native plugin is on iOS only
		BMSetupBrassMonkey();
		EnableBrassMonkey();
		StartCoroutine(CheckRoutine());
		StartCoroutine(GetString());
	}
	
	System.Collections.IEnumerator CheckRoutine () {
		
		while (keepChecking) {
			
			yield return new WaitForSeconds(1);
		
			// A status of 1 counts as connected; any other value counts as disconnected.
			bool connected = (BMConnectionStatus() == 1) ? true : false;
		    
			if (isConnected != connected) {
				
				isConnected = connected;
				
				if (connected) {
					Connected();
				} else {
					Disconnected();
				}
				
			}
			
		}
		
		yield return null;
		
	}
	#endregion Init
	
	#region Connect/Disconnect
	void Connected () {
	  
		// Called before LoadLevel so this object and its running coroutines survive the scene
		// switch.
		DontDestroyOnLoad(gameObject);
		if (Application.loadedLevelName != "BrassMonkeyController") {
			Application.LoadLevel("BrassMonkeyController");
		}
	}
	
	void Disconnected () {
	  
		if (Application.loadedLevelName != "MainMenu") {
	  		Application.LoadLevel("MainMenu");
		}
	}
	
	public void Disconnect () {
		if (Application.platform == RuntimePlatform.IPhonePlayer) DisableBrassMonkey();
	}
	#endregion Connect/Disconnect
	
	#region Get/Send String
	public System.Collections.IEnumerator GetString () {
		
		while (keepChecking) {
		
		yield return new WaitForSeconds(0.1f);
		string str = BMGetStringMessage();
			
		// Any other string is ignored. Each command also needs the menu controller to exist, so a
		// command that arrives before it exists is dropped.
		if (str == "LevelSelect") {
			if (BrassMonkeyMenuController.singleton != null) {
				BrassMonkeyMenuController.singleton.GoToLevelSelectScreen();
			}
		} else if (str == "Game") {
			if (BrassMonkeyMenuController.singleton != null) {
				BrassMonkeyMenuController.singleton.GoToGameScreen();
			}
		} else if (str == "Pause") {
			if (BrassMonkeyMenuController.singleton != null) {
				BrassMonkeyMenuController.singleton.GoToPauseScreen();
			}
		} else if (str == "Menu") {
			if (BrassMonkeyMenuController.singleton != null) {
				BrassMonkeyMenuController.singleton.GoToMainMenuScreen();
			}
		} else if (str == "Death") {
			if (BrassMonkeyMenuController.singleton != null) {
				BrassMonkeyMenuController.singleton.GoToDeathScreen();
			}
		} else if (str == "LSTutorial") {
			if (BrassMonkeyMenuController.singleton != null) {
				BrassMonkeyMenuController.singleton.GoToLevelSelectTutorialScreen();
			}
		} 
		
		}
	}
	
	public void SendString(string str) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) BMSendString(str);
	}
	#endregion Get/Send String
	
	#region Destroy
	void OnDestroy () {
		
	    if(singleton == this) {
	        singleton = null;
	    }
	}
	
	#endregion Destroy
}
