using UnityEngine;

// The truck's engine sound: its pitch follows the truck's speed, unless SlowAllAudio has taken it over.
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
		audio.pitch = Mathf.Lerp(idlePitch, topPitch, rigidbody.velocity.magnitude / topSpeed);
	}
}
