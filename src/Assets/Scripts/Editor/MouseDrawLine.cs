using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each right-button stroke spawns its own tile, whose front and collision meshes grow while
/// drawing. There are no direction or region limits.
/// </summary>
public class MouseDrawLine : MonoBehaviour {
	LinkedList<Vector3> linePoints;

	/// <summary>
	/// Defines how far the mouse needs to have moved from the previous line point in order to add another point to the line.
	/// </summary>
	public float linePointDistance;
	float linePointDistanceSquared;

	Vector3 lastLinePoint;


	Mesh generatedFrontMesh;
	Mesh generatedCollisionMesh;

	GameObject go;
	Transform t;
	GameObject frontGO;
	MeshFilter frontMeshFilter;
	GameObject collisionGO;
	MeshCollider collisionMeshCollider;



	///<summary>Used to position the mouse in world space to the correct 2d plane</summary>
	public float drawXDepth;

	///<summary>the main camera or another camera</summary>
	public Camera cam;

	///<summary>The transform of the camera being used</summary>
	Transform camT;

	public GameObject blankGroundTilePrefab;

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
	private void Awake() {
		linePoints = new LinkedList<Vector3>();
		camT = cam.transform;
		linePointDistanceSquared = linePointDistance * linePointDistance;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		if(Input.GetMouseButtonDown(1)) {
			// The first point only. The tile is created on the next point, since a mesh needs two.
			linePoints.AddFirst(new LinkedListNode<Vector3>(lastLinePoint = ScreenToWorld(Input.mousePosition)));
		}
		else if(Input.GetMouseButton(1)) {
			Vector3 mousePos = ScreenToWorld(Input.mousePosition);
			Vector3 fromToLast = mousePos - lastLinePoint;

			if(fromToLast.sqrMagnitude > linePointDistanceSquared) {
				linePoints.AddLast(new LinkedListNode<Vector3>(lastLinePoint = mousePos));

				// A null frontGO means this stroke has no tile yet.
				if(frontGO == null) {
					Vector3 worldPos = linePoints.First.Value;

					go = GameObject.Instantiate(blankGroundTilePrefab, worldPos, Quaternion.identity) as GameObject;
					t = go.transform;
					frontGO = go.transform.FindChild("front").gameObject;
					frontMeshFilter = frontGO.GetComponent<MeshFilter>();
					// The prefab must have a "front" child with a MeshFilter and a
					// "ground_colMesh_nomesh" child with a MeshCollider, or these lines throw.
					collisionGO = go.transform.FindChild("ground_colMesh_nomesh").gameObject;
					collisionMeshCollider = collisionGO.GetComponent<MeshCollider>();
					generatedFrontMesh = CreateExtrudedMesh(linePoints,Vector3.down,frontMeshHeight, Vector3.zero);
					// The collision strip extrudes along +x for depth, while the front extrudes
					// downward for height.
					generatedCollisionMesh = CreateExtrudedMesh(linePoints,Vector3.right,collisionMeshDepth, Vector3.zero);
				}
				else {
					// Vertices are relative to the tile placed at the first point, matching
					// CreateExtrudedMesh's origin.
					AppendToExtrudedMesh(generatedFrontMesh,t.position,linePoints.Last.Value,Vector3.down,frontMeshHeight,false);
					AppendToExtrudedMesh(generatedCollisionMesh,t.position,linePoints.Last.Value,Vector3.right,collisionMeshDepth,false);
				}

				frontMeshFilter.mesh = generatedFrontMesh;
				// Clearing first makes the collider take the mesh anew after its vertices changed.
				collisionMeshCollider.sharedMesh = null;
				collisionMeshCollider.sharedMesh = generatedCollisionMesh;
			}
		}
		else if(Input.GetMouseButtonUp(1)) {
			// Only references are dropped; the tile and its meshes remain in the scene as drawn
			// terrain.
			linePoints.Clear();
			generatedFrontMesh = null;
			generatedCollisionMesh = null;
			go = null;
			t = null;
			if(frontGO != null) {
				WorldUVMesh.UVMesh(frontGO);
			}
			frontGO = null;
			frontMeshFilter = null;
			collisionGO = null;
			collisionMeshCollider = null;
		}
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
			newTriangles[numTriangleVertices - 6] = numVertices - 4;
			newTriangles[numTriangleVertices - 5] = numVertices - 1;
			newTriangles[numTriangleVertices - 4] = numVertices - 3;
			newTriangles[numTriangleVertices - 3] = numVertices - 4;
			newTriangles[numTriangleVertices - 2] = numVertices - 2;
			newTriangles[numTriangleVertices - 1] = numVertices - 1;
		}

		// Vertices before triangles, so the new indices are in range when set.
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
		int[] triangles = new int[(numVertices - 2) * 3];
		int i = 0;
		for(LinkedListNode<Vector3> point = points.First; point != null; point = point.Next) {
			vertices[i++] = point.Value - points.First.Value + offset;
			vertices[i++] = (point.Value + (extrudeDirection * extrudeDistance)) - points.First.Value + offset;
		}
		
		i = 0;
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
		// Distance from the camera along its view. For a camera facing -x, points land on x =
		// drawXDepth.
		mousePos.z = camT.position.x - drawXDepth;
		return cam.ScreenToWorldPoint(mousePos);

	}
}
