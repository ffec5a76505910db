/*
 * Test rig for comparing how rigidbodies behave against different ground colliders. Awake freezes
 * every active Rigidbody it finds and records each one's start position. Return launches them all
 * with a shared velocity, Right Shift cycles which collider object is active, and R puts them
 * back. The two arrays are filled together and indexed in parallel.
 */
using UnityEngine;

public class BoxVsMeshCollider : MonoBehaviour {
	
	Rigidbody[] rigidbodies;
	Vector3[] startPositions;
	public GameObject[] colliders;
	public Vector3 rbVelocity; 
	
	int colliderIdx = 0;

	void Awake() {
		rigidbodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
		startPositions = new Vector3[rigidbodies.Length];
		for( int i = 0; i < rigidbodies.Length; ++i ) {
			Rigidbody rb = rigidbodies[i];
			rb.isKinematic = true;
			startPositions[i] = rb.transform.position;
		}
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Return)) {
			LaunchSpheres();
		}

		if(Input.GetKeyDown(KeyCode.RightShift)) {
			SwitchColliders();
		}
		
		if( Input.GetKeyDown(KeyCode.R) ) {
			ResetRigidbodies();
		}
	}
	
	void LaunchSpheres() {
		foreach( Rigidbody rb in rigidbodies ) {
			rb.isKinematic = false;
			rb.velocity = rbVelocity; 
		}
	}
	
	void SwitchColliders() {
		colliders[colliderIdx].SetActiveRecursively( false );
		colliderIdx++;
		// Wraps back to the first collider, so with three entries the index runs 0, 1, 2, 0.
		if( colliderIdx == colliders.Length ) colliderIdx = 0;
		colliders[colliderIdx].SetActiveRecursively( true );
	}
	
	void ResetRigidbodies() {
		for( int i = 0; i < rigidbodies.Length; ++i ) {
			Rigidbody rb = rigidbodies[i];
			rb.transform.position = startPositions[i];
			rb.velocity = Vector3.zero;
			rb.isKinematic = true;
		}
	}
	
	void OnGUI() {
		GUILayout.Label( colliders[colliderIdx].name );
	}
}
