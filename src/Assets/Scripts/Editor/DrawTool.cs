using UnityEngine;
using BrassMonkey;
using System.Collections.Generic;

/// <summary>
/// Draws terrain with the right mouse button. A stroke may only start right of the start tile, and
/// points are added only while the mouse moves further along +z.
/// </summary>
public class DrawTool : LevelEditorTool {
	LinkedList<Vector3> allPoints;

	// a list of linepoints for the current stroke.
	LinkedList<Vector3> currentStrokePoints;

	///<summary> True if the user is drawing, false otherwise.</summary>
	bool draw;

	/// <summary>
	/// Defines how far the mouse needs to have moved from the previous line point in order to add another point to the line.
	/// </summary>
	public float linePointDistance;
	/// <summary>
	/// Squared once in Awake so the per-frame check needs no square root; e.g. 0.5 becomes 0.25.
	/// Changing linePointDistance after Awake has no effect.
	/// </summary>
	float linePointDistanceSquared;

	Vector3 lastLinePoint;


	Mesh generatedFrontMesh;
	Mesh generatedCollisionMesh;

	// a blank tile prefab that is used as the main reference for terrain
	public GameObject groundGO;
	public Transform groundT;

	// the front of the terrain mesh
	public GameObject frontGO;
	public MeshFilter frontMeshFilter;

	// the collidable segment
	public GameObject collisionGO;
	public MeshCollider collisionMeshCollider;

	public GameObject tempDrawGroundTilePrefab;
	GameObject tempGroundGO;

	Transform tempGroundT;

	MeshFilter tempFrontMeshFilter;
	Mesh tempGeneratedFrontMesh;



	Vector3 startPointRightEnd;

	float noDrawRegionEdge;

	///<summary>Used to position the mouse in world space to the correct 2d plane</summary>
	public float drawXDepth;

	///<summary>the main camera or another camera</summary>
	public Camera cam;

	///<summary>The transform of the camera being used</summary>
	Transform camT;

	/// <summary>
	/// The depth the front of the mouse-drawn mesh should be extruded
	/// </summary>
	public float frontMeshHeight;
	
	/// <summary>
	/// The depth the collision mesh of the mouse-drawn mesh should be extruded
	/// </summary>
	public float collisionMeshDepth;


	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake () {
		allPoints = new LinkedList<Vector3>();
		currentStrokePoints = new LinkedList<Vector3>();
		camT = cam.transform;
		linePointDistanceSquared = linePointDistance * linePointDistance;

		// Needs a GameObject at /Level/startWithCollider carrying a GroundTile; Find returns null
		// otherwise and the next line throws.
		GameObject firstTile = GameObject.Find("/Level/startWithCollider");
		Transform firstTileT = firstTile.transform;
		Vector3 pos = firstTileT.position;
		GroundTile gt = firstTile.GetComponent<GroundTile>();

		// Right end of the start tile: its position moved along z by ScaledLength. Presses at or
		// left of this z do not start a stroke.
		startPointRightEnd = pos + new Vector3(0, 0, gt.ScaledLength);
		noDrawRegionEdge = startPointRightEnd.z;

		allPoints.AddFirst(startPointRightEnd);
	}

	public override void Start () {

	}



	public override void DoGUI () {

	}

	public override void Update () {
		if(Input.GetMouseButtonDown(1)) {
			Vector3 mp = ScreenToWorld(Input.mousePosition);

			// Set on every press, so a press inside the no-draw region also stops the hold and
			// release branches.
			draw = mp.z > noDrawRegionEdge;

			if(draw) {
				StartDraw();
			}
		}
		else if(Input.GetMouseButton(1) && draw) {
			Vector3 mp = ScreenToWorld(Input.mousePosition);
			
			// bail out if the mouse has moved backwards in 2d space.
			if(mp.z > lastLinePoint.z) {
				Vector3 fromToLast = mp - lastLinePoint;

				// if the mouse has moved far enough to make a new line point
				if(fromToLast.sqrMagnitude > linePointDistanceSquared) {
					// make a new line point and store it
					currentStrokePoints.AddLast(new LinkedListNode<Vector3>(lastLinePoint = mp));

					// After StartDraw Count is 1, so the first added point (Count 2) builds the
					// mesh, and every later point appends one quad.
					if(currentStrokePoints.Count > 2 ) {

						// use the last point to extend the temporary front mesh.
						AppendToExtrudedMesh(tempGeneratedFrontMesh, tempGroundT.position, lastLinePoint, Vector3.down, frontMeshHeight, false);
					}
					else {
						tempGeneratedFrontMesh = CreateExtrudedMesh(currentStrokePoints,Vector3.down,frontMeshHeight, Vector3.zero);
					}

					tempFrontMeshFilter.mesh = tempGeneratedFrontMesh;
				}
			}
		}
		else if(Input.GetMouseButtonUp(1) && draw) {
			EndDraw();
		}
	}

	private void StartDraw() {
		Vector3 mousePos = ScreenToWorld(Input.mousePosition);
		lastLinePoint = mousePos;
		currentStrokePoints.AddFirst(new LinkedListNode<Vector3>(mousePos));
		// Placed at the first stroke point so the mesh's local coordinates line up with the tile.
		tempGroundGO = GameObject.Instantiate(tempDrawGroundTilePrefab, mousePos, Quaternion.identity) as GameObject;
		tempGroundT = tempGroundGO.transform;

		tempFrontMeshFilter = tempGroundT.FindChild("front").GetComponent<MeshFilter>();
	}

