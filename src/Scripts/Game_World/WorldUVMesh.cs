/*
 * Gives a mesh planar world-space UVs. U comes from each vertex's z and V from its y, both shifted
 * by the object's world position and scaled by uvSizeCoef, so neighbouring objects line up on one
 * continuous texture. Start applies the mapping once with the inspector flags. It then removes the
 * component unless the level editor scene is loaded; there the instance UVMesh() can reapply it.
 * SetUVRange instead assigns one vertical strip of a texture to a four-vertex quad.
 */
using UnityEngine;

public class WorldUVMesh : MonoBehaviour
{
	/// <summary>
	/// Scale from world units to UV units: 100 world units span one texture repeat.
	/// </summary>
	private static float uvSizeCoef = .01f;
	
	public bool negateY = false;
	public bool uvX = true;
	public bool uvY = true;
	public bool negateZ = true;

	// Use this for initialization
	void Start () 
	{
		UVMesh(gameObject, uvX, uvY, negateZ, negateY);
		if (!Utilities.IsLevelEditor)
			Destroy(this);
	}
	
	public void UVMesh()
	{
		UVMesh(gameObject, uvX, uvY, negateZ, negateY);
	}
	
	public static void UVMesh(GameObject obj)
	{
		UVMesh(obj, true, true, true, false);
	}
	
	public static void UVMesh(GameObject obj, bool _uvX, bool _uvY, bool _negateZ, bool _negateY)
	{
		if (obj == null)
		{
			Debug.Log("Given GameObject is null");
			return;
		}
		
		MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
		
		if (meshFilter == null)
		{
			Debug.Log("No MeshFilter for " + obj.name);
			return;
		}
		
		Mesh mesh = meshFilter.mesh;
		
		if (mesh == null)
		{
			Debug.Log("No Mesh on MeshFilter on " + obj.name);
			return;
		}
		
		Vector3[] verts = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		
		// A mesh with no UVs gets a zeroed array of matching length, so axes that are switched off
		// stay 0.
		if (uvs == null || uvs.Length == 0)
			uvs = new Vector2[verts.Length];
		
		if (uvs.Length != verts.Length)
		{
			Debug.Log("UVs Length doesn't match Verts Length: " + uvs.Length + " & " + verts.Length);
			return;
		}
		
		Vector3 objPosition = obj.transform.position;
		Vector3 objScale = obj.transform.lossyScale;
		Vector3 floorVector = new Vector3(Mathf.Floor ( objPosition.x * uvSizeCoef ), Mathf.Floor ( objPosition.y * uvSizeCoef ), Mathf.Floor ( objPosition.z * uvSizeCoef ));
		
		for (int vertex = 0; vertex < uvs.Length; vertex++) 
		{
			// Subtracting the floored position keeps values small without breaking tiling. For
			// example, position z 250, vertex z 10, scale 1, negateZ on: (-10+250)*0.01 = 2.4,
			// minus floor(2.5)=2, gives 0.4.
			if (_uvX) 
				uvs[vertex].x = ( ( ( _negateZ ? -1 : 1 ) * verts[vertex].z * objScale.z ) + objPosition.z ) * uvSizeCoef - floorVector.z;
			
			if (_uvY)
				uvs[vertex].y = ( ( ( _negateY ? -1 : 1 ) * verts[vertex].y * objScale.y ) + objPosition.y ) * uvSizeCoef - floorVector.y;
		}
		
		mesh.uv = uvs;
		meshFilter.mesh = mesh;
	}
	
	public static void SetUVRange(Mesh mesh, int idx, int range)
	{
		// Splits U into range equal strips and maps strip idx onto the quad. For example, range 4
		// and idx 1 give U from 0.25 to 0.5. The four UVs go to vertices 0 to 3 in the order
		// written, so the mesh must have exactly four vertices.
		float uvRangeStep = 1.0f / range;
		float uvXRange = (idx * uvRangeStep);
		 
		mesh.uv = new Vector2[] { new Vector2( uvXRange , 0 ), new Vector2( uvXRange + uvRangeStep , 0 ), 
								  new Vector2( uvXRange , 1 ), new Vector2( uvXRange + uvRangeStep , 1 ) };
	}
}
