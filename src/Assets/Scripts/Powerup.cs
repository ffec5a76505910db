/*
 * Tracks whether the truck has picked up a rocket powerup and fires it. AttemptFirePowerup shows
 * the cargo net and starts a coroutine on the rocket, and DisablePowerupFinished hides the net and
 * allows the next firing. In the level editor, leaving edit mode clears the pickup.
 */
using UnityEngine;

public class Powerup : MonoBehaviour {

	public bool powerupAccrued;
	public Rocket rocket;
	public GameObject cargoNet;
	public bool cargoNetOnly;

	private bool firing;

	void Start()
	{
		cargoNet.renderer.enabled = false;

		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}

	void HandleLevelEditorModeChanged(bool editModeEntered)
	{
		if (!editModeEntered) {
			powerupAccrued = false; // a new run
		}
	}

	void OnTriggerEnter(Collider col)
	{
		// Any collider whose name starts with "rocket" counts as a pickup.
		if (col.gameObject.name.StartsWith("rocket")) {
			powerupAccrued = true;
		}
	}

	void OnDestroy()
	{
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	public void AttemptFirePowerup()
	{
		// While firing is set, further calls do nothing until DisablePowerupFinished clears it.
		if (!powerupAccrued || firing) {
			return;
		}
		firing = true;

		Color c = cargoNet.renderer.material.color;
		// Alpha is forced to 1 so the net shows fully opaque, whatever alpha it was left at.
		cargoNet.renderer.material.color = new Color(c.r, c.g, c.b, 1f);
		cargoNet.renderer.enabled = true;

		if (cargoNetOnly) {
			// The coroutine runs on the rocket's component, not on this one.
			rocket.StartCoroutine(rocket.CargoNetOnlyActivate());
		}
		else {
			rocket.StartCoroutine(rocket.Activate());
		}
	}

	public void DisablePowerupFinished()
	{
		firing = false;
		cargoNet.renderer.enabled = false;
	}
}
