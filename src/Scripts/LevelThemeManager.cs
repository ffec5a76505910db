/*
 * Instantiates the theme prefab matching the current level's type and keeps that one instance so
 * DestroyExistingThemeElements can remove it; Awake publishes the component as a static singleton.
 * Applying twice without destroying in between replaces the held reference.
 */
using UnityEngine;

public class LevelThemeManager : MonoBehaviour {

	public GameObject desertThemePrefab;
	public GameObject undergroundThemePrefab;
	public GameObject forestThemePrefab;

	private GameObject themeElements;

	public static LevelThemeManager singleton;

	void Awake()
	{
		singleton = this;
	}

	public void ApplyLevelTheme()
	{
		LevelObject.LevelTypes levelType = GameController.levelObj.LevelType;

		GameObject prefabToInstantiate = null;

		if (levelType == LevelObject.LevelTypes.desert) {
			prefabToInstantiate = desertThemePrefab;
		}
		else if (levelType == LevelObject.LevelTypes.underground) {
			prefabToInstantiate = undergroundThemePrefab;
		}
		else if (levelType == LevelObject.LevelTypes.forest) {
			prefabToInstantiate = forestThemePrefab;
		}

		themeElements = Instantiate(prefabToInstantiate) as GameObject;
	}

	public void DestroyExistingThemeElements()
	{
		if (themeElements != null) {
			Destroy(themeElements);
			// Cleared so a second call does nothing.
			themeElements = null;
		}
	}
}
