/*
 * Draws editor gizmo lines from this object's camera to objects named "one" and "two" and labels
 * their distances on screen, looking both up by name on every call.
 */
using UnityEngine;

public class Stimulus : MonoBehaviour {

	GameObject one;
	GameObject two;

	public GUIStyle textStyle;

	void OnDrawGizmos () {

		GetRef();

		Gizmos.DrawLine (this.camera.transform.position, one.transform.position);
		Gizmos.DrawLine (this.camera.transform.position, two.transform.position);

	}

	void OnGUI () {

		GetRef();

		float distToOne = Vector3.Distance(this.camera.transform.position, one.transform.position);
		float distToTwo = Vector3.Distance(this.camera.transform.position, two.transform.position);

		GUILayout.Label ("One: " + distToOne, textStyle);
		GUILayout.Label ("Two: " + distToTwo, textStyle);

	}

	void GetRef ()  {

		one = GameObject.Find ("one");
		two = GameObject.Find ("two");

	}

}
