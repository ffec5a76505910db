/*
 * Keeps its bubble tiny and hidden until the trigger fires. After 0.8 real seconds it shows the
 * bubble with a scale-up tween. It then polls each frame until the parent bubble is no longer
 * popped, and deactivates its bubble.
 */
using UnityEngine;
using System.Collections;

public class TutorialSingleBubble : MonoBehaviour
{
	public GameObject myBubble;
	public TutorialBubble parentBubble;

	void Awake()
	{
		myBubble.transform.localScale = new Vector3(.05f,.05f,.05f);
		myBubble.renderer.enabled = false;
	}

	public IEnumerator OnTriggerEnter()
	{
		yield return StartCoroutine(Utilities.WaitForRealtime(0.8f)); // allow player to see sign before bubble overtakes screen
		myBubble.renderer.enabled = true;
		// The negative x in the target scale mirrors the bubble horizontally.
		iTween.ScaleTo(myBubble,iTween.Hash("scale",new Vector3(-19.63f,19.63f,19.63f), "time", 0.5f, "ignoretimescale", true));
		while(true)
		{
			if(!parentBubble.bubblePopped)
			{
				CloseBubble();
				break;
			}
			yield return null;
		}
	}

	void CloseBubble()
	{
		myBubble.SetActiveRecursively(false);
	}
}
