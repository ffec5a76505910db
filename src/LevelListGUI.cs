/*
 * Draws a vertically scrolling list of levels grouped into buckets with immediate-mode GUI, inside
 * a window rectangle chosen per platform and size. SetBuckets must run first: it stores the
 * buckets and computes the total content height. OnGUI, ScrollToLevel and GetLevelScreenHeight
 * each walk the same layout of an optional bucket header followed by fixed-height rows. Update
 * turns mouse drags into scrollPosition with decaying inertia, and OnGUI renders the visible rows
 * and reports clicks to LevelSelect. The coroutines fade the list in, reveal newly unlocked levels
 * one by one and play a scroll demo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelListGUI : LevelList
{
	/// <summary>
	/// Per-platform layout: rectangles, sizes and offsets in GUI pixels, plus the demo velocity.
	/// </summary>
	[System.Serializable]
	public class LevelListGUISettings
	{
		public Platform platform;
		public GUIStyle levelStyle;
		public GUIStyle selectedLevelStyle;
		public GUIStyle bucketStyle;
		public Rect windowRect;
		public Rect smallerWindowRect;
		/// <summary>
		/// Set by SetBuckets to windowRect or smallerWindowRect; all drawing and hit-testing use
		/// this copy.
		/// </summary>
		[HideInInspector] public Rect workingWindowRect;
		public Vector2 levelSize;
		public Vector2 bucketSize;
		public Vector2 bucketBackgroundOffset;
		public Vector2 levelSeparatorOffset;
		public Vector2 levelSeparatorSize;
		public Vector2 lockIconOffset;
		public Vector2 lockIconSize;
		public Vector2 medalOffset;
		public Vector2 medalSize;
		public float scrollDemonstrationVelocity;
	}
	
	public GUISkin optionsSkin;
	public LevelListGUISettings[] settings;
	private LevelListGUISettings mySettings;	
	public Texture2D bucketBackgroundTexture, levelSeparatorTexture;
	public Texture2D lockTexture;
	public Texture2D[] medalTextures;
	
	private bool smallerSize;
	
	void Awake ()
	{
		useGUILayout = false;
		if (Utilities.IsiOS)
		{
			// Registers as the shared instance only on iOS.
			instance = this;
		}
		
		for (int i = 0; i < settings.Length; i++)
		{
			// The first settings entry whose platform matches is used.
			if (Utilities.platform == settings[i].platform)
			{
				mySettings = settings[i];
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		levelSelect = LevelSelect.Singleton;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!InputEnabled)
		{
			// With input off, the view stays on the snapshot taken when input was disabled, and
			// drag and inertia are skipped.
			scrollPosition = currentScrollPosition;
			return;
		}
		
		// Transform mouse position into GUI space
		Vector2 mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		
		// A press counts only if it starts inside the window; later held or release frames act
		// only after such a press.
		if (Input.GetMouseButtonDown(0) && mySettings.workingWindowRect.Contains(mousePosition))
		{
			scrollVelocity = 0;
			lastPosition = Input.mousePosition.y;
			mouseButtonDownObtained = true;
		}
		else if (Input.GetMouseButton(0) && mouseButtonDownObtained)
		{
			// deltaPosition still holds the movement measured at the end of the previous frame.
			scrollPosition += deltaPosition;
		}
		else if (Input.GetMouseButtonUp(0) && mouseButtonDownObtained)
		{
			// The last frame's movement becomes the fling velocity.
			scrollVelocity = deltaPosition;
			timeTouchPhaseEnded = Time.time;
			mouseButtonDownObtained = false;
		}
		
		deltaPosition = Input.mousePosition.y - lastPosition;
		lastPosition = Input.mousePosition.y;
		
		// Lerp is applied to the already reduced velocity each frame, so the decay compounds. Half
		// a second after release, each frame halves the remaining velocity, and from one second on
		// it is zero. timeTouchPhaseEnded starts at 0, so before any release the fraction is
		// already past 1.
		float inertiaPerc = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
		scrollVelocity = Mathf.Lerp(scrollVelocity, 0, inertiaPerc);
		scrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
		
		if (inertiaPerc >= 1)
		{
			scrollVelocity = 0;
		}
	}
	
	void OnGUI ()
	{
		if (!draw)
			return;
		
		if (buckets == null)
			return;
		
		GUI.skin = optionsSkin;
		GUI.color = guiColor;
		// The group origin is the window corner, so every rectangle below is relative to it.
		GUI.BeginGroup(mySettings.workingWindowRect);
		
		Vector2 mask = new Vector2(mySettings.workingWindowRect.width, mySettings.workingWindowRect.height);
		Rect scrollRect = new Rect(0, 0, mask.x, mask.y);
		// Content height comes from SetBuckets; without a SetBuckets call, buckets is null and
		// nothing is drawn.
		Rect contentRect = new Rect(0, 0, mySettings.levelSize.x, totalScrollSize);
		
		float currY = 0;
		
		if (InputEnabled)
			scrollPosition = GUI.BeginScrollView(scrollRect, new Vector2(0, scrollPosition), contentRect, false, false).y;
		else
		{
			scrollPosition = currentScrollPosition;
			GUI.BeginScrollView(scrollRect, new Vector2(0, scrollPosition), contentRect, false, false);
		}
		
		int bucketIdx;
		// levelIdx counts rows across all buckets, the same numbering used by selectedRow and
		// ScrollToLevel.
		int levelIdx = 0;
		for (bucketIdx = 0; bucketIdx < buckets.Count; bucketIdx++)
		{
			Bucket currentBucket = buckets[bucketIdx];
			
			if (currentBucket.drawInLevelList)
			{
				Rect bucketRect = new Rect(0, currY, mySettings.bucketSize.x, mySettings.bucketSize.y);
				
				GUI.DrawTexture(new Rect(mySettings.bucketBackgroundOffset.x, currY + mySettings.bucketBackgroundOffset.y, mySettings.bucketSize.x, mySettings.bucketSize.y), bucketBackgroundTexture, ScaleMode.ScaleToFit, true);
				GUI.Label(bucketRect, currentBucket.name, mySettings.bucketStyle);
				currY += mySettings.bucketSize.y;
			}
			
			for (int levelObjIdx = 0; levelObjIdx < currentBucket.levelObjects.Count; levelObjIdx++)
			{
				LevelObject levelObj = currentBucket.levelObjects[levelObjIdx];
				
				string levelName;
				if (Options.SnuggleEnabled)
					levelName = levelObj.Name;
				else
					levelName = levelObj.Name.Replace("Fuzzy", "Baby");
				
				Rect levelRect = new Rect(0, currY, mySettings.levelSize.x, mySettings.levelSize.y);
				
				// Only rows overlapping the visible band are drawn. For example, a row spanning
				// 100 to 150 with scrollPosition 120 and window height 300 overlaps 120 to 420, so
				// it is drawn. currY still advances for every row.
				if (levelRect.yMax > scrollPosition && levelRect.yMin < scrollPosition + mask.y)
				{
					bool pressed = false;
					if (levelIdx == selectedRow)
					{
						GUI.Button(levelRect, levelName, mySettings.selectedLevelStyle);
						DrawLastAchievedMedal(levelObj, levelRect);
					}
					else if (currentBucket.locked || (currentBucket == bucketToAnimate && levelObjIdx >= levelIdxInAnimatedBucket))
					{
						GUI.Button(levelRect, "Locked", mySettings.levelStyle);
						
						GUI.DrawTexture(new Rect(mySettings.lockIconOffset.x, levelRect.y + mySettings.lockIconOffset.y, mySettings.lockIconSize.x, mySettings.lockIconSize.y), lockTexture, ScaleMode.ScaleToFit, true);
					}
					else
					{
						pressed = GUI.Button(levelRect, levelName, mySettings.levelStyle);
						DrawLastAchievedMedal(levelObj, levelRect);
					}
						
					if (pressed && InputEnabled)
					{
						selectedRow = levelIdx;
						// LevelSelect receives the bucket and the index within it, not the running
						// index.
						levelSelect.ChangeLevel(bucketIdx, levelObjIdx);
						AudioManager.Singleton.Play(clickSound);
					}
				}
				
				// Separators go between rows of a bucket, not after its last row.
				if (levelObjIdx != (currentBucket.levelObjects.Count - 1))
				{
					GUI.DrawTexture(new Rect(mySettings.levelSeparatorOffset.x, currY + mySettings.levelSeparatorOffset.y, mySettings.levelSeparatorSize.x, mySettings.levelSeparatorSize.y), levelSeparatorTexture, ScaleMode.StretchToFill, true);
				}
				
				currY += mySettings.levelSize.y;
				levelIdx++;
			}
		}
		
		GUI.EndScrollView();
		
		GUI.EndGroup();
	}
	
	private void DrawLastAchievedMedal(LevelObject levelObj, Rect buttonRect)
	{
		// No medals are shown while IsMyBuckets is true.
		if (LevelSelect.Singleton.IsMyBuckets)
			return;
		
		// -1 means no medal; any other value indexes medalTextures.
		if (levelObj.LastAchievedMedalIdx != -1)
		{
			GUI.DrawTexture(new Rect(mySettings.medalOffset.x, buttonRect.y + mySettings.medalOffset.y, mySettings.medalSize.x, mySettings.medalSize.y), medalTextures[levelObj.LastAchievedMedalIdx], ScaleMode.ScaleToFit, true);
		}
	}

	/// <summary>
	/// Walks the layout until the target row, where currY is that row's bottom edge. When not
	/// drawing, the row is centred. When drawing, the view moves only as far as needed to show the
	/// row. Indices that match no row change nothing.
	/// </summary>
	public override void ScrollToLevel (int bucketIdx, int levelIdx, bool selectLevel, bool playAudio)
	{
		float currY = 0;
		
		int selectedLevelIdx = 0;
		for (int i = 0; i < buckets.Count; i++)
		{
			Bucket currentBucket = buckets[i];
			
			if (currentBucket.drawInLevelList)
			{
				currY += mySettings.bucketSize.y;
			}
			
			for (int j = 0; j < currentBucket.levelObjects.Count; j++)
			{
				currY += mySettings.levelSize.y;
				if (i == bucketIdx && j == levelIdx)
				{
					if (selectLevel)
						selectedRow = selectedLevelIdx;
					
					if (!draw)
					{
						// Example: header 40, rows 50, target is level 9 of bucket 0, so the
						// bottom is 540 and the top is 490. With a window height of 300 this gives
						// 340, and with a total size of 600 the cap brings it to 300.
						float newScroll = Mathf.Max(currY - mySettings.levelSize.y - mySettings.workingWindowRect.height * 0.50f, 0);
						newScroll = Mathf.Min(newScroll, totalScrollSize - mySettings.workingWindowRect.height);
						scrollPosition = newScroll;
						currentScrollPosition = scrollPosition;
					}
					else if (currY - mySettings.levelSize.y < scrollPosition)
					{
						float newScroll = Mathf.Max(currY - mySettings.levelSize.y, 0);
						scrollPosition = Mathf.Min(scrollPosition, newScroll);
						currentScrollPosition = scrollPosition;
					}
					else if (currY > scrollPosition + mySettings.workingWindowRect.height)
					{
						float newScroll = Mathf.Min(currY - mySettings.workingWindowRect.height, totalScrollSize);
						scrollPosition = Mathf.Max(scrollPosition, newScroll);
						currentScrollPosition = scrollPosition;
					}
					return;
				}
				
				selectedLevelIdx ++;
			}
		}
	}
	
	/// <summary>
	/// Returns the GUI-space y of a row's centre, including the window offset. If that lies below
	/// the window, it scrolls the row into view without selecting it and measures again.
	/// </summary>
	private float GetLevelScreenHeight(int bucketIdx, int levelIdx)
	{
		float currY = 0;
		bool found = false;
		for (int i = 0; i < buckets.Count; i++)
		{
			Bucket currentBucket = buckets[i];
			
			if (currentBucket.drawInLevelList)
			{
				currY += mySettings.bucketSize.y;
			}
			
			for (int j = 0; j < currentBucket.levelObjects.Count; j++)
			{
				currY += mySettings.levelSize.y;
				if (i == bucketIdx && j == levelIdx)
				{
					// Example: bottom 540, scroll 300, window y 100, row height 50 give 540 - 300
					// + 100 - 25 = 315.
					currY = currY - scrollPosition + mySettings.workingWindowRect.y - (mySettings.levelSize.y * 0.5f);
					found = true;
				}
				
				if (found)
					break;
			}
			
			if (found)
				break;
		}
		
		if (currY > mySettings.workingWindowRect.y + mySettings.workingWindowRect.height)
		{
			ScrollToLevel(bucketIdx, levelIdx, false, true);
			return GetLevelScreenHeight(bucketIdx, levelIdx);
		}
		else
			return currY;
	}
	
	/// <summary>
	/// Recomputes the content height. Example: two of three buckets have headers of 40, and twelve
	/// rows of 50 give 80 + 600 = 680.
	/// </summary>
	public override void SetBuckets (List<Bucket> _buckets, bool smaller)
	{
		buckets = _buckets;
		smallerSize = smaller;
		mySettings.workingWindowRect = smallerSize ? mySettings.smallerWindowRect : mySettings.windowRect;
		totalScrollSize = 0;
		
		for (int i = 0; i < buckets.Count; i++)
		{
			Bucket currentBucket = buckets[i];
			
			if (currentBucket.drawInLevelList)
			{
				totalScrollSize += mySettings.bucketSize.y;
			}
			
			totalScrollSize += currentBucket.levelObjects.Count * mySettings.levelSize.y;
		}
	}
	
	public override void SnuggleChangeLevelNames ()
	{
	}
	
	public override void ActivateInput()
	{
	}

	public override void RefreshLastMedalAchieved (int selectedBucketIdx, int selectedLevelIdx)
	{
	}

	public override void ShowGUI ()
	{
		// Resets tint and alpha to full white at once; darknessAmount and alphaAmount keep their
		// values.
		guiColor = Color.white;
	}
	
	public override IEnumerator FadeIn()
	{
		// Alpha ramps from 0 to 1 over half a second, then the colour is forced to white, which
		// also clears any darkness.
		Draw = true;
		float startAlpha = 0.0f;
		float endAlpha = 1.0f;
		float startTime = Time.time;
		float duration = 0.5f;
		guiColor = new Color(1, 1, 1, 0);
		while (Time.time - startTime < duration)
		{
			guiColor.a = Mathf.Lerp(startAlpha, endAlpha, (Time.time - startTime) / duration);
			yield return null;
		}
		
		guiColor = Color.white;
	}
	
	public override IEnumerator AnimateUnlockNewLevels()
	{
		Bucket lastUnlockedBucket = levelSelect.GetLastUnlockedBucket();
		if (lastUnlockedBucket == null)
		{
			// With nothing to animate, input is re-enabled at once.
			InputEnabled = true;
			yield break;
		}
		int lastUnlockedBucketIndex = levelSelect.GetLastUnlockedBucketIndex();
		
		bucketToAnimate = lastUnlockedBucket;
		// Index 0 makes every row of the bucket show as locked from the next OnGUI on.
		levelIdxInAnimatedBucket = 0;
		
		Camera hudCamera = GameObject.Find("/HUD/HUDCamera").GetComponent<Camera>();
		
		Quaternion rot = unlockFX.transform.rotation;
		
		
		for (int i = 0; i < lastUnlockedBucket.levelObjects.Count; i++)
		{
			// The row unlocks in the same step its effect spawns.
			levelIdxInAnimatedBucket = i + 1;
			// This call may scroll the list so the row is on screen.
			float levelScreenHeight = GetLevelScreenHeight(lastUnlockedBucketIndex, i);
			// GUI y grows downward and screen y grows upward, so the value is flipped.
			float yPos = Screen.height - levelScreenHeight;
			
			float xPos = mySettings.workingWindowRect.x + (mySettings.levelSize.x * 0.5f);
			
			// Depth 1 places the effect one unit in front of the HUD camera.
			Vector3 worldPos = hudCamera.ScreenToWorldPoint(new Vector3(xPos, yPos, 1));
			
			Instantiate(unlockFX, worldPos, rot);
			
			AudioManager.Singleton.Play(popSound, false, 1.0f, 1.0f + (i * 0.2f));
			
			// Each level is revealed 0.25 seconds after the previous one.
			yield return new WaitForSeconds(0.25f);
		}
		
		bucketToAnimate = null;
		levelIdxInAnimatedBucket = 0;
		InputEnabled = true;
	}
	
	public override IEnumerator ScrollDemonstration()
	{	
		// Writes currentScrollPosition as well, so the motion shows even while input is off and
		// Update pins the view. A configured velocity of 0.01 or less skips the first phase.
		scrollVelocity = mySettings.scrollDemonstrationVelocity;
		float startTime = Time.time;
		
		while (scrollVelocity > 0.01f)
		{
			// The fraction reaches 1 after three seconds; because the Lerp compounds, velocity
			// usually drops below the threshold well before that.
			float inertiaPerc = (Time.time - startTime) / 3.0f;
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0, inertiaPerc);
			scrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
			currentScrollPosition = scrollPosition;
			yield return null;
		}
		
		yield return new WaitForSeconds(1.0f);
		
		// After a one-second pause, the same decay runs in the opposite direction.
		scrollVelocity = -1.0f * mySettings.scrollDemonstrationVelocity;
		startTime = Time.time;
		
		while (scrollVelocity < -0.01f)
		{
			float inertiaPerc = (Time.time - startTime) / 3.0f;
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0, inertiaPerc);
			scrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
			currentScrollPosition = scrollPosition;
			yield return null;
		}
	}
}
