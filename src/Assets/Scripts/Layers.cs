/*
 * Caches layer indices, looked up by name once when the class is first used, so code can compare
 * GameObject.layer without repeated lookups. LayerMask.NameToLayer gives -1 for a name not defined
 * in the project.
 */
using UnityEngine;

public class Layers {
	
	public static int defaultLayer = 			LayerMask.NameToLayer("Default");
	public static int cargoTriggerLayer = 		LayerMask.NameToLayer("CargoTrigger");
	public static int carLayer = 				LayerMask.NameToLayer("Car");
	public static int groundLayer = 			LayerMask.NameToLayer("Ground");
	public static int ceilingLayer = 			LayerMask.NameToLayer("Ceiling");
	public static int immigrantLayer = 			LayerMask.NameToLayer("Immigrant");
	public static int noCollisionLayer = 		LayerMask.NameToLayer("NoCollision");
	public static int obstacleLayer = 			LayerMask.NameToLayer("Obstacle");
	public static int TNTLayer = 				LayerMask.NameToLayer("TNT");
	public static int wheelLayer = 				LayerMask.NameToLayer("Wheel");
	public static int levelListLayer = 			LayerMask.NameToLayer("LevelList");
	public static int hudLayer = 				LayerMask.NameToLayer("HUD");
	public static int fadePlaneLayer =			LayerMask.NameToLayer("FadePlane");
	
}
