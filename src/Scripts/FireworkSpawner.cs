/*
 * Spawns a burst of random explosion prefabs around a point at x = -20, with the count scaled by
 * the flag height fraction it is given and one spawn every 0.05 s.
 */
using UnityEngine;
using System.Collections;

public class FireworkSpawner : MonoBehaviour {
	
	public GameObject[] explosions;
	public float range;
	
	public IEnumerator SpawnFireworks(float flagHeight)
	{
		// A fraction of 0.5 gives 10, cut to 5 on iPhone and kept at 10 elsewhere, where the cap
		// is 15.
		int numExplosions = Mathf.FloorToInt(flagHeight * 20);
		if (Utilities.platform == Platform.iPhone) 
		{
			numExplosions = Mathf.Clamp(numExplosions, 0, 5);	
		}
		else 
		{
			numExplosions = Mathf.Clamp(numExplosions, 0, 15);	
		}
		
		Vector3 pos = transform.position;
		pos.x = -20;
		
		for (int i = 0; i < numExplosions; i++)
		{
			Vector3 randPos = new Vector3(Random.Range(-range, range), Random.Range(-range, range), Random.Range(-range, range));
			Instantiate(explosions[Random.Range(0, explosions.Length)], randPos + pos, Quaternion.identity);
			yield return new WaitForSeconds(0.05f);
		}
	}
}
