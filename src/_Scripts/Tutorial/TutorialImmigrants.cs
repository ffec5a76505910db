/*
 * The first time a caught immigrant dies, pauses time and spawns a tutorial bubble above the
 * camera, popped up at once. It also moves the press-space prompt below the camera. Later deaths
 * are ignored.
 */
using UnityEngine;

public class TutorialImmigrants : MonoBehaviour
{
	public bool triggeredImmigrantBubble;
	public GameObject bubble;
	public GameObject pressSpace;
	
	TutorialBubble tb;

	void Start()
	{
		ImmigrantManager.Singleton.CaughtImmigrantDiedEvent += ImmigrantDied;
	}
	
	void ImmigrantDied(Immigrant immigrant)
	{
		if(!triggeredImmigrantBubble)
		{
			triggeredImmigrantBubble = true;
			SpawnBubble();
		}
	}
	
	void OnDestroy()
	{
		if(ImmigrantManager.Singleton != null)
			ImmigrantManager.Singleton.CaughtImmigrantDiedEvent -= ImmigrantDied;
	}

	void SpawnBubble()
	{
		Vector3 bubblePos = Camera.main.transform.position;
		// The bubble's x is fixed at -2 and its y is 3 above the camera, while ShowPressSpace puts
		// the prompt at x 2, 5 below the camera.
		bubblePos.x = -2f;
		bubblePos.y += 3;
		GameObject newBubble = Instantiate(bubble, bubblePos, Quaternion.identity) as GameObject;
		tb = newBubble.GetComponentInChildren<TutorialBubble>();
		TimeScaler.Pause();
		tb.PopupBubble();
		ShowPressSpace();
	}
	
	void ShowPressSpace()
	{
		Vector3 pressSpacePos = Camera.main.transform.position;
		pressSpacePos.x = 2f;
		pressSpacePos.y -= 5f;
		pressSpace.transform.position = pressSpacePos;
	}
}
