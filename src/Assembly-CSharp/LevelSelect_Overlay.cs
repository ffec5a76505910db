/*
 * Reshapes a two-material overlay mesh so one material slot frames a highlighted area given as
 * world bounds. SetHighlightArea turns four corners of those bounds into fractions of the
 * overlay's own world bounds, recorded in Awake, and writes the mapped positions into fixed vertex
 * indices; ResetHighlightArea restores the vertices saved in Awake. The corner mapping uses the
 * x–y plane on the main menu and the z–y plane in a game level. The last instance to run Awake
 * becomes the static singleton.
 */
using UnityEngine;

public class LevelSelect_Overlay : MonoBehaviour {
	
	#region inspector
	public Material[] highlightMaterials;
	public int highlightMaterialIndex;
	#endregion
	
	/// <summary>
	/// Each corner position is written to both vertex indices listed for it.
	/// </summary>
	private int[] topLeftVectorIndices = new int[] { 5, 9 };
	private int[] topRightVectorIndices = new int[] { 4, 8 };
	private int[] bottomLeftVectorIndices = new int[] { 7, 10 };
	private int[] bottomRightVectorIndices = new int[] { 6, 11 };
	/// <summary>
	/// Local ranges the corner fractions are mapped onto: 0 gives the low end, 1 the high end, 0.5
	/// gives 0.
	/// </summary>
	private Vector2 xPosRange = new Vector2(-0.75f, 0.75f);
	private Vector2 yPosRange = new Vector2(-0.5f, 0.5f);
	public static float defaultAlpha = 0.721f;
	private Mesh mesh;
	private Renderer rend;
	private Bounds myBounds;
	private Vector3[] originalVertices;
	public static LevelSelect_Overlay singleton;
	#region awake and call methods
	private void Awake() {
		singleton = this;
		mesh = GetComponent<MeshFilter>().mesh;
		// Copy of the starting vertices, kept for ResetHighlightArea.
		originalVertices = mesh.vertices;
		rend = renderer;
		// World bounds of the overlay as they were in Awake; later moves or scaling of the overlay
		// do not change them.
		myBounds = rend.bounds;
	}
	
	public void SetHighlightArea(HighlightType type, Bounds bounds) {
		//enable so the material assignments go through
		rend.enabled = true;
		
		//calculate the correct material and assign it to the renderer
		Material mat = highlightMaterials[(int)type];
		// HighlightType.All puts the same material on both slots and leaves the vertices
		// unchanged; other types replace only the slot at highlightMaterialIndex.
		if (type == HighlightType.All) {
			rend.materials = new Material[] { mat, mat };
		} else {
			// The materials array is assigned back whole, since editing the returned array alone
			// does not change the renderer.
			Material[] sharedMats = rend.materials;
			sharedMats[highlightMaterialIndex] = mat;
			rend.materials = sharedMats;
			
			//prepare vertices for addition
			Vector3[] meshVertices = mesh.vertices;
			Vector3 minTop = Vector3.zero;
			Vector3 maxTop = Vector3.zero;
			Vector3 minBottom = Vector3.zero;
			Vector3 maxBottom = Vector3.zero;
			
			// On the main menu the corners lie in the x–y plane at the bounds' min z; in a game
			// level they lie in the z–y plane at the bounds' min x, with the max-z edge as the
			// left side. In any other scene every corner stays zero, uvPoint stays zero, and all
			// four corners land at (-0.75, -0.5, 0).
			if (Utilities.IsMainMenu) {
				minTop = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
				maxTop = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
				minBottom = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
				maxBottom = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
			} else if (Utilities.IsGameLevel) {
				minTop = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
				maxTop = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
				minBottom = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
				maxBottom = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
			}
			
			//prepare point and lerped vector holders
			Vector2 uvPoint = Vector2.zero;
			Vector3 lerpedVector = Vector3.zero;
			
			//determine the uv coordinates for each point for the new vertices,
			//then lerp to get the new vector for those vertices.
			if (Utilities.IsMainMenu) {
				uvPoint = new Vector2((minTop.x - myBounds.min.x) / myBounds.size.x, (minTop.y - myBounds.min.y) / myBounds.size.y);
			} else if (Utilities.IsGameLevel) {
				uvPoint = new Vector2(-(minTop.z - myBounds.max.z) / myBounds.size.z, (minTop.y - myBounds.min.y) / myBounds.size.y);
			}
			lerpedVector = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, uvPoint.x),
										Mathf.Lerp(yPosRange.x, yPosRange.y, uvPoint.y), 0f);
			for (int i = 0; i < topLeftVectorIndices.Length; i++) {
				meshVertices[topLeftVectorIndices[i]] = lerpedVector;
			}
			
