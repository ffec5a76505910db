using UnityEngine;

public class BabyLauncher : MonoBehaviour
{
	/// <summary>
	/// Fired once per launched baby with its Immigrant component.
	/// </summary>
	public delegate void BabyBornHandler(Immigrant immigrant);
	public event BabyBornHandler BabyBornEvent;
	
	public GameObject babyPrefab;			//prefab of a single baby
	public Material[] babyMaterials;		//Materials we choose from when creating a baby
	
	public CargoTrigger cargoTrigger;		//Object id that holds our cargo trigger collision volume 
	
	/// <summary>
	/// x is the minimum and y the maximum of a random offset added to the car's velocity.
	/// </summary>
	public Vector2 babyLaunchVelocityRangeY;//Velocity ranges where our baby can get flung to between a Vector2
	public Vector2 babyLaunchVelocityRangeZ;
	
	public Vector2 babyLaunchRotationRangeX;//Range to rotate our babies
	
	public Rigidbody carRigidbody;			//Rigidbody of our car
	public Transform babyLaunchPoint;		//Offset from our car for our babies to start (so they don't collide)
	
	Transform carT;
	GameObject baby;
	int babyProgressIdx;
	
	public static BabyLauncher singleton;
	private bool launchBabies = true;
	private bool allBabiesLaunched = false;
	
	/// <summary>
	/// The last launcher to wake becomes the singleton.
	/// </summary>
	void Awake()
	{
		singleton = this;	
	}
	
	// Use this for initialization
	void Start ()
	{	
		babyProgressIdx = 0;
		carT = carRigidbody.transform;
		
		// If the baby launcher is in a level editor scene...
		if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
			// Don't play the babies until it's out of edit mode
			launchBabies = false;
        }
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
    {
        if (editModeEntered)
        {
			// If we're back in edit mode, stop launching babies.
			launchBabies = false;
        }
        else
        {
			// otherwise we've restarted the level, so we want to reset everything and play the babies.
			launchBabies = true;
			// Restarting from index 0 lets the same baby list play again after each edit session.
			babyProgressIdx = 0;
			allBabiesLaunched = false;
        }
    }
	
	void OnDestroy()
    {
        if (Utilities.IsLevelEditor)
        {
            if (LevelEditor.singleton != null)
            {
                LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
            }
        }
    }
	
	//When our car reaches a specific location, launch babies off at Vector3 bornPoint 
	void Update ()
	{
		//don't process anything if we're not allowed to launch babies, don't have anything to launch, or gameEvents are off  or we've launch all babies.
		if(!launchBabies || GameController.level == null || GameController.level.babies == null || GameController.level.babies.Count == 0 || allBabiesLaunched || !GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		
		float carZ = carT.position.z;
		
		//start with the baby after the last one launched
		for (int i = babyProgressIdx; i < GameController.level.babies.Count; ++i) {
			if (carZ > GameController.level.babies[i].position.z) // trigger a baby
			{
				// Several babies can launch in one frame if the car passed more than one.
				LaunchBaby(); // launch that baby
				babyProgressIdx++; // and increment
				if (babyProgressIdx == GameController.level.babies.Count) // if that was the last baby
				{
					// Outside a game level the launcher stays armed so an editor restart can reset
					// it; the loop ends anyway since the index reached the count.
					if(Utilities.IsGameLevel)
						allBabiesLaunched = true; // and it was launched, we're done
					else
						break;
				}
			}
			else
			{
				break; // no need to keep processing, if we haven't passed the first baby, we've passed the rest
			}
		}
	}
	
	
	//spawn a baby at babyLaunchPoint, given a range
	void LaunchBaby()
	{
		baby = Instantiate(babyPrefab, babyLaunchPoint.position, babyPrefab.transform.rotation) as GameObject;
		
		// Requires a root object named allImmigrants in the scene.
		baby.transform.parent = GameObject.Find("allImmigrants").transform;
		
		//Set the Material (color)
		baby.transform.GetChild(0).renderer.material = babyMaterials[Random.Range(0, babyMaterials.Length)];
		
		// Babies inherit the car's y and z velocity plus a random offset: car z 10 with range (2,
		// 4) gives 12 to 14.
		float velY = carRigidbody.velocity.y + Random.Range(babyLaunchVelocityRangeY.x, babyLaunchVelocityRangeY.y);
		float velZ = carRigidbody.velocity.z + Random.Range(babyLaunchVelocityRangeZ.x, babyLaunchVelocityRangeZ.y);
		
		baby.rigidbody.velocity = new Vector3 (0f, velY, velZ);
		baby.rigidbody.AddTorque(Random.Range(babyLaunchRotationRangeX.x, babyLaunchRotationRangeX.y), 0f, 0f);
		baby.rigidbody.drag = 0.15f;
		
		if(BabyBornEvent != null)
		{
			BabyBornEvent(baby.GetComponent<Immigrant>());
		}
	}
}
