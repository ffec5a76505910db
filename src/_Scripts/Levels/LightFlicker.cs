/*
 * Randomly toggles this object's renderer on and off, rolling at most once every 0.02 seconds.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
	float startTime;
	int chance = 10;
	float timeBetweenFlickers = .02f;

	void Start()
	{
		startTime = Time.time;
	}

	void Update()
	{
		if(Time.time - startTime > timeBetweenFlickers)
		{
			// Range(-10, 10) yields 20 integers, so about one roll in twenty flickers. startTime
			// is not reset then, so the next frame rolls again.
			if(Random.Range(-chance, chance) == 0)
			{
				Flicker();
			}
			else
			{
				startTime = Time.time;
			}
		}
	}

	void Flicker()
	{
		renderer.enabled = !renderer.enabled;
	}
}
