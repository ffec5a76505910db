/*
 * Runs the main menu scene. Awake saves the scene's music volume and sets the toggle materials
 * from the saved options. Start subscribes to the persistent controller's snuggle event and clears
 * prefs once on the web player. It may also jump straight to level select, then refreshes snuggle
 * mode two frames later. DoButtonAction turns action strings from the menu GUI into screen
 * changes, option toggles, level-select calls and coroutines. Update sets scrollSpeed from touch
 * or mouse input, and ScrollCredits reads it every frame. OnDestroy removes the subscription that
 * Start added.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MenuController {
	public GameObject levelSelectPrefab;
	public Renderer musicToggleRenderer;
	public Renderer gameCenterToggleRenderer;
	public GameObject gameCenterWord;
	
	//options
	public Material optionOn, optionOff;
	public Material snugglePlushChar, smuggleImmigrantChar;
	public Material smuggleWord, snuggleWord;
	
	public MenuCarLauncher menuCarLauncher;

	/// <summary>
	/// Counts presses of the "unlockSecretBuckets" action and goes back to zero on the tenth.
	/// </summary>
	private int unlockSecretTaps = 0;

	/// <summary>
	/// Awake sets this to the most recent instance, and nothing clears it when the object is
	/// destroyed.
	/// </summary>
	public static MainMenu singleton;
	
	/// <summary>
	/// Holds the AudioSource volume as set up in the scene. It is saved before Awake may mute the
	/// source, and FadeMusic fades up to this value.
	/// </summary>
	private float musicVolume;
	/// <summary>
	/// Credits scroll rate in units per second. Update sets it to 9 while a touch begins or moves,
	/// 6 while the mouse button is held with no touches, and 1.2 otherwise.
	/// </summary>
	private float scrollSpeed = 1.2f;

	public Transform scrollingCredits;
	/// <summary>
	/// ScrollCredits goes back to the start screen once the credits' y reaches this height.
	/// </summary>
	public float	topHeightScrollingCredits;
	
	public AudioClip clickClip;
	
	private AudioSource music;
	
	
	void Awake() {
		singleton = this;
		
		music = audio;
		musicVolume = music.volume;
		music.volume = Options.MusicEnabled ? musicVolume : 0;
		musicToggleRenderer.material = Options.MusicEnabled ? optionOn : optionOff;
		// On standalone the same toggle switches between snuggle and smuggle modes, so it shows
		// character and word materials instead of on/off.
		if (Utilities.platform == Platform.Standalone) {
			gameCenterToggleRenderer.material = Options.SnuggleEnabled ? snugglePlushChar : smuggleImmigrantChar;
			gameCenterWord.renderer.material = Options.SnuggleEnabled ? snuggleWord : smuggleWord;
		} else {
			gameCenterToggleRenderer.material = Options.GameCenterEnabled ? optionOn : optionOff;
		}


		// Sends "Menu" only when both the detection instance and its iphone field are set.
		if (BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null) {
			BrassMonkeyWebDetection.instance.SendString("Menu");
		}
	}
	
	IEnumerator Start() {
		// OnDestroy removes this handler.
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		
		if (Utilities.platform == Platform.WebPlayer) {
			// GetInt returns 0 for a missing key, so the web player clears all prefs on its first
			// run. Setting the key to 1 stops this from happening again.
			bool clearPreviousPrefs = PlayerPrefs.GetInt("previousPrefsCleared") == 0;
			if (clearPreviousPrefs) {
				ClearAllPrefs.ClearPrefs();
				LevelSelect.Singleton.ForceReloadBuckets();
				
				PlayerPrefs.SetInt("previousPrefsCleared", 1);
			}
		}
		
		// One-shot flag that is reset to 0 here, so the next menu load opens on the start screen.
		if (PlayerPrefs.GetInt("jumpToLevelSelect") == 1) {
			guiCtrl.GoToScreen("levelselect");
			PlayerPrefs.SetInt("jumpToLevelSelect", 0);
		}
		
		
		// Without Game Center, non-standalone builds remove the toggle and its word. Standalone
		// builds keep them because there they act as the snuggle switch.
		if (!Options.GameCenterAvailable) {
			if (Utilities.platform != Platform.Standalone) {
				Destroy(gameCenterToggleRenderer.gameObject);
				Destroy(gameCenterWord);
			}
		}

		// Two frames pass before RefreshSnuggleMode runs, instead of it running inside Start.
		yield return null;
		yield return null;
		
		PersistentGameController.Singleton.RefreshSnuggleMode();
	}

	void Update() {
		// Every touch overwrites scrollSpeed, so the last touch in the array wins. If touch 0 is
		// moving and touch 1 is stationary, the result is 1.2.
		for(int i = 0; i < Input.touches.Length; i++) {
			Touch t = Input.GetTouch(i);
			if(t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) {
				scrollSpeed = 9;
			} else {
				scrollSpeed = 1.2f;
			}
		}
		if(Input.touches.Length == 0 && Input.GetMouseButton(0)){
			scrollSpeed = 6;
		} else if(Input.touches.Length == 0) {
			scrollSpeed = 1.2f;
		}
	}
		
	/// <summary>
	/// Exact string matches are tested first. "medal:" is then matched with Contains and "rate"
	/// with StartsWith, so an exact match earlier in the chain takes priority over those.
	/// </summary>
	public override void DoButtonAction(string action) {
		if (action == "credits") {
			guiCtrl.GoToScreen("credits");
			// Stops any running scroll by name before starting a new one, so two coroutines never
			// move the credits at once. StartCredits also starts it by name, which a by-name stop
			// needs.
			StopCoroutine("ScrollCredits");
			StartCredits();
			
		} else if (action == "story") {
			if(Options.SnuggleEnabled) {
				Utilities.OpenURLWithModalDialogOnStandalone("http://snuggletruck.example");
			} else {
				Utilities.OpenURLWithModalDialogOnStandalone("http://smuggletruck.example");
			}
		} else if (action == "unlockSecretBuckets") {
			unlockSecretTaps++;
			// The tenth tap adds 99 points, unlocks buckets, refreshes the bucket sets and
			// re-initializes the progress bar.
			if (unlockSecretTaps > 9) {
				unlockSecretTaps = 0;
				GameController.AddToPlayerPoints(99);
				LevelSelect.Singleton.UnlockBuckets();
				LevelSelect.Singleton.RefreshSetBuckets();
				BucketProgressBar.Singleton.Initialize();
			}
		} else if (action == "lorvevellabs") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://lorvevellabs.example");
		
		} else if (action == "lorvevellabsSupport") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://getsatisfaction.com/lorvevel");
			
		} else if (action == "legalimmigration") {
			guiCtrl.GoToScreen("legalimmigration");
		
		} else if (action == "startgame") {
			guiCtrl.GoToScreen("levelselect");
			if (BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null) {
				BrassMonkeyWebDetection.instance.SendString("LevelSelect");
			}
			
		} else if (action == "gotostart") {
			StopCoroutine("ScrollCredits");
			
			guiCtrl.GoToScreen("start");
		
		} else if (action == "backtomenu") {
			guiCtrl.GoToScreen("start");
			
			if (BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null) {
				BrassMonkeyWebDetection.instance.SendString("Menu");
			}
		} else if (action == "gotoquit") {
			Application.Quit();
			
		} else if (action == "quit") {
			Application.Quit();
			
		} else if (action == "musicToggle") {
			ToggleMusic();
		
		} else if (action == "gameCenterToggle") {
			if (Utilities.platform == Platform.Standalone) {
				PersistentGameController.Singleton.SwapSnuggle();
			} else {
				ToggleGameCenter();
			}
			
		
		} else if (action == "play") {
			StartCoroutine(PlayLevel());
			
			
		} else if (action == "edit") {
			StartCoroutine(EditLevel());
			
		} else if (action == "smuggletruck.com") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://smuggletruck.example");
		
		} else if (action == "lorvevellabs.com") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://lorvevellabs.example");
		
		} else if (action == "unlockbucket") {
			// Works only when the player has zero points (a missing key also counts as 0), and
			// then adds 100.
			if (PlayerPrefs.GetInt("playerPoints", 0) == 0) {
				GameController.AddToPlayerPoints(100);
				LevelSelect.Singleton.UnlockBuckets();
				LevelSelect.Singleton.RefreshSetBuckets();
				BucketProgressBar.Singleton.Initialize();
			}
			
		} else if (action == "resetgame") {
			// iOS shows a native alert, while other platforms raise the GUI reset dialog flag. The
			// reset itself is done by ResetGame.
			if (Utilities.IsiOS) {
				iPhoneUtilities.Singleton.ShowAlertOfType(iPhoneAlerts.ResetGame);
			} else {
				GUIDialogs.Singleton.ShowResetDialog = true;
			}
		} else if (action.Contains("medal:")) {
			// Parses the text after the first colon. For "medal:12", startIndex is 6 and
			// levelIndex is 12. int.Parse throws if that text is not a number.
			int startIndex = action.IndexOf(':') + 1;
			int levelIndex = int.Parse(action.Substring(startIndex, action.Length - startIndex));
			
			if (LevelSelect.Singleton.ShowMedalData(levelIndex)) {
				AudioManager.Singleton.Play(clickClip);
			}
		} else if (action.StartsWith("rate")) {
			// Drops the four-letter prefix, so "rate4" gives a rating of 4.
			int rating = int.Parse(action.Substring(4, action.Length - 4));
			
			LevelSelect.Singleton.RateLevel(rating);
			
		} else if (action == "selectNothing") {
			LevelSelect.Singleton.ShowNextMedalData();
			
		} else if (action == "BMIcon") {
			BrassMonkeyWebDetection.instance.BMIconPressed();
			
		} else if (action == "GameLevels") {
			// The Game, My, Portal and Saved views start only if they are not already showing. The
			// Newest, TopRated and Search views always start, and are passed whether they are
			// currently hidden.
			if (!LevelSelect.Singleton.IsGameBuckets) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowGameLevels());
			}
			
		} else if (action == "MyLevels") {
			if (!LevelSelect.Singleton.IsMyBuckets) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowMyLevels(true));
			}
			
		} else if (action == "LevelPortal") {
			if (!LevelSelect.Singleton.IsLevelPortal) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowLevelPortal());
			}
			
		} else if (action == "NewestLevels") {
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowNewestLevels(!LevelSelect.Singleton.IsNewestLevels));
			
		} else if (action == "TopRatedLevels") {
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowTopRatedLevels(!LevelSelect.Singleton.IsTopRatedLevels));
			
		} else if (action == "SavedLevels") {
			if (!LevelSelect.Singleton.IsSavedBuckets) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSavedLevels(true));
			}
			
		} else if (action == "SearchLevels") {
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSearchLevels(!LevelSelect.Singleton.IsSearchLevels));
			
		} else if (action == "NewLevel") {
			LevelSelect.Singleton.CreateNewLevel();

		} else if (action == "LevelListInput") {
			LevelSelect.Singleton.LevelListInput();

		} else if (action == "deleteLevel") {
			LevelSelect.Singleton.DeleteLevel();
			
		} else if (action == "newsTab") {
			// Looks up the News object on each press and does nothing if there is none.
			News tab = FindObjectOfType(typeof(News)) as News;
			if (tab != null)
				tab.Hit();
		}		
	}
	
	public void ResetGame() {
		// Prefs are cleared first so the bucket reload, the game-level view and the tutorial
		// selection all start from the reset state.
		ClearAllPrefs.ClearPrefs();
		LevelSelect.Singleton.levelPortalTutorialShown = false;
		LevelSelect.Singleton.ForceReloadBuckets();
		StartCoroutine(LevelSelect.Singleton.ShowGameLevels());
		LevelSelect.Singleton.FindAndChangeToLevel("Tutorial");
		BucketProgressBar.Singleton.Initialize();
	}
	
	void ToggleMusic() {
		if (Options.MusicEnabled) {
			Options.MusicEnabled = false;
			// Stops any running fade before starting the opposite one, so the two never push the
			// volume in opposite directions.
			StopCoroutine("FadeMusic");
			StartCoroutine("FadeMusic", false);
			musicToggleRenderer.material = optionOff;
			
		} else {
			Options.MusicEnabled = true;
			StopCoroutine("FadeMusic");
			StartCoroutine("FadeMusic", true);
			musicToggleRenderer.material = optionOn;
		}
	}
	
	void ToggleGameCenter() {
		// When Game Center is unavailable the toggle does nothing.
		if (Options.GameCenterAvailable) {
			if (Options.GameCenterEnabled) {
				Options.GameCenterEnabled = false;
				gameCenterToggleRenderer.material = optionOff;
				
			} else {
				Options.GameCenterEnabled = true;
				gameCenterToggleRenderer.material = optionOn;
			}
		}
	}
	
	public IEnumerator PlayLevel() {
		// Turns off generic input so no other button can fire during the throw. The music fade
		// runs at the same time, and the scene loads only after the launcher's throw finishes.
		guiCtrl.GenericInputEnabled = false;
		
		StartCoroutine(FadeMusic(false));
		
		FadePlane.Singleton.TargetAlpha = 0.5f;
		FadePlane.Singleton.AlphaLerpTime = 0.02f;
		
		yield return StartCoroutine(menuCarLauncher.Throw());
		
		LevelSelect.Singleton.LoadLevel("GameLevel");
	}
	
	/// <summary>
	/// Does the same as PlayLevel but loads the level editor scene.
	/// </summary>
	public IEnumerator EditLevel() {
		guiCtrl.GenericInputEnabled = false;
		
		StartCoroutine(FadeMusic(false));
		
		FadePlane.Singleton.TargetAlpha = 0.5f;
		FadePlane.Singleton.AlphaLerpTime = 0.02f;
		
		yield return StartCoroutine(menuCarLauncher.Throw());
		
		LevelSelect.Singleton.LoadLevel("LevelEditorScene");
	}

	IEnumerator FadeMusic(bool up) {
		// Uses real time, so the fade ignores Time.timeScale and moves at one unit of volume per
		// second. A fade from 0.8 to 0 takes about 0.8 seconds.
		float lastTime = Time.realtimeSinceStartup;

		float endVolume = up ? musicVolume : 0;
		
		while (true) {
			music.volume += (up ? 1 : -1) * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;
			
			// Stops within 0.01 of the target, then sets the exact end volume.
			if ((up && music.volume > musicVolume - 0.01f) || (!up && music.volume < 0.01f)) break;
			
			yield return null;
		}
		
		music.volume = endVolume;
	}

	
	public void StartCredits() {
		StartCoroutine("ScrollCredits");
	}

	IEnumerator ScrollCredits() {
		Vector3 newP = scrollingCredits.position;
		// Every run restarts the credits from y = -17.
		newP.y = -17;
		scrollingCredits.position = newP;
		
		while(true) {
			// Moves up by scrollSpeed times deltaTime each frame. At 1.2 and 60 fps this is 0.02
			// units per frame.
			if(scrollingCredits.position.y < topHeightScrollingCredits) {
				Vector3 newPos = scrollingCredits.position;
				newPos.y += scrollSpeed * Time.deltaTime;
				scrollingCredits.position = newPos;
			}
			else
			{
				guiCtrl.GoToScreen("start");
				yield break;
			}
			yield return 0;
		}
	}
	
	void SnuggleSwitchHandler()
	{
		// iOS ignores the switch. The null checks cover objects that Start may have destroyed.
		if (Utilities.IsiOS) return;

		
		if (gameCenterToggleRenderer != null)
			gameCenterToggleRenderer.material = Options.SnuggleEnabled ? snugglePlushChar : smuggleImmigrantChar;
		if(gameCenterWord != null)
			gameCenterWord.renderer.material = Options.SnuggleEnabled ? snuggleWord : smuggleWord;
	}
	
	void OnDestroy()
	{
		// The controller may already be gone during teardown, so it is checked before
		// unsubscribing.
		if (PersistentGameController.singleton != null)
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
	}
	
}
