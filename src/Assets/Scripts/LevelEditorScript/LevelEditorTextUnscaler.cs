/*
 * Sets a text object's local x and y scale so that its world size undoes its parents' scaling, and
 * fixes z at 1.
 */
using UnityEngine;

public class LevelEditorTextUnscaler : MonoBehaviour {

	Vector3 startScale = new Vector3(0.6077f, 0.6077f, 0.6077f);

	// Use this for initialization
	void Start () {
		Vector3 parentScale = transform.lossyScale;
		Vector3 temp;
		temp.z = 1;
		// For example, a lossy y of 1.2154 gives a factor of 2, so the local y becomes 0.6077 / 2
		// = 0.30385.
		float scaleFactor = parentScale.y / startScale.y;
		temp.y = startScale.y / scaleFactor;
		scaleFactor = parentScale.x / startScale.x;
		temp.x = startScale.x / scaleFactor;
		transform.localScale = temp;
	}
}
