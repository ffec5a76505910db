/*
 * Builds a seesaw from two child cubes. In play, the top cube is a dynamic body hinged to the
 * bottom one. In edit mode the hinge is removed, and the top is frozen at its original position
 * with a fixed tilt.
 */
using UnityEngine;

public class TeeterTotter : MonoBehaviour {
	
	GameObject top, bot;
	
	Vector3 topPos;
	
	void Awake() {
		top = transform.FindChild("cubeTOP").gameObject;
		bot = transform.FindChild("cubeBOT").gameObject;
		
		topPos = top.transform.localPosition;
		
		if(!Utilities.IsLevelEditor) {
			// Outside the editor no mode event ever arrives, so the play setup is applied here.
			HandleLevelEditorModeChanged(false);
		}
	}
	
	void Start() {
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if(editModeEntered) {
			DestroyHingeJoint();
			top.rigidbody.isKinematic = true;
			
			top.transform.localPosition = topPos;
			// 353 degrees about X is the same as -7, the resting tilt shown in edit mode.
			top.transform.localRotation = Quaternion.Euler(353, 0, 0);
		}
		else {
			top.rigidbody.isKinematic = false;
			CreateHingeJoint();
		}
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void CreateHingeJoint() {
		// Anchor and axis are in the top cube's local space, so it pivots about its X axis at z
		// 0.07.
		var joint = top.AddComponent<HingeJoint>();
		joint.connectedBody = bot.rigidbody;
		joint.anchor = new Vector3(0f, 0f, 0.07f);
		joint.axis = new Vector3(1f, 0f, 0f);
	}
	
	void DestroyHingeJoint() {
		var joint = top.GetComponent<HingeJoint>();
		if(joint != null) {
			Destroy(joint);
		}
	}
	
}
