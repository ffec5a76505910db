/*
 * The first time a car-layer collider enters the trigger, each bird's sheet animation is enabled.
 * Each bird then rises by birdHeight while drifting at random along z, and is hidden when it gets
 * there. Awake records the start positions, so entering edit mode can put the birds back, show
 * them again and rearm the trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerBirds : MonoBehaviour {
	
	public SheetSingleAnimation[] birds;
	
	void Awake() {
		foreach(SheetSingleAnimation b in birds) {
			// Indices line up with birds; ResetBird relies on this to restore each position.
			birdPositions.Add(b.gameObject.transform.position);
		}
	}
	
	void Start() {
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if(editModeEntered) {
			ResetBird();
		}
	}

	bool completed, stopBird;

	void OnTriggerEnter(Collider colliderInfo) {
		if(completed) {
			return;
		}
		
		if(colliderInfo.gameObject.layer == Layers.carLayer) {
			foreach(SheetSingleAnimation b in birds) {
				b.isEnabled = true;
				StartCoroutine(Fly(b.gameObject));
			}
			completed = true;
		}
	}
	
	IEnumerator Fly(GameObject bird) {
		var t = bird.transform;
		
		float startYPosition = t.position.y;
		
		// A random drift of -10 to 10 units per second along z, chosen once per bird.
		float zOffset = Random.Range(-10f, 10f);
		
		// A single flag shared by all bird coroutines, so ResetBird stops every flight at once.
		stopBird = false;
		
		// Example: birdSpeed 0.1 and birdHeight 30 take 300 seconds to finish.
		while(t.position.y < startYPosition + birdHeight) {
			var newPos = t.position;
			newPos.y += birdSpeed * Time.deltaTime;
			newPos.z += zOffset * Time.deltaTime;
			t.position = newPos;
			
			if(stopBird) {
				yield break;
			}
			
			yield return null;
		}
		
		RemoveBird(bird);
	}
	
	public float birdHeight = 30f;
    public float birdSpeed = 0.1f;
	
	public List<Vector3> birdPositions = new List<Vector3>();
	
	void RemoveBird(GameObject bird) {
		bird.renderer.enabled = false;
	}
	
	void ResetBird() {
		for(int i = 0; i < birds.Length; i++) {
			if(birds[i] == null) {
				// Stops at the first null entry, leaving later birds and the flags untouched.
				return;
			}
			
			birds[i].isEnabled = false;
			birds[i].gameObject.transform.position = birdPositions[i];
		    birds[i].gameObject.renderer.enabled = true;
		    birds[i].ResetToBeginning();
			
			stopBird = true;
			completed = false;
		}
	}
	
}
