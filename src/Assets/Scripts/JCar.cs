/*
 * Sets the engine audio's pitch from the truck's speed on every frame.
 */
using UnityEngine;

public class JCar : MonoBehaviour {

	public bool carControlsAudioPitch = true;
	public float idlePitch = 0.8f;
	public float topPitch = 2f;
	public float topSpeed = 30f;

	void Update()
	{
		if (!carControlsAudioPitch) {
			return;
		}
		// Lerp clamps its factor to 0..1, so with the defaults a speed of 15 gives 0.8 + 1.2 × 0.5
		// = 1.4.
		audio.pitch = Mathf.Lerp(idlePitch, topPitch, rigidbody.velocity.magnitude / topSpeed);
	}
}
