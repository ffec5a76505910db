using UnityEngine;

// How far the truck is along the level: 0 where it starts, 1 at the end flag.
// The level runs along z.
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

	// Takes the ends of the level: the truck where it stands now and the end flag tile
	public void GenerateProgressBar()
	{
		startZ = GameController.singleton.carRb.transform.position.z;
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
		levelProgress = Mathf.Clamp((carZ - startZ) / (endZ - startZ), 0f, 1f);
	}
}
