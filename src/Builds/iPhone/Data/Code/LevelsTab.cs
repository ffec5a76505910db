/*
 * Moves a tab between two fixed local depths, -0.1 at front and 0.1 at back, and swaps its paper
 * material between active and inactive. Only local z changes, so x and y stay as they are.
 */
using UnityEngine;

public class LevelsTab : MonoBehaviour {

	private const float frontZPosition = -0.1f;
	private const float backZPosition = 0.1f;
	
	
	public Renderer paperRenderer;
	public Renderer buttonRenderer;
	public Material paperActiveMaterial;
	public Material paperInactiveMaterial;
	
	private Transform t;
	
	void Awake() {
		t = transform;
	}
	
	public void BringToFront() {
		Vector3 position = t.localPosition;
		position.z = frontZPosition;
		t.localPosition = position;
		
		paperRenderer.sharedMaterial = paperActiveMaterial;
	}
	
	public void BringToBack() {
		Vector3 position = t.localPosition;
		position.z = backZPosition;
		t.localPosition = position;
		
		paperRenderer.sharedMaterial = paperInactiveMaterial;
	}
}
