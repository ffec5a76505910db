/*
 * Controls the level editor's HUD: it slides the top and side bars and swaps the pause and back
 * buttons when the editor switches between edit and play mode. Start subscribes to
 * LevelEditorModeChanged and turns input off until Initialize finds the HUD camera and animations
 * in the loaded game level. Mode changes are animated only from one frame after Start onward. It
 * also shows a timed speech-bubble quote for OwlbertNotification and opens the help page.
 */
using UnityEngine;
using System.Collections;

public class LevelEditorGUIController : GUIController {
	
	public TextMesh bubbleText;
	public GameObject bubbleGroup;
	public GameObject instructionsPlane;
	
	public GameObject levelEditorTopBar;
	public GameObject levelEditorSideBar;
	
	/// <summary>
	/// For each bar, x is its local target when edit mode is entered and y its target when it is
	/// left; the top bar moves on y and the side bar on z.
	/// </summary>
	public Vector2 levelEditorTopBarOffscreenPos;
	public Vector2 levelEditorSideBarOffscreenPos;
	
	Animation gameBottomHUDAnimation;
	Animation gamePauseButtonAnimation;
	
	public AnimationClip gamePauseButtonAppearClip;
	public AnimationClip gamePauseButtonDisappearClip;
	
	public Animation levelEditorBackButtonAnimation;
	public AnimationClip levelEditorBackButtonAppearClip;
	public AnimationClip levelEditorBackButtonDisappearClip;
	
	public AnimationClip gameHUDHideClip;
	public AnimationClip gameHUDShowClip;
	
	/// <summary>
	/// True while SwitchBackButtons is running, so a new mode change can stop it before starting
	/// another.
	/// </summary>
	bool switchingButtons = false;
	
	/// <summary>
	/// Stays false until the frame after Start, so earlier mode changes skip the slide and swap
	/// animations.
	/// </summary>
	bool animateLevelEditorModeChanged = false;
	
	
	public static LevelEditorGUIController singleton;
	
	void Awake() {		
		singleton = this;
		sharedInstance = this;
	}
	
	IEnumerator Start() {
		// Input stays off until Initialize enables it once the HUD objects have been found.
		GenericInputEnabled = false;

		LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;	

		yield return null;
		
		animateLevelEditorModeChanged = true;
	}
	
	public void Initialize() {
		// Uses the HUD camera from the additively loaded game level for this controller's input.
		cam = GameObject.Find("HUD/HUDCamera").GetComponent<Camera>();
		
		gameBottomHUDAnimation = GameObject.Find("HUD/BottomHUD").GetComponent<Animation>();
		gamePauseButtonAnimation = GameObject.Find("HUD/Pause").GetComponent<Animation>();
		
		GameGUIController.singleton.HidePauseButton(true);
		LevelList.instance.InputEnabled = false;
		LevelList.instance.Draw = false;
		
		
		GenericInputEnabled = true;
		
		Init();
	}
	
	void  HandleLevelEditorModeChanged (bool editModeEntered)
	{		
		// HUD input works only in edit mode.
		GenericInputEnabled = editModeEntered;
		
		if (animateLevelEditorModeChanged) {
			if (editModeEntered) {
				iTween.MoveTo(levelEditorTopBar, iTween.Hash("y", levelEditorTopBarOffscreenPos.x,
															"islocal", true,
															"time", 0.5f,
															"easetype", iTween.EaseType.easeOutBack));
			}
			else {
				iTween.MoveTo(levelEditorTopBar, iTween.Hash("y", levelEditorTopBarOffscreenPos.y,
															"islocal", true,
															"time", 0.5f,
															"easetype", iTween.EaseType.easeOutBack));
			}
			
			if (editModeEntered) {
				iTween.MoveTo(levelEditorSideBar, iTween.Hash("z", levelEditorSideBarOffscreenPos.x,
															"islocal", true,
															"time", 0.5f,
															"easetype", iTween.EaseType.easeOutBack));
			}
			else {
				iTween.MoveTo(levelEditorSideBar, iTween.Hash("z", levelEditorSideBarOffscreenPos.y,
															"islocal", true,
															"time", 0.5f,
															"easetype", iTween.EaseType.easeOutBack));
			}
			
			// Stops an unfinished swap so two coroutines cannot play opposite clips.
			if (switchingButtons) {
				StopCoroutine("SwitchBackButtons");
			}
			
			gamePauseButtonAnimation.Stop();
			levelEditorBackButtonAnimation.Stop();
			// Started by name so that StopCoroutine with the same name can cancel it.
			StartCoroutine("SwitchBackButtons", editModeEntered);
			
			// Hides the game's bottom HUD in edit mode and shows it again in play mode.
			gameBottomHUDAnimation.Play((editModeEntered ? gameHUDHideClip : gameHUDShowClip).name);

		}
	}
	
	IEnumerator  SwitchBackButtons (bool editModeEntered)
	{
		switchingButtons = true;
		
		if (editModeEntered) {
			gamePauseButtonAnimation.Play(gamePauseButtonDisappearClip.name);
			// Waits for the hide clip minus 0.3 s, so the show clip overlaps its end; for example,
			// a 1.0 s clip gives a 0.7 s wait.
			yield return new WaitForSeconds(gamePauseButtonDisappearClip.length - 0.3f);
			
			levelEditorBackButtonAnimation.Play(levelEditorBackButtonAppearClip.name);
		}
		else {
			levelEditorBackButtonAnimation.Play(levelEditorBackButtonDisappearClip.name);
			yield return new WaitForSeconds(levelEditorBackButtonDisappearClip.length - 0.3f);
			
			gamePauseButtonAnimation.Play(gamePauseButtonAppearClip.name);
		}
		
		switchingButtons = false;
	}

	void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;	
		}
	}

	public void ToggleHelpScreen() {
		// On Windows and macOS standalone players, fullscreen is left before the help page is
		// opened.
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer ){
			Screen.fullScreen = false;
		}
		
		Utilities.OpenURLWithModalDialogOnStandalone("http://levels.example/uploads/levelEditorHelp/");
   }
	
	
	//quote methods:
	
	public IEnumerator SayQuote(string quote) {
		// Slides the bubble in over 0.8 s, holds it for 4 s, then slides it out over 0.5 s;
		// callers run this as a coroutine.
		bubbleText.text = quote;
		iTween.MoveTo(bubbleGroup, iTween.Hash("y", -6.7f,
											"time", 0.8f,
											"easetype", iTween.EaseType.spring));
		yield return new WaitForSeconds(4);
		
		iTween.MoveTo(bubbleGroup, iTween.Hash("y", -10,
											"time", 0.5f,
											"easetype", iTween.EaseType.easeInOutSine));
	}
	
	public void StopQuote() {
		// Cancels any bubble tween in progress before sliding it out, so the two moves do not
		// fight.
		iTween.Stop(bubbleGroup);
		iTween.MoveTo(bubbleGroup, iTween.Hash("y", -10,
											"time", 0.5f,
											"easetype", iTween.EaseType.easeInOutSine));
	}

}
