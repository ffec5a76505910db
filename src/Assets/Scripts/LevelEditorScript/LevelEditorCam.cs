/*
 * Drives the level editor's main camera, using its world x position as the zoom distance and its
 * y/z position as the pan plane. Awake chooses the pan sensitivity, start position and zoom limits
 * per platform. Initialize must run before Update or OnGUI do anything, because both return early
 * while the camera is unset. Update handles two-finger pinch zoom and mouse or touch drag panning,
 * and OnGUI handles scroll-wheel zoom. The LevelEditorModeChanged event switches the component on
 * or off and moves the camera back to its start position when edit mode is entered.
 */
using UnityEngine;

public class LevelEditorCam : MonoBehaviour {
	
	private Camera cam;
	private GameObject camGO;
	private Transform camT;
	/// <summary>
	/// Start positions for each platform group; Awake copies one of them into startPos.
	/// </summary>
	private Vector3 startPosPC = new Vector3(265.5339f, 10.50f, 45.55174f);
	private Vector3 startPosiPhone = new Vector3(100, 13.5f, 26.1f);
	private Vector3 startPosiPad = new Vector3(141.4f, 13.8f, 30.6f);
	public float smoothTime = 0.1f;
	public Vector3 offset = new Vector3(0, 1, -5.5f);
	/// <summary>
	/// Lower and upper clamp for the camera's world x, which acts as the zoom distance; Awake
	/// widens it on iOS.
	/// </summary>
	public Vector2 camZoomDistExtents = new Vector2(10, 150);
	public float camZoomSpeed = 0.5f;
	public float camZoomSpeediOS = 0.1f;
	public bool invertPanDirection = false;
	public float gizmoScaleModifier = 0.012f;
	/// <summary>
	/// Scales drag distance in DragCamera; Awake replaces this default for every platform.
	/// </summary>
	private float camPanSensitivity = 5.0f;
	private Vector3 startPos;

	private Vector2 lastMousePos;
	private Vector2 mouseDelta;

	private float lastFingersDistance;
	private float fingerDistDelta;

	private bool movementAllowed = false;
	private bool zoomEnabled = false;
	private bool zooming = false;

	public static LevelEditorCam singleton;

	
	void Awake() {
		singleton = this;
		
		// Retina iPhone gets a lower sensitivity than plain iPhone, and every other platform, iPad
		// and desktop included, gets 0.15.
		if (Utilities.platform == Platform.iPhoneRetina) {
			camPanSensitivity = 0.25f;
		}
		else if (Utilities.platform == Platform.iPhone) {
			camPanSensitivity = 0.35f;
		}
		else {
			camPanSensitivity = 0.15f;
		}
		
		// Checks run in order, and the non-iOS check comes last, so any platform that is not iOS
		// ends with the PC position.
		if (Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina) {
			startPos = startPosiPhone;
		}
		
		if (Utilities.platform == Platform.iPad) {
			startPos = startPosiPad;
		}
		
		if (!Utilities.IsiOS) {
			startPos = startPosPC;
		}
		
		// On iOS the zoom range becomes 35 to 350.
		if (Utilities.IsiOS) {
			camZoomDistExtents = new Vector2(35, 350);
		}
	}

	// Use this for initialization
	void Start () {
		lastMousePos  = Input.mousePosition;
		
		LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;	
	}
	
	public void Initialize() {	
		cam = Camera.main;
		// Clears this layer's bit in the mask, so the main camera stops drawing the fade plane
		// while the other layers stay as they were.
		cam.cullingMask = cam.cullingMask & ~(1 << Layers.fadePlaneLayer);
		
		camGO = cam.gameObject;
		camT = cam.transform;		
	}
	
	void  HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// Disabling the component stops Update and OnGUI, so the camera cannot be moved in play
		// mode.
		enabled = editModeEntered;
		
		TogglePanZoom(editModeEntered, editModeEntered);
		
