/*
 * Stretches a progress-bar mesh so its far edge sits at a fraction of the bar's original length,
 * and shows a points label ending in " medals". Awake stores the mesh's original vertices and UVs
 * and finds the far-end vertices along the chosen axis. Initialize reads the saved points and the
 * bucket thresholds from LevelSelect and passes them to SetRatio and SetPercentage. SetPercentage
 * moves only those far-end vertices and their UV x, so the texture is cropped rather than
 * squashed.
 */
using UnityEngine;
using System.Collections;

public class BucketProgressBar : MonoBehaviour {
	
	private const string ratioSuffix = " medals";

	public enum Axes {
		x = 0,
		y = 1,
		z = 2
	}
	
	private int firstVertexIdx = -1;
	private int secondVertexIdx = -1;
	private float startPos = Mathf.Infinity;
	private float endPos = -Mathf.Infinity;
	private float startUv = Mathf.Infinity;
	private float endUv = -Mathf.Infinity;
	
	private Vector3[] originalVertices;
	private Vector3[] workingVertices;
	
	private Vector2[] originalUvs;
	private Vector2[] workingUvs;
	
	public Axes axis;
	
	private Mesh mesh;
	public Renderer bgRenderer;
	public Renderer barRenderer;
	
	public TextMesh ratioText;
	public ParticleEmitter bucketUnlockEmitter;
	
	private float percentage;
	public float Percentage { get { return percentage; } }
	
	/// <summary>
	/// Awake sets this. If it is read earlier, the getter looks the instance up in the scene once
	/// and caches it.
	/// </summary>
	private static BucketProgressBar singleton;
	public static BucketProgressBar Singleton {
		get {
			if(singleton != null) return singleton;
			singleton = FindObjectOfType(typeof(BucketProgressBar)) as BucketProgressBar;
			return singleton;
		}
	}
	
	void Awake() {
		singleton = this;
		
		mesh = GetComponent<MeshFilter>().mesh;
		
		originalVertices = mesh.vertices;
		workingVertices = new Vector3[originalVertices.Length];
		originalVertices.CopyTo(workingVertices, 0);
		
		originalUvs = mesh.uv;
		workingUvs = new Vector2[originalUvs.Length];
		originalUvs.CopyTo(workingUvs, 0);
		
		// The smallest coordinate on the axis gives the start and its UV x, and the largest gives
		// the end. The vertex that sets a new maximum becomes firstVertexIdx, and a later vertex
		// approximately equal to it becomes secondVertexIdx, the other far corner. UVs are always
		// read from x, whatever the axis.
		for(int i = 0; i < originalVertices.Length; i++) {
			float axisPos = GetAxisPos(originalVertices[i], axis);
			float axisUv = GetAxisPos(originalUvs[i], Axes.x);
			if(axisPos < startPos) {
				startPos = axisPos;
				startUv = axisUv;
			}
			if(axisPos > endPos) {
				endPos = axisPos;
				endUv = axisUv;
				firstVertexIdx = i;
			} else if(Mathf.Approximately(axisPos, endPos)) {
				secondVertexIdx = i;
			}
		}
	}
	
	void Start() {
		Initialize();
	}
	
	public void Initialize() {
		Bucket currentBucket = LevelSelect.Singleton.GetLastUnlockedBucket();
		Bucket nextBucket = LevelSelect.Singleton.GetNextLockedBucket();
		
		if(currentBucket != null && nextBucket != null) {
			int playerMedals = PlayerPrefs.GetInt("playerPoints", 0);
			// Progress is counted from the current bucket's threshold. Example: 25 saved points,
			// current bucket at 20 and next at 30 gives "5/10 medals" and a ratio of 0.5.
			int pointsReceivedSinceCurrentBucketUnlock = playerMedals - currentBucket.pointsToUnlock;
			int pointsToGetForNextBucket = nextBucket.pointsToUnlock - currentBucket.pointsToUnlock;
			
			SetRatio(pointsReceivedSinceCurrentBucketUnlock, pointsToGetForNextBucket);
			
			float ratio = (float)pointsReceivedSinceCurrentBucketUnlock / (float)pointsToGetForNextBucket;
	    	SetPercentage(ratio);
		} else {
			// Without both a current and a next bucket there is no range to show, so the
			// background, bar and label are hidden.
			SetVisible(false);
		}
	}
	
	public void SetRatio(int playerPoints, int pointsToGet) {
		if(ratioText != null) {
			ratioText.renderer.enabled = true;
			ratioText.text = playerPoints.ToString() + '/' + pointsToGet.ToString() + ratioSuffix;
		}
	}
	
	public void SetPercentage(float percentage) {
		this.percentage = percentage;

		bgRenderer.enabled = true;
		barRenderer.enabled = true;

		// Before Awake runs there is nothing to deform, so only the renderers are enabled.
		if(workingVertices == null) {
			return;
		}
		
		// Mathf.Lerp clamps the fraction to 0..1, so the edge stays between the original ends. The
		// UV line below has no such clamp.
		float pos = Mathf.Lerp(startPos, endPos, percentage);
		workingVertices[firstVertexIdx] = SetAxisPos(originalVertices[firstVertexIdx], pos, axis);
		workingVertices[secondVertexIdx] = SetAxisPos(originalVertices[secondVertexIdx], pos, axis);
		
		float uvPos = startUv + ((endUv - startUv) * percentage);
		workingUvs[firstVertexIdx].x = workingUvs[secondVertexIdx].x = uvPos;
		mesh.uv = workingUvs;

		mesh.vertices = workingVertices;
		
		// At zero the bar has no width, so this object's own renderer is turned off.
		renderer.enabled = !Mathf.Approximately(percentage, 0f);
	}
	
	public void SetVisible(bool visible) {
		bgRenderer.enabled = visible;
		barRenderer.enabled = visible;
		ratioText.renderer.enabled = visible;
	}
	
	private float GetAxisPos(Vector3 vert, Axes _axis) {
		if(_axis == Axes.x) {
			return vert.x;
		} else if(_axis == Axes.y) {
			return vert.y;
		} else {
			return vert.z;
		}
	}
	
	private float GetAxisPos(Vector2 vert, Axes _axis) {
		if(_axis == Axes.x) {
			return vert.x;
		} else if(_axis == Axes.y) {
			return vert.y;
		} else {
			Debug.Log("Can't get z component of a Vector2. Returning zero.");
			return 0f;
		}
	}
	
	private Vector3 SetAxisPos(Vector3 vert, float axisPos, Axes _axis) {
		if(_axis == Axes.x) {
			return new Vector3(axisPos, vert.y, vert.z);
		} else if(_axis == Axes.y) {
			return new Vector3(vert.x, axisPos, vert.z);
		} else {
			return new Vector3(vert.x, vert.y, axisPos);
		}
	}
	
	private Vector2 SetAxisPos(Vector2 vert, float axisPos, Axes _axis) {
		if(_axis == Axes.x) {
			return new Vector2(axisPos, vert.y);
		} else if(_axis == Axes.y) {
			return new Vector2(vert.x, axisPos);
		} else {
			Debug.Log("Can't set z component of a Vector2. Returning original Vector2.");
			return vert;
		}
	}
	
	/// <summary>
	/// Runs as a coroutine. It emits particles and plays the label's animation, then stops emission
	/// after one second.
	/// </summary>
	public IEnumerator BucketUnlockedFX() {
		bucketUnlockEmitter.emit = true;
		ratioText.animation.Play();
		yield return new WaitForSeconds(1f);
		bucketUnlockEmitter.emit = false;
	}
}
