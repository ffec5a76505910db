using UnityEngine;

/// <summary>
/// Base for editor tools; LevelEditor_drawing forwards its Unity callbacks to them.
/// </summary>
public abstract class LevelEditorTool {

	/// <summary>
	/// Starts the new tool up.
	/// </summary>
	public abstract void Awake();

	/// <summary>
	/// Starts the new tool up.
	/// </summary>
	public abstract void Start();
	
	/// <summary>
	/// Called once per frame
	/// </summary>
	public abstract void Update();
	
	/// <summary>
	/// Renders the GUI of the Tool
	/// </summary>
	public abstract void DoGUI();
}
