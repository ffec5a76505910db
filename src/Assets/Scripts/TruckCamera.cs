/*
 * Moves the camera toward the target plus offset plus a zoom-out shift, with a separate SmoothDamp
 * on each axis. The shift is zoomOutDirection times a factor that eases toward
 * DesiredZoomOutFactor over about 1 s. Start eases smoothTime down from 1 to its inspector value,
 * so the camera lags more at first. In the level editor the camera is disabled in edit mode, and
 * its offset and smoothTime are restored on return to play.
 */
using UnityEngine;
using System.Collections;

public class TruckCamera : MonoBehaviour {
	
	public Transform target;
	
	public float smoothTime;
	
	public Vector3 offset;
	
	float startSmoothTime;
	Vector3 startOffset;
	
	private Transform t;
	private Vector3 velocity = Vector3.zero;
	
	private Vector3 newPosition;

	private float zoomOutFactor;
    public float DesiredZoomOutFactor {
        get { return desiredZoomOutFactor; }
        set { desiredZoomOutFactor = value; }
    }
	
	private float desiredZoomOutFactor;
	private float zoomOutFactorVelocity;
	
	/// <summary>
	/// Example: a zoom factor of 1 shifts the camera by 2 along x and -0.3 along y.
	/// </summary>
	Vector3 zoomOutDirection = new Vector3(2f, -0.3f, 0f);
	
	float zoomOutSmoothTime = 1f;
	
	void Awake() {
		// Captured in Awake, before IncreaseSmoothTime overwrites smoothTime in Start.
		startSmoothTime = smoothTime;
		startOffset = offset;
	}
	
	void Start () {
		t = transform;
		StartCoroutine(IncreaseSmoothTime());
		
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		enabled = !editModeEntered;
		
		if(!editModeEntered) {
			offset = startOffset;
			smoothTime = startSmoothTime;
		}
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	IEnumerator IncreaseSmoothTime() {
		float desiredSmoothTime = smoothTime;
		// Example: with a desired 0.2, smoothTime falls 0.8 per second from 1 and arrives after 1
		// s; a desired value of 1 or more skips the loop.
		smoothTime = 1f;
		
		while(smoothTime > desiredSmoothTime) {
			smoothTime -= Time.deltaTime * 0.8f;
		    yield return null;
		} 
		
		smoothTime = desiredSmoothTime;
	}
	
	void Update () {
		if(target == null) {
			return;
		}
		
		/* set zoom in motion */
		zoomOutFactor = Mathf.SmoothDamp(
			zoomOutFactor,
			desiredZoomOutFactor,
			ref zoomOutFactorVelocity,
			zoomOutSmoothTime
		);
		
		newPosition = t.position;
		
		// Each axis keeps its own velocity component through ref, so axes ease on their own.
		newPosition.x = Mathf.SmoothDamp(newPosition.x, target.position.x + offset.x + (zoomOutFactor * zoomOutDirection.x), ref velocity.x, smoothTime);
		newPosition.y = Mathf.SmoothDamp(newPosition.y, target.position.y + offset.y + (zoomOutFactor * zoomOutDirection.y), ref velocity.y, smoothTime);
		newPosition.z = Mathf.SmoothDamp(newPosition.z, target.position.z + offset.z + (zoomOutFactor * zoomOutDirection.z), ref velocity.z, smoothTime);
		
		t.position = newPosition;
	}
}
