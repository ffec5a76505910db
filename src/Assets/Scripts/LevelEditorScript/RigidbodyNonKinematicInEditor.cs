/*
 * Lets a physics object move in play mode and resets it whenever edit mode is entered. Awake
 * records the object's local position, rotation and scale. Entering edit mode stops its motion,
 * restores those values and makes it kinematic. Leaving edit mode makes it non-kinematic again.
 */
using UnityEngine;

public class RigidbodyNonKinematicInEditor : MonoBehaviour {
	Vector3 initialLocalPosition;
	Quaternion initialLocalRotation;
	Vector3 initialLocalScale;
	
	Transform t;


	void Awake () {
		t = transform;
		initialLocalPosition = t.localPosition;
		initialLocalRotation = t.localRotation;
		initialLocalScale = t.localScale;
	}
	
	void Start () {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		if (editModeEntered) {
			// Velocities are cleared so no motion carries over into the next play session.
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			
			t.localPosition = initialLocalPosition;
			t.localScale = initialLocalScale;
			t.localRotation = initialLocalRotation;
			
			rigidbody.isKinematic = true;
		}
		else {
			rigidbody.isKinematic = false;
			// Wakes the body so it starts simulating at once instead of staying asleep.
			rigidbody.WakeUp();
		}
	}
	
	void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
}
