/*
 * Marks one editor tab as selected or not by swapping the renderer's material and setting the
 * tab's world x. Selected tabs sit at a different x from deselected ones, and both values are
 * shared by every tab.
 */
using UnityEngine;

public class Tab : MonoBehaviour {
	
	public TabItem[] tabItems;
	public Renderer tabRenderer;
	public Material selectedMaterial;
	public Material deselectedMaterial;
	
	static float selectedXPos = 107.8f;
	static float deselectedXPos = 110;
	
	Transform t;
	
	void Awake() {
		t = transform;
	}

	public void Select() {
		tabRenderer.sharedMaterial = selectedMaterial;
		Vector3 temp = t.position;
		temp.x = selectedXPos;
		t.position = temp;
	}
	
	public void Deselect() {
		tabRenderer.sharedMaterial = deselectedMaterial;
		Vector3 temp = t.position;
		temp.x = deselectedXPos;
		t.position = temp;
	}
}
