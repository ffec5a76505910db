/*
 * When the car first enters this trigger, pauses time, pops up the tutorial bubble and moves the
 * press-space prompt into view. Setting completed stops the trigger from firing again.
 */
using UnityEngine;
using System.Collections;

public class TutorialTrigger : MonoBehaviour {
	
	public GameObject bubble;
	public TutorialBubble tutBubble;
	public bool completed = false;
	public GameObject pressSpace;
	
	void OnTriggerEnter(Collider col)
	{
		if(!completed && col.gameObject.layer == Layers.carLayer)
		{
			completed = true;
			PauseTime();
			tutBubble.PopupBubble();
			ShowPressSpace();
		}
	}
	
	void ShowPressSpace()
	{
		Vector3 pressSpacePosition = Camera.main.transform.position;
		// The prompt gets a fixed x of 2 and sits 5 units below the camera; its z follows the
		// camera.
		pressSpacePosition.x = 2f;
		pressSpacePosition.y -= 5f;
		pressSpace.transform.position = pressSpacePosition;
	}
	
	private IEnumerator WaitFor(float waitTime)
 	{
 	    float startTime = Time.realtimeSinceStartup;
 	    while(Time.realtimeSinceStartup - startTime < waitTime)
 	    {
 	        yield return null;
 	    }
 	}
	
	void PauseTime()
	{
		TimeScaler.Pause();
	}
}
