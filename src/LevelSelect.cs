/*
 * Drives the level-select panel. It loads the built-in level groups ("buckets") from an XML
 * resource and tracks which bucket list is showing: game levels, levels saved on the device,
 * previously played portal levels, or portal search results. It also tracks the selected level in
 * each list and keeps the header, trophy case, medal and best-run regions in step with it. One
 * persistent instance survives scene loads; it sits under the menu screen or is parked off to the
 * side in game and editor scenes. Every selection passes through ChangeLevel. Portal tabs start a
 * request through PrimaryController and set waitingOnSearch, which SearchComplete or SearchFailed
 * clear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using BrassMonkey;

public class LevelSelect : MonoBehaviour 
{
	// these names are not to be changed since they must match drone's internal names
	private const string newestLevelsName = "Newest Levels";
	private const string topRatedLevelsName = "Top Rated Levels";
	private const string savedLevelsName = "Saved Levels";
	private const string searchLevelsName = "Search Results";
	/// <summary>
	/// Resources path of the prefab that Singleton instantiates when no LevelSelect exists in the
	/// loaded scene.
	/// </summary>
	private const string prefabPath = "LevelSelect";
	
	public LevelSelect_NextMedalRegion nextMedalRegion;
	public LevelSelect_BestRunRegion bestRunRegion;
	public LevelSelect_TrophyCase trophyCase;
	public BucketProgressBar bucketProgressBar;
	public GameObject leaderboardLevelStarParent;
	public GameObject designerParent;
	public TextMesh designerHeaderText;
	public TextMesh designerText;
	public Renderer leaderboardButton;
	public Material lbDeactivatedMat;
	public Material lbActiveMat;
	public Transform nextMedalT;
	public Material blackBarMaterial;
	
	public static List<Bucket> gameBuckets;			// the levels that come w/ the game
	public static List<Bucket> myBuckets;			// the levels that are saved on this device
	public static List<Bucket> savedBuckets;		// levels on the portal that we've played in the past. this is reloaded each time we load the main menu i.e. these are 1-200ish levels
	public static List<Bucket> searchBuckets;		// the levels or results from a level portal search. changes every time we switch between tabs

	/// <summary>
	/// The Is* properties compare this field by reference against the static lists. It must hold
	/// one of those list objects (or portalBuckets, which holds one of them), never a copy.
	/// </summary>
	[HideInInspector]
	public List<Bucket> currentBuckets; // the buckets that are currently loaded. either gameBuckets or savedLevels.
	/// <summary>
	/// Holds either savedBuckets or searchBuckets. ShowLevelPortal puts it back into currentBuckets
	/// when the community tab is reopened.
	/// </summary>
	private List<Bucket> portalBuckets;
	
	public LevelsTab gameLevelsTab;
	public LevelsTab myLevelsTab;
	public LevelsTab communityLevelsTab;
	public GameObject emptyMyLevelsParent;
	public GameObject emptySavedLevelsParent;
	public GameObject searchTabBackground;
	public Renderer noResultsFoundTextRenderer;
	
	private LevelObject selectedLevelObject;
	/// <summary>
	/// Each list keeps its own selection, so switching tabs and back restores the previous level.
	/// All portal tabs share portalBucketIdx but keep separate level indices.
	/// </summary>
	private int gameBuckets_SelectedBucketIdx = 0;
	private int gameBuckets_SelectedLevelIdx = 0;
	private int myBuckets_SelectedBucketIdx = 0;
	private int myBuckets_SelectedLevelIdx = 0;
	private int portalBucketIdx = 0;
	private int newestLevels_SelectedLevelIdx = 0;
	private int topRatedLevels_SelectedLevelIdx = 0;
	private int savedLevels_SelectedLevelIdx = 0;
	private int searchLevels_SelectedLevelIdx = 0;
	/// <summary>
	/// Name of the last portal tab that was not the search tab. SearchDialogCanceled uses it to
	/// return there.
	/// </summary>
	private string lastPortalBuckets = string.Empty;
	/// <summary>
	/// Set by LevelLoadSuccess for levels loaded from a search. After the game scene loads,
	/// SceneDependentInitialization switches to saved levels, selects this name, then clears it.
	/// </summary>
	private string switchToSavedLevel = string.Empty;
	/// <summary>
	/// Scene that LevelLoadSuccess opens once asynchronously requested level data has arrived.
	/// </summary>
	private string sceneToLoadUponLevelLoadSuccess = string.Empty;
	
	private LevelScore selectedLevelScore;
	/// <summary>
	/// Slot 3 of both arrays is swapped between two materials by SnuggleSwitchMaterialAndTextures.
	/// </summary>
	public Material[] earnedMedalMaterials;
	public Material[] unearnedMedalMaterials;
	public Material visaMedalSnuggle;
	public Material visaMedalUnearnedSnuggle;
	public Material visaMedalOriginal;
	public Material visaMedalUnearnedOriginal;
	
	/// <summary>
	/// Indexed in parallel with trophyCase.earnedMedalRenderers in AnimateNewBestScores, so the
	/// entry order must match the renderer order.
	/// </summary>
	public string[] earnedMedalText;
	
	// level description
	public TextMesh levelNameText;
	public TextMesh levelDescriptionText;
	public AnimationCurve scrollerMoveCurve;

	// Slideout animation
	private Dictionary<string, float> newBestScores;
	/// <summary>
	/// Offsets that Hide adds to the listed children's local positions. onScreenPositions holds
	/// absolute local positions captured in Start, which Show restores.
	/// </summary>
	public VectorTransformPair[] offScreenPositions;	
	VectorTransformPair[] onScreenPositions;
	
	public Renderer playButtonGlowRenderer;
	public Animation playButtonGlowAnimation;
	public GameObject playLevelButton;
	public GameObject playlevelButtonColliderGO;
	public Material[] playButtonMaterials;
	public Material[] editButtonMaterials;
	public GameObject deleteLevelButton;
	public TextMesh deleteLevelText;
	public GameObject createNewLevelButton;
	public TextMesh createNewLevelText;
	
	public GameObject portalButtonsParent;
	public PortalTabSelectionIndicator portalTabSelectionIndicator;
	public Transform newestLevelsButtonT;
	public Transform topRatedLevelsButtonT;
	public Transform savedLevelsButtonT;
	public Transform searchLevelsButtonT;
	
	// Tutorials
	public GameObject levelSelectTutorialPrefab;
	public GameObject levelPortalTutorialPrefab;
	[HideInInspector]
	public bool levelPortalTutorialShown;
	
	// Connection states
	private bool animatingScores = false;
	/// <summary>
	/// Result of the unlock step in BucketProgressAnimation. AnimateNewBestScores reads it
	/// afterwards to decide whether LevelList plays its unlock animation.
	/// </summary>
	private bool bucketsUnlocked = false;
	/// <summary>
	/// While set, the Show* portal coroutines exit at once, so a second request cannot start before
	/// SearchComplete or SearchFailed clears it.
	/// </summary>
	private bool waitingOnSearch = false; // says if we're waiting for a portal list to load
	
	// SFX
	public AudioClip[] medalAudio;
	public AudioClip clickSound;
	
	// Misc 
	private static LevelSelect singleton;
	/// <summary>
	/// Key-repeat timer for held arrow keys. Both arrows share it.
	/// </summary>
	private float timeKeyHeld;
	private Transform t;
		
	// Properties
	public List<Bucket> PortalBuckets 
	{
		get { return portalBuckets; }
		set
		{
			portalBuckets = value;
			if (portalBuckets[0].name != searchLevelsName)
			{
				lastPortalBuckets = portalBuckets[0].name;	
			}
		}
	}
	
	/// <summary>
	/// Reference comparison, not content comparison: two lists with the same buckets still count as
	/// different.
	/// </summary>
	public bool IsGameBuckets
	{
		get { return currentBuckets != null && currentBuckets == gameBuckets; }
	}
	
	public bool IsMyBuckets
	{
		get { return currentBuckets != null && currentBuckets == myBuckets; }
	}
	
	public bool IsLevelPortal
	{
		get { return IsSavedBuckets || IsSearchBuckets; }	
	}
	
	public bool IsSavedBuckets
	{
		get { return currentBuckets != null && currentBuckets == savedBuckets; }
	}
	
	public bool IsSearchBuckets
	{	
		get { return currentBuckets != null && currentBuckets == searchBuckets; }
	}
	
	/// <summary>
	/// The three portal search tabs share searchBuckets. They are told apart only by the name that
	/// InitializeSearchBuckets gives its single bucket.
	/// </summary>
	public bool IsNewestLevels
	{
		get { return IsSearchBuckets && PortalBuckets[0].name == newestLevelsName; }
	}
	
	public bool IsTopRatedLevels
	{
		get { return IsSearchBuckets && PortalBuckets[0].name == topRatedLevelsName; }
	}
	
	public bool IsSearchLevels
	{
		get { return IsSearchBuckets && PortalBuckets[0].name == searchLevelsName; }
	}
	
	public LevelObject SelectedLevelObject
	{
		get { return selectedLevelObject; }
		set
		{
			selectedLevelObject = value;
			UpdateHeaderSection();
		}
	}
	
	/// <summary>
	/// The getter falls back to portalBucketIdx for anything that is neither the game nor the
	/// device list, including a null currentBuckets. The setter ignores writes in that case.
	/// </summary>
	private int SelectedBucketIdx
	{
		get 
		{
			if (IsGameBuckets)
			{
				return gameBuckets_SelectedBucketIdx;
			}
			else if (IsMyBuckets)
			{
				return myBuckets_SelectedBucketIdx;
			}
			else // levelPortal
			{
				return portalBucketIdx;
			}
		}
		set
		{
			if (IsGameBuckets)
			{
				gameBuckets_SelectedBucketIdx = value;
			}
			else if (IsMyBuckets)
			{
				myBuckets_SelectedBucketIdx = value;
			}
			else if (IsLevelPortal)
			{
				portalBucketIdx = value;
			}
		}
	}
	
	/// <summary>
	/// If no list matches, the getter returns 0 and the setter drops the value.
	/// </summary>
	private int SelectedLevelIdx
	{
		get 
		{
			if (IsGameBuckets)
			{
				return gameBuckets_SelectedLevelIdx;
			}
			else if (IsMyBuckets)
			{
				return myBuckets_SelectedLevelIdx;
			}
			else if (IsSavedBuckets)
			{
				return savedLevels_SelectedLevelIdx;
			}
			else if (IsNewestLevels)
			{
				return newestLevels_SelectedLevelIdx;
			}
			else if (IsTopRatedLevels)
			{
				return topRatedLevels_SelectedLevelIdx;
			}
			else if (IsSearchLevels)
			{
				return searchLevels_SelectedLevelIdx;
			}
			else // shouldn't get here
			{
				return 0;	
			}
		}
		set
		{
			if (IsGameBuckets)
			{
				gameBuckets_SelectedLevelIdx = value;
			}
			else if (IsMyBuckets)
			{
				myBuckets_SelectedLevelIdx = value;
			}
			else if (IsSavedBuckets)
			{
				savedLevels_SelectedLevelIdx = value;
			}
			else if (IsNewestLevels)
			{
				newestLevels_SelectedLevelIdx = value;
			}
			else if (IsTopRatedLevels)
			{
				topRatedLevels_SelectedLevelIdx = value;
			}
			else if (IsSearchLevels)
			{
				searchLevels_SelectedLevelIdx = value;
			}
		}
	}
	
	public string SelectedLevelName
	{
		get { return SelectedLevelObject != null ? SelectedLevelObject.Name : string.Empty; }
	}
	
	public string SelectedLevelLeaderboardName
	{
		get { return SelectedLevelObject != null ? SelectedLevelObject.LeaderboardName : string.Empty; }
	}
	
	/// <summary>
	/// Lazy lookup: returns the cached instance, otherwise finds one in the scene, otherwise
	/// instantiates the prefab from Resources.
	/// </summary>
	public static LevelSelect Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(LevelSelect)) as LevelSelect;
				if (singleton == null)
				{
					singleton = ((GameObject)Instantiate((Resources.Load(prefabPath, typeof(GameObject))) as GameObject)).GetComponent<LevelSelect>();
				}
			}
			
			return singleton;
		}	
	}
	
	/// <summary>
	/// The first instance becomes the singleton and persists across scenes. Any later instance
	/// destroys itself and returns before loading buckets or subscribing to events.
	/// </summary>
	private void Awake()
	{
		if (singleton == null)
		{
			singleton = this;
			t = transform;
			DontDestroyOnLoad(gameObject);
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
			return;
		}

		// Game buckets must be loaded before UnlockBuckets, which iterates gameBuckets.
		LoadGameBuckets();
		// Removed again in OnDestroy.
		PersistentGameController.Singleton.SnuggleEvent += new PersistentGameController.SnuggleEventHandler(SnuggleSwitchHandler);
		
		portalButtonsParent.SetActiveRecursively(false);
		
		if (!Options.GameCenterAvailable)
		{
			Destroy(leaderboardButton);
			Destroy(GameObject.Find("AchievementButton"));
			Destroy(GameObject.Find("GCIcon"));
		}

		// Stored as an int flag, where 1 means the portal tutorial was already shown.
		levelPortalTutorialShown = PlayerPrefs.GetInt("levelPortalTutorialShown", 0) == 1;
		
		UnlockBuckets();
	}

	// Use this for initialization
	private IEnumerator Start() 
	{
		// wait a frame for trophy case to finish arrangeing the medals
		yield return null;
		
		// Records each direct child's current local position as its on-screen position. Show and
		// SlideIn return children to exactly these values.
		onScreenPositions = new VectorTransformPair[t.childCount];
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			onScreenPositions[i] = new VectorTransformPair(child.localPosition, child);
		}
		
		// Always opens on the game levels first.
		SetCurrentBuckets(gameBuckets);
		
		// Restores the game level that LoadLevel last recorded, if any.
		string lastPlayedGameLevel = PlayerPrefs.GetString("LastPlayedGameLevel", string.Empty);
		if (lastPlayedGameLevel != string.Empty)
		{
			FindAndChangeToLevel(lastPlayedGameLevel);
		}
		
		SceneDependentInitialization();
	}
	
	/// <summary>
	/// Unity calls this after each scene load. Because this object persists, it must re-parent and
	/// re-show itself every time.
	/// </summary>
	private void OnLevelWasLoaded(int levelNum)
	{
		SceneDependentInitialization();
	}
	
	/// <summary>
	/// In the main menu the panel is parented under /LevelSelectScreen and shown. In game and
	/// editor scenes it is detached, parked at x=105 and turned 90 degrees about Y, then hidden.
	/// </summary>
	private void SceneDependentInitialization()
	{
		RefreshSelection();
		if (Utilities.IsMainMenu)
		{
			t.parent = GameObject.Find("/LevelSelectScreen").transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			Show();
		}
		else if (Utilities.IsGameLevel || Utilities.IsLevelEditor)
		{
			t.parent = null;
			t.localPosition = new Vector3(105, 0, 0);
			t.localRotation = Quaternion.Euler(Vector3.up * 90.0f);
			
			// waitingOnSearch is cleared first because ShowSavedLevels exits immediately while it
			// is set. With fade false, ShowSavedLevels has no yield before SetCurrentBuckets, so
			// the saved list is current by the time FindAndChangeToLevel runs.
			if (Utilities.IsGameLevel && switchToSavedLevel != string.Empty)
			{
				waitingOnSearch = false;
				StartCoroutine(ShowSavedLevels(false));
				FindAndChangeToLevel(switchToSavedLevel);
				if (SelectedLevelObject == null || switchToSavedLevel != SelectedLevelObject.Name)
				{
					Debug.Log("Error #111: Could not select level " + switchToSavedLevel + ", instead selected " + (SelectedLevelObject == null ? "null" : SelectedLevelObject.Name));
				}
				switchToSavedLevel = string.Empty;
			}
			
			Hide();
		}
		// Resets LevelList fading left over from the previous scene.
		LevelList.instance.Darkness = 0.0f;
		LevelList.instance.Alpha = 1.0f;
		trophyCase.HideMedalSelector();
	}
	
	public void SnuggleSwitchHandler()
	{
		SnuggleSwitchMaterialAndTextures();
		SnuggleSwitchForceReset();
	}
	
	/// <summary>
	/// Only medal slot 3 and the text array change. Entries 3 and 4 of the text differ between the
	/// two variants.
	/// </summary>
	public void SnuggleSwitchMaterialAndTextures()
	{
		if (Options.SnuggleEnabled)
		{
			earnedMedalMaterials[3] = visaMedalSnuggle;
			unearnedMedalMaterials[3] = visaMedalUnearnedSnuggle;
			earnedMedalText = new string[] { "Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Ark Medal Earned!", "Speed Run Earned!", "Tutorial Medal Earned!" };
		}
		else
		{
			earnedMedalMaterials[3] = visaMedalOriginal;
			unearnedMedalMaterials[3] = visaMedalUnearnedOriginal;
			earnedMedalText = new string[] { "Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Visa Card Earned!", "Smuggler's Run Earned!", "Tutorial Medal Earned!" };
		}
	}
	
	/// <summary>
	/// Re-runs the header text and level-name replacements after the variant switch.
	/// </summary>
	public void SnuggleSwitchForceReset()
	{
		UpdateHeaderSection();
		LevelList.instance.SnuggleChangeLevelNames();
	}
	
	/// <summary>
	/// A new delegate over the same method and target compares equal, so this removes the handler
	/// added in Awake.
	/// </summary>
	private void OnDestroy()
	{
		if (PersistentGameController.singleton != null)
		{
			PersistentGameController.singleton.SnuggleEvent -= new PersistentGameController.SnuggleEventHandler(SnuggleSwitchHandler);
		}
	}
	
	// Update is called once per frame
	private void Update() 
	{
		// Holding the mouse runs the medal animation at triple speed. AnimateNewBestScores
		// restores 1.0 when it finishes.
		if (animatingScores)
		{
			if (Input.GetMouseButton(0))
			{
				Time.timeScale = 3;
			}
			else
			{
				Time.timeScale = 1.0f;
			}
		}
		
		// Standard controls via keycodes
		if (LevelList.instance.InputEnabled)
		{
			// Key repeat: a fresh press moves once and zeroes the timer. Holding past 0.4 s moves
			// again and sets the timer to 0.35, so later steps come after every further 0.05 s of
			// hold time.
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				Singleton.SelectPreviousLevel();
				timeKeyHeld = 0.0f;
			}
			
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				Singleton.SelectNextLevel();
				timeKeyHeld = 0.0f;
			}
			
			if (Input.GetKey(KeyCode.DownArrow))
			{
				timeKeyHeld += Time.deltaTime;
				if (timeKeyHeld > 0.4f)
				{
					Singleton.SelectNextLevel();
					timeKeyHeld = 0.35f;
				}
			}
			
			if (Input.GetKey(KeyCode.UpArrow))
			{
				timeKeyHeld += Time.deltaTime;
				if (timeKeyHeld > 0.4f)
				{
					Singleton.SelectPreviousLevel();
					timeKeyHeld = 0.35f;
				}
			}
			
			// Enter edits device levels and plays all others, routed to whichever controller the
			// current scene has.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				if (SelectedLevelObject != null)
				{
					if (Utilities.IsMainMenu)
					{
						if (IsMyBuckets)
						{
							MainMenu.singleton.DoButtonAction("edit");	
						}
						else
						{
							MainMenu.singleton.DoButtonAction("play");
						}
					}
					else if (Utilities.IsGameLevel)
					{
						if (IsMyBuckets)
						{
							GameController.singleton.DoButtonAction("edit");
						}
						else
						{
							GameController.singleton.DoButtonAction("play");
						}
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Moves within the bucket, or to the first level of the next bucket. It stops at a locked or
	/// empty bucket and at the end of the list.
	/// </summary>
	public void SelectNextLevel()
	{
		int newLevelIndex = SelectedLevelIdx + 1;
		if (newLevelIndex < currentBuckets[SelectedBucketIdx].levelObjects.Count)
		{
			Bucket bucket = currentBuckets[SelectedBucketIdx];
			if (bucket.locked) return;
			ChangeLevel(SelectedBucketIdx, newLevelIndex);
		}
		else
		{
			int newBucketIndex = SelectedBucketIdx + 1;
			if (newBucketIndex < currentBuckets.Count)
			{
				Bucket nextBucket = currentBuckets[newBucketIndex];
				if (nextBucket.locked) return;
				if (nextBucket.levelObjects.Count == 0) return;
				newLevelIndex = 0;
				ChangeLevel(newBucketIndex, newLevelIndex);
			}
		}
	}
	
	/// <summary>
	/// Mirror of SelectNextLevel: crosses into the previous bucket at its last level, with the same
	/// locked and empty checks.
	/// </summary>
	public void SelectPreviousLevel()
	{
		int newIndex = SelectedLevelIdx - 1;
		if (newIndex > -1)
		{
			Bucket bucket = currentBuckets[SelectedBucketIdx];
			if (bucket.locked) return;
			ChangeLevel(SelectedBucketIdx, newIndex);
		}
		else
		{
			int newBucketIndex = SelectedBucketIdx - 1;
			if (newBucketIndex > -1)
			{
				Bucket previousBucket = currentBuckets[newBucketIndex];
				if (previousBucket.locked) return;
				if (previousBucket.levelObjects.Count == 0) return;
				newIndex = previousBucket.levelObjects.Count - 1;
				ChangeLevel(newBucketIndex, newIndex);
			}
		}
	}

	/// <summary>
	/// Linear search by exact name. With no match, bucketIdx ends equal to Count; for example, 3
	/// buckets leave it at 3. ChangeLevel then rejects that index, leaving nothing selected.
	/// </summary>
	public void FindAndChangeToLevel(string _levelName)
	{
		int bucketIdx;
		int levelIdx = 0;
		bool found = false;
		
		for (bucketIdx = 0; bucketIdx < currentBuckets.Count; bucketIdx++)
		{
			Bucket bucket = currentBuckets[bucketIdx];
			for (levelIdx = 0; levelIdx < bucket.levelObjects.Count; levelIdx++)
			{
				if (bucket.levelObjects[levelIdx].Name == _levelName)
				{
					found = true;
					break;
				}
			}
			if (found) break;
			levelIdx = 0;
		}
		
		ChangeLevel(bucketIdx, levelIdx);
	}
	
	/// <summary>
	/// Clears the selection first, so a rejected index leaves no level selected and an empty
	/// header. On success it stores the level and both indices for the current list.
	/// </summary>
	public bool ChangeLevel(int bucketIdx, int levelIdx)
	{
		SelectedLevelObject = null;
		PrimaryController.Singleton.selectedLevel = null;
		
		if (bucketIdx < 0 || bucketIdx >= currentBuckets.Count) return false;
		
		Bucket bucket = currentBuckets[bucketIdx];
		if (levelIdx < 0 || levelIdx >= bucket.levelObjects.Count) return false;
		
		LevelObject levelObject = bucket.levelObjects[levelIdx];
		SelectedLevelObject = levelObject;
		SelectedBucketIdx = bucketIdx;
		SelectedLevelIdx = levelIdx;
		if (IsMyBuckets || IsLevelPortal)
		{
			// PrimaryController only tracks levels from the device and portal lists. Game levels
			// leave its selection null.
			PrimaryController.Singleton.selectedLevel = SelectedLevelObject;
		}
		
		// Device levels skip the score lookup, so selectedLevelScore keeps its previous value.
		// ApplyLevelStats hides score displays for them anyway.
		if (!IsMyBuckets)
		{
			QueryScore();
		}
		ApplyLevelStats();
		
		LevelList.instance.ScrollToLevel(bucketIdx, levelIdx, true, false);
		
		return true;
	}
	
	/// <summary>
	/// Reapplies the stored indices of the current list, for example after the list contents or
	/// scene changed.
	/// </summary>
	public void RefreshSelection()
	{
		ChangeLevel(SelectedBucketIdx, SelectedLevelIdx);
	}
	
	public void RefreshSetBuckets()
	{
		SetCurrentBuckets(currentBuckets);
	}
	
	public void RefreshLastMedalAchieved()
	{
		LevelList.instance.RefreshLastMedalAchieved(SelectedBucketIdx, SelectedLevelIdx);	
	}
	
	/// <summary>
	/// Reselects by name because rebuilding the list can move the selected level to another index.
	/// Otherwise it falls back to the first level.
	/// </summary>
	public void RefreshMyLevelsIfNecessary()
	{
		if (IsMyBuckets)
		{
			LevelObject selectedLevel = SelectedLevelObject;
			LevelList.instance.SetBuckets(currentBuckets, false);
			if (selectedLevel != null)
			{
				FindAndChangeToLevel(selectedLevel.Name);
			}
			else if (currentBuckets[0].levelObjects.Count > 0) FindAndChangeToLevel(currentBuckets[0].levelObjects[0].Name);
			StartCoroutine(ShowMyLevels(false));
		}
	}
	
	/// <summary>
	/// Adds offsets rather than setting positions, so each Hide must be paired with a Show, which
	/// restores absolute positions.
	/// </summary>
	public void Hide()
	{
		foreach (VectorTransformPair vtp in offScreenPositions)
		{
			vtp.t.localPosition += vtp.vec;
		}
		
		LevelList.instance.InputEnabled = false;
		LevelList.instance.Draw = false;
		bestRunRegion.Hide();
		nextMedalRegion.Hide();
		if(blackBarMaterial != null)
			blackBarMaterial.color = Color.clear;
	}
	
	/// <summary>
	/// Restores the positions captured in Start, then reselects so every region redraws.
	/// </summary>
	public void Show()
	{
		foreach (VectorTransformPair vtp in onScreenPositions)
		{
			vtp.t.localPosition = vtp.vec;
		}
		LevelList.instance.ShowGUI();
		RefreshSelection();
	}
		
	/// <summary>
	/// Copies the old score and re-queries PlayerPrefs. It matches keys from the new-best
	/// dictionary against renderer names, and each matched medal flies in, punches and settles in
	/// its placeholder. Afterwards it reveals the next medal, runs the bucket progress, plays any
	/// unlock animation and re-enables input.
	/// </summary>
	public IEnumerator AnimateNewBestScores()
	{
		animatingScores = true;
		LevelList.instance.InputEnabled = false;
		Vector3 medalRendererPosition = nextMedalT.position;
		// The same 105 x offset used when the panel is parked in game scenes.
		Vector3 offset = new Vector3(105, 0, 0);
		
		LevelScore oldScores = new LevelScore(selectedLevelScore);
		QueryScore();
		Dictionary<string,float> newBestScores = LevelScore.GetNewScoreDictionary(oldScores, selectedLevelScore);
		
		int numMedalsEarned = 0;
		for (int i = 0; i < trophyCase.earnedMedalRenderers.Length; i++)
		{
			Renderer rend = trophyCase.earnedMedalRenderers[i];
			float newScoreValue;
			if (newBestScores.TryGetValue(rend.name, out newScoreValue))
			{
				rend.enabled = true;
				rend.transform.position = medalRendererPosition;
				
				// go to final position.
				GameObject medal = rend.gameObject;
				iTween.MoveFrom(medal, iTween.Hash("position", new Vector3(-1, 5, 5)+ offset, "time", 0.4f));
				iTween.ScaleFrom(medal, iTween.Hash("x", 32, "z", 32, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuad));
				// The text is chosen by renderer index i, and the sound below by count of medals
				// earned. The second medal earned plays medalAudio[1] whichever medal it is.
				StartCoroutine(nextMedalRegion.DelayedShowMedalEarnedText(earnedMedalText[i], 0.4f, true, 0.4f, 0.4f));
				
				// punch
				iTween.PunchScale(medal, iTween.Hash("x", 20, "z", 20, "delay", 0.45f, "time", 0.5f));
				
				// leave
				iTween.MoveTo(medal, iTween.Hash("position", trophyCase.earnedMedalPlaceholderTransforms[i].position, "time", 0.4f, "delay", 0.7f));
				iTween.ScaleTo(medal, iTween.Hash("x", 15, "z", 15, "time", 0.4f, "delay", 0.7f));
				AudioManager.Singleton.Play(medalAudio[numMedalsEarned]);
				numMedalsEarned++;
				
				// Each medal takes 1.1 s, which is longer than the 0.7 s delay plus 0.4 s move of
				// its tweens.
				yield return new WaitForSeconds(1.1f);
			}
		}

		ApplyLevelStats();
		
		nextMedalRegion.Hide();
		nextMedalT.renderer.enabled = true;
		GameObject nextMedalGO = nextMedalT.gameObject;
		iTween.ScaleFrom(nextMedalGO, iTween.Hash("x", 0, "z", 0, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
		StartCoroutine(nextMedalRegion.DelayedShowNextMedalText(0.75f, SelectedLevelObject.Name));
		iTween.PunchScale(nextMedalGO, iTween.Hash("x", 20, "z", 20, "delay", 0.25f, "time", 1.0f));
		// After the punch the next-medal icon is forced back to scale (20, 1, 20).
		StartCoroutine(ResetScaleAfterTime(nextMedalGO.transform, 1.5f, new Vector3(20.0f, 1.0f, 20.0f)));
		
		// Progress toward the next bucket is only animated for game levels that earned a medal.
		if (numMedalsEarned > 0 && IsGameBuckets)
		{
			yield return StartCoroutine(BucketProgressAnimation());
		}
		else
		{
			bucketsUnlocked = false;
		}		

		animatingScores = false;
		Time.timeScale = 1.0f;
		
		if (bucketsUnlocked)
		{
			yield return LevelList.instance.StartCoroutine(LevelList.instance.AnimateUnlockNewLevels());
		}

		LevelList.instance.InputEnabled = true;

		// GameController.levelObj is the level just played. Finishing the tutorial shows the
		// level-select tutorial once, placed 3 units behind the panel along its forward axis.
		if (GameController.levelObj.Name == "Tutorial")
		{
			bool levelSelectTutorialShown = PlayerPrefs.GetInt("levelSelectTutorialShown", 0) == 1;
			if (!levelSelectTutorialShown)
			{
				Vector3 pos = t.position - t.forward * 3;
				Instantiate(levelSelectTutorialPrefab, pos, t.localRotation);
			}
			else
			{
				GUIController.sharedInstance.LevelSelectInputEnabled = true;
			}
		}
		else
		{
			GUIController.sharedInstance.LevelSelectInputEnabled = true;	
			CheckIfShowRatingDialog();
		}
		playButtonGlowAnimation.Play();
	}
	
	/// <summary>
	/// Parameter t hides the field of the same name.
	/// </summary>
	public IEnumerator ResetScaleAfterTime(Transform t, float duration, Vector3 scale)
	{
		yield return new WaitForSeconds(duration);
		t.localScale = scale;
	}
	
	/// <summary>
	/// Alpha rises by 3 per real second, so the bars reach opaque in about a third of a second
	/// before snapping to solid black.
	/// </summary>
	public IEnumerator BlackBars()
	{
		if (blackBarMaterial == null) yield break;
		
		float lastTime = Time.realtimeSinceStartup;
		// this animation can't rely on Time.deltaTime because it is only called while the game is paused, so it's Time.deltaTime is zero.
		Color blackBarColor = new Color(0,0,0,0);

		while (true)
		{
			if (blackBarColor.a > 0.99f) break;
			
			blackBarColor.a += (Time.realtimeSinceStartup - lastTime) * 3;
			blackBarMaterial.color = blackBarColor;
			
			lastTime = Time.realtimeSinceStartup;
			yield return null;
		}
		
		blackBarColor = Color.black;
		blackBarMaterial.color = blackBarColor;
	}
		
	/// <summary>
	/// Example: last unlocked at 100 points, next at 250, player at 280. That gives 180/150, which
	/// clamps to a full bar with 30 points of overflow. After unlocking, with the next threshold at
	/// 500, the bar restarts and animates to 30/250 = 0.12. With 200 points it fills to 100/150 and
	/// stays.
	/// </summary>
	private IEnumerator BucketProgressAnimation()
	{
		float currentPercentage = bucketProgressBar.Percentage;
		Bucket lastUnlockedBucket = GetLastUnlockedBucket();
		Bucket nextLockedBucket = GetNextLockedBucket();
		// Without both an unlocked and a locked bucket there is no range to show.
		if (lastUnlockedBucket == null || nextLockedBucket == null)
		{
			bucketProgressBar.SetVisible(false);
			yield break;
		}
		int currentPlayerPoints = PlayerPrefs.GetInt("playerPoints", 0);
		int relativePoints = currentPlayerPoints - lastUnlockedBucket.pointsToUnlock;
		int relativePointsToUnlock = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;
		float targetPercentage = (float)relativePoints / relativePointsToUnlock;
		int scoresAfterFull = 0;
		if (targetPercentage > 1.0f)
		{
			targetPercentage = 1.0f;
			scoresAfterFull = currentPlayerPoints - nextLockedBucket.pointsToUnlock;
		}
		yield return StartCoroutine(AnimateBucketProgressBar(currentPercentage, targetPercentage, relativePointsToUnlock));
		
		// unlock buckets
		bucketsUnlocked = UnlockBuckets();
		if (bucketsUnlocked)
		{
			bucketProgressBar.StartCoroutine(bucketProgressBar.BucketUnlockedFX());
		}
		
		lastUnlockedBucket = GetLastUnlockedBucket();
		nextLockedBucket = GetNextLockedBucket();
		
		if (lastUnlockedBucket != null && nextLockedBucket != null)
		{
			relativePoints = currentPlayerPoints - lastUnlockedBucket.pointsToUnlock;
			relativePointsToUnlock = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;

			if (scoresAfterFull != 0)
			{
				targetPercentage = (float)scoresAfterFull / relativePointsToUnlock;
				// Not yielded: the refill runs on its own while this coroutine finishes.
				StartCoroutine(AnimateBucketProgressBar(0, targetPercentage, relativePointsToUnlock));
			}
			else
			{
				bucketProgressBar.SetRatio(relativePoints, relativePointsToUnlock);
				float percentage = (float)relativePoints / relativePointsToUnlock;
				bucketProgressBar.SetPercentage(percentage);
			}
		}
		else
		{
			bucketProgressBar.SetVisible(false);
		}
	}
	
	/// <summary>
	/// SmoothDamp with 0.6 s smoothing eases toward the target. The ratio text updates only when
	/// the integer point count changes. The loop stops within 0.01 of the target, and a target
	/// below the start stops it on the first frame.
	/// </summary>
	private IEnumerator AnimateBucketProgressBar(float currentPercentage, float targetPercentage, int pointGoal)
	{
		float tempPercentage = currentPercentage;
		float smoothTime = 0.6f;
		float percentageVelocity = 0.0f;
		int tempPlayerPoints = Mathf.FloorToInt(tempPercentage * pointGoal);
		
		while (true)
		{
			tempPercentage = Mathf.SmoothDamp(tempPercentage, targetPercentage, ref percentageVelocity, smoothTime);
			
			int newTempPlayerPoints = Mathf.FloorToInt(tempPercentage * pointGoal);
			if (newTempPlayerPoints != tempPlayerPoints)
			{
				bucketProgressBar.SetRatio(newTempPlayerPoints, pointGoal);
				tempPlayerPoints = newTempPlayerPoints;
			}
			
			bucketProgressBar.SetPercentage(tempPercentage);
			
			if (targetPercentage - tempPercentage < 0.01f)
			{
				newTempPlayerPoints = Mathf.FloorToInt(targetPercentage * pointGoal);
				bucketProgressBar.SetRatio(newTempPlayerPoints, pointGoal);				
				break;
			}
			yield return null;
		}
	}
	
	
	/// <summary>
	/// Finds an on-screen child by name and tweens it back over 1 s, ignoring the time scale.
	/// </summary>
	public void SlideIn(string transformName, float time)
	{
		VectorTransformPair foundVTP = null;
		foreach (VectorTransformPair vtp in onScreenPositions)
		{
			if (vtp.t.name == transformName)
			{
				foundVTP = vtp;
				break;
			}
		}
		
		if (foundVTP == null)
		{
			Debug.Log("Couldn't find " + transformName + " to slide in");
			return;
		}
		
		iTween.MoveTo(foundVTP.t.gameObject, iTween.Hash("position", foundVTP.vec, "time", 1.0f, "ignoretimescale", true,
			"islocal", true, "easetype", iTween.EaseType.easeInOutCubic));
	}
	
	/// <summary>
	/// Needs a child named LevelListBackground. It starts 6 units right of its current local x and
	/// moves along scrollerMoveCurve over 1 s of scaled time, then fades in the list.
	/// </summary>
	public IEnumerator MoveScroller()
	{
		VectorTransformPair pair = null;
		foreach (VectorTransformPair vtp in onScreenPositions)
		{
			if( vtp.t.name == "LevelListBackground")
			{
				pair = vtp;
				break;
			}
		}
		Transform scrollerBgT = pair.t;
		Vector3 startPos = scrollerBgT.localPosition;
		startPos.x += 6;
		Vector3 scrollerBgStartingPos = startPos;
		Vector3 scrollerBgEndPos = pair.vec; 
		
		float startTime = Time.time;
		float duration = 1.0f;
		while (Time.time - startTime < duration)
		{
			float percentage = (Time.time - startTime)/duration;
			float point = scrollerMoveCurve.Evaluate(percentage);
			scrollerBgT.localPosition = Vector3.Lerp(scrollerBgStartingPos, scrollerBgEndPos, point);
			yield return null;
		}
		
		scrollerBgT.localPosition = scrollerBgEndPos;

		StartCoroutine( LevelList.instance.FadeIn() );
		yield return null;
	}
		
	/// <summary>
	/// Game levels in the original variant show "Fuzzy"/"fuzzies" replaced by "Baby"/"babies".
	/// Designer credit shows the contest winner for game levels (hidden when empty), "You!" for
	/// device levels, and the uploader otherwise. Leaderboard controls are enabled only for game
	/// levels on iOS that have a leaderboard name.
	/// </summary>
	public void UpdateHeaderSection()
	{
		string localizedName = string.Empty;
		string localizedDescription = string.Empty;
		
		if (SelectedLevelObject != null)
		{
			playLevelButton.active = true;
			
			if (!IsGameBuckets || Options.SnuggleEnabled)
			{
				localizedName = SelectedLevelObject.Name;
				localizedDescription = SelectedLevelObject.ShortDescription;
			}
			else
			{
				localizedName = SelectedLevelObject.Name.Replace("Fuzzy", "Baby");
				localizedDescription = SelectedLevelObject.ShortDescription.Replace("fuzzies", "babies");
			}
			
			if (IsGameBuckets)
			{
				designerParent.SetActiveRecursively(SelectedLevelObject.ContestWinner != string.Empty);
				designerHeaderText.text = "Guest Designer!";
				designerText.text = SelectedLevelObject.ContestWinner;
			}
			else
			{
				designerParent.SetActiveRecursively(true);
				designerHeaderText.text = "Designer";
				designerText.text = IsMyBuckets ? "You!" : SelectedLevelObject.Username;
			}
			
			if (IsGameBuckets && Utilities.IsiOS)
			{
				if (SelectedLevelObject.LeaderboardName == string.Empty)
				{
					leaderboardLevelStarParent.SetActiveRecursively(false);
					if (leaderboardButton)
					{
						leaderboardButton.material = lbDeactivatedMat;
						leaderboardButton.GetComponent<Button>().buttonEnabled = false;
					}
				}
				else
				{
					leaderboardLevelStarParent.SetActiveRecursively(true);	
					if (leaderboardButton)
					{
						leaderboardButton.material = lbActiveMat;
						leaderboardButton.GetComponent<Button>().buttonEnabled = true;
					}
				}
			}
			else
			{
				leaderboardLevelStarParent.SetActiveRecursively(false);
				if (leaderboardButton)
				{
					leaderboardButton.material = lbDeactivatedMat;
					leaderboardButton.GetComponent<Button>().buttonEnabled = false;
				}
			}
			
			// The delete button appears only for device levels whose status is Unsubmitted.
			LevelObject.StatusType status = SelectedLevelObject.Status;
			bool hasLocalChanges = (status == LevelObject.StatusType.Unsubmitted);
			deleteLevelButton.active = IsMyBuckets && hasLocalChanges;
			deleteLevelText.gameObject.active = (IsMyBuckets && hasLocalChanges);
		}
		else
		{
			playLevelButton.active = false;
			playlevelButtonColliderGO.active = false;
			playButtonGlowRenderer.enabled = false;
			designerParent.SetActiveRecursively(false);
			deleteLevelButton.active = false;
			deleteLevelText.gameObject.active = false;
			leaderboardLevelStarParent.SetActiveRecursively(false);
			if (leaderboardButton)
			{
				leaderboardButton.material = lbDeactivatedMat;
				leaderboardButton.GetComponent<Button>().buttonEnabled = false;
			}
		}
		
		levelNameText.text = localizedName;
		levelDescriptionText.text = localizedDescription;
	}
	
	/// <summary>
	/// Needs a selected level. The level named "Only In Full Version!" is a placeholder with play
	/// disabled. Tutorial shows only its own medal once tutorialCompleted is 1. A bestTime of
	/// Int32.MaxValue is treated as never played.
	/// </summary>
	public void ApplyLevelStats()
	{
		if( SelectedLevelObject.Name == "Only In Full Version!")
		{
			playButtonGlowRenderer.enabled = false;
			playButtonGlowAnimation.Stop();
			
			playlevelButtonColliderGO.active = false;
			playLevelButton.active = false;
		}
		else
		{
			playButtonGlowRenderer.enabled = true;
			playButtonGlowAnimation.Play();
			
			playlevelButtonColliderGO.active = true;
			playLevelButton.active = true;
		}
		
		// trophy case
		if (SelectedLevelObject.Name == "Tutorial")
		{
			trophyCase.Hide();
			trophyCase.tutorialShadowRenderer.enabled = true;
			if( PlayerPrefs.GetInt( "tutorialCompleted", 0) == 1)
				trophyCase.tutorialMedalRenderer.enabled = true;
			else
				trophyCase.tutorialMedalRenderer.enabled = false;
		}
		else if (IsMyBuckets || SelectedLevelObject.Name == "Only In Full Version!")
		{
			trophyCase.Hide();
		}
		else
		{
			trophyCase.ShowMedals(selectedLevelScore);
		}
		
		if (IsMyBuckets)
		{
			nextMedalRegion.ShowCustomLevelType(SelectedLevelObject.LevelType);
		}
		else
		{		
			nextMedalRegion.HandleNextMedal(SelectedLevelObject.Name);
		}
		
		// star data
		if (IsMyBuckets || SelectedLevelObject.Name == "Tutorial")
		{
			bestRunRegion.Hide();
		}
		// ads level handling
		else if( SelectedLevelObject.Name == "Only In Full Version!")
		{
			bestRunRegion.ShowOnlyInFullVersion();	
		}
		else if (selectedLevelScore.bestTime == Int32.MaxValue)
		{
			bestRunRegion.ShowLevelNotYetPlayed();
		}
		else
		{
			bestRunRegion.ShowBestRunData(selectedLevelScore.bestTime, selectedLevelScore.bestAliveCargo);
		}
		// Portal list levels also show their rating.
		if (IsSearchBuckets)
		{
			bestRunRegion.ShowLevelRating(SelectedLevelObject);
		}
	}

	/// <summary>
	/// Scores are stored as strings under "_level" plus the level name, read back as empty when
	/// absent. The next medal is recalculated from the result.
	/// </summary>
	private void QueryScore()
	{
		// Get a local copy of the best score for this level, if we got one
		string scoreString = PlayerPrefs.GetString("_level" + SelectedLevelObject.Name, string.Empty);
		selectedLevelScore = new LevelScore(scoreString);

		SelectedLevelObject.CalculateNextMedal(selectedLevelScore);
	}

	/// <summary>
	/// Returns false when there is nothing to show: no selection, tutorial, placeholder, or a
	/// device level.
	/// </summary>
	public bool ShowMedalData(int medalIdx)
	{
		// if in my levels, dont show anything
		if (SelectedLevelObject == null) return false;
		if (SelectedLevelObject.Name == "Tutorial" || SelectedLevelObject.Name == "Only In Full Version!") return false;
		if (IsMyBuckets) return false;
		
		nextMedalRegion.ShowMedalData(medalIdx, selectedLevelScore, SelectedLevelObject);
		return true;
	}
		
	/// <summary>
	/// Only switches back when another medal's data is displayed.
	/// </summary>
	public void ShowNextMedalData()
	{
		if (nextMedalRegion.shownMedal != LevelSelect_NextMedalRegion.ShownMedal.NextMedal)
		{
			nextMedalRegion.HandleNextMedal(SelectedLevelObject.Name);
		}
	}
	
	/**
		Rate Level Methods
	**/
	public void RateLevel( int rating)
	{
		if (!IsLevelPortal) return;
		if (SelectedLevelObject == null) return;
		if (SelectedLevelObject.PlayerRating == rating)
		{
			AudioManager.Singleton.Play(clickSound);
			return;
		}
		PlayerPrefs.SetInt( "hasSeenRatingArea", 1);
		GameObject.Find("firstTimeRatingText").renderer.enabled = false;
		AudioManager.Singleton.Play(clickSound);
		PrimaryController.Singleton.RateLevel( SelectedLevelObject, rating);
	}
	
	/**
		Create / Delete / Edit Level Methods
	**/
	public void CreateNewLevel()
	{
		// The level style dialog picks the source for CreateNewLevelFromSource.
		if (!IsMyBuckets) return;
		GUIDialogs.Singleton.ShowLevelStyleDialog = true;
	}
	
	public void CreateNewLevelFromSource(string sourceLevelName)
	{
		if (!IsMyBuckets)
		{
			Debug.Log("Error #666: Could not create new level from source because we're not in My Buckets. This shouldn't be possible, must fix!");
			return;
		}
		
		// myBuckets[0].levelObjects is the same list object as PrimaryController's user level
		// list, so the new level shows up there and its last index selects it.
		int levelCountBeforeCreatingLevel = myBuckets[0].levelObjects.Count;
		PrimaryController.Singleton.CreateNewLevel(sourceLevelName);
		ChangeLevel(0, myBuckets[0].levelObjects.Count - 1);
		SetCurrentBuckets(myBuckets);
		
		int levelCountAfterCreatingLevel = myBuckets[0].levelObjects.Count;
		if (levelCountAfterCreatingLevel != levelCountBeforeCreatingLevel + 1)
		{
			Debug.Log("Error #123: After creating a new level from source, our new my level count isn't 1 higher than before. New count: " + levelCountAfterCreatingLevel + " old count: " + levelCountBeforeCreatingLevel);	
		}
	}
	
	/// <summary>
	/// Unsubmitted levels are deleted, and levels with local changes lose those changes. Both go
	/// through a confirmation dialog that calls DoDeleteLevel.
	/// </summary>
	public void DeleteLevel()
	{
		if (!IsMyBuckets || SelectedLevelObject == null) return;
		if (SelectedLevelObject.Status == LevelObject.StatusType.Unsubmitted)	
		{
			GUIDialogs.Singleton.EnableModalDialog("Delete?", "Are you sure you want to delete this level?", true, DoDeleteLevel, null);
		}
		else if (SelectedLevelObject.Status == LevelObject.StatusType.SubmittedWithLocalChanges)
		{
			GUIDialogs.Singleton.EnableModalDialog("Discard Changes?", "Are you sure you want to discard changes made since submitting?", true, DoDeleteLevel, null);	
		}
		else if (SelectedLevelObject.Status == LevelObject.StatusType.Submitted)
		{
			Debug.LogError("Delete Level shouldn't be called if level's status is submitted");
		}
	}
	
	/// <summary>
	/// The new index is chosen before deleting. With 5 levels, deleting index 2 keeps index 2 (the
	/// former index 3), and deleting index 4 moves to 3. If the list empties, the selection is
	/// cleared.
	/// </summary>
	private void DoDeleteLevel()
	{
		int newSelectedLevelIdx = (SelectedLevelIdx < myBuckets[0].levelObjects.Count - 1) ? SelectedLevelIdx : SelectedLevelIdx - 1;
		bool levelChangeSucceeded = false;
		
		if (PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.SubmittedWithLocalChanges)
		{
			Debug.LogError("Whoa, that button should be unhittable since it should be hidden!");
		}
		else if (PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.Submitted)
		{
			Debug.LogError("Whoa, that button should be unhittable since it should be hidden!");
		}
		else
		{
			PrimaryController.Singleton.DeleteLocalLevel(SelectedLevelObject);
			levelChangeSucceeded = true;
		}
		
		if (levelChangeSucceeded)
		{
			if (myBuckets[0].levelObjects.Count > 0)
			{
				ChangeLevel(0, newSelectedLevelIdx);
			}
			else
			{
				deleteLevelButton.active = false;
				deleteLevelText.gameObject.active = false;
				SelectedLevelObject = null;
			}
		}
		
		// Rebuilds the device list view so the deletion shows.
		StartCoroutine(ShowMyLevels(false));
	}
	
	/**
		Level Loading
	**/
	private void LoadGameBuckets()
	{
		string fileToOpen = (Utilities.platform == Platform.WebPlayer ? "BucketsDemo" : "Buckets");
		TextAsset bucketText = (Resources.Load(fileToOpen, typeof(TextAsset)) as TextAsset);
		MemoryStream memoryStream = new MemoryStream(bucketText.bytes);

		XmlTextReader reader = new XmlTextReader(memoryStream);
		
		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("buckets"))
			{
				gameBuckets = new List<Bucket>(10);
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "buckets") break;
					else if (reader.NodeType == XmlNodeType.Element && reader.Name == "bucket")
					{
						Bucket bucket = new Bucket();							
													
						if (reader.MoveToAttribute("name")) bucket.name = reader.Value;
						if (reader.MoveToAttribute("unlock")) bucket.pointsToUnlock = int.Parse(reader.Value);
						if (reader.MoveToAttribute("draw")) bucket.drawInLevelList = (int.Parse(reader.Value) == 1);
						
						List<LevelObject> objects = new List<LevelObject>(5);
						while (reader.Read())
						{
							if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "bucket") break;
							else if (reader.NodeType == XmlNodeType.Element && reader.Name == "level" && reader.MoveToAttribute("name"))
							{
								objects.Add(LevelLoader.LoadLevelFromResources(reader.Value));
							}
						}
						
						bucket.levelObjects = objects;
						gameBuckets.Add(bucket);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Example: with 120 points and thresholds 0, 100 and 250, the first two buckets unlock and the
	/// third stays locked. Returns true only if this call unlocked something.
	/// </summary>
	public bool UnlockBuckets()
	{
		bool didUnlockSomething = false;
		int playerPoints = PlayerPrefs.GetInt("playerPoints", 0);
		foreach (Bucket bucket in gameBuckets)
		{
			if (bucket.locked && bucket.pointsToUnlock <= playerPoints)
			{
				bucket.locked = false;
				didUnlockSomething = true;
			}
		}
		return didUnlockSomething;
	}
	
	/// <summary>
	/// First locked bucket in file order, or null once all are unlocked.
	/// </summary>
	public Bucket GetNextLockedBucket()
	{
		foreach (Bucket bucket in gameBuckets)
		{
			if (bucket.locked)
			{
				return bucket;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Stops at the first locked bucket and returns the one before it. Returns null if the first
	/// bucket is locked, and ignores any unlocked bucket after a locked one.
	/// </summary>
	public Bucket GetLastUnlockedBucket()
	{
		Bucket returnBucket = null;
		foreach (Bucket bucket in gameBuckets)
		{
			if (bucket.locked) break;
			returnBucket = bucket;
		}
		return returnBucket;
	}
	
	/// <summary>
	/// Same walk as GetLastUnlockedBucket, returning -1 when the first bucket is locked.
	/// </summary>
	public int GetLastUnlockedBucketIndex()
	{
		int index = -1;
		foreach (Bucket bucket in gameBuckets)
		{
			if (bucket.locked) break;
			index++;
		}
		return index;
	}
	
	/**
		Show Level Methods
	**/
	public void ForceReloadBuckets()
	{
		LoadGameBuckets();
		UnlockBuckets();
		currentBuckets = gameBuckets;
		LevelList.instance.SetBuckets(currentBuckets, false);
		LevelList.instance.ScrollToLevel(SelectedBucketIdx, SelectedLevelIdx, true, false);
		if (SelectedLevelObject != null) FindAndChangeToLevel(SelectedLevelObject.Name);
	}
	
	/// <summary>
	/// Detaches from the menu parent first so the persistent object is not unloaded along with its
	/// scene parent. Search levels and device levels without data are fetched asynchronously, and
	/// LevelLoadSuccess opens the scene stored here. Other levels load directly, and Left Shift
	/// plus Left Control opens the editor instead.
	/// </summary>
	public void LoadLevel(string sceneName)
	{
		t.parent = null;
		
		if (IsSearchBuckets)
		{
			PrimaryController.Singleton.LoadLevelData(SelectedLevelObject);
			GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
			sceneToLoadUponLevelLoadSuccess = "GameLevel";
		}
		else if (IsMyBuckets && SelectedLevelObject.Data == string.Empty)
		{
			PrimaryController.Singleton.LoadLevelData(SelectedLevelObject);
			GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
			sceneToLoadUponLevelLoadSuccess = "LevelEditorScene";
		}
		else
		{
			if (IsGameBuckets)
			{
				PlayerPrefs.SetString("LastPlayedGameLevel", SelectedLevelObject.Name);
			}
			GameController.levelObj = SelectedLevelObject;
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl))
			{
				Application.LoadLevel("LevelEditorScene");
			}
			else
			{
				Application.LoadLevel(sceneName);
			}
		}
	}
	
	/// <summary>
	/// Undoes what a pending load put in place: input, menu car objects, paused time, the progress
	/// dialog. Then it shows the error.
	/// </summary>
	public void LevelLoadError(string error)
	{
		GUIController.sharedInstance.GenericInputEnabled = true;
		if (Utilities.IsMainMenu && MenuCarLauncher.singleton != null)
		{
			MenuCarLauncher.singleton.RemoveObjects();
		}
		TimeScaler.Resume();
		FadePlane.Singleton.AlphaLerpTime = 0.2f;
		GUIDialogs.Singleton.ShowProgressDialog = false;
		GUIDialogs.Singleton.EnableModalDialog("Error", error);
	}
	
	/// <summary>
	/// Loading a game level sets switchToSavedLevel, so the game scene shows it in the saved list.
	/// </summary>
	public void LevelLoadSuccess(LevelObject levelObj)
	{		
		GUIDialogs.Singleton.ShowProgressDialog = false;
		if (sceneToLoadUponLevelLoadSuccess == "GameLevel")
		{
			switchToSavedLevel = levelObj.Name;
		}
		GameController.levelObj = levelObj;
		Application.LoadLevel(sceneToLoadUponLevelLoadSuccess);
	}
	
	/// <summary>
	/// Case-insensitive comparison across every game bucket. Returns false before the buckets are
	/// loaded.
	/// </summary>
	public bool GameLevelsContainName(string levelName)
	{
		if (gameBuckets == null) return false;
		foreach (Bucket bucket in gameBuckets)
		{
			foreach (LevelObject level in bucket.levelObjects)
			{
				if (level.Name.Equals(levelName, StringComparison.InvariantCultureIgnoreCase))
				{
					 return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// The order matters: the list is set before reselecting, so ChangeLevel uses that list's
	/// stored indices. Device and saved lists are single-bucket lists read at index 0.
	/// </summary>
	private void SetCurrentBuckets(List<Bucket> buckets)
	{
		currentBuckets = buckets;
		LevelList.instance.SetBuckets(currentBuckets, IsLevelPortal);
		ChangeLevel(SelectedBucketIdx, SelectedLevelIdx);
		
		
		if (SelectedLevelObject == null)
		{
			trophyCase.Hide();
			bestRunRegion.Hide();
			nextMedalRegion.Hide();
		}
		else if (IsMyBuckets)
		{
			trophyCase.Hide();
			bestRunRegion.Hide();
		}
		
		gameLevelsTab.BringToBack();
		myLevelsTab.BringToBack();
		communityLevelsTab.BringToBack();
		
		if (IsGameBuckets)
		{
			gameLevelsTab.BringToFront();
		}
		else if (IsMyBuckets)
		{
			myLevelsTab.BringToFront();
		}
		else if (IsLevelPortal)
		{
			communityLevelsTab.BringToFront();
		}
		
		bucketProgressBar.SetVisible(IsGameBuckets && GetLastUnlockedBucket() != null && GetNextLockedBucket() != null);
		createNewLevelButton.active = IsMyBuckets;
		createNewLevelText.gameObject.active = IsMyBuckets;
		portalButtonsParent.SetActiveRecursively(IsLevelPortal);
		Button playButton = playlevelButtonColliderGO.GetComponent<Button>();
		playButton.action = IsMyBuckets ? "edit" : "play";
		playButton.materials = IsMyBuckets ? editButtonMaterials : playButtonMaterials;
		playLevelButton.renderer.sharedMaterial = IsMyBuckets ? editButtonMaterials[0] : playButtonMaterials[0];
		
		emptyMyLevelsParent.SetActiveRecursively(IsMyBuckets && currentBuckets[0].levelObjects.Count == 0);
		emptySavedLevelsParent.SetActiveRecursively(IsSavedBuckets && currentBuckets[0].levelObjects.Count == 0);
		searchTabBackground.active = false;
		noResultsFoundTextRenderer.enabled = false;
	}
		
	/// <summary>
	/// Blocks list and GUI input while fading linearly over 0.15 s. The alpha snaps to exactly 0 or
	/// 1 at the end.
	/// </summary>
	private IEnumerator FadeLevelList(int direction) // 1 turns level list on, -1 turns off
	{
		LevelList.instance.InputEnabled = false;
		GUIController.sharedInstance.LevelSelectInputEnabled = false;
		
		float startTime = Time.time;
		float duration = 0.15f;
		LevelList.instance.Alpha = (direction == 1) ? 0 : 1;
		while (Time.time - startTime < duration)
		{
			LevelList.instance.Alpha += Time.deltaTime * direction * (1.0f / duration);
			yield return null;
		}
		LevelList.instance.Alpha = (direction == 1) ? 1 : 0;
		
		LevelList.instance.InputEnabled = true;
		GUIController.sharedInstance.LevelSelectInputEnabled = true;
	}
	
	public IEnumerator ShowGameLevels()
	{
		yield return StartCoroutine(FadeLevelList(-1));
		SetCurrentBuckets(gameBuckets);
		yield return StartCoroutine(FadeLevelList(1));
	}
	
	/// <summary>
	/// Populates before switching, so myBuckets exists when SetCurrentBuckets reads it.
	/// </summary>
	public IEnumerator ShowMyLevels(bool fade)
	{
		PopulateMyLevels();
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(-1));
		}
		SetCurrentBuckets(myBuckets);
			
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(1));	
		}
	}
	
	/// <summary>
	/// Built once. It shares the list object with PrimaryController, so later additions and
	/// deletions there appear without rebuilding.
	/// </summary>
	public void PopulateMyLevels()
	{
		if (myBuckets == null)
		{
			myBuckets = new List<Bucket>(1);
			Bucket myLevelsBucket = new Bucket();
			myLevelsBucket.drawInLevelList = true;
			myLevelsBucket.locked = false;
			myLevelsBucket.name = "My Levels";
			myLevelsBucket.levelObjects = PrimaryController.Singleton.completeUserLevelList;
			myBuckets.Add(myLevelsBucket);
		}
	}
	
	/// <summary>
	/// The first visit opens saved levels. Returning to the newest or top-rated tab requests a
	/// fresh list, while search results are shown as they were left. The portal tutorial is shown
	/// while its flag is false.
	/// </summary>
	public IEnumerator ShowLevelPortal()
	{
		yield return StartCoroutine(FadeLevelList(-1));
		if (PortalBuckets == null)
		{
			StartCoroutine(ShowSavedLevels(false));
		}
		else
		{
			currentBuckets = portalBuckets;
			
			if (IsNewestLevels)
			{
				InitializeSearchBuckets(newestLevelsName);				
				PrimaryController.Singleton.LoadNewestList();
				GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
				waitingOnSearch = true;
			}
			else if (IsTopRatedLevels)
			{
				InitializeSearchBuckets(topRatedLevelsName);				
				PrimaryController.Singleton.LoadTopRatedList();
				GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
				waitingOnSearch = true;
			}
			
			SetCurrentBuckets(portalBuckets);
		}
		yield return StartCoroutine(FadeLevelList(1));
		
		if (!levelPortalTutorialShown)
		{
			Vector3 pos = t.position - t.forward * 3;
			Instantiate(levelPortalTutorialPrefab, pos, t.localRotation);
			
			LevelSelectNewIcon icon = FindObjectOfType(typeof(LevelSelectNewIcon)) as LevelSelectNewIcon;
			if (icon != null)
			{
				Destroy(icon.gameObject);	
			}
		}
	}
	
	/// <summary>
	/// Ignored while a request is pending. It sets the list on LevelList directly, not through
	/// SetCurrentBuckets, so the selection only changes when SearchComplete runs.
	/// </summary>
	public IEnumerator ShowNewestLevels(bool fade)
	{
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(-1));
		}
			
		portalTabSelectionIndicator.Target = newestLevelsButtonT;
		searchTabBackground.active = false;
		emptySavedLevelsParent.SetActiveRecursively(false);
		noResultsFoundTextRenderer.enabled = false;
		
		InitializeSearchBuckets(newestLevelsName);
		PortalBuckets = searchBuckets;
		currentBuckets = portalBuckets;
		LevelList.instance.SetBuckets(currentBuckets, true);
		PrimaryController.Singleton.LoadNewestList();
		GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
		waitingOnSearch = true;
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(1));
		}
	}
	
	public IEnumerator ShowTopRatedLevels(bool fade)
	{	
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(-1));
		}
		
		portalTabSelectionIndicator.Target = topRatedLevelsButtonT;
		searchTabBackground.active = false;
		emptySavedLevelsParent.SetActiveRecursively(false);
		noResultsFoundTextRenderer.enabled = false;
		
		InitializeSearchBuckets(topRatedLevelsName);
		PortalBuckets = searchBuckets;
		currentBuckets = portalBuckets;
		LevelList.instance.SetBuckets(currentBuckets, true);
		PrimaryController.Singleton.LoadTopRatedList();
		GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
		waitingOnSearch = true;
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(1));
		}
	}
	
	/// <summary>
	/// Ignored while a request is pending. The empty-list placeholder is set here from the previous
	/// list and then recomputed by SetCurrentBuckets.
	/// </summary>
	public IEnumerator ShowSavedLevels(bool fade)
	{
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(-1));
		}
		
		PopulateSavedLevels();
		portalTabSelectionIndicator.Target = savedLevelsButtonT;
		noResultsFoundTextRenderer.enabled = false;
		emptySavedLevelsParent.SetActiveRecursively(IsSavedBuckets && currentBuckets[0].levelObjects.Count == 0);
		PortalBuckets = savedBuckets;
		SetCurrentBuckets(portalBuckets);
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(1));
		}
	}
	
	/// <summary>
	/// Built once around PrimaryController's previously played list, which is shared by reference.
	/// </summary>
	public void PopulateSavedLevels()
	{
		if (savedBuckets == null)
		{
			savedBuckets = new List<Bucket>(1);
			Bucket savedLevelsBucket = new Bucket();
			savedLevelsBucket.drawInLevelList = true;
			savedLevelsBucket.locked = false;
			savedLevelsBucket.name = savedLevelsName;
			savedLevelsBucket.levelObjects = PrimaryController.Singleton.prevPlayedLevelList;
			savedBuckets.Add(savedLevelsBucket);
		}
	}
	
	/// <summary>
	/// Ignored while a request is pending. It opens the search dialog with an empty result list;
	/// DoSearch starts the actual query.
	/// </summary>
	public IEnumerator ShowSearchLevels(bool fade)
	{
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(-1));
		}
		
		portalTabSelectionIndicator.Target = searchLevelsButtonT;
		searchTabBackground.active = true;
		emptySavedLevelsParent.SetActiveRecursively(false);
		noResultsFoundTextRenderer.enabled = false;
		
		InitializeSearchBuckets(searchLevelsName);
		PortalBuckets = searchBuckets;
		currentBuckets = portalBuckets;
		LevelList.instance.SetBuckets(currentBuckets, true);
		GUIDialogs.Singleton.ShowSearchDialog = true;
		
		if (fade)
		{
			yield return StartCoroutine(FadeLevelList(1));
		}
	}
	
	public void DoSearch(string searchString)
	{
		PrimaryController.Singleton.SearchForList(searchString);
		GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
		waitingOnSearch = true;
	}
	
	/// <summary>
	/// Tries the stored selection for this tab first, then the first result. For example, a stored
	/// index of 7 with 5 results falls back to index 0, and no results show the "no results" text.
	/// </summary>
	public void SearchComplete()
	{
		searchBuckets[0].levelObjects = PrimaryController.Singleton.currLevelList;
		LevelList.instance.SetBuckets(searchBuckets, true);
		bool tryChangeLevel = ChangeLevel(SelectedBucketIdx, SelectedLevelIdx);
		if (!tryChangeLevel)
		{
			tryChangeLevel = ChangeLevel(0, 0);
			if (!tryChangeLevel)
			{
				trophyCase.Hide();
				nextMedalRegion.Hide();
				bestRunRegion.Hide();
				noResultsFoundTextRenderer.enabled = true;
			}
		}
		GUIDialogs.Singleton.ShowProgressDialog = false;
		waitingOnSearch = false;		
	}
	
	/// <summary>
	/// Shows the no-results text and an error dialog, then clears the pending flag so tabs work
	/// again.
	/// </summary>
	public void SearchFailed()
	{
		noResultsFoundTextRenderer.enabled = true;
		GUIDialogs.Singleton.ShowProgressDialog = false;
		GUIDialogs.Singleton.EnableModalDialog("Error", "Unable to connect to the Level Portal. This feature requires a network connection.");	
		waitingOnSearch = false;
	}
	
	/// <summary>
	/// Returns to the last non-search portal tab. Does nothing if none was ever opened.
	/// </summary>
	public void SearchDialogCanceled()
	{
		if (lastPortalBuckets == newestLevelsName)
		{
			StartCoroutine(ShowNewestLevels(true));
		}
		else if (lastPortalBuckets == topRatedLevelsName)
		{
			StartCoroutine(ShowTopRatedLevels(true));
		}
		else if (lastPortalBuckets == savedLevelsName)
		{
			StartCoroutine(ShowSavedLevels(true));
		}
	}
	
	/// <summary>
	/// One bucket is reused for every search tab. Its name selects which Is* tab is active, and its
	/// levels are reset to a new empty list until results arrive.
	/// </summary>
	private void InitializeSearchBuckets(string bucketName)
	{
		if (searchBuckets == null)
		{
			searchBuckets = new List<Bucket>(1);
			Bucket searchLevelsBucket = new Bucket();
			searchLevelsBucket.drawInLevelList = true;
			searchLevelsBucket.locked = false;
			searchBuckets.Add(searchLevelsBucket);
		}
		searchBuckets[0].name = bucketName;
		searchBuckets[0].levelObjects = new List<LevelObject>();
	}

	public void LevelListInput()
	{
		LevelList.instance.ActivateInput();
	}
	
	/// <summary>
	/// Decrements the stored counter on every call and prompts on iOS only when it reaches exactly
	/// 0. An absent key reads as 0 and goes negative, so the prompt fires only if the stored value
	/// was 1 beforehand.
	/// </summary>
	private void CheckIfShowRatingDialog()
	{
		PlayerPrefs.SetInt("numTimesUntilShowRating", PlayerPrefs.GetInt("numTimesUntilShowRating")-1);
		if (PlayerPrefs.GetInt("numTimesUntilShowRating") == 0)
		{
			if (Utilities.IsiOS)
			{
				iPhoneUtilities.Singleton.ShowAlertOfType(1);
			}
		}
		
	}
}
