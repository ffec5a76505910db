/*
 * Sets up the level editor scene and routes its HUD button presses. Awake loads the game level
 * additively, then waits one frame so the loaded objects exist before Init calls each editor
 * singleton's Initialize in turn and finally enters edit mode. DoButtonAction maps a button's name
 * to an action: spawning an item, switching tabs, changing mode, saving, clearing, submitting,
 * scrolling the item list or leaving for the main menu. Clearing and leaving first ask for
 * confirmation through a modal dialog whose callback does the actual work.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Level editor controller.
/// This controller controls all button actions
/// </summary>
public class LevelEditorController : MenuController {
	
	//reference to camera
	Camera gameCamera;
	Camera hudCamera;
	
	LevelController levelController;

	
	public AudioClip positiveClick;
	public AudioClip negativeClick;

	public static LevelEditorController singleton;
	
	void Awake() {
		singleton = this;
		// The additive load only takes effect on a later frame, which is why Init is deferred by
		// DelayedInit.
		Application.LoadLevelAdditive("GameLevel");
		StartCoroutine(DelayedInit());
	}

	
	IEnumerator DelayedInit() {
		// Waits one frame so the objects from the additively loaded level, such as the HUD and the
		// main camera, can be found.
		yield return null;
		Init();
	}
	
	void Init() {
		// The camera, GUI, editor and tabs are initialized first so that they are ready when edit
		// mode is entered at the end.
		LevelEditorCam.singleton.Initialize();
		LevelEditorGUIController.singleton.Initialize();
		LevelEditor.singleton.Initialize();
		TabManager.singleton.Initialize();
		GameGUIController.singleton.HideGUI(true);
		
		//level progress bar stuff:
		LevelProgress.singleton.GenerateProgressBar();
	
		// Raises LevelEditorModeChanged with true, which moves the camera to its start position
		// and slides the editor bars in for every subscriber.
		LevelEditor.singleton.ChangeLevelEditorMode(true);
	}
	
	/// <summary>
	/// Responses to a button action
	/// <code>action: action is the selectable button's name</code>
	/// </summary>
	public override void DoButtonAction(string action) {
		
		// Item buttons are named with the item prefix plus a slot number; TabManager turns that
		// into a prefab, and a slot with no item gives null and spawns nothing.
		if (action.StartsWith(TabManager.itemPrefix)) {
			GameObject prefab = TabManager.singleton.GetPrefab(action);
			if (prefab != null) {
				LevelEditor.singleton.SpawnPrefab(prefab);
			}
		}
		else if (action.EndsWith("Tab")) {
			// Any other name ending in "Tab" is treated as a tab name; the item check comes first.
			TabManager.singleton.SelectTab(action);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if (action == "PlayLevel") {
			LevelEditor.singleton.ChangeLevelEditorMode(false);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if (action == "SaveLevel") {
			AudioManager.Singleton.Play(positiveClick);
			LevelEditor.singleton.SaveLevel();
		}
		else if (action == "ClearLevel") {	
			// Only opens the dialog; the level is cleared in DoClearLevel if the player confirms.
			GUIDialogs.Singleton.EnableModalDialog ("Attention!",
													"Are you sure you want to clear the entire level?",
													true,
													new GUIDialogs.ModalResponse (DoClearLevel),
													null);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if (action == "SubmitLevel") {
			// "SubmitLevel" and "SettingsAndSubmission" both open the same submit dialog.
			GUIDialogs.Singleton.ShowSubmitDialog = true;
			AudioManager.Singleton.Play(positiveClick);
		}
		else if (action == "SettingsAndSubmission") {
			GUIDialogs.Singleton.ShowSubmitDialog = true;
			AudioManager.Singleton.Play(positiveClick);
		}
		else if (action == "EndPlayMode") {
			LevelEditor.singleton.ChangeLevelEditorMode(true);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if (action == "pause") {
			ConfirmBackToMenu();
		}
		else if (action == "ListArrowRight") {
			// The click sound shows whether the list actually moved: positive on success and
			// negative at either end of the list.
			bool success = TabManager.singleton.ScrollItemList(1);
			AudioClip appropriateClip = success ? positiveClick : negativeClick;
			AudioManager.Singleton.Play(appropriateClip);
		}
		else if (action == "ListArrowLeft") {
			bool success = TabManager.singleton.ScrollItemList(-1);
			AudioClip appropriateClip = success ? positiveClick : negativeClick;
			AudioManager.Singleton.Play(appropriateClip);
		}
		else if (action == "Help") {
			LevelEditorGUIController.singleton.ToggleHelpScreen();
			AudioManager.Singleton.Play(positiveClick);
		} 
		else if (action == "BackToMainMenu") {
			ConfirmBackToMenu();
		}
		else if (action == "UnityEditorSave") {
		}
	}
	
	/// <summary>
	/// Confirmation callback for the clear dialog.
	/// </summary>
	void DoClearLevel() {
		LevelEditor.singleton.ClearLevel();
	}
	
	void ConfirmBackToMenu() {
		// Used by both "pause" and "BackToMainMenu"; the scene changes only in BackToMenu, after
		// the player confirms.
		GUIDialogs.Singleton.EnableModalDialog ("Quit?",
												"Want to quit? Don't worry, your changes will be saved.",
												true,
												new GUIDialogs.ModalResponse (BackToMenu),
												null);
	}
	
	void BackToMenu() {
		AudioManager.Singleton.Play(positiveClick);
		// Replaces the whole scene, editor included, with the main menu.
		Application.LoadLevel("MainMenu");
	}
}
