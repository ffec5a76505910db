/*
 * Soak test that plays random downloaded levels over and over. Pressing T, or touching with more
 * than three fingers, starts PlayServerLevel, which opens the newest-levels list, picks a random
 * level and loads the game scene. The object survives scene loads. Each time the game level
 * finishes loading, DelayedAutoWin raises the time scale, ends the game, waits, then calls
 * PlayServerLevel again, so once testRunning is set nothing stops the cycle. Every 8 to 14 levels
 * it also deletes the locally saved previously played levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerLevelCrashTester : MonoBehaviour {
	
	/// <summary>
	/// Countdown of levels left before the saved levels are cleared. Starting at 0 means the first
	/// pass drops it to -1 and clears at once.
	/// </summary>
	private int numLevelsToLoadUntilClearSavedLevels = 0;
	private int numTimesRun = 0;
	private bool testRunning = false;
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	void OnLevelWasLoaded(int levelNum) {
		if(!testRunning) return;
		
		if(Application.loadedLevelName == "GameLevel") {
			StartCoroutine(DelayedAutoWin());
		}
	}
	
	IEnumerator DelayedAutoWin() {
		numTimesRun++;
		Debug.Log("NUM TIMES RUN: " + numTimesRun);
		Debug.Log("Delayed Auto Win START");
		yield return new WaitForSeconds(0.2f);
		// The time scale is raised while the level plays out and set back to 1 just before
		// EndGame.
		TimeScaler.ChangeTimeScale(3);
		yield return new WaitForSeconds(3.2f);
		TimeScaler.ChangeTimeScale(1);
		Debug.Log("End Game");
		GameController.singleton.EndGame();
		yield return new WaitForSeconds(1.5f);
		TimeScaler.ChangeTimeScale(3);
		yield return new WaitForSeconds(9.2f);
		
		StartCoroutine(PlayServerLevel());
	}
	
	IEnumerator PlayServerLevel() {
		Debug.Log("Go to newest levels tab");
		yield return StartCoroutine(LevelSelect.Singleton.ShowNewestLevels(true));
		yield return new WaitForSeconds(2.5f);
		Debug.Log("Selecting level out of " + LevelSelect.Singleton.currentBuckets[0].levelObjects.Count + " available levels.");
		// The integer Random.Range excludes its upper bound, so with 5 listed levels the index
		// falls in 0 to 4.
		int randomLevelIdx = Random.Range(0, LevelSelect.Singleton.currentBuckets[0].levelObjects.Count);
		LevelSelect.Singleton.ChangeLevel(0, randomLevelIdx);
		Debug.Log("Selected level at idx " + randomLevelIdx + " - name: " + LevelSelect.Singleton.SelectedLevelObject.Name + " - id: " + LevelSelect.Singleton.SelectedLevelObject.Id);
		numLevelsToLoadUntilClearSavedLevels--;
		if(numLevelsToLoadUntilClearSavedLevels < 0) {
			// Gives 8 to 14, again because the upper bound is excluded.
			numLevelsToLoadUntilClearSavedLevels = Random.Range(8,15);
			Debug.Log("Resetting number of levels until we reset saved levels to: " + numLevelsToLoadUntilClearSavedLevels);
			// Walks backwards so that RemoveAt does not shift entries that have not been visited
			// yet.
			for(int j = PrimaryController.Singleton.prevPlayedLevelList.Count-1; j > -1; j--) {
				PrimaryController.Singleton.DeleteLocalLevel(PrimaryController.Singleton.prevPlayedLevelList[j]);
				PrimaryController.Singleton.prevPlayedLevelList.RemoveAt(j);
			}
			Debug.Log("Reset saved levels");
		}
		Debug.Log("Loading level...");
		LevelSelect.Singleton.LoadLevel("GameLevel");
	}
	
	// Update is called once per frame
	void Update () {
		// Once the cycle is running, input is ignored, so a second press cannot start a parallel
		// cycle.
		if(testRunning) return;
		
		if(Input.GetKeyDown(KeyCode.T)) {
			testRunning = true;
			StartCoroutine(PlayServerLevel());
		} else if (Input.touchCount > 3) {
			testRunning = true;
			StartCoroutine(PlayServerLevel());
		}
	}
}
