/*
 * An explosive block that blows up when a car or immigrant-layer body hits it faster than
 * impactForExplosion. It spawns the explosion particles, hides itself and makes its collider a
 * trigger. It cuts a car's forward speed, then pushes the other body with an explosion force that
 * is much smaller for immigrants. In the level editor, entering edit mode restores its visible,
 * solid, kinematic starting pose; leaving edit mode hands it back to physics.
 */
using UnityEngine;

public class TNT : MonoBehaviour {
	
	public GameObject explosionPrefab;
	
	public AudioClip tntSound;
	
	public float impactForExplosion;
	
	public float explosionForce;
	public float explosionRadius;
	
	Vector3 initialRotation;
	
	Rigidbody rb;
	
	void Awake() {
		// Kept as Euler angles so edit mode can rebuild the starting rotation.
		initialRotation = transform.localRotation.eulerAngles;
		rb = rigidbody;
	}
	
	void Start() {
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if(editModeEntered) {
			collider.isTrigger = false;
			renderer.enabled = true;
			
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			// Resets to zero local position, so the parent places the block.
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler(initialRotation);
			
			rb.isKinematic = true;
		}
		else {
			rb.isKinematic = false;
			rb.WakeUp();
		}
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void OnCollisionEnter(Collision col) {
		if(col.gameObject.layer == Layers.carLayer || col.gameObject.layer == Layers.immigrantLayer) {
			var vel = col.relativeVelocity.magnitude;
			
			// Example: with impactForExplosion 5, a hit at relative speed 6 explodes and one at 4
			// does not.
			if(vel > impactForExplosion) {
				// Guards the contacts[0] read below.
				if(col.contacts != null && col.contacts.Length > 0) {
					Explode(col.rigidbody, col.contacts[0].point, col.gameObject.layer == Layers.immigrantLayer);
				}
			}
		}
	}
	
	void Explode(Rigidbody otherRb, Vector3 contactPoint, bool isImmigrant) {
		var explosion = Instantiate(explosionPrefab, transform.position, Quaternion.identity) as GameObject;
		var emitter = explosion.GetComponent<ParticleEmitter>();
	    emitter.Emit();
		
		// Once the collider is a trigger, collisions no longer reach OnCollisionEnter, so the
		// block cannot explode again until edit mode restores it.
		collider.isTrigger = true;
		renderer.enabled = false;
		
		if(!isImmigrant) {
			var otherVel = otherRb.velocity;
			// A car keeps 30% of its z velocity before the push.
			otherVel.z *= 0.3f;
			otherRb.velocity = otherVel;
		}
		
		var randomPitch = Random.Range(0.5f, 1.5f);
		var randomVol = Random.Range(0.5f, 0.75f);
		AudioManager.Singleton.Play(tntSound, randomVol, randomPitch);
		
		if(isImmigrant) {
			// Immigrants get 3% of the force; both pushes use an upwards modifier of 3.
			otherRb.AddExplosionForce(explosionForce * 0.03f, contactPoint, explosionRadius, 3f);
		}
		else {
			otherRb.AddExplosionForce(explosionForce, contactPoint, explosionRadius, 3f);
		}
	}
}
