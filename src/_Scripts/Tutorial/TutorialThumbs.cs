using UnityEngine;
using System.Collections;

public class TutorialThumbs : MonoBehaviour
{
	public GameObject leftThumbPrefab;
	public GameObject rightThumbPrefab;

	IEnumerator Start()
	{
		// Thumbs appear only on iOS and MeeGo. On other platforms the component removes itself at
		// once.
		if(Utilities.IsiOS || Utilities.IsMeeGo)
		{
			yield return new WaitForSeconds(0.6f); // allow player to see sign before bubble overtakes screen
			Instantiate(leftThumbPrefab);
			Instantiate(rightThumbPrefab);
		}
		Destroy(this); // only exists for its Start method
	}
}
