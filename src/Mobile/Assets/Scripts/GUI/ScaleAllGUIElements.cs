using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scales GUITextures(which use pixel inset size) based on ratio of current resolution to default resolution. 
/// </summary>
public class ScaleAllGUIElements : MonoBehaviour
{	
	/// <summary>
	/// The default resolution for setting UI element sizes as of making this script (saved for record).
	/// </summary>
	public Vector2 defaultResolution;

    public bool waitBeforeScale;
    public float waitTime;

    public GameObject[] itemsToActivate;
	
/// <summary>
/// Start this instance.
/// </summary>
	void Awake ()
    {
        if(this.waitBeforeScale) {
            StartCoroutine(this.WaitAndScale());
        }
        else {
            ScaleGUIElements();
        }
	}
	
/// <summary>
/// Waits to Scale GUITextures. Useful when awake method executes before the resolution is correctly set (when using gui textures that use
/// pixelInset)
/// </summary>
	private IEnumerator WaitAndScale() 
	{
        yield return new WaitForSeconds(this.waitTime);

        // These objects are active only while scaling runs, so FindObjectsOfType, which finds only
        // active objects, also scales their GUITextures.
        this.EnableCertainDeactivatedObjects(true);
        this.ScaleGUIElements();
        this.EnableCertainDeactivatedObjects(false);
    }

    private void EnableCertainDeactivatedObjects(bool enable)
    {
        foreach(GameObject item in this.itemsToActivate) {
            // SetActiveRecursively also switches every child object.
            item.SetActiveRecursively(enable);
        }
    }

/// <summary>
/// Scales GUI elements in the scene. If the current resolution is the same as default resolution, then no scaling is done.
/// </summary>
    private void ScaleGUIElements()
    {
        // With waitBeforeScale off this runs in Awake, so Screen must already report the final
        // resolution.
        Vector2 currentResolution = new Vector2(Screen.width, Screen.height);

        //returns if current resolution matches default resolution
        if(Mathf.Approximately(currentResolution.x, this.defaultResolution.x) && Mathf.Approximately(currentResolution.y, this.defaultResolution.y)) {
            Debug.Log("Current resolution matches default resolution. No need to scale GUITextures.");
            return;
        }

        Debug.Log("Default res: " + this.defaultResolution.ToString() + " Current res: " + currentResolution.ToString() + " - Scaling GUITextures.");

        // For example, a 960x640 default on a 480x320 screen gives ratio (0.5, 0.5), so an inset
        // of 100x50 at (20, 10) becomes 50x25 at (10, 5).
        Vector2 ratio = new Vector2(currentResolution.x / this.defaultResolution.x, currentResolution.y / this.defaultResolution.y);

        GUITexture[] existingGUITextures = FindObjectsOfType(typeof(GUITexture)) as GUITexture[];

        //scales all existing UIElements
        foreach(GUITexture item in existingGUITextures) {
            Rect rectangle = item.pixelInset;

            rectangle.width *= ratio.x;
            rectangle.height *= ratio.y;

            // Position is scaled as well as size, so gaps between elements keep their proportion.
            rectangle.x *= ratio.x;
            rectangle.y *= ratio.y;

            item.pixelInset = rectangle;
        }
    }
}//class ScaleAllGUIElements