	private void EndDraw() {
		draw = false;

		// destroy the temp drawing ground tile
		GameObject.Destroy(tempGroundGO);
		// A Mesh created in code is not freed with its GameObject, so it is destroyed explicitly.
		GameObject.Destroy(tempGeneratedFrontMesh);
		tempGroundGO = null;
		tempGroundT = null;
		tempFrontMeshFilter = null;
		tempGeneratedFrontMesh = null;

		// the point on the left end is considered the start point
		// and the one on the right is the end.
		float startZ = currentStrokePoints.First.Value.z;
		float endZ = currentStrokePoints.Last.Value.z;
		LinkedListNode<Vector3> node = null;

		// it is possible for us to draw over our starting tile, so bridge the gap.
		for(node = allPoints.First; node != null; node = node.Next) {
			if(node.Value.z > startZ) {
				node = node.Previous;
				break;
			}
		}

		node = allPoints.Last;

		for(node = allPoints.Last; node != null; node = node.Previous) {
			if(node.Value.z < endZ) {
				node = node.Next;
				break;
			}
		}

		if(frontGO != null) {
			WorldUVMesh.UVMesh(frontGO);
		}
		frontGO = null;
		frontMeshFilter = null;
		collisionGO = null;
		collisionMeshCollider = null;
		// Emptying the list lets the next StartDraw begin a fresh stroke with AddFirst.
		currentStrokePoints.Clear();
	}


	/// <summary>
	/// Adds two more points to the given mesh's vertices, moving down the extrudeDirection by -extrudeDistance.
	/// </summary>
	private void AppendToExtrudedMesh(Mesh mesh, Vector3 worldPos, Vector3 point, Vector3 extrudeDirection, float extrudeDistance, bool reverseWinding) {
		if(mesh == null) {
			return;
		}

		Vector3[] vertices = mesh.vertices;
		int numVertices = vertices.Length + 2;
		Vector3[] newVertices = new Vector3[numVertices];
		vertices.CopyTo(newVertices,0);

		Vector2[] uv = mesh.uv;
		Vector2[] newUV = new Vector2[numVertices];
		// UVs of the new vertices stay zero.
		uv.CopyTo(newUV,0);

		int[] triangles = mesh.triangles;
		int numTriangleVertices = triangles.Length + 6;
		int[] newTriangles = new int[numTriangleVertices];
		triangles.CopyTo(newTriangles,0);

		newVertices[numVertices - 2] = (point - worldPos);
		newVertices[numVertices - 1] = ((point + (extrudeDirection * extrudeDistance)) - worldPos);

		// whether ot reverse the winding order of the triangles.
		if(reverseWinding) {
			newTriangles[numTriangleVertices - 6] = numVertices - 3;
			newTriangles[numTriangleVertices - 5] = numVertices - 1;
			newTriangles[numTriangleVertices - 4] = numVertices - 4;
			newTriangles[numTriangleVertices - 3] = numVertices - 1;
			newTriangles[numTriangleVertices - 2] = numVertices - 2;
			newTriangles[numTriangleVertices - 1] = numVertices - 4;
		}
		else {
			// Same order as CreateExtrudedMesh, (n-4, n-1, n-3) and (n-4, n-2, n-1), so appended
			// quads face the same way.
			newTriangles[numTriangleVertices - 6] = numVertices - 4;
			newTriangles[numTriangleVertices - 5] = numVertices - 1;
			newTriangles[numTriangleVertices - 4] = numVertices - 3;
			newTriangles[numTriangleVertices - 3] = numVertices - 4;
			newTriangles[numTriangleVertices - 2] = numVertices - 2;
			newTriangles[numTriangleVertices - 1] = numVertices - 1;
		}

		// Vertices must be set before triangles, since Unity rejects indices beyond the current
		// vertex count.
		mesh.vertices = newVertices;
		mesh.triangles = newTriangles;
		mesh.uv = newUV;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Extrudes the given mesh
	/// </summary>
	private Mesh CreateExtrudedMesh(LinkedList<Vector3> points, Vector3 extrudeDirection, float extrudeDistance, Vector3 offset) {
		if(points.Count < 2) {
			return new Mesh();
		}

		Mesh mesh = new Mesh();

		int numVertices = points.Count * 2;
		Vector3[] vertices = new Vector3[numVertices];
		Vector2[] uv = new Vector2[numVertices];
		// Two triangles per segment: 3 points give 6 vertices and (6 - 2) * 3 = 12 indices.
		int[] triangles = new int[(numVertices - 2) * 3];
		int i = 0;
		for(LinkedListNode<Vector3> point = points.First; point != null; point = point.Next) {
			vertices[i++] = point.Value - points.First.Value + offset;
			vertices[i++] = (point.Value + (extrudeDirection * extrudeDistance)) - points.First.Value + offset;
		}
		
		i = 0;
		// Quad j uses top j, bottom j+1, next top j+2 and next bottom j+3.
		for(int j = 0; j < numVertices - 2; j += 2) {
			triangles[i++] = j;
			triangles[i++] = j + 3;
			triangles[i++] = j + 1;
			triangles[i++] = j;
			triangles[i++] = j + 2;
			triangles[i++] = j + 3;
		}
		
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}


	private Vector3 ScreenToWorld(Vector3 mousePos) {
		// The z passed to ScreenToWorldPoint is the distance in front of the camera. For a camera
		// facing -x, this lands the point on the plane x = drawXDepth.
		mousePos.z = camT.position.x - drawXDepth;
		return cam.ScreenToWorldPoint(mousePos);

	}
}
