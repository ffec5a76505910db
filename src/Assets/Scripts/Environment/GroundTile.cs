/*
 * Holds a ground tile's length and start and end heights, converts between that length and its
 * world length through the transform's z scale, and re-runs UV mapping on every child WorldUVMesh.
 */
using UnityEngine;

public class GroundTile : MonoBehaviour
{
    public float tileLength;
    public Vector2 startEndHeights;
    public float ScaledLength
    {
        get { return tileLength * t.localScale.z; }
        set
        {
            Vector3 newScale = t.localScale;
            // Example: with tileLength 10, setting a length of 25 sets the z scale to 2.5.
            newScale.z = value / tileLength;
            t.localScale = newScale;
        }
    }

    private Transform t;
    void Awake()
    {
        t = transform;
    }
    public void UV()
    {
        WorldUVMesh[] meshes = GetComponentsInChildren<WorldUVMesh>();
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].UVMesh();
        }
    }
}
