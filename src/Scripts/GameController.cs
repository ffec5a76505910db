/*
 * Drives a game or level-editor scene: Awake builds the Level from the static levelObj, derives
 * the death height from the lowest ground, picks theme music and snapshots the saved score. Update
 * handles pause, restart and cursor hiding, while DoButtonAction routes GUI actions to pause,
 * scene loads or LevelSelect. When EndGame runs, game levels save the score and run timed
 * coroutines that slow time, fade audio and slide in level select; the editor instead slows time
 * and returns to edit mode. gameEventsEnabled and pauseAllowed are switched together to gate these
 * paths.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameController : MenuController {
	
	/// <summary>
	/// Static so the chosen level survives scene loads; Awake falls back to a bundled level when it
	/// is null.
	/// </summary>
	public static LevelObject levelObj;
	public static Level level;
	
	public Rigidbody carRb;
    public AudioClip victorySound;
    public AudioSource carAudio;
    public AudioClip drumAnticipation;
    public AudioClip babyCatchSound;
    public AudioSource musicAudio;
    public AudioClip[] desertMusicClips;
    public AudioClip[] undergroundMusicClips;
    public AudioClip[] forestMusicClips;
    public LevelTimer levelTimer;
    public TruckCamera gameCamScript;
	[HideInInspector]
	public float deathHeight;
	
	private GameGUIController gameGUICtrl;
	private bool gamePaused;
	public Animation bottomHUDAnimation;
	public Animation topHUDAnimation;
	public AudioClip menuMusicClip;
    public AudioClip clickClip;
    public DirtDecoSpawner uDecoSpawner;
    public LevelThemeManager levelThemeManager;
	
	private LevelScore startingLevelScore;
	
	
	/// <summary>
	/// Set in Awake; a second instance logs a warning and then overwrites it.
	/// </summary>
	public static GameController singleton;
	public event GameEndHandler GameEndEvent;
	
	[HideInInspector]
	public bool gameEventsEnabled = true;
	
    /// <summary>
    /// Distance below the lowest ground bottom at which deathHeight is placed.
    /// </summary>
    private float deathHeightOffset = 10.0f;
    private Vector2 lastMousePosition;
    private float timeStationary = 0;
	[HideInInspector]
	public bool pauseAllowed = true;
	/// <summary>
	/// Cleared once the end-of-level animation starts, so R cannot reload the scene during it.
	/// </summary>
	private bool restartAllowed = true;
	
   
    

	public float LowestGroundPieceBottomHeight
	{
        get
        {
            // Starting at 0 means the result is never above 0, even when all ground lies higher.
            float answer = 0;

            if (level != null)
            {
                foreach (var groundTile in level.groundTiles)
                {
                    var children = Utilities.GetChildrenWithTagContains(groundTile.transform, "front");
                    foreach (var front in children)
                    {
                        // Game levels use the renderer's lower bound; elsewhere the bottom is
                        // taken as 30 below the piece's origin, so a front at y = 5 counts as -25.
                        var bottom = Utilities.IsGameLevel ? front.renderer.bounds.min.y : front.transform.position.y - 30;
                        if (bottom < answer)
                        {
                            answer = bottom;
                        }
                    }
                }
            }
            return answer;
        }
	}
	
		
	void Awake()
	{
        if (singleton != null)
        {
            Debug.LogWarning("There are more than one GameController instances in the scene. Fix this by removing all but one.");
        }
        // Order matters below: the level must exist before the death height, deco and colliders
        // read its ground tiles.
        singleton = this;
		gameGUICtrl = guiCtrl as GameGUIController;
        TimeScaler.Resume();
        GUIController.sharedInstance.GenericInputEnabled = true;
		
		if(levelObj == null)
		{
            if (Utilities.IsGameLevel)
            {
                Debug.LogWarning("Loading default TAKE IT EASY scene!");
                levelObj = LevelLoader.LoadLevelFromResources("Take It Easy");
            }
            else
            {
                Debug.LogWarning("Loading default LevelEditor scene!");
                levelObj = LevelLoader.LoadLevelFromResources("DesertSource");
                PrimaryController.Singleton.selectedLevel = levelObj;
            }
		}
		
		CreateLevelFromLevelObject();
        levelThemeManager.ApplyLevelTheme();
		RecalculateDeathHeight();
        SpawnUnderGroundDeco(true);
		BoxColliderCreator.singleton.GenerateColliders();
	
		// A level type other than these three keeps whatever clip musicAudio already had.
		if(levelObj.LevelType == LevelObject.LevelTypes.desert)
		{
			musicAudio.clip = desertMusicClips[UnityEngine.Random.Range(0, desertMusicClips.Length)];
		}
		else if (levelObj.LevelType == LevelObject.LevelTypes.underground)
		{
            musicAudio.clip = undergroundMusicClips[UnityEngine.Random.Range(0, undergroundMusicClips.Length)];
		}
        else if (levelObj.LevelType == LevelObject.LevelTypes.forest)
        {
            musicAudio.clip = forestMusicClips[UnityEngine.Random.Range(0, forestMusicClips.Length)];
        }
		if(Options.MusicEnabled)
		{
			musicAudio.Play();
		}
		string levelOptionsEncoded = PlayerPrefs.GetString("_level" + levelObj.Name, string.Empty);
		// Snapshot of the saved best before this run, compared with the new best in
		// LevelSelectAnimation to hide medals already earned.
		startingLevelScore = new LevelScore(levelOptionsEncoded);
		
        if (Utilities.IsGameLevel && BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null)
        {
            BrassMonkeyWebDetection.instance.SendString("Game");
        }

        if (Utilities.IsGameLevel)
        {
            Screen.showCursor = false;
        }
	}
    
    void Start()
    {
        if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }
    }
	
	/// <summary>
	/// Replaces the static level with a new one built from levelObj.
	/// </summary>
	public static Level CreateLevelFromLevelObject()
	{
		level = new Level(levelObj);
		return level;
		
	}

	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// Entering edit mode turns off game events, pausing, deco, music and this component's
		// Update, and shows the cursor; leaving edit mode undoes these.
		ToggleGameEventsAndPausing(!editModeEntered);
        SpawnUnderGroundDeco(!editModeEntered);
		if(editModeEntered)
		{
			TimeScaler.Resume();
			musicAudio.Stop();
		}
		else 
		{
            guiCtrl.GenericInputEnabled = true;
			// The level may have been edited, so the death height is derived again.
			RecalculateDeathHeight();
			if(Options.MusicEnabled)
			{
				musicAudio.Play();	
			}
 		}
		
		Screen.showCursor = editModeEntered;
		enabled = !editModeEntered;
	}

    void OnDestroy()
    {
        if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
        {
            LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
        }
    }

    public void SpawnUnderGroundDeco(bool spawn)
    {
        // Without a spawner this logs and returns, leaving deco unchanged.
        if (!uDecoSpawner)
        {
            Debug.Log("uDecoSpawner is null");
            return;
        }

        if (spawn)
        {
            uDecoSpawner.PlaceItems();
        }
        else
        {
            uDecoSpawner.ClearItems();
        }
    }
	
	public void RecalculateDeathHeight()
	{
		// With the lowest bottom at -12, deathHeight becomes -22.
		deathHeight = LowestGroundPieceBottomHeight - deathHeightOffset;
	}
	
	void Update()
	{

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// PauseGame clears pauseAllowed, so gamePaused is what still lets Escape resume.
			if(pauseAllowed || gamePaused)
			{
				if(Utilities.IsLevelEditor)
				{
					LevelEditor.singleton.ChangeLevelEditorMode(true);
				}
				else if(gamePaused)
				{
					ResumeGame();
				}
				else 
				{
					PauseGame();
				}
			}
		}


		if(Input.GetKeyUp(KeyCode.R))
		{
			if(restartAllowed && Utilities.IsGameLevel)
			{
				RestartLevel();
			}
		}
		
        // hide and unhide mouse cursor
        if (Utilities.platform == Platform.Standalone && gameEventsEnabled)
        {
            // The cursor reappears on any movement over 0.1 pixels and hides after 1.5 s of
            // stillness; lastMousePosition updates every frame, even when this check is skipped.
            float mouseMovementDelta = Vector2.Distance(Input.mousePosition, lastMousePosition);

            if (mouseMovementDelta > 0.1f)
            {
                Screen.showCursor = true;
                timeStationary = 0;
            }
            else
            {
                timeStationary += Time.deltaTime;
                if (timeStationary > 1.5f)
                {
                    Screen.showCursor = false;
                    timeStationary = 0;
                }
            }
        }
        lastMousePosition = Input.mousePosition;




	}

	/// <summary>
	/// Exact action names are checked first; the medal: and rate forms carry a number that is
	/// parsed out.
	/// </summary>
	public override void DoButtonAction(string action)
	{
		if(action == "resume")
		{
			ResumeGame();
		}
		else if(action == "restart")
		{
			RestartLevel();
		}
		else if(action == "backtomenu")
		{
			BackToMenu();
		}
		else if(action == "backtolevelselect")
		{
			BackToLevelSelect();
		}
		else if(action == "pause")
		{
			if(Utilities.IsLevelEditor)
			{
				LevelEditor.singleton.ChangeLevelEditorMode(true);
			}
			else if(pauseAllowed)
			{
				PauseGame();
			}
		}
        else if (action == "play")
        {
            LevelSelect.Singleton.LoadLevel("GameLevel");
        }
        else if (action == "edit")
        {
            LevelSelect.Singleton.LoadLevel("LevelEditorScene");
        }
		else if(action.Contains("medal:"))
		{
			// For "medal:3" the start index is 6 and the option is 3; a non-numeric suffix makes
			// int.Parse throw a FormatException.
			int startIndex = action.IndexOf(':') + 1;

			int option = int.Parse(action.Substring(startIndex, action.Length - startIndex));
			if(LevelSelect.Singleton.ShowMedalData(option))
			{// medal selected - play sound
				AudioManager.Singleton.Play(clickClip);
			}
		}
		else if(action.StartsWith("rate"))
		{
			// Takes everything after "rate", so "rate4" gives 4.
			int rating = int.Parse(action.Substring(4, action.Length - 4));
		    LevelSelect.Singleton.RateLevel(rating);
		}
		else if(action == "selectNothing")
		{
		    LevelSelect.Singleton.ShowNextMedalData();
		}
		else if(action == "GameLevels")
		{
			if(!LevelSelect.Singleton.IsGameBuckets)
			{
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowGameLevels());
			}
		}
		else if(action == "MyLevels")
		{
			if(!LevelSelect.Singleton.IsMyBuckets)
			{
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowMyLevels(true));
			}
		}
		else if(action == "LevelPortal")
		{
			if(!LevelSelect.Singleton.IsLevelPortal)
			{
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowLevelPortal());
			}
		}
		else if(action == "NewestLevels")
		{
			// Passes the negation of the current view state, as the TopRatedLevels and
			// SearchLevels actions do.
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowNewestLevels(!LevelSelect.Singleton.IsNewestLevels));
		}
        else if(action == "TopRatedLevels")
        {
            LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowTopRatedLevels(!LevelSelect.Singleton.IsTopRatedLevels));
        }
		else if(action == "SavedLevels")
		{
			if(!LevelSelect.Singleton.IsSavedBuckets)
			{
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSavedLevels(true));
			}
		}
		else if(action == "SearchLevels")
		{
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSearchLevels(!LevelSelect.Singleton.IsSearchLevels));
		}
		else if(action == "NewLevel")
		{
			LevelSelect.Singleton.CreateNewLevel();
		}
		else if(action == "LevelListInput")
		{
			LevelSelect.Singleton.LevelListInput();
		}
		else if(action == "deleteLevel")
		{
			LevelSelect.Singleton.DeleteLevel();
		}
		
	}
	
	void ResumeGame()
	{
		if (Utilities.IsGameLevel && BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null)
		{
			BrassMonkeyWebDetection.instance.SendString("Game");
		}
		TimeScaler.Resume();
		gameGUICtrl.ShowPauseMenu(false);
		FadePlane.Singleton.TargetAlpha = 0f;
		ToggleGameEventsAndPausing(true);
		Screen.showCursor = false;
		gamePaused = false;
	}
	
	void PauseGame()
	{
		// gamePaused is set first and time is paused last, after the menu and fade are shown.
		gamePaused = true;
        if (Utilities.IsGameLevel && BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null)
		{
            BrassMonkeyWebDetection.instance.SendString("Pause");
		}
		ToggleGameEventsAndPausing(false);
		gameGUICtrl.ShowPauseMenu(true);
		FadePlane.Singleton.TargetAlpha = 0.7f;
		Screen.showCursor = true;
		TimeScaler.Pause();
	}
	
	/// <summary>
	/// Time is restored before reloading, so the reloaded scene does not start paused or slowed.
	/// </summary>
	void RestartLevel()
	{
		TimeScaler.Resume();
		int currentLvlIndex = Application.loadedLevel;
		Application.LoadLevel(currentLvlIndex);
	}
	
	void BackToMenu()
	{
		TimeScaler.Resume();
		Application.LoadLevel("MainMenu");
	}

	void BackToLevelSelect()
	{
		TimeScaler.Resume();
		PlayerPrefs.SetInt("jumpToLevelSelect", 1);
		Application.LoadLevel("MainMenu");
	}
	
		
	public void ShowDeathMenu()
	{
		ToggleGameEventsAndPausing(false);
        if (Utilities.IsGameLevel)
        {
            gameGUICtrl.ShowDeathMenu(true);
            FadePlane.Singleton.TargetAlpha = 0.7f;
            // Time is slowed to a tenth of normal speed rather than frozen behind the death menu.
            Time.timeScale = 0.1f;
            Screen.showCursor = true;
        }
        else if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.ChangeLevelEditorMode(true);
        }
	}
	
	/// <summary>
	/// Both flags always change together.
	/// </summary>
	public void ToggleGameEventsAndPausing(bool _enabled )
	{
		gameEventsEnabled = _enabled;
		pauseAllowed = _enabled;
	}
	
	public IEnumerator FadeToMenuMusic()
	{
        float lastTime = Time.realtimeSinceStartup;
        while (true)
        {
			if(musicAudio.volume < 0.01f)
			{
				break;		
			}
			// Volume falls by 0.1 per real second, so a fade from 1 takes about 10 s regardless of
			// timeScale.
			musicAudio.volume -= ((Time.realtimeSinceStartup - lastTime) * 0.1f);
            lastTime = Time.realtimeSinceStartup;
            yield return null;
        }
		musicAudio.volume = 0;
		musicAudio.clip = menuMusicClip;
	
		// This wait uses scaled time, unlike the fades before and after it.
		yield return new WaitForSeconds(5);
		
		musicAudio.Play();
        lastTime = Time.realtimeSinceStartup;
        while (true)
        {
			if(musicAudio.volume >= 1)
			{
				break;	
			}
			musicAudio.volume += ((Time.realtimeSinceStartup - lastTime) * 0.1f);
            lastTime = Time.realtimeSinceStartup;
            yield return null;
        }
		musicAudio.volume = 1;
		
	}

    public void EndGame()
    {
        if (GameEndEvent != null)
        {
            GameEndEvent();
        }
        ToggleGameEventsAndPausing(false);

        AudioManager.Singleton.Play(victorySound);
        levelTimer.StopTimer(false);
        if (Utilities.IsGameLevel)
        {
            if (Options.MusicEnabled)
            {
                StartCoroutine(FadeToMenuMusic());
            }
            // SaveStats runs before LevelSelectAnimation, which reads back the newly written
            // score.
            SaveStats();
            guiCtrl.LevelSelectInputEnabled = false; // Disable input temporarily to ensure players see the trophy stuff
            
            StartCoroutine(LevelSelectAnimation());
        }
        else
        {
            guiCtrl.GenericInputEnabled = false;
            // In the editor SlowTime ends by switching back to edit mode.
            StartCoroutine(SlowTime());
        }
        
    }
	
	IEnumerator SlowTimeAndStopCamera()
	{
		// Waits until SlowTime has finished, then detaches the camera and resumes time after 0.2
		// real seconds.
		yield return StartCoroutine(SlowTime());
		gameCamScript.target = null;
		yield return StartCoroutine(Utilities.WaitForRealtime(0.2f));
		TimeScaler.Resume();
	}
	
	IEnumerator LevelSelectAnimation()
	{
		restartAllowed = false;
		
		StartCoroutine(SlowTimeAndStopCamera());
		
		StartCoroutine(LowerVolume());
		
		topHUDAnimation.Play();

		StartCoroutine(DelayedAnimateButtomHUD());
		
		// The steps below are spaced with Utilities.WaitForFakeRealtime, about 6 s in total before
		// the new best scores animate.
		yield return StartCoroutine(Utilities.WaitForFakeRealtime(0.5f));
		
		LevelSelect.Singleton.SlideIn("TopBanner", 1f);
		
		yield return StartCoroutine(Utilities.WaitForFakeRealtime(2.8f));
		
		StartCoroutine(LevelSelect.Singleton.BlackBars());
		LevelSelect.Singleton.SlideIn("CenterArea", 2);
		
		yield return StartCoroutine(Utilities.WaitForFakeRealtime(0.75f));
		
		string levelOptionsEncoded = PlayerPrefs.GetString("_level" + LevelSelect.Singleton.SelectedLevelName, string.Empty);
		
		LevelScore levelScore = new LevelScore(levelOptionsEncoded);
		LevelSelect_TrophyCase.singleton.HideAchievedMedals(startingLevelScore, levelScore);
		
		LevelSelect.Singleton.SlideIn("TrophyCase", 1f);
		LevelSelect.Singleton.SlideIn("BottomBanner", 1f);
		StartCoroutine(LevelSelect.Singleton.MoveScroller());
		Screen.showCursor = true;
        if (Utilities.IsGameLevel && BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null)
        {
            BrassMonkeyWebDetection.instance.SendString("LevelSelect");
        }

		yield return StartCoroutine(Utilities.WaitForFakeRealtime(2));
		
		// The car and immigrants are removed only after the level select has slid in.
		Destroy(carRb.gameObject);
		Destroy(ImmigrantManager.Singleton.gameObject);
		
		Camera.main.enabled = false;
		Camera hudCamera = GameObject.Find("/HUD/HUDCamera").GetComponent<Camera>();
		// OR-ing in the fade plane's layer bit lets the HUD camera draw it once the main camera is
		// off.
		hudCamera.cullingMask |= 1<<(Layers.fadePlaneLayer);
		
		yield return LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.AnimateNewBestScores());
	}
	
	IEnumerator DelayedAnimateButtomHUD()
	{
		yield return new WaitForSeconds(1.5f);
		bottomHUDAnimation.Play();
	}

    void SaveStats()
    {
        
        LevelScore stats = new LevelScore(GameController.levelObj, levelTimer.CurrentTimeInMilliseconds,
            ImmigrantManager.Singleton.CaughtImmigrantCount);

        // bestStats starts from this run and takes any better values from the saved record.
        LevelScore bestStats = new LevelScore(stats);
        string bestStatsEncoded = PlayerPrefs.GetString("_level" + GameController.levelObj.Name, string.Empty);
        LevelScore oldBestStats = new LevelScore(bestStatsEncoded);
        bestStats.AmendWithBetterScores(oldBestStats);

        if (LevelSelect.Singleton.IsGameBuckets)
        {
            // Merits come from the improvement over the old best and are awarded only while game
            // levels are shown.
            int newMerits = LevelScore.CalculateNewMerits(oldBestStats, bestStats);
            AddToPlayerPoints(newMerits);
        }
        

        PlayerPrefs.SetString("_level" + GameController.levelObj.Name, bestStats.ToPrefString());
		if(levelObj.Name == "Tutorial")
		{
			PlayerPrefs.SetInt("tutorialCompleted", 1);	
		}
		levelObj.RefreshLastMedalAchieved();
		LevelSelect.Singleton.RefreshLastMedalAchieved();
    }
	
	IEnumerator LowerVolume()
	{
		 float lastTime = Time.realtimeSinceStartup;
		 // Both volumes fall by elapsed real seconds, reaching 0 from 1 in about a second; only
		 // carAudio's volume ends the loop.
		 while(carAudio.volume > 0)
		 {
           	float delta = Time.realtimeSinceStartup - lastTime;
           	lastTime = Time.realtimeSinceStartup;
           	carAudio.volume -= delta;
			musicAudio.volume -= delta;
           	yield return null;
		 }
	}
	
	public IEnumerator RaiseVolume(AudioSource src, float speedMod)
	{
		 float lastTime = Time.realtimeSinceStartup;
		 while(src.volume < 0.95f)
		 {
           	float delta = Time.realtimeSinceStartup - lastTime;
           	lastTime = Time.realtimeSinceStartup;
           	// With a speedMod of 0.5, rising from 0 to 0.95 takes about 1.9 real seconds.
           	src.volume += (delta * (speedMod));
           	yield return null;
		 }
	}
	
	IEnumerator SlowTime()
	{
		while(Time.timeScale > 0.01f)
		{  		
	        // Equal to the default fixed step times timeScale, so physics steps shrink with time:
	        // a default of 0.02 at a scale of 0.5 gives 0.01.
	        Time.fixedDeltaTime = Mathf.Approximately(0,(Time.timeScale)) ? 0f : TimeScaler.defaultFixedTimeScale / (1 / Time.timeScale);
			// deltaTime is scaled, so each frame removes less as time slows, and the approach to
			// 0.01 is gradual.
			Time.timeScale -= (Time.deltaTime * 2);
			yield return null;
		}
        if (Utilities.IsLevelEditor)
        {
            TimeScaler.Resume();
            // One frame passes at normal speed before edit mode is entered.
            yield return null;
            LevelEditor.singleton.ChangeLevelEditorMode(true);
        }
        else
        {
		    Time.timeScale = 0;
		    Time.fixedDeltaTime = 0;
        }
	}

    public static void AddToPlayerPoints(int points)
    {
        int oldPlayerPoints = PlayerPrefs.GetInt("playerPoints", 0);
        PlayerPrefs.SetInt("playerPoints", oldPlayerPoints + points);

        // Each call past a threshold earns the achievement again; an old total of 45 plus 7 gives
        // 52, which passes 50.
        if(oldPlayerPoints + points >= 50)
        {
            Achievement.singleton.EarnAchievement(AchievementTypes.medals50Achievement, 1);
        }
        if(oldPlayerPoints + points >= 100)
        {
            Achievement.singleton.EarnAchievement(AchievementTypes.medals100Achievement, 1);
        }
        if (LevelSelect.Singleton.GetLastUnlockedBucket().name == "The End..?")
        {
            Achievement.singleton.EarnAchievement(AchievementTypes.medalsAllAchievement, 1);
        }
    }
    
	/// <summary>
	/// Signature for GameEndEvent subscribers, taking no arguments.
	/// </summary>
	public delegate void GameEndHandler();
}
