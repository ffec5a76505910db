/*
 * Runs the start-of-level countdown in game levels: it blocks input, beeps and animates one plane
 * per entry in countdownNumberPrefabs a second apart, then re-enables input, starts the level
 * timer and shows the go plane. The Tutorial skips the countdown and starts play at once.
 */
using UnityEngine;
using System.Collections;

public class Countdown : MonoBehaviour {
	
	public GameObject[] countdownNumberPrefabs;
	public GameObject goPrefab;
	public LevelTimer levelTimer;
    public AudioClip beep1;
    public AudioClip beep2;
	
	// Use this for initialization
	void Start () {
		if (Utilities.IsGameLevel)
		{
			StartCountdown();	
		}
		else 
		{
			// Outside game levels only this component is removed; its GameObject stays.
			Destroy(this);	
		}
	}

	public void StartCountdown()
	{
		// Start the game now, if it's the Tutorial level
		if (GameController.levelObj != null && GameController.levelObj.Name == "Tutorial")
		{
			GameInput.singleton.inputEnabled = true;
			if (levelTimer)
			{
				levelTimer.StartTimer(true);
			}
			Destroy(this);
		}
		else 
		{
			StartCoroutine(Begin());	
		}
	}

	IEnumerator Begin()
	{
		GameInput.singleton.inputEnabled = false;
		
		yield return new WaitForSeconds(0.2f);
		
		for(int i = 0; i < countdownNumberPrefabs.Length; i++)
		{
            AudioManager.Singleton.Play(beep1);
            StartCoroutine(ShowPlane(countdownNumberPrefabs[i]));
			// With three number prefabs, go appears about 3.2 s after Begin starts: 0.2 s plus one
			// second per number.
			yield return new WaitForSeconds(1);
		}
		
		GameInput.singleton.inputEnabled = true;
		if (levelTimer)
		{
			levelTimer.StartTimer(true);
		}

	    AudioManager.Singleton.Play(beep2);
		StartCoroutine(ShowPlane(goPrefab));
		Destroy(gameObject, 2);
	}
	
	IEnumerator ShowPlane(GameObject plane)
	{
		// The passed plane is destroyed two seconds after the 0.8 s wait, so about 2.8 s after its
		// animation starts.
		plane.animation.Play();
		yield return new WaitForSeconds(0.8f);
		Destroy(plane, 2);
	}
	
}
