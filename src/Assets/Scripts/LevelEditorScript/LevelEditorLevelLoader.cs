/*
 * Removes itself outside the Unity editor. Inside the editor and in the level editor scene, it
 * subscribes to the level editor's mode changes and unsubscribes when destroyed.
 */
using UnityEngine;

public class LevelEditorLevelLoader : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		if (!Application.isEditor) {
			Destroy(this);
		}
	}
	
	void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;	
		}
	}
	
	void  HandleLevelEditorModeChanged (bool editModeEntered)
	{
	}
	
	void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;	
		}
	}
}
