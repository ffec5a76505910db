/*
 * The first time a car-layer collider enters the trigger, the squirrel's animation is enabled. Go
 * then moves it from where it stands to squirrelEndPosition, with the lerp progress growing by
 * speed per second, and hides it on arrival. Entering edit mode restores its local position,
 * visibility and animation, and rearms the trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerSquirrel : MonoBehaviour {
	
	public SheetSingleAnimation squirrel;
	
	Vector3 squirrelPosition;
	
	public Transform squirrelEndPosition;
	
	public float speed = 0.1f;
	
	void Awake() {
		// Stored in local space; Go moves in world space, and ResetSquirrel restores this local
		// value.
		squirrelPosition = squirrel.gameObject.transform.localPosition;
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
			ResetSquirrel();
		}
	}

	bool completed, stopSquirrel;

	void OnTriggerEnter(Collider colliderInfo) {
		if(completed) {
			return;
		}
		
		if(colliderInfo.gameObject.layer == Layers.carLayer) {
			squirrel.isEnabled = true;
			StartCoroutine(Go(squirrel.gameObject));
			completed = true;
		}
	}
	
	IEnumerator Go(GameObject squirrel) {
		var t = squirrel.transform;
		
		Vector3 startPosition = t.position;
		
		stopSquirrel = false;
		
		// Starting at MaxValue makes the loop body run at least once.
		float dist = float.MaxValue;
		float progress = 0f;
			
		while(dist > 0.1f) {
			if(stopSquirrel) {
				yield break;
			}
			
			// Distance is measured before the move, so the loop ends one frame after the squirrel
			// is within 0.1.
			dist = Vector3.Distance(t.position, squirrelEndPosition.position);
			// Example: speed 0.1 brings progress to 1 after 10 s. Lerp clamps at 1, and the end
			// point is re-read every frame, so a moving target is followed.
			progress += Time.deltaTime * speed;
			t.position = Vector3.Lerp(startPosition, squirrelEndPosition.position, progress);
			
			yield return null;
		}
		
		RemoveSquirrel(squirrel);
	}
	
	void RemoveSquirrel(GameObject squirrel) {
		squirrel.renderer.enabled = false;
	}
	
	void ResetSquirrel() {
		if(squirrel == null) {
			return;
		}
		
		squirrel.isEnabled = false;
		squirrel.gameObject.transform.localPosition = squirrelPosition;
	    squirrel.gameObject.renderer.enabled = true;
	    squirrel.ResetToBeginning();
		
		stopSquirrel = true;
		completed = false;
	}
	
}
