/*
 * Lowers the pitch of every AudioSource in the scene toward a floor, timed with
 * realtimeSinceStartup so the rate ignores Time.timeScale. ResetAudioPitches sets every pitch back
 * to 1 and turns carControlsAudioPitch back on for any source that has a JCar. A level editor mode
 * change stops the slowdown and resets the pitches.
 */
using UnityEngine;
using System.Collections;

public class SlowAllAudio : MonoBehaviour {

	public JCar jcar;
	
	public static SlowAllAudio singleton;

	void Awake() {
		singleton = this;	
	}

	void Start() {
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		stopSlowDown = true;
		ResetAudioPitches();
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	public bool stopSlowDown;
	
	public float pitchDownSpeed = 0.3f;
	
	public IEnumerator SlowAudio(float bottomBounds) {
		// Turned off here; ResetAudioPitches turns it back on for each JCar found on a source.
		jcar.carControlsAudioPitch = false;
		
		stopSlowDown = false;
		
		float audPitch = 1.0f;
		
		float lastRealTime = Time.realtimeSinceStartup;
		
		while (true) {
			// Re-queried every frame, so sources created during the slowdown are slowed too.
			AudioSource[] srcs = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
			
			float delta = Time.realtimeSinceStartup - lastRealTime;
			lastRealTime = Time.realtimeSinceStartup;
			
			// Example: pitchDownSpeed 0.3 and bottomBounds 0.5 give pitch 0.7 after 1 s of real
			// time, and the clamp holds it at 0.5 from about 1.67 s on.
			audPitch -= delta * pitchDownSpeed;
			audPitch = Mathf.Clamp(audPitch, bottomBounds, 1);
			
			foreach(AudioSource src in srcs){
				src.pitch = audPitch;
			}

			// The loop never ends on its own; it stays at the floor until stopSlowDown is set.
			if(stopSlowDown) {
				yield break;
			}
		
			yield return null;
		}
	}
	
	public void ResetAudioPitches() {
		AudioSource[] srcs = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		
		foreach (AudioSource src in srcs) {
			src.pitch = 1;
			if (src.GetComponent<JCar>() != null) {
				src.GetComponent<JCar>().carControlsAudioPitch = true;
			}
		}
	}
}
