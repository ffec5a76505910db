using UnityEngine;

/// <summary>
/// Every callback is empty, so nothing happens while this tool is active.
/// </summary>
public class MoveTool : LevelEditorTool {

	/// <summary>
	/// Starts the new tool up.
	/// </summary>
	public override void Awake() {
	
	}

	/// <summary>
	/// Starts the new tool up.
	/// </summary>
	public override void Start() {
	
	}
	
	/// <summary>
	/// Called once per frame
	/// </summary>
	public override void Update() {

	}
	
	/// <summary>
	/// Renders the GUI of the Tool
	/// </summary>
	public override void DoGUI() {
	
	}
}
