/*
 * Shows and animates this icon after two launches until the portal tutorial is shown; otherwise
 * destroys it.
 */
using UnityEngine;

public class LevelSelectNewIcon : MonoBehaviour {
	
	void Start() {
		if (PlayerPrefs.GetInt("numTimesLaunched") >= 2 && PlayerPrefs.GetInt("levelPortalTutorialShown") == 0) {
			renderer.enabled = true;
			animation.Play();
		} else {
			Destroy(gameObject);
		}
	}
	
}