			if (Utilities.IsMainMenu) {
				uvPoint = new Vector2((maxTop.x - myBounds.min.x) / myBounds.size.x, (maxTop.y - myBounds.min.y) / myBounds.size.y);
			} else if (Utilities.IsGameLevel) {
				uvPoint = new Vector2(-(maxTop.z - myBounds.max.z) / myBounds.size.z, (maxTop.y - myBounds.min.y) / myBounds.size.y);
			}
			lerpedVector = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, uvPoint.x),
										Mathf.Lerp(yPosRange.x, yPosRange.y, uvPoint.y), 0f);
			for (int i = 0; i < topRightVectorIndices.Length; i++) {
				meshVertices[topRightVectorIndices[i]] = lerpedVector;
			}
			
			if (Utilities.IsMainMenu) {
				uvPoint = new Vector2((minBottom.x - myBounds.min.x) / myBounds.size.x, (minBottom.y - myBounds.min.y) / myBounds.size.y);
			} else if (Utilities.IsGameLevel) {
				uvPoint = new Vector2(-(minBottom.z - myBounds.max.z) / myBounds.size.z, (minBottom.y - myBounds.min.y) / myBounds.size.y);
			}
			lerpedVector = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, uvPoint.x),
										Mathf.Lerp(yPosRange.x, yPosRange.y, uvPoint.y), 0f);
			for (int i = 0; i < bottomLeftVectorIndices.Length; i++) {
				meshVertices[bottomLeftVectorIndices[i]] = lerpedVector;
			}
			
			if (Utilities.IsMainMenu) {
				uvPoint = new Vector2((maxBottom.x - myBounds.min.x) / myBounds.size.x, (maxBottom.y - myBounds.min.y) / myBounds.size.y);
			} else if (Utilities.IsGameLevel) {
				uvPoint = new Vector2(-(maxBottom.z - myBounds.max.z) / myBounds.size.z, (maxBottom.y - myBounds.min.y) / myBounds.size.y);
			}
			lerpedVector = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, uvPoint.x),
										Mathf.Lerp(yPosRange.x, yPosRange.y, uvPoint.y), 0f);
			for (int i = 0; i < bottomRightVectorIndices.Length; i++) {
				meshVertices[bottomRightVectorIndices[i]] = lerpedVector;
			}
			
			// Assigning the edited array back is what updates the mesh.
			mesh.vertices = meshVertices;
		}
	}
	
	/// <summary>
	/// Restores the full overlay: the saved vertices and the first highlight material on both
	/// slots.
	/// </summary>
	public void ResetHighlightArea() {
		rend.enabled = true;
		mesh.vertices = originalVertices;
		Material mat = highlightMaterials[0];
		rend.materials = new Material[] { mat, mat };
	}
	
	/// <summary>
	/// Sets alpha on every material slot while keeping each color's RGB.
	/// </summary>
	public void SetAlpha(float alpha) {
		for (int i = 0; i < rend.materials.Length; i++) {
			Material mat = rend.materials[i];
			Color c = mat.color;
			c.a = alpha;
			mat.color = c;
		}
	}
	
	public void Hide() {
		rend.enabled = false;
	}
	#endregion
}
