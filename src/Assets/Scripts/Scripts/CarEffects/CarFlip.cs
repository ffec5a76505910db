using UnityEngine;

public class CarFlip : MonoBehaviour
{
	public float groundTimer = 0; // how long it's been on the ground
	public float flipTimeOut = 3; // how long it can go for until the game calls it
	
	/// <summary>
	/// Ground contact time accumulates across frames; after flipTimeOut seconds, 3 by default, the
	/// death menu is shown.
	/// </summary>
	void OnTriggerStay (Collider acollider)
    {
		if(!GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		
	    if (acollider.gameObject.layer == Layers.groundLayer)
	    {
			groundTimer += Time.deltaTime;
			
			if(groundTimer > flipTimeOut)
			{
				groundTimer = 0f; // just to be extra safe
				GameController.singleton.ShowDeathMenu();
			}
	    }
    }
	
	// reset it if we're no longer coming in contact with the ground
	void OnTriggerExit(Collider acollider)
	{
		// While events are off, exits are ignored, so the timer keeps its value.
		if(!GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		
		if (acollider.gameObject.layer == Layers.groundLayer)
	    {
			groundTimer = 0;
		}
	}
}
