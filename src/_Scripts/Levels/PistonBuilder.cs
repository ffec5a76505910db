/*
 * Spawns numToSpawn prefab copies in a line along +z, spacing apart, one every 0.04 seconds. With
 * the defaults, 70 pistons cover offsets 0 to 69 over about 2.8 seconds.
 */
using UnityEngine;
using System.Collections;

public class PistonBuilder : MonoBehaviour {

	public GameObject pistonToSpawn;
	
	public float spacing = 1;
	public int numToSpawn = 70;
	
	// Use this for initialization
	IEnumerator Start () {
		Vector3 posToSpawn = transform.position;
		for (int i = 0; i < numToSpawn; i++)
		{
			Instantiate(pistonToSpawn, new Vector3(posToSpawn.x,posToSpawn.y, posToSpawn.z + spacing*i), Quaternion.identity);
			yield return new WaitForSeconds(.04f);
		}		
	}
}
