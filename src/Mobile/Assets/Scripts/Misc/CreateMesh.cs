/*
 * Generates endless terrain. Each frame, Update compares the camera's right viewport edge with the
 * end of the last tile and calls AddTile until the tiles reach past it. AddTile builds a strip
 * whose start height is the previous tile's end height and whose end height is new and random, so
 * neighbouring tiles join without steps; now and then it also places a rock. lastHorizontalPoint
 * and lastTileEndHeight carry this chain between calls, and Start seeds them from the camera's
 * left edge and a random height.
 */
using UnityEngine;

public class CreateMesh : MonoBehaviour
{
    public GameObject flagPrefab;
    public GameObject rockPrefab;
    public GameObject tilePrefab;
    public Vector2 tileWidthRange;
    public Vector2 tileDepthRange;
    public Vector2 yTopRange;
    public float yBottom;
    float lastTileEndHeight = 0f;
    float lastHorizontalPoint = 0f;
    int numTiles = 0;
    public float camHorizontalTolerance;
    Vector3 camRightEdge;
    Camera cam;
    Transform camT;

#region MonoBehaviour

    void Start()
    {
        this.cam = Camera.main;
        this.camT = this.cam.transform;
        // The camera's x position serves as the viewport depth, and world z is the horizontal axis
        // the tiles extend along.
        this.lastHorizontalPoint = this.cam.ViewportToWorldPoint(new Vector3(0, 0, this.camT.position.x)).z - this.camHorizontalTolerance;
        this.lastTileEndHeight = Random.Range(this.yTopRange.x, this.yTopRange.y);
    }

#endregion

    void AddTile()
    {
        float tileWidth = Random.Range(this.tileWidthRange.x, this.tileWidthRange.y);
        Vector3 pos = new Vector3(this.camT.position.x - this.tileDepthRange.x, this.yBottom, this.lastHorizontalPoint);
        GameObject terrain = Instantiate(this.tilePrefab, pos, Quaternion.identity) as GameObject;

        float y0 = Random.Range(this.yTopRange.x, this.yTopRange.y);
        float y1 = this.lastTileEndHeight;

        Vector3[] vertices = new Vector3[6];
        Vector2[] uvs = new Vector2[vertices.Length];
        int i = 0;
        int[] tris = new int[] { 0, 3, 1, 1, 3, 4, 1, 4, 2, 2, 4, 5 };
        Vector3 v = Vector3.zero;

        // Vertices 0–2 are the start edge (back top, front top, front bottom) at the previous
        // height y1, and 3–5 repeat them at z = tileWidth with the new height y0. The tris array
        // joins them into a top face and a front face.
        vertices[i++] = new Vector3(-(this.tileDepthRange.y - this.tileDepthRange.x), y1, 0);
        vertices[i++] = new Vector3(0, y1, 0);
        vertices[i++] = new Vector3(0, this.yBottom, 0);
        vertices[i++] = new Vector3(-(this.tileDepthRange.y - this.tileDepthRange.x), y0, tileWidth);
        vertices[i++] = new Vector3(0, y0, tileWidth);
        vertices[i++] = new Vector3(0, this.yBottom, tileWidth);

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = tris;

        for(int j = 0; j < vertices.Length; j++) {
            v = vertices[j];
            // UVs map local z and y at one texture repeat per 100 units.
            uvs[j] = new Vector2(v.z / 100, v.y / 100);
        }

        mesh.uv = uvs;
        mesh.RecalculateNormals();

        MeshFilter meshFilter = terrain.GetComponent<MeshFilter>();
        meshFilter.mesh = mesh;

        MeshCollider meshCollider = terrain.GetComponent<MeshCollider>();
        meshCollider.sharedMesh = mesh;

        this.lastHorizontalPoint = pos.z + tileWidth;
        this.lastTileEndHeight = y0;
        this.numTiles++;

        // Random.Range(int, int) excludes 35, so the divisor is 15–34 and is redrawn for each
        // tile; for example, tile 30 gets a rock only if the draw is 15 or 30.
        if(this.numTiles % Random.Range(15, 35) == 0) {
            float x = pos.x - (this.tileDepthRange.y - this.tileDepthRange.x) + 4.9f;
            float y = (y1 + y0) / 2 + this.yBottom;
            float z = pos.z + tileWidth / 2;
            Vector3 spawnPos = Vector3.zero;
            spawnPos.x = x;
            spawnPos.y = y;
            spawnPos.z = z;
            this.SpawnRock(spawnPos);
        }
    }

#region MonoBehaviour

    void Update()
    {
        this.camRightEdge = this.cam.ViewportToWorldPoint(new Vector3(1, 0, this.camT.position.x));

        while(this.lastHorizontalPoint - this.camHorizontalTolerance < this.camRightEdge.z) {
            this.AddTile();
        }
    }

#endregion

    void SpawnRock(Vector3 pos)
    {
        print("Rock spawned " + Time.time.ToString());
        Instantiate(this.rockPrefab, pos, this.rockPrefab.transform.rotation);
    }
}
