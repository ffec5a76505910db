using UnityEngine;

public class LevelTimer : MonoBehaviour {

	private float startTime;
	private float stoppedTime;
	private bool running;

	// in hundredths of a second, as LevelScore and the level select read it
	public int CurrentTimeInMilliseconds
	{
		get
		{
			float seconds = running ? Time.time - startTime : stoppedTime;
			return Mathf.FloorToInt(seconds * 100);
		}
	}

	public void StartTimer(bool reset)
	{
		if (reset)
		{
			stoppedTime = 0;
		}
		// Subtracting the kept time resumes counting from it. Stopped at 12.5 s and restarted
		// without reset, the timer continues from 12.5 s.
		startTime = Time.time - stoppedTime;
		running = true;
	}

	// reset: clear the time, else keep it to be read (the end of a run)
	public void StopTimer(bool reset)
	{
		if (running)
		{
			// Only a running timer records its time, so stopping twice keeps the first reading.
			stoppedTime = Time.time - startTime;
		}
		if (reset)
		{
			stoppedTime = 0;
		}
		running = false;
	}
}
