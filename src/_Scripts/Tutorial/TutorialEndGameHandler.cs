/*
 * In the main menu the object deactivates itself on Awake. Elsewhere it subscribes to game end and
 * awards one player point at each end while the tutorialCompleted pref is still 0.
 */
using UnityEngine;

public class TutorialEndGameHandler : MonoBehaviour
{
	[HideInInspector] public bool tutorialCompletedAtStart;

	void Awake()
	{
		if(Application.loadedLevelName == "MainMenu")
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	void Start()
	{
		GameController.singleton.GameEndEvent += EndGameHandler;

		tutorialCompletedAtStart = PlayerPrefs.GetInt("tutorialCompleted", 0) == 1;

	}
	
	void EndGameHandler()
	{
		if(PlayerPrefs.GetInt("tutorialCompleted", 0) == 0)
		{
			GameController.AddToPlayerPoints(1);
		}
	}

	void OnDestroy()
	{
		// The main menu is skipped because Start, and so the subscription, never ran there.
		if(Application.loadedLevelName != "MainMenu" && GameController.singleton != null)
			GameController.singleton.GameEndEvent -= EndGameHandler;
	}
}
