/*
 * The phone-side menu. Each button action is sent as a string through
 * BrassMonkeyController.SendString, except "gotomainmenu", which disables the plugin and loads
 * MainMenu. The GoTo methods are called by BrassMonkeyController.GetString when the game side
 * names a screen; they switch screens through guiCtrl, and the game and pause screens also turn
 * touch input on or off.
 */
using UnityEngine;

public class BrassMonkeyMenuController : MenuController
{
	public AudioClip connectedAudioClip;
	public static BrassMonkeyMenuController singleton;
	
	void Awake ()
	{
		// Each new instance overwrites the static reference; there is no duplicate check.
		singleton = this;
		if(connectedAudioClip != null) {
			AudioManager.Singleton.Play(connectedAudioClip);
		}
		
	}
		
	/// <summary>
	/// The strings sent here are the ones BrassMonkeyWebDetection.Update handles on the game side.
	/// An action that is not listed does nothing.
	/// </summary>
	public override void DoButtonAction (string action)
	{
		if(action == "gotomainmenu")
		{
			BrassMonkeyController.singleton.Disconnect();
			Application.LoadLevel("MainMenu");
		}
		else if(action == "selectlevel")
		{
			BrassMonkeyController.singleton.SendString("selectlevel");
		}
		else if(action == "play")
		{
			BrassMonkeyController.singleton.SendString("play");
		}
		else if(action == "backtomenu")
		{
			BrassMonkeyController.singleton.SendString("backtomenu");
		}
		else if(action == "pausegame")
		{
			BrassMonkeyController.singleton.SendString("pausegame");
		}
		else if(action == "restart")
		{
			BrassMonkeyController.singleton.SendString("restart");
		}
		else if(action == "resume")
		{
			BrassMonkeyController.singleton.SendString("resume");
		}
		else if(action == "nextlevel")
		{
			BrassMonkeyController.singleton.SendString("nextlevel");
		}
		else if(action == "previouslevel")
		{
			BrassMonkeyController.singleton.SendString("previouslevel");
		}
	}
	
	public void GoToLevelSelectScreen()
	{
		guiCtrl.GoToScreen("LevelSelectScreen");
	}
	
	public void GoToLevelSelectTutorialScreen()
	{
		guiCtrl.GoToScreen("LSTutorialScreen");
	}
	
	public void GoToGameScreen()
	{
		guiCtrl.GoToScreen("GameScreen");
		// Enabling the game screen makes its OnEnable rebuild the touch rectangles, and its Update
		// starts sending input again.
		BrassMonkeyGameScreen.singleton.enabled = true;
	}
	
	public void GoToPauseScreen()
	{
		guiCtrl.GoToScreen("PauseScreen");
		// Disabling the game screen stops Update, so no throttle or powerup strings are sent while
		// paused.
		BrassMonkeyGameScreen.singleton.enabled = false;
	}
	
	public void GoToMainMenuScreen()
	{
		guiCtrl.GoToScreen("MainMenuScreen");
	}
	
	public void GoToDeathScreen()
	{
		guiCtrl.GoToScreen("DeathScreen");
	}
}
