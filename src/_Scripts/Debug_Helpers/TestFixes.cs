using UnityEngine;

public class TestFixes : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		JCar c = GameObject.Find("Car").GetComponent<JCar>();
		Rigidbody r = c.rigidbody;
		// This runs every frame, so the car's center of mass is set again each frame.
		r.centerOfMass = new Vector3(0, -1.2f, 0.2f);
	}
}
