/*
 * Resets the player's progress and settings to a fresh-start state. It blanks the per-level score
 * prefs, deletes saved and own levels from LocalStorage, empties the first saved and own buckets,
 * rewrites a fixed set of PlayerPrefs keys to defaults and clears achievements. It depends on
 * LevelSelect's static bucket lists and on the LevelSelect and LocalStorage singletons being
 * available.
 */
using UnityEngine;

public class ClearAllPrefs : MonoBehaviour {
	
	public static void ClearPrefs()
	{
		// clear all level states
		foreach (Bucket bucket in LevelSelect.gameBuckets)
		{
			for (int i = 0; i < bucket.levelObjects.Count; ++i)
			{
				// The keys stay but hold an empty string, which LevelScore(string) reads as a
				// reset score.
				PlayerPrefs.SetString("_level" + bucket.levelObjects[i].Name, string.Empty);
			}
		}
		
		// Runs after the game-level prefs are blanked and before the saved and own buckets are
		// walked below.
		LevelSelect.Singleton.PopulateSavedLevels();
		LevelSelect.Singleton.PopulateMyLevels();
		
		// clear all saved states
		foreach (Bucket bucket in LevelSelect.savedBuckets)
		{
            for (int i = 0; i < bucket.levelObjects.Count; ++i)
            {
                PlayerPrefs.SetString("_level" + bucket.levelObjects[i].Name, string.Empty);
				bucket.levelObjects[i].PlayerRating = -1;
				LocalStorage.Singleton.DeleteLevelFromLocalStorage( bucket.levelObjects[i].Id );
            }
		}
		
		// clear all my levels
		foreach (Bucket bucket in LevelSelect.myBuckets)
		{
            for (int i = 0; i < bucket.levelObjects.Count; ++i)
            {
				LocalStorage.Singleton.DeleteLevelFromLocalStorage( bucket.levelObjects[i].Id );
			}
		}
		
		// Only bucket 0 of each list is emptied, after the files of every bucket's levels were
		// deleted above.
		LevelSelect.myBuckets[0].levelObjects.Clear();
		LevelSelect.savedBuckets[0].levelObjects.Clear();
		
		LevelSelect.Singleton.RefreshSetBuckets();
		
		PlayerPrefs.SetInt( "playerPoints", 0 );
        PlayerPrefs.SetInt("LastEditedLevel", 0);
        PlayerPrefs.SetString("LastPlayedGameLevel", string.Empty);
		
		PlayerPrefs.SetInt( "music", 1 );
        // Defaults to 1 only on iOS or MeeGo.
        PlayerPrefs.SetInt("snuggle", (Utilities.IsiOS || Utilities.IsMeeGo) ? 1 : 0);
		PlayerPrefs.SetInt( "gameCenter", 1 );

		PlayerPrefs.SetInt( "tutorialCompleted" , 0 );
		PlayerPrefs.SetInt( "numTimesEnteredLevelEditorScene" , 0 );
		PlayerPrefs.SetInt( "numTimesEnteredLevelEditorMenuLS" , 0 );
		PlayerPrefs.SetString( "customLevelID" , string.Empty );
		PlayerPrefs.SetInt( "jumpToLevelSelect" , 0 );
		PlayerPrefs.SetInt( "safariWarning" , 0 );
		PlayerPrefs.SetInt( "numTimesUntilShowRating" , 20 );
		PlayerPrefs.SetInt( "firstLoadHappened" , 0 );
        PlayerPrefs.SetInt( "v15firstLoadHappened" , 0 );
		PlayerPrefs.SetInt( "numTimesLaunched" , 0 );
        PlayerPrefs.SetInt( "levelSelectTutorialShown" , 0 );
		PlayerPrefs.SetInt( "levelPortalTutorialShown" , 0 );

		// used to delay gamecenter achievements, cleared on reset as well
		PlayerPrefs.SetString( "gcAchievementDelayID" , string.Empty );
		PlayerPrefs.SetString( "gcAchievementDelayVal" , string.Empty );
		
		PlayerPrefs.SetInt("previousPrefsCleared", 0);
		
		PlayerPrefs.SetInt("hasSeenRatingArea", 0);
		
		Achievement.ClearAllAchievements();
	}
}
