/*
 * Records the level-portal tutorial as shown, in saved PlayerPrefs and on the LevelSelect
 * singleton.
 */
using UnityEngine;

public class LevelPortal_Tutorial : LevelSelect_Tutorial {
	protected override void SetPrefShown() {
		PlayerPrefs.SetInt("levelPortalTutorialShown", 1);
		LevelSelect.Singleton.levelPortalTutorialShown = true;
	}
}