		if (editModeEntered) {
			// Tweens the camera back to its platform start position over 0.8 s on each return to
			// edit mode.
			iTween.MoveTo(camGO, startPos, 0.8f);
		}
	}

	void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;	
		}
	}

	
	void Update() {
		if (cam == null) {
			return;
		}
		
		// Recomputed every frame, so the pan flag set by TogglePanZoom only lasts until the next
		// Update; moving needs the editor enabled, in its idle state, with the press not started
		// on the HUD.
		movementAllowed = LevelEditor.singleton.enabled && (LevelEditor.singleton.state == LevelEditor.States.none) && !LevelEditor.singleton.downClickedOnHUD;
		
		if (Input.touchCount == 2 && movementAllowed) { //zoom
			zooming = true;
			// Resets the baseline when either finger lands, so a new pinch does not jump by the
			// distance left over from an earlier gesture.
			if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began) {
				lastFingersDistance = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
			}
			Vector3 fingerDistanceTemp1 = Input.touches[0].position;
			Vector3 fingerDistanceTemp2 = Input.touches[1].position;
			float curFingersDist = Vector3.Distance(fingerDistanceTemp1, fingerDistanceTemp2);
			// Spreading the fingers gives a negative delta and moves the camera in along x; for
			// example, last 200 and current 220 give -20 × 0.1 = -2.
			fingerDistDelta = lastFingersDistance - curFingersDist;
			Vector3 zoomTemp = camT.position;
			zoomTemp.x += fingerDistDelta * camZoomSpeediOS;
			// Keeps the zoom distance inside camZoomDistExtents, which is 35 to 350 on iOS.
			zoomTemp.x = Mathf.Clamp(zoomTemp.x, camZoomDistExtents.x, camZoomDistExtents.y);
			camT.position = zoomTemp;
			lastFingersDistance = curFingersDist;
		}
		else {
			if (zooming) {
				// After a pinch ends, the mouse baseline is resynced so the first pan frame does
				// not jump by the pinch movement.
				lastMousePos = Input.mousePosition;
				zooming = false;
			}
		
			if (movementAllowed) {
				if (Input.GetMouseButton(0)) { //pan
					if (Input.GetMouseButtonDown(0)) {
						// On the press frame the baseline is reset, so the first delta is zero
						// rather than the distance travelled since the last drag.
						lastMousePos = Input.mousePosition;
					}
					
					// Previous minus current position; it is negated unless invertPanDirection is
					// set, so by default the view follows the pointer.
					mouseDelta = lastMousePos - (Vector2)Input.mousePosition;
					if (invertPanDirection) {
						DragCamera(mouseDelta);	
					}
					else {
						DragCamera(-mouseDelta);
					}
					
					
				}
			}
			
			if (Input.GetMouseButtonUp(0)) {
				movementAllowed = false;
			}
			// Updated on every non-pinch frame, even when movement is not allowed, so a later drag
			// starts from the current pointer position.
			lastMousePos = Input.mousePosition;
		}
	}
	
	
	void DragCamera(Vector2 delta) {
		Vector3 tempPosition = camT.position;
		tempPosition.x = 0;
		// Pan step scales with the zoom distance on x; for example, at x = 100 with sensitivity
		// 0.15, a 10-pixel horizontal drag moves z by 10 × 0.15 × 0.2 = 0.3.
		tempPosition.y = -delta.y * camPanSensitivity * (camT.position.x * 0.002f);
		tempPosition.z = -delta.x * camPanSensitivity * (camT.position.x * 0.002f);
		camT.position += tempPosition;
		
		Vector3 t = camT.position;
		// Clamps the result so panning stays within z 0 to 5400 and y -275 to 275; x is left as
		// set by zoom.
		t.z = Mathf.Clamp(t.z, 0, 5400);
		t.y = Mathf.Clamp(t.y, -275, 275);
		camT.position = t;
		
	}
		
		
	void OnGUI() {
		
		if (cam == null) {
			return;
		}
		
		Event currentEvent = Event.current;
		
		// Scroll zoom depends only on zoomEnabled, not on movementAllowed, so it works while the
		// editor is busy or the pointer is over the HUD.
		if (zoomEnabled && currentEvent != null) {
			if (currentEvent.type == EventType.ScrollWheel) {
				
				Vector3 zoomTemp = camT.position;
				// Wheel delta is added straight to x; for example, a delta of 3 at speed 0.5 moves
				// the camera 1.5 units, then the clamp applies.
				zoomTemp.x += currentEvent.delta.y * camZoomSpeed;	
				zoomTemp.x = Mathf.Clamp(zoomTemp.x, camZoomDistExtents.x, camZoomDistExtents.y);
				camT.position = zoomTemp;
			}		
		}
	}
	
	public void TogglePanZoom(bool _panEnabled, bool _zoomEnabled) {
		// Sets both flags; Update overwrites the pan flag on its next frame.
		movementAllowed = _panEnabled;
		zoomEnabled = _zoomEnabled;
	}
}
