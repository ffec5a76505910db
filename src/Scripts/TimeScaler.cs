/*
 * Pause and Resume set Unity's time scale to 0 and 1 through ChangeTimeScale, which also scales
 * the fixed step.
 */
using UnityEngine;

public static class TimeScaler
{
	// the fixed step at normal speed
	public const float defaultFixedTimeScale = 0.025f;
	
	public static void Pause()
	{
		ChangeTimeScale(0f);
	}
	
	public static void Resume()
	{
		ChangeTimeScale(1f);
	}
	
	public static void ChangeTimeScale(float timeScale)
	{
		Time.timeScale = timeScale;
		// A scale of 0.5 gives 0.0125; a near-zero scale gives 0.
		Time.fixedDeltaTime = Mathf.Approximately(0f, timeScale) ? 0f : defaultFixedTimeScale * timeScale;
	}
}
