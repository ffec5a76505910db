/*
 * Each physics step keeps only the body's x rotation and zeroes y and z.
 */
using UnityEngine;

public class FixRotation2d : MonoBehaviour {
	void FixedUpdate () {
		rigidbody.rotation = Quaternion.Euler(new Vector3(rigidbody.rotation.eulerAngles.x,0,0));
	}
}
