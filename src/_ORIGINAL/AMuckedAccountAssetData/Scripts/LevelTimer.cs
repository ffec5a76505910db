using UnityEngine;

// The time of a run, in game time (a pause or a slow motion slows it too).
public class LevelTimer : MonoBehaviour {

	private float startTime;
	private float stoppedTime;
	private bool running;

	// In hundredths of a second, as LevelScore compares it with the medal times (seconds * 100)
	// and the level select shows it (bestTime / 100 seconds).
	public int CurrentTimeInMilliseconds
	{
		get
		{
			float seconds = running ? Time.time - startTime : stoppedTime;
			return Mathf.FloorToInt(seconds * 100);
		}
	}

	// reset: start from zero, else go on from the time it was stopped at
	public void StartTimer(bool reset)
	{
		if (reset)
		{
			stoppedTime = 0;
		}
		startTime = Time.time - stoppedTime;
		running = true;
	}

	// reset: clear the time, else keep it to be read (the end of a run)
	public void StopTimer(bool reset)
	{
		if (running)
		{
			stoppedTime = Time.time - startTime;
		}
		if (reset)
		{
			stoppedTime = 0;
		}
		running = false;
	}
}
