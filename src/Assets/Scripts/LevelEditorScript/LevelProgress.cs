/*
 * Tracks how far the truck has travelled along z from where it started to the level's end flag, as
 * a fraction from 0 to 1 that is updated every frame.
 */
using UnityEngine;

public class LevelProgress : MonoBehaviour {

	[HideInInspector]
	public float levelProgress;

	private float startZ;
	private float endZ;

	public static LevelProgress singleton;

	void Awake()
	{
		singleton = this;
	}

	void Start()
	{
		GenerateProgressBar();
	}

	public void GenerateProgressBar()
	{
		startZ = GameController.singleton.carRb.transform.position.z;
		// When several tiles have names starting with "EndFlag", the last one in the list wins;
		// when there are none, endZ keeps its old value.
		foreach (GameObject tile in GameController.level.groundTiles)
		{
			if (tile != null && tile.name.StartsWith("EndFlag"))
			{
				endZ = tile.transform.position.z;
			}
		}
	}

	void Update()
	{
		if (!GameController.singleton.carRb)
		{
			return; // the truck is removed when the level is over
		}
		float carZ = GameController.singleton.carRb.transform.position.z;
		// With a start of 0, an end of 200 and the truck at 50, the result is 0.25. The clamp
		// holds positions behind the start or past the flag inside 0..1.
		levelProgress = Mathf.Clamp((carZ - startZ) / (endZ - startZ), 0f, 1f);
	}
}
