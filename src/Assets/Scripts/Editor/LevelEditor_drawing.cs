using UnityEngine;

/// <summary>
/// A Class that serves as the main source of editing for the levels
/// </summary>
public class LevelEditor_drawing : MonoBehaviour {
	/// <summary>
	/// The active LevelEditorTool to send the Update and GUI calls to
	/// </summary>
	LevelEditorTool activeTool;

	MoveTool moveTool = new MoveTool();
	SelectTool selectTool = new SelectTool();
	/// <summary>
	/// Tools are plain objects, so Unity never calls them. Their Awake and Start run only from this
	/// component's own callbacks.
	/// </summary>
	DrawTool drawTool = new DrawTool();
	
	/// <summary>
	/// Run before anything else
	/// </summary>
	void Awake() {
		// Every tool gets Awake and Start, but only activeTool receives Update and OnGUI.
		activeTool = selectTool;

		moveTool.Awake();
		selectTool.Awake();
		drawTool.Awake();
	}
	
	/// <summary>
	/// Run before the first update.
	/// </summary>
	void Start() {
		moveTool.Start();
		selectTool.Start();
		drawTool.Start();
	}
	
	/// <summary>
	/// Called once per frame
	/// </summary>
	void Update() {
		activeTool.Update();
	}
	
	/// <summary>
	/// Render phase
	/// </summary>
	void OnGUI() {
		activeTool.DoGUI();
	}

	/// <summary>
	/// Anticipate this level being played.
	/// </summary>
	void EnterPlayMode() {

	}

	/// <summary>
	/// Anticipate this level being edited.
	/// </summary>
	void EnterEditMode() {

	}
}
