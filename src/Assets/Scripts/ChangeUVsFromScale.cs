/*
 * Keeps a renderer's main texture tiling in step with the object's local Z and Y scale. Awake
 * records the starting scale and finds the renderer on this object or a child. UpdateUVs reads the
 * current tiling, replaces the components picked by the onlyAlter flags with scale times
 * multiplier, and can divide by the starting scale. Start applies it once after a frame and then
 * removes the component outside the level editor; inside the editor, Update reapplies it every
 * frame.
 */
using UnityEngine;
using System.Collections;

public class ChangeUVsFromScale : MonoBehaviour {
	
	public Vector2 textureScaleMultiplier = new Vector2(1f, 1f);
	
	public bool allowArbitraryStartingScale = true;
	
	Vector2 scale;
	
	Vector2 beginningObjectScale;
	
	public bool onlyAlterZScale;
	public bool onlyAlterYScale;
	
	public static ChangeUVsFromScale singleton;
	
	Renderer rend;
	
	void Awake() {
		singleton = this;
		
		// Local Z maps to texture X and local Y to texture Y; DivideVector2 uses this starting
		// scale to normalise the tiling.
		beginningObjectScale = new Vector2(transform.localScale.z, transform.localScale.y);
		rend = GetComponent<Renderer>();
		
		if(rend == null) {
			rend = GetComponentInChildren<Renderer>();
		}
		
		scale = rend.material.mainTextureScale;	
	}
	
	IEnumerator Start() {
		// Resumes on the next frame, so the first update runs after every Awake and Start of the
		// first frame.
		yield return null;
		UpdateUVs();
		
		if(!Utilities.IsLevelEditor) {
			Destroy(this);
		}
	}
	
	public void Update() {
		UpdateUVs();
	}
	
	public void UpdateUVs() {
		if(rend == null) {
			Debug.Log("NO rend FOUND. ABORTING.");
			return;
		}
		
		float newXScale, newYScale;
		
		var objectScale = transform.localScale;
		
		scale = rend.material.mainTextureScale;
		
		if(onlyAlterZScale) {
			newXScale = objectScale.z * textureScaleMultiplier.x;
			newYScale = scale.y;
		}
		else if(onlyAlterYScale) {
			newYScale = objectScale.y * textureScaleMultiplier.y;
			newXScale = scale.x;
		}
		else {
			newYScale = objectScale.y * textureScaleMultiplier.y;
			newXScale = objectScale.z * textureScaleMultiplier.x;
		}
		
		var textureScale = new Vector2(newXScale, newYScale);
		
		if(allowArbitraryStartingScale) {
			// Example: local z 4, starting z 2, multiplier x 1 gives tiling x 4 / 2 = 2, so the
			// tiling is 1 at the starting scale.
			textureScale = DivideVector2(textureScale, beginningObjectScale);
		}
		
		rend.material.SetTextureScale("_MainTex", textureScale);
	}
	
	Vector2 DivideVector2(Vector2 v1, Vector2 v2) {
		Vector2 val;
		float v1X = v1.x;
		float v2X = v2.x;
		float finX = v1X / v2X;
		
		v1X = v1.y;
		v2X = v2.y;
		float finY = v1X / v2X;
		
		// In single-axis modes the untouched component is the material's existing tiling, so it
		// passes through undivided.
		if(onlyAlterZScale) {
			finY = v1.y;
		}
		
		if(onlyAlterYScale) {
			finX = v1.x;
		}
		
		val = new Vector2(finX, finY);
		return val;
	}
}
