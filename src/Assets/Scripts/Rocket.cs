/*
 * Runs a timed rocket boost on a controlled car. Activate turns on the emitters, plays a sound and
 * runs Afterburn, which each frame lowers the car's centre of mass, boosts acceleration and sets
 * the first emitter's exhaust speed. CargoNetOnlyActivate uses CountTime for the same timing, with
 * no thrust or emitters. Near the end of either timer, Flash blinks the powerup's cargo net.
 * Deactivate restores the centre of mass and reports the finish to the powerup; entering edit mode
 * sets breakLoops, which ends the running loop on its next frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Rocket : MonoBehaviour {
	
	public JControlledCar jcontrolledcar;
	public float boostAmount;
	public ParticleEmitter[] emitters;
	
	public float rocketTime = 5f;
	
	public float rocketTimeEnding = 3f;
	
	float flashInterval = 0.2f; // in seconds.	
	float flashTime = 0.0f;
	
	public Powerup powerup;
	
	Vector3 oldCom, newCom;
	
	public AudioClip rocketSound, popSound;
	
	void Start() {
		// Centre of mass that Deactivate restores; newCom lowers it further while a timer runs.
		oldCom = new Vector3(0, -1.2f, 0.3f);
		
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if(editModeEntered) {
			breakLoops = true;
			Deactivate();
		}
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	public IEnumerator CargoNetOnlyActivate() {
		newCom = new Vector3(0, -2.0f, 0.3f);
		AudioManager.Singleton.Play(popSound, 0.72f);
		yield return StartCoroutine(CountTime(rocketTime));
		Deactivate();
	}
	
	public IEnumerator Activate() {
		newCom = new Vector3(0, -2.0f, 0.3f);
		
		foreach(ParticleEmitter pe in emitters) {
			pe.emit = true;	
		}
		
		AudioManager.Singleton.Play(rocketSound, 0.72f);
		
		// Stopping by name affects only a coroutine started with the string overload, as on the
		// next line, so a repeat activation restarts the timer instead of running two boosts.
		StopCoroutine("Afterburn");
		yield return StartCoroutine("Afterburn", rocketTime);
		Deactivate();
	}
	
	bool breakLoops = false;
	
	public IEnumerator Afterburn(float rocketTime) {
		float startTime = Time.time;		
	
		// Cleared on entry so a break request left over from an earlier run does not end this one
		// at once.
		breakLoops = false;

		while (Time.time - startTime < rocketTime) {
			jcontrolledcar.rigidbody.centerOfMass = newCom;

			// The exhaust leaves at -9 along z for the first 0.3 s, then at -3.
			if(Time.time - startTime < 0.3f) {
				Vector3 m = emitters[0].worldVelocity;
				m.z = -9f;
				emitters[0].worldVelocity = m;
			}
			else {
				Vector3 m = emitters[0].worldVelocity;
				m.z = -3f;
				emitters[0].worldVelocity = m;
			}
			
			// With the defaults rocketTime 5 and rocketTimeEnding 3, the last 2 seconds flash.
			if(Time.time - startTime > rocketTimeEnding) {
				Flash();
			}
			
			if(breakLoops) {
				// Flips the flag back to false, so the next loop starts unblocked.
				breakLoops = !breakLoops;
				break;
			}
			
			jcontrolledcar.ChangeCarAccelerationByFactor(boostAmount, true);
	
			yield return null;
		}
		
		// Reached both when the timer runs out and after a break, passing false where each frame
		// passed true.
		jcontrolledcar.ChangeCarAccelerationByFactor(boostAmount, false);
	}
	
	public IEnumerator CountTime(float timer) {
		float startTime = Time.time;
		breakLoops = false;
		
		while (Time.time - startTime < timer) {
			jcontrolledcar.rigidbody.centerOfMass = newCom;

			if(Time.time - startTime > rocketTimeEnding) {
				Flash();
			}
			
			if(breakLoops) {
				breakLoops = !breakLoops;
				break;
			}
			
			yield return null;
		}
	}
	
	public void Deactivate() {
		foreach(ParticleEmitter pe in emitters) {
			pe.emit = false;	
		}
		
		if(powerup) {
			powerup.powerupAccrued = false;
			powerup.DisablePowerupFinished();
		}
		
		jcontrolledcar.rigidbody.centerOfMass = oldCom;
	}
	
	public void Flash () {
		// Sums frame time, so the alpha toggles at most once per 0.2 s interval whatever the frame
		// rate.
		flashTime += Time.deltaTime;
		
        if (flashTime > flashInterval) {
			if(powerup) {
          		// An alpha of exactly 0.3 becomes 1 and any other alpha becomes 0.3; starting from
          		// 1, the first toggle gives 0.3.
          		powerup.cargoNet.renderer.material.color = 
	         		new Color(
		         	  powerup.cargoNet.renderer.material.color.r,
		         	  powerup.cargoNet.renderer.material.color.g,
		         	  powerup.cargoNet.renderer.material.color.b, 
		         	  powerup.cargoNet.renderer.material.color.a == 0.3f ? 1f : 0.3f);
			}
			
			flashTime = 0.0f;
        }
		
    }
}
