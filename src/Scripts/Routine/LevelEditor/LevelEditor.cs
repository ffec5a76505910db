/*
 * Runs an in-scene level editor: while the component is enabled, Update reads the left mouse
 * button each frame. A press, hold and release either selects a level piece, drags, rotates or
 * scales it, or carries a freshly spawned prefab until it is dropped. The state field routes every
 * held frame and every release to the handler of the gesture begun at press time, so each gesture
 * runs in Start, per-frame and End order, and each End pushes changes into the level object
 * through RefreshLevel before SaveLevel serialises it. OnGUI draws the selection box, the handles
 * and a custom cursor from the same screen rects that Update and DetermineCursor test the mouse
 * against. Ground and ceiling tiles sit in a row along local z, so inserting, deleting or resizing
 * one shifts every later tile with ShiftTiles.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// The component's enabled flag is the edit-mode switch: ChangeLevelEditorMode sets it, and Unity
/// calls Update and OnGUI only while it is true. Awake stores the instance in the static singleton
/// field.
/// </summary>
public class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Raised by ChangeLevelEditorMode before any colliders are added or removed. The argument is
    /// true on entering edit mode and false on leaving it.
    /// </summary>
    public event HandleLevelEditorModeChanged LevelEditorModeChanged;
    public delegate void HandleLevelEditorModeChanged(bool editModeEntered);

    public GUIStyle redGUIStyle;
    public Texture2D scaleArrow;
    public Texture2D scaleArrowVert;

    /// <summary>
    /// Used in two ways: it lifts the ShiftTiles threshold just past a tile's own z, and it makes
    /// neighbouring tiles overlap slightly. For a tile at z = 10 the threshold is 10.01, so that
    /// tile stays put and only tiles beyond it move.
    /// </summary>
    static float zPositionEpsilon = 0.01f;
    /// <summary>
    /// Static, and overwritten for iOS in Awake. A release counts as a click only if both tests
    /// pass. A 0.2 s press moved 3 px is a click; moved 8 px it is not on desktop, but it is on
    /// iOS, where the limit is 50 px.
    /// </summary>
    static float clickThreshold = 0.3f; //third of a second;
    static float clickThresholdiOS = 0.7f;
    static float moveDeltaThresh = 5f; //moving more than 5 pixels is not a click;
    static float moveDeltaThreshiOS = 50f;
    /// <summary>
    /// Set once in Awake. It multiplies the size of the rotate, delete and scale-arrow icons, so
    /// every hit rect grows along with its drawn icon.
    /// </summary>
    static float iconScaleFactor;
    static int iconWidth = 20;
    static int iconHeight = 20;
    /// <summary>
    /// Fractions of screen width and height covered by the GUI group in OnGUI. Awake replaces it
    /// for 16:9 and 16:10. On a 1024x768 screen the group is about 904x648 and starts 120 px down.
    /// </summary>
    static Vector2 guiClipRegion = new Vector2(0.883f, 0.84375f);
    static Vector2 guiClipRegion16x9 = new Vector2(0.895f, 0.824f);
    static Vector2 guiClipRegion16x10 = new Vector2(0.895f, 0.824f);
    /// <summary>
    /// The smallest ScaledLength a ground tile may be dragged to in ScaleSelected.
    /// </summary>
    static float minimumGroundTileScaledLength = 2;

    /// <summary>
    /// These five references are filled by Initialize and replaced by LoadLevel. Update does
    /// nothing until levelCamera is set.
    /// </summary>
    Camera levelCamera;
    Camera hudCamera;
    LevelObject levelObj;
    Level level;
    Transform levelT;



    //dragging related stuff
    Transform draggedT;
    /// <summary>
    /// Tag of the prefab behind the dragged preview (draggedT). DropPrefab branches on it, and it
    /// is reset to empty after each drop.
    /// </summary>
    string draggedTag;
    /// <summary>
    /// Chosen on mouse press in Update and reset to none on every release. It decides which handler
    /// the held frames and the release go to.
    /// </summary>
    public States state = States.none;
    public enum States { none, move, movePrefab, scale, rotate };
    public ScaleStates scaleState = ScaleStates.scaleX;
    public enum ScaleStates { scaleX, scaleY, scaleXY };
    /// <summary>
    /// Each component is +1 or -1: x is +1 when the mouse is right of the selection's screen
    /// centre, and y is +1 when it is above. AnyScaleAreaContainsMouse sets it as a side effect,
    /// even on hover. ScaleSelectedStart uses it to flip the scale direction, and DetermineCursor
    /// uses it to pick the diagonal cursor angle.
    /// </summary>
    Vector2 scaleMultipliers = Vector2.zero;
    Vector3 startingScale = Vector3.zero;
    Vector3 startingCenter = Vector3.zero;
    /// <summary>
    /// Degrees of rotation per pixel of horizontal mouse travel in RotateSelected.
    /// </summary>
    float rotationPerPixel = 1;
    Vector3 startingPosition = Vector3.zero;
    Quaternion startingRotation = Quaternion.identity;
    /// <summary>
    /// Starting scale divided by the press point's distance from the bounds centre, with signs
    /// applied. Multiplying the current mouse offset by it makes scale grow linearly with that
    /// distance.
    /// </summary>
    Vector2 scalePerWorldUnit;
    Transform selectedT;
    string selectedTag;
    /// <summary>
    /// MeshRenderers under the selection. Bounds are rebuilt from them after every drag step, so
    /// the handles follow the object.
    /// </summary>
    Renderer[] selectedRenderers;
    /// <summary>
    /// World bounds of the selection. Every handle rect is projected from it on each call, so it
    /// must be refreshed whenever the object changes.
    /// </summary>
    Bounds selectedBounds;
    /// <summary>
    /// Local transforms of every rigidbody under the dragged object, captured when a gesture
    /// starts. They are written back after each drag step, which pins those bodies to their
    /// starting local pose while the parent moves.
    /// </summary>
    private Dictionary<Rigidbody, TransformData> childRbTransformData;
    /// <summary>
    /// Set per tag in Select and cleared in Deselect. Update, DetermineCursor and OnGUI each check
    /// them before touching a handle.
    /// </summary>
    bool moveAllowed = false;
    bool rotateAllowed = false;
    bool scaleAllowed = false;
    bool scaleYAllowed = false;
    public Texture2D deleteTexture;
    public Texture2D nothingTexture;
    public GUISkin levelEditorSkin;
    /// <summary>
    /// The prefab asset that DropPrefab instantiates. The collider-stripped preview in draggedT is
    /// destroyed after the drop.
    /// </summary>
    GameObject lastSpawnedPrefab;
    /// <summary>
    /// The object under the cursor at press. A release selects only if its ray hits this same
    /// transform.
    /// </summary>
    Transform clickedOnT;
    /// <summary>
    /// Flipped on each spawn of the matching kind, so successive decorations or obstacles alternate
    /// between depth offsets of -0.5 and -1.0.
    /// </summary>
    bool randomObstacleXEpsilon = false; 
    bool randomDecoXEpsilon = false;
    /// <summary>
    /// Filled by SpawnPrefab for ground and ceiling prefabs and cleared after each drop. Each entry
    /// pairs a tile with a full-height screen strip around its far end.
    /// </summary>
    List<GroundEdge> groundEdges;
    /// <summary>
    /// Half-width, in pixels, of each drop strip. Awake sets it to 45 on iOS.
    /// </summary>
    public float groundEdgePadding;
    public Texture2D dashedLineTexture;
    public Texture2D activeDashedLineTexture;
    public Texture2D rotateTexture;

    public AudioClip dropSound;
    public AudioClip clickSound;
    public AudioClip cancelDropSound;

    //these guys are really only needed in these two methods but created down here to avoid garbage;
    Vector3 mousePos;
    /// <summary>
    /// Start time and position of the current press. Update uses them in the click test, and the
    /// move, rotate and scale handlers measure the drag from the press position.
    /// </summary>
    Vector3 mouseClickStartPos;
    float mouseClickStartTime;

    /// <summary>
    /// Built in Awake from dashCornerSize, so the inspector values must be set before Awake runs.
    /// </summary>
    Texture2D dashTopLeft;
    Texture2D dashTopRight;
    Texture2D dashBottomRight;
    Texture2D dashBottomLeft;
    Texture2D dashPixel;
    public int dashCornerSize;
    public int dashLineHeight;
    public int dashLineSpaceHeight;


    //these things are for customizing the look of the cursor
    float cursorAngle;
    /// <summary>
    /// Drawn by OnGUI only while the system cursor is hidden, rotated by cursorAngle degrees.
    /// </summary>
    Texture2D cursorTexture;
    public Texture2D cursorPanTexture;
    public Texture2D cursorMoveTexture;
    public Texture2D cursorRotateTexture;
    public Texture2D cursorScaleTexture;
    public GameObject babyMarkerPrefab;

    /// <summary>
    /// Runs once before Initialize. It adjusts the static thresholds and builds the textures that
    /// OnGUI needs.
    /// </summary>
    void Awake()
    {
        singleton = this;

        // Touch input gets looser click limits and wider ground drop strips.
        if (Utilities.IsiOS)
        {
            clickThreshold = clickThresholdiOS;
            moveDeltaThresh = moveDeltaThreshiOS;
            groundEdgePadding = 45;
        }


        iconScaleFactor = DetermineIconScaleFactor();
        
        cursorTexture = cursorPanTexture;
        // Hiding the system cursor makes OnGUI draw cursorTexture at the mouse instead.
        // DetermineCursor later switches between the two.
        Screen.showCursor = false;

        groundEdges = new List<GroundEdge>(5);

        GenerateDashTextures();

        if (Utilities.GetAspectRatio() == AspectRatios.sixteenByNine)
        {
            guiClipRegion = guiClipRegion16x9;
        }

        if (Utilities.GetAspectRatio() == AspectRatios.sixteenByTen)
        {
            guiClipRegion = guiClipRegion16x10;
        }
    }
    /// <summary>
    /// Must run before Update does anything. ProcessLevel adds colliders unconditionally, so each
    /// extra call adds another set.
    /// </summary>
    public void Initialize()
    {
        //refactored to be able to be contacted by the level editor gui
        levelObj = GameController.levelObj;
        level = GameController.level;
        levelT = level.transform;
        levelCamera = Camera.main;
        hudCamera = GameObject.Find("/HUD/HUDCamera").GetComponent<Camera>();
        // Setting the fade plane layer's bit with OR keeps every layer the HUD camera already
        // renders.
        hudCamera.cullingMask |= 1 << Layers.fadePlaneLayer;

        ProcessLevel();

        Achievement.singleton.EarnAchievement(AchievementTypes.createLevelAchievement, 1);
    }

    /// <summary>
    /// Listeners are notified first. Leaving edit mode clears the selection, and the enabled flag
    /// is set last.
    /// </summary>
    public void ChangeLevelEditorMode(bool enterEditMode)
    {
        if(LevelEditorModeChanged != null)
            LevelEditorModeChanged(enterEditMode);

        if (!enterEditMode)
        {
            Deselect();
        }

        //add the box colliders to the decorations and babies for easier selection
        if (enterEditMode)
        {
            // BoxColliders are added only where none exists, so repeated entries do not stack
            // them. Raycasts need them to pick decorations and babies.
            for (int i = 0; i < level.decorations.Count; i++)
            {
                GameObject decoration = level.decorations[i];
                if (decoration.GetComponent<BoxCollider>() == null)
                    decoration.AddComponent<BoxCollider>();
            }

            for (int i = 0; i < level.babies.Count; i++)
            {
                GameObject baby = level.babies[i].gameObject;
                if (baby.GetComponent<BoxCollider>() == null)
                    baby.AddComponent<BoxCollider>();
            }
        }
        else //remove the ones that were added
        {
            // Removes any BoxCollider on decorations and babies, including ones added by
            // ProcessLevel or DropPrefab. Destroy takes effect at the end of the frame.
            for (int i = 0; i < level.decorations.Count; i++)
            {
                GameObject decoration = level.decorations[i];
                BoxCollider c = decoration.GetComponent<BoxCollider>();
                if (c != null)
                    Destroy(c);
            }

            for (int i = 0; i < level.babies.Count; i++)
            {
                GameObject baby = level.babies[i].gameObject;
                BoxCollider c = baby.GetComponent<BoxCollider>();
                if (c != null)
                    Destroy(c);
            }
        }

        //disable the script, only update when in level editor mode
        this.enabled = enterEditMode;
    }

    void Update()
    {
        // Read before the early returns, so the cursor drawn in OnGUI still follows the mouse
        // while a dialog is open.
        mousePos = Input.mousePosition;

        if (levelCamera == null)
            return;

        //if a dialog is visible its rude of us to pass the click;
        if (GUIDialogs.Singleton.AnyDialogVisible)
            return;


        Ray r;
        RaycastHit hit;


        // Press: the time and position are always recorded for the click test. Picking and handle
        // hits only happen when idle and not over the HUD; otherwise downClickedOnHUD is set,
        // including during a prefab drag.
        if (Input.GetMouseButtonDown(0))
        {
            mouseClickStartTime = Time.time;
            mouseClickStartPos = mousePos;

            if (state == States.none && !IsMouseOverHUDCollider())
            {
                downClickedOnHUD = false;

                r = levelCamera.ScreenPointToRay(mousePos);

                if (Physics.Raycast(r, out hit))
                {
                    clickedOnT = hit.transform;
                }

                // Handles are tested in this order, so a point inside more than one goes to rotate
                // first, then scale, then move. AnyScaleAreaContainsMouse also sets scaleState
                // here.
                if (selectedT != null)
                {
                    Vector2 guiMousePos = new Vector2(mousePos.x, Screen.height - mousePos.y);
                    if (rotateAllowed && GetRotateAreaRect().Contains(guiMousePos))
                    {
                        state = States.rotate;
                        RotateSelectedStart();
                    }
                    else if (scaleAllowed && AnyScaleAreaContainsMouse(guiMousePos))
                    {
                        state = States.scale;
                        ScaleSelectedStart();
                    }
                    else if (moveAllowed && GetMoveAreaRect().Contains(guiMousePos))
                    {
                        state = States.move;
                        MoveSelectedStart();
                    }
                }
            }
            else
            {
                downClickedOnHUD = true;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // Held button: the gesture chosen at press runs each frame. All but the prefab drag
            // also recheck their permission flag.
            if (state == States.move && moveAllowed)
                MoveSelected();
            else if (state == States.movePrefab)
                MovePrefab();
            else if (state == States.rotate && rotateAllowed)
                RotateSelected();
            else if (state == States.scale && scaleAllowed)
                ScaleSelected();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Release while idle. Example: a press at (100,100) and release at (103,104) 0.2 s
            // later gives a delta of 5 px, which is a click on desktop. It selects only if the ray
            // still hits the pressed object. A click on empty space deselects, while a longer drag
            // over empty space keeps the selection.
            if (state == States.none)
            {
                float delta = Time.time - mouseClickStartTime;
                Vector3 moveDelta = mousePos - mouseClickStartPos;
                bool isClick = delta < clickThreshold && moveDelta.magnitude <= moveDeltaThresh;
                r = levelCamera.ScreenPointToRay(mousePos);
                if (Physics.Raycast(r, out hit))
                {
                    if (clickedOnT == hit.transform && isClick)
                    {
                        Select(clickedOnT);
                    }
                }
                else if (isClick)
                {
                    Deselect();
                }
            }
            else if (state == States.movePrefab)
                DropPrefab();
            else if (state == States.move)
                MoveSelectedEnd();
            else if (state == States.rotate)
                RotateSelectedEnd();
            else if (state == States.scale)
                ScaleSelectedEnd();

            // Reset after every release, whatever branch ran.
            state = States.none;
            clickedOnT = null;
        }
        else
        {
            // The cursor is re-evaluated only on frames with no mouse-button change, so it keeps
            // its look throughout a drag.
            DetermineCursor();
        }

        // These key checks come after the dialog early return, so Enter and Delete are ignored
        // while a dialog is showing.
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            ChangeLevelEditorMode(false);

        if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
            Delete();
    }
    bool IsMouseOverHUDCollider()
    {
        Ray r = hudCamera.ScreenPointToRay(mousePos);
        // The ray is cast from the HUD camera against the HUD layer's bitmask only, with unlimited
        // distance.
        return Physics.Raycast(r, float.MaxValue, 1 << Layers.hudLayer);
    }
    /// <summary>
    /// When this hides the system cursor, OnGUI draws a texture in its place. The system cursor is
    /// shown over the HUD, over dialogs, over the delete button and over any hit object.
    /// </summary>
    void DetermineCursor()
    {
        if (IsMouseOverHUDCollider()) // mouse is over the HUD so just show the mouse
        {
            Screen.showCursor = true;
            return;
        }
        if (GUIDialogs.Singleton.AnyDialogVisible)
        {
            Screen.showCursor = true;
            return;
        }


        // Screen y grows upward and GUI y grows downward, so y is flipped to match the handle
        // rects.
        Vector2 guiMousePos = new Vector2(mousePos.x, Screen.height - mousePos.y);
        Ray r;
        RaycastHit hit;

        if (selectedT != null)
        {
            Screen.showCursor = false;
            cursorAngle = 0;
            if (rotateAllowed && GetRotateAreaRect().Contains(guiMousePos))
            {
                cursorTexture = cursorRotateTexture;
            }
            else if (scaleAllowed && AnyScaleAreaContainsMouse(guiMousePos))
            {
                cursorTexture = cursorScaleTexture;
                // For the diagonal, multipliers (1,1) sum to 2 and give 135 degrees, while (1,-1)
                // sums to 0 and gives 45.
                if (scaleState == ScaleStates.scaleXY)
                    cursorAngle = Mathf.Abs(scaleMultipliers.x + scaleMultipliers.y) < 0.1f ? 45 : 135;
                else if (scaleState == ScaleStates.scaleY)
                    cursorAngle = 90;
            }
            else if (moveAllowed && GetMoveAreaRect().Contains(guiMousePos))
            {
                cursorTexture = cursorMoveTexture;
            }
            else if (GetDeleteRect().Contains(guiMousePos))
            {
                Screen.showCursor = true;
            }
            else
            {
                r = levelCamera.ScreenPointToRay(mousePos);
                if (Physics.Raycast(r, out hit))
                    Screen.showCursor = true;
                else
                    cursorTexture = cursorPanTexture;
            }
        }
        else
        {
            // With nothing selected, a hit on a "noSelect" object leaves showCursor as it was.
            r = levelCamera.ScreenPointToRay(mousePos);
            if (Physics.Raycast(r, out hit))
            {
                if(hit.transform.tag != "noSelect")
                    Screen.showCursor = true;
            }
            else
            {
                Screen.showCursor = false;
                cursorTexture = cursorPanTexture;
            }
        }
    }

    /// <summary>
    /// Deselect runs first, so a rejected or failed pick leaves nothing selected.
    /// </summary>
    void Select(Transform selected)
    {
        Deselect();

        // The permissions come from the tag. Ground and ceiling can only be scaled along x.
        // Decoration and "obstacle" can be moved, rotated and scaled on both axes. Special,
        // babyMarker and other tags that merely contain "obstacle" can only be moved.
        if (selected.tag == "noSelect")
            return;

        //make sure we get the transform we want, even if we clicked on the collider
        selectedT = Utilities.FindParentThatIsChildOfOtherTransform(selected.transform, level.transform);

        // Null when the hit object has no ancestor that is a direct child of the level transform.
        if (selectedT == null)
        {
            return;
        }

        selectedTag = selectedT.tag;

        moveAllowed = selectedTag != "ground" && selectedTag != "ceiling";

        rotateAllowed = selectedTag == "decoration" || selectedTag == "obstacle";

        scaleAllowed = selectedTag == "ground" || selectedTag == "ceiling"
            || selectedTag == "obstacle" || selectedTag == "decoration";

        scaleYAllowed = selectedTag == "obstacle" || selectedTag == "decoration";


        // Only MeshRenderers count for the handle bounds; OnGUI's dashed box uses all Renderers.
        selectedRenderers = selectedT.GetComponentsInChildren<MeshRenderer>();

        selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);

        AudioManager.Singleton.Play(clickSound);
    }
    /// <summary>
    /// selectedTag and selectedBounds keep their old values. Every reader checks selectedT first,
    /// and RefreshLevel still relies on the old tag after a gesture ends.
    /// </summary>
    public void Deselect()
    {
        selectedT = null;
        selectedRenderers = null;
        moveAllowed = false;
        rotateAllowed = false;
        scaleAllowed = false;
        scaleYAllowed = false;
    }
    /// <summary>
    /// Order matters: later tiles are shifted back, the piece is removed from the level data, then
    /// it is destroyed, the selection cleared and the level saved. An unknown tag only logs an
    /// error; the object is still destroyed.
    /// </summary>
    void Delete()
    {
        if (selectedT == null)
            return;

        if (selectedTag == "ground" || selectedTag == "ceiling")
        {
            GroundTile gTile = selectedT.GetComponent<GroundTile>();
            // Example: a tile at z = 10 with ScaledLength 8 and heights (2,5) gives a threshold of
            // 10.01, yOffset -3 and zMove -7.99. The next tile at z = 17.99 moves to z = 10 and 3
            // units lower. The deleted tile itself sits below the threshold and is not moved.
            float zOffset = selectedT.localPosition.z + zPositionEpsilon; //make sure we move the pieces in front;
            float yOffset = -1f * (gTile.startEndHeights.y - gTile.startEndHeights.x); //move the pieces down, by the height of the tile;
            float zMove = -1f * (gTile.ScaledLength - zPositionEpsilon); //move the pieces forward, by the length of the tile - the epsilon
            //now move all the tiles forward;
            List<GameObject> tiles = selectedTag == "ground" ? level.groundTiles : level.ceilingTiles;
            ShiftTiles(tiles, zOffset, yOffset, zMove);

            if (selectedTag == "ground")
                level.RemoveGroundTile(selectedT.gameObject, levelObj);
            else if (selectedTag == "ceiling")
                level.RemoveCeilingTile(selectedT.gameObject, levelObj);
        }
        else if (selectedTag == "decoration")
        {
            level.RemoveDecoration(selectedT.gameObject, levelObj);
        }
        else if (selectedTag == "obstacle" || selectedTag.Contains("obstacle"))
        {
            level.RemoveObstacle(selectedT.gameObject, levelObj);
        }
        else if (selectedTag == "special")
        {
            level.RemoveSpecial(selectedT.gameObject, levelObj);
        }
        else if (selectedTag == "babyMarker")
        {
            level.RemoveBaby(selectedT, levelObj);
        }
        else
        {
            Debug.LogError("SelectedTag is not recognized: " + selectedTag);
        }

        //destroy the game object then deselect;
        Destroy(selectedT.gameObject);

        // Destroy is deferred, so selectedT is still valid here, but Deselect drops the reference
        // before the next frame.
        Deselect();

        AudioManager.Singleton.Play(cancelDropSound);

        SaveLevel();
    }
    /// <summary>
    /// Arrows are 26 px times iconScaleFactor. Axis 0 sits just right of the bounds, centred
    /// vertically; axis 1 sits just above, centred horizontally. Example at factor 1 with bounds x
    /// 100..300 and y 200..260: axis 0 is (300,217,26,26) and axis 1 is (187,174,26,26).
    /// </summary>
    Rect GetScaleArrowRect(int axis)
    {
        int arrowSize = 26;

        if (selectedT == null)
            return new Rect(0, 0, 0, 0);

        Rect boundsRect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);

        //hack to update the ground, ceiling height
        if (selectedTag == "ground")
            boundsRect.height = 100f; //hardcode a height;

        // Ground is given a fixed 100 px height, which puts its arrow 50 px below the top edge. A
        // ceiling arrow is centred 50 px above its bottom edge.
        if (axis == 0)
        {
            if (selectedTag == "ceiling")
                return new Rect(boundsRect.xMax, boundsRect.yMax - 50f - (arrowSize * iconScaleFactor) / 2, arrowSize * iconScaleFactor, arrowSize * iconScaleFactor);
            else
                return new Rect(boundsRect.xMax, boundsRect.yMin + boundsRect.height / 2 - (arrowSize * iconScaleFactor) / 2, arrowSize * iconScaleFactor, arrowSize * iconScaleFactor);
        }
        else
        {
            return new Rect(boundsRect.xMin + boundsRect.width / 2 - (arrowSize * iconScaleFactor) / 2, boundsRect.yMin - (arrowSize * iconScaleFactor), arrowSize * iconScaleFactor, arrowSize * iconScaleFactor);
        }
    }
    bool AnyScaleAreaContainsMouse(Vector2 pos)
    {
        // Not guarded on selectedT; every caller checks it first.
        Rect boundsRect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);

        Vector2 boundsCenter = new Vector2(boundsRect.x + boundsRect.width * 0.5f, boundsRect.y + boundsRect.height * 0.5f);

        //determine my scale multipliers;
        scaleMultipliers = new Vector2(
            Mathf.Sign(pos.x - boundsCenter.x), Mathf.Sign(boundsCenter.y - pos.y));


        // Ground and ceiling only ever get scaleX. Otherwise scaleXY is chosen when the point lies
        // in both arrow rects, which happens only when they overlap on a small selection.
        if (selectedTag == "ground" || selectedTag == "ceiling")
        {
            scaleState = ScaleStates.scaleX;
            return GetScaleArrowRect(0).Contains(pos);
        }
        else
        {
            bool axisX, axisY;

            axisX = GetScaleArrowRect(0).Contains(pos);

            if (!scaleYAllowed)
            {
                scaleState = ScaleStates.scaleX;
                return axisX;
            }

            axisY = GetScaleArrowRect(1).Contains(pos);
            if (!axisX && !axisY)
            {
                return false;
            }
            else if (axisX && axisY)
            {
                scaleState = ScaleStates.scaleXY;
                return true;
            }

            scaleState = axisX ? ScaleStates.scaleX : ScaleStates.scaleY;
            return true;
        }
    }
    /// <summary>
    /// The whole projected bounds rect is the move handle.
    /// </summary>
    Rect GetMoveAreaRect()
    {
        if (selectedT == null)
            return new Rect(0, 0, 0, 0);

        Rect boundsRect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);

        return boundsRect;
    }
    /// <summary>
    /// A square icon above-left of the bounds' top-left corner. Example on desktop with xMin 100
    /// and yMin 200: (77,177,20,20).
    /// </summary>
    Rect GetRotateAreaRect()
    {
        if (selectedT == null)
            return new Rect(0, 0, 0, 0);

        Rect boundsRect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);
        int padding = (Utilities.IsiOS) ? 10 : 3;
        float width = iconWidth * iconScaleFactor;

        return new Rect(boundsRect.xMin - padding - width, boundsRect.yMin - width - padding, width, width);
    }

    /// <summary>
    /// A square right of the bounds' right edge, above the top. A ceiling instead puts it below the
    /// bottom edge. Example with xMax 300, yMin 200 and padding 3: (303,177,20,20).
    /// </summary>
    Rect GetDeleteRect()
    {
        if (selectedT == null)
            return new Rect(0, 0, 0, 0);

        Rect boundsRect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);

        int padding = (Utilities.IsiOS) ? 10 : 3;

        if (selectedTag == "ceiling")
            return new Rect(boundsRect.xMax + padding, boundsRect.yMax + (iconHeight * iconScaleFactor) + padding, iconWidth * iconScaleFactor, iconHeight * iconScaleFactor);
        else
            return new Rect(boundsRect.xMax + padding, boundsRect.yMin - (iconHeight * iconScaleFactor) - padding, iconWidth * iconScaleFactor, iconHeight * iconScaleFactor);
    }

    void DropPrefab()
    {
        // Releasing over the HUD discards the preview without adding or saving anything.
        if (IsMouseOverHUDCollider())
        {
            Destroy(draggedT.gameObject);
            draggedT = null;
            draggedTag = String.Empty;
            groundEdges.Clear();
            return;
        }

        if (draggedTag == "ground" || draggedTag == "ceiling")
        {
            bool didDrop = false;
            //we can only drop the ground pieces on the edge of the terrain indicators
            for (int i = 0; i < groundEdges.Count; i++)
            {
                // The strips are in screen coordinates, like mousePos, and span the full height,
                // so only x decides. The first matching strip wins, which is the same one OnGUI
                // highlights.
                Rect r = groundEdges[i].rect;
                if (r.Contains(mousePos))
                {
                    GameObject groundTileGO = groundEdges[i].groundGO;
                    GroundTile groundTile = groundTileGO.GetComponent<GroundTile>();
                    // The new piece starts at the target tile's end, less the epsilon overlap.
                    Vector3 pos = groundTileGO.transform.position + Vector3.forward * (groundTile.ScaledLength - zPositionEpsilon);
                    GameObject newPiece = Instantiate(lastSpawnedPrefab, pos, draggedT.rotation) as GameObject;
                    GroundTile piece = newPiece.GetComponent<GroundTile>();
                    Transform parentT = draggedT.parent;
                    newPiece.transform.parent = parentT;

                    //lineup the node heights with a bit of an offset
                    if (draggedTag == "ground")
                        newPiece.transform.localPosition += Vector3.up * (groundTile.startEndHeights.y - piece.startEndHeights.x); // do the offset
                    else if (draggedTag == "ceiling")
                        newPiece.transform.localPosition -= Vector3.up * (groundTile.startEndHeights.x - piece.startEndHeights.y);

                    //this moves the bottom verts down so its a nice hefty chunk of ground, also adds the meshColliders;
                    List<GameObject> children = Utilities.GetChildrenWithTagContains(newPiece.transform, "front");
                    // Bottom vertices are lowered on children whose tag contains "front", but
                    // MeshColliders go only on children tagged exactly "front". The colliders are
                    // added after the vertices move, so they take the lowered shape.
                    foreach (GameObject child in children)
                    {
                        MoveBottomVertsDown(child);
                    }

                    List<GameObject> goodChildren = Utilities.GetChildrenWithTag(newPiece.transform, "front");
                    foreach (GameObject child in goodChildren)
                    {
                        child.AddComponent<MeshCollider>();
                    }
                    piece.UV();

                    //we need to take into account the potentially different sized widths
                    float zOffset = groundTileGO.transform.localPosition.z + zPositionEpsilon;
                    // The shift runs before the new piece is added to the tile list, so the piece
                    // itself is not moved. Later tiles move forward by its length and up by its
                    // height change; a piece with heights (1,4) lifts them by 3.
                    float yOffset = piece.startEndHeights.y - piece.startEndHeights.x; //move the pieces down, by the height of the tile;
                    float zMove = piece.ScaledLength - zPositionEpsilon; //move the pieces forward, by the length of the new ground piece minus an epsilon
                    //now move all the tiles forward;
                    List<GameObject> tiles = draggedTag == "ground" ? level.groundTiles : level.ceilingTiles;
                    ShiftTiles(tiles, zOffset, yOffset, zMove);

                    //now we want to add in the new peice to the level object;
                    if (draggedTag == "ground")
                        level.AddGroundTile(newPiece, levelObj);
                    else if (draggedTag == "ceiling")
                        level.AddCeilingTile(newPiece, levelObj);

                    didDrop = true;
                    break;

                }
            }
            // When no strip matched, nothing is added, but the cleanup and save below still run.
            AudioManager.Singleton.Play(didDrop ? dropSound : cancelDropSound);
        }
        else if (draggedTag == "decoration")
        {
            //place it in the world based on where the decoration was, not where the mouse is right now
            GameObject newDec = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
            // New instances come from the prefab asset, so colliders stripped from the preview
            // return. Decorations and babies also get a BoxCollider for picking; obstacles do not.
            newDec.transform.parent = draggedT.parent;
            newDec.AddComponent<BoxCollider>();
            level.AddDecoration(newDec, levelObj);


        }
        else if (draggedTag == "obstacle" || draggedTag.Contains("obstacle"))
        {
            GameObject newObs = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
            newObs.transform.parent = draggedT.parent;
            level.AddObstacle(newObs, levelObj); // just the normal, non-collider version


        }
        else if (draggedTag == "special")
        {
            GameObject newSpecial = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
            newSpecial.transform.parent = draggedT.parent;
            level.AddSpecial(newSpecial, levelObj);
        }
        else if (draggedTag == "babyMarker")
        {
            GameObject newBaby = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
            newBaby.transform.parent = draggedT.parent;
            newBaby.AddComponent<BoxCollider>();
            level.AddBaby(newBaby.transform, levelObj);
        }
        else
        {
            Debug.LogError("Dragged Tag is not recognized: " + draggedTag);
            return;
        }

        //destroy the dragged prefab, reset the temp vars
        Destroy(draggedT.gameObject);

        // Clearing draggedT stops OnGUI drawing the preview box and strips from the next frame.
        draggedT = null;
        draggedTag = String.Empty;
        groundEdges.Clear();

        SaveLevel();

        // Every active Rigidbody in the scene is made kinematic, including any on the new
        // instance.
        AllRigidbodiesToKinematic();
    }

    void ShiftTiles(List<GameObject> tiles, float startingZPos, float yOffset, float zOffset)
    {
        foreach (GameObject tile in tiles)
        {
            Transform t = tile.transform;
            // Only tiles strictly beyond startingZPos move, and the z and y offsets are applied in
            // one step. Each moved tile's UVs are rebuilt for its new position.
            if (t.localPosition.z > startingZPos)
            {
                t.localPosition += Vector3.forward * zOffset + Vector3.up * yOffset; //move down;
                tile.GetComponent<GroundTile>().UV();
            }
        }
    }

    void MoveBottomVertsDown(GameObject piece)
    {
        //player can't reach bottom of the mesh if we don't, so we move the bottom verts way down to eliminate seams;
        MeshFilter meshFilter = piece.GetComponent<MeshFilter>();
        // Reading meshFilter.mesh gives this object its own mesh instance, so the shared asset is
        // not changed.
        Mesh myMesh = meshFilter.mesh;

        Vector3[] verts = myMesh.vertices;

        float minY = float.MaxValue;
        for (int i = 0; i < myMesh.vertexCount; i++)
        {
            if (verts[i].y < minY)
                minY = verts[i].y;
        }

        for (int i = 0; i < myMesh.vertexCount; i++)
        {
            float vertY = verts[i].y;
            // Every vertex approximately at the lowest y drops to -400 in local space.
            // RecalculateBounds then updates the bounds for culling and colliders.
            if (Mathf.Approximately(vertY, minY))
            {
                verts[i].y = -400;
            }
        }

        myMesh.vertices = verts;
        myMesh.RecalculateBounds();

        meshFilter.mesh = myMesh;
    }

    void StoreRigidbodyTransformData(Transform parent)
    {
        if (childRbTransformData == null)
            childRbTransformData = new Dictionary<Rigidbody, TransformData>(5);
        else
            childRbTransformData.Clear();

        // The true argument includes inactive children. The dictionary is cleared and reused for
        // each gesture.
        Rigidbody[] children = parent.GetComponentsInChildren<Rigidbody>(true);

        foreach (Rigidbody rb in children)
        {
            Transform t = rb.transform;
            childRbTransformData.Add(rb, new TransformData(t.localPosition, t.localRotation, t.localScale));
        }
    }

    void ApplyRigidbodyTransformData()
    {
        foreach (KeyValuePair<Rigidbody, TransformData> entry in childRbTransformData)
        {
            Rigidbody rb = entry.Key;
            Transform rbT = rb.transform;
            TransformData td = entry.Value;

            rbT.localPosition = td.localPosition;
            rbT.localScale = td.localScale;
            rbT.localRotation = td.localRotation;
        }
    }

    void MoveSelectedStart()
    {
        startingPosition = selectedT.localPosition;

        StoreRigidbodyTransformData(selectedT);
    }
    void MoveSelected()
    {
        // Both points are projected at the object's world x. dif keeps the grab offset, so the
        // object does not jump to the cursor. Example: press at (2,5) with the object at (1,4)
        // gives an offset of (1,1); the mouse at (3,9) places it at (2,8).
        Vector3 start = MouseToWorld(selectedT.position.x, mouseClickStartPos);
        Vector3 dif = start - startingPosition;

        Vector3 mWorld = MouseToWorld(selectedT.position.x);

        Vector3 dragPos = mWorld - dif;
        selectedT.position = dragPos;
        // Refreshed bounds keep the handles and hit rects on the moved object.
        selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);

        ApplyRigidbodyTransformData();
    }
    void MoveSelectedEnd()
    {
        RefreshLevel();
        SaveLevel();
    }
    void RotateSelectedStart()
    {
        startingRotation = selectedT.localRotation;

        StoreRigidbodyTransformData(selectedT);
    }
    void RotateSelected()
    {
        // Rotates around local x. With rotationPerPixel at 1, a press at screen x 400 dragged to
        // 430 turns the object 30 degrees from its start.
        selectedT.localRotation = startingRotation * Quaternion.Euler(rotationPerPixel * mousePos.x - mouseClickStartPos.x, 0f, 0f);

        selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);

        ApplyRigidbodyTransformData();
    }
    void RotateSelectedEnd()
    {
        RefreshLevel();
        SaveLevel();
    }
    void ScaleSelectedStart()
    {
        startingScale = selectedT.localScale;

        startingCenter = selectedBounds.center;

        Vector3 start = MouseToWorld(startingCenter.x, mouseClickStartPos);

        // Absolute distances of the press point from the bounds centre, along z (horizontal) and
        // y.
        Vector2 startOff = new Vector2(Mathf.Abs(start.z - startingCenter.z), Mathf.Abs(start.y - startingCenter.y));

        // Example: a starting z scale of 2 pressed 4 units right of the centre gives 0.5 per unit
        // with multiplier +1. Dragging to 6 units gives a scale of 3. Pressed on the left, the
        // multiplier is -1, so -6 times -0.5 also gives 3.
        scalePerWorldUnit = new Vector2(startingScale.z / startOff.x, startingScale.y / startOff.y);
        //determine my scale multipliers;
        scalePerWorldUnit.Scale(scaleMultipliers);

        StoreRigidbodyTransformData(selectedT);
    }
    void ScaleSelected()
    {
        // Projected at the starting centre's x so that it matches the plane used at press time.
        Vector3 mWorld = MouseToWorld(startingCenter.x, mousePos);

        Vector2 mOff = new Vector2(mWorld.z - startingCenter.z, mWorld.y - startingCenter.y);

        Vector2 scale = Vector2.Scale(mOff, scalePerWorldUnit);
        //if we're a ground piece, we scale the tile along its own axis instead of scaling the entire model
        if (selectedT.GetComponent<GroundTile>() != null && scaleState == ScaleStates.scaleX)
        {
            // Ceiling tiles carry GroundTile too, so they take this branch when scaling x.
            GroundTile groundTile = selectedT.GetComponent<GroundTile>();
            float oldLength = groundTile.ScaledLength;
            //we want to make sure that we scale from the center of the tile;
            scale.x = (scale.x * 0.5f) + startingScale.z * 0.5f;
            Vector3 tempScale = selectedT.localScale;
            tempScale.z = scale.x;
            selectedT.localScale = tempScale;

            // Clamped through the ScaledLength setter.
            float newLength = groundTile.ScaledLength < minimumGroundTileScaledLength ? minimumGroundTileScaledLength : groundTile.ScaledLength;
            groundTile.ScaledLength = newLength;

            selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);

            groundTile.UV();

            float zOffset = selectedT.localPosition.z + zPositionEpsilon; //make sure we move the pieces in front;
            // oldLength is read each frame, so later tiles shift by the change since the previous
            // frame and the total follows the net resize.
            float zMove = newLength - oldLength; //move the pieces forward, by the change in length of the tile
            List<GameObject> tiles = selectedTag == "ground" ? level.groundTiles : level.ceilingTiles;
            ShiftTiles(tiles, zOffset, 0, zMove);
        }

        //otherwise for ceiling tiles we get chunky problems
        //also the rest of the objects need to be scaled like this
        else
        {
            Vector3 tempScale = selectedT.localScale;
            // Screen-horizontal scaling maps to local z and vertical to local y; x is never
            // changed.
            if (scaleState == ScaleStates.scaleX || scaleState == ScaleStates.scaleXY)
                tempScale.z = scale.x;
            if (scaleState == ScaleStates.scaleY || scaleState == ScaleStates.scaleXY)
                tempScale.y = scale.y;

            selectedT.localScale = tempScale;

            selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);
        }

        ApplyRigidbodyTransformData();

    }
    void ScaleSelectedEnd()
    {

        RefreshLevel();

        SaveLevel();

    }

    void MovePrefab()
    {
        // The preview keeps its spawn x and follows the mouse only in y and z.
        Vector3 dragPos = draggedT.position;
        Vector3 mWorld = MouseToWorld(draggedT.position.x);
        dragPos.y = mWorld.y;
        dragPos.z = mWorld.z;
        draggedT.position = dragPos;
    }

    public void SpawnPrefab(GameObject prefab)
    {
        Deselect();

        mousePos = Input.mousePosition;


        // The offset shifts the spawn depth by tag. Decorations and obstacles alternate between
        // -0.5 and -1.0 on successive spawns, and an unknown tag logs an error and uses 0.
        float zPlaneEpsilon = 0;
        if (prefab.tag == "ground" || prefab.tag == "ceiling")
        {
            zPlaneEpsilon = 0.5f;
        }
        else if (prefab.tag == "decoration")
        {
            randomDecoXEpsilon = !randomDecoXEpsilon;
            zPlaneEpsilon = -0.5f;
            if (randomDecoXEpsilon)
                zPlaneEpsilon -= 0.5f;
        }
        else if (prefab.tag == "obstacle" || prefab.tag.Contains("obstacle"))
        {
            randomObstacleXEpsilon = !randomObstacleXEpsilon;
            zPlaneEpsilon = -0.5f;
            if (randomObstacleXEpsilon)
                zPlaneEpsilon -= 0.5f;
        }
        else if (prefab.tag == "special")
        {
            zPlaneEpsilon = -5.5f;
        }
        else if (prefab.tag == "babyMarker")
        {
            zPlaneEpsilon = .2f;
        }
        else
            Debug.LogError("Unrecognized tag for prefab: " + prefab.tag);

        // The depth passed is the camera's x minus the offset, measured from the camera.
        Vector3 vStart = levelCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y,
            levelCamera.transform.position.x - zPlaneEpsilon));

        GameObject newPrefab = Instantiate(prefab, vStart, prefab.transform.rotation) as GameObject;
        newPrefab.transform.parent = levelT;

        //remove colliders and rigidbodies
        Collider[] colliders = newPrefab.GetComponentsInChildren<Collider>();
        // Stripping colliders and rigidbodies keeps the preview out of raycasts and physics while
        // it follows the mouse.
        for (int i = 0; i < colliders.Length; i++)
        {
            Destroy(colliders[i]);
        }

        Rigidbody[] rigidbodies = newPrefab.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rigidbodies.Length; i++)
        {
            Destroy(rigidbodies[i]);
        }

        draggedT = newPrefab.transform;
        draggedTag = prefab.tag;
        lastSpawnedPrefab = prefab;



        //find the ground tiles and put the dashes up
        if (prefab.tag == "ground" || prefab.tag == "ceiling")
        {
            // Tiles whose name starts with "EndFlag" get no drop strip.
            List<GameObject> tiles = prefab.tag == "ground" ? level.groundTiles : level.ceilingTiles;

            foreach (GameObject go in tiles)
            {

                if (go.name.StartsWith("EndFlag"))
                    continue;

                Bounds bounds = Utilities.GetBoundsContainingRenderers(go.GetComponentsInChildren<Renderer>());

                // The tile's far end (bounds.max.z) is projected at camera height. Ends outside
                // the viewport horizontally are skipped.
                Vector2 viewPoint = levelCamera.WorldToViewportPoint(new Vector3(0, levelCamera.transform.position.y, bounds.max.z));

                if (viewPoint.x <= 0 || viewPoint.x >= 1)
                    continue;

                Vector2 screenPoint = levelCamera.ViewportToScreenPoint(viewPoint);

                // Example: an end projected to screen x 500 with padding 20 gives a strip from 480
                // to 520 covering the full screen height.
                Rect r = Rect.MinMaxRect(screenPoint.x - groundEdgePadding, 0f, screenPoint.x + groundEdgePadding, Screen.height);



                groundEdges.Add(new GroundEdge(go, r));
            }
        }

        AudioManager.Singleton.Play(clickSound);

        // Setting this makes the held frames in Update call MovePrefab and the release call
        // DropPrefab.
        state = States.movePrefab;
    }
    Vector3 MouseToWorld(float xPos)
    {
        return MouseToWorld(xPos, Input.mousePosition);
    }
    Vector3 MouseToWorld(float xPos, Vector3 mousePos)
    {
        // The parameter is a copy that shadows the field. Its z becomes the depth from the camera,
        // camera x minus xPos. The one-argument overload reads the live Input.mousePosition rather
        // than the cached field.
        mousePos.z = levelCamera.transform.position.x - xPos;
        Vector3 mWorld = levelCamera.ScreenToWorldPoint(mousePos);
        return mWorld;
    }
    public void ClearLevel()
    {
        Deselect();

        //this loads a new level from the default level resources;
        //we override the existing levelObj with the new one just so we don't have to reset the levelEditor ref;
        char[] tempChar = levelObj.LevelType.ToString().ToCharArray();
        // The first letter of the level type name is capitalised and "Source" appended, so a type
        // named abc loads AbcSource.
        tempChar[0] = Char.ToUpper(tempChar[0]);
        string levelName = new string(tempChar) + "Source";

        LoadLevel(levelName);
    }

    void RefreshLevel()
    {
        //this function updates the level object;
        if (selectedTag == "ground")
            level.RefreshLevelObjectGroundTiles(levelObj);
        else if (selectedTag == "ceiling")
            level.RefreshLevelObjectCeilingTiles(levelObj);
        else if (selectedTag == "decoration")
            level.RefreshLevelObjectDecorations(levelObj);
        else if (selectedTag == "obstacle" || selectedTag.Contains("obstacle"))
            level.RefreshLevelObjectObstacles(levelObj);
        else if (selectedTag == "babyMarker")
        {
            //also resort the babies;
            level.SortBabies();

            level.RefreshLevelObjectBabies(levelObj);
        }
        else if (selectedTag == "special")
            level.RefreshLevelObjectSpecials(levelObj);
    }
    public void SaveLevel()
    {
        // The local variable shadows the level field. The string is always built but stored only
        // when a level is selected.
        string level = LevelSerializer.LevelToString(levelObj);

        if(PrimaryController.Singleton.selectedLevel != null)
            PrimaryController.Singleton.EditData = level;
    }

    public void SaveLevelPCUnityEditorOnly()
    {

        // Writes <Name>.xml under the project's data path, creating the folder when it does not
        // exist.
        string path = Application.dataPath + "/Resources/Level XMLs/";
        DirectoryInfo dirInfo = new DirectoryInfo(path);
        if (!dirInfo.Exists)
            dirInfo.Create();

        string finalPath = dirInfo.FullName + levelObj.Name + ".xml";
        LevelSerializer.SaveLevelToFile(levelObj, finalPath);

        //printing the path in case we want it later.
        print("saving xml to " + finalPath);
    }

    public void LoadLevel(string levelName)
    {
        // The current scene level is destroyed before the new one is built from the same level
        // object.
        Destroy(level.gameObject);

        //load in the regular level type;;
        LevelObject.LevelTypes preLevelType = levelObj.LevelType;
        LevelObject newLevelObj = LevelLoader.LoadLevelFromResources(levelName);

        // Fields are copied into the existing levelObj rather than replacing it, so every holder
        // of that reference sees the new content.
        levelObj.LevelType = newLevelObj.LevelType;
        levelObj.GroundTiles = newLevelObj.GroundTiles;
        levelObj.CeilingTiles = newLevelObj.CeilingTiles;
        levelObj.Decorations = newLevelObj.Decorations;
        levelObj.Obstacles = newLevelObj.Obstacles;
        levelObj.Specials = newLevelObj.Specials;
        levelObj.Babies = newLevelObj.Babies;

        newLevelObj = null;

        SaveLevel();

        //doing this because we need a fresh level object for these default levels;
        level = GameController.CreateLevelFromLevelObject();
        // levelT must follow the new level, because spawned prefabs are parented to it.
        levelT = level.transform;

        // The theme and tabs are rebuilt only when the level type actually changed.
        if (preLevelType != levelObj.LevelType)
        {
            LevelThemeManager.singleton.DestroyExistingThemeElements();
            LevelThemeManager.singleton.ApplyLevelTheme();

            //update the tabs
            TabManager.singleton.Initialize();
        }

        ProcessLevel();

        AllRigidbodiesToKinematic();
    }
    void ProcessLevel()
    {
        // Each ground tile has its bottom vertices lowered and UVs rebuilt. Tiles named
        // "EndFlag..." or "startWithCollider..." then skip the extra MeshColliders.
        foreach (GameObject groundPiece in level.groundTiles)
        {
            List<GameObject> children = Utilities.GetChildrenWithTagContains(groundPiece.transform, "front");
            foreach (GameObject child in children)
            {
                MoveBottomVertsDown(child);
            }

            groundPiece.GetComponent<GroundTile>().UV();

            if (groundPiece.name.StartsWith("EndFlag") || groundPiece.name.StartsWith("startWithCollider"))
                continue;

            List<GameObject> goodChildren = Utilities.GetChildrenWithTag(groundPiece.transform, "front");
            foreach (GameObject child in goodChildren)
            {
                child.AddComponent<MeshCollider>();
            }
        }

        foreach (GameObject ceilingPiece in level.ceilingTiles)
        {
            List<GameObject> children = Utilities.GetChildrenWithTagContains(ceilingPiece.transform, "front");
            foreach (GameObject child in children)
            {
                MoveBottomVertsDown(child);
            }

            ceilingPiece.GetComponent<GroundTile>().UV();
            // Ceiling tiles named "cave_ceiling_start..." get no MeshColliders.
            if (ceilingPiece.name.StartsWith("cave_ceiling_start"))
                continue;

            List<GameObject> goodChildren = Utilities.GetChildrenWithTag(ceilingPiece.transform, "front");
            foreach (GameObject child in goodChildren)
            {
                child.AddComponent<MeshCollider>();
            }
        }

        // BoxColliders are added here without checking for existing ones.
        for (int i = 0; i < level.decorations.Count; i++)
        {
            level.decorations[i].AddComponent<BoxCollider>();
        }

        for (int i = 0; i < level.babies.Count; i++)
        {
            level.babies[i].gameObject.AddComponent<BoxCollider>();
        }
    }

    void OnGUI()
    {
        GUI.skin = levelEditorSkin;

        //because GUI is origined top-left and Application.Cam is origined bottom-left
        float yOff = Screen.height * (1 - guiClipRegion.y);
        // The group starts at yOff, so rects computed in full-screen GUI coordinates subtract yOff
        // before drawing. At 768 px tall yOff is 120, and a rect at y 300 draws at 180.
        GUI.BeginGroup(new Rect(0, yOff, Screen.width * guiClipRegion.x, Screen.height * guiClipRegion.y));

        if (draggedT != null)
        {
            Rect boundsRect = BoundsToScreenRect(Utilities.GetBoundsContainingRenderers(draggedT.GetComponentsInChildren<Renderer>()), levelCamera);

            DrawDashedBox(boundsRect, yOff);

            if (draggedTag == "ground" || draggedTag == "ceiling")
            {
                // Only the first strip containing the mouse is drawn as the wider 6 px active
                // line, which matches the strip DropPrefab uses.
                bool firstTime = false;
                for (int i = 0; i < groundEdges.Count; i++)
                {
                    Rect r = groundEdges[i].rect;
                    Rect dashRect = new Rect(r.x + r.width * 0.5f - 1, 0, 2, Screen.height);
                    dashRect.y -= yOff;

                    if (r.Contains(mousePos) && !firstTime)
                    {
                        firstTime = true;
                        dashRect = new Rect(r.x + r.width * 0.5f - 3, 0, 6, Screen.height);
                        GUI.DrawTexture(dashRect, activeDashedLineTexture);
                    }
                    else
                        GUI.DrawTexture(dashRect, dashedLineTexture);
                }
            }
        }
        if (selectedT != null)
        {
            // This box uses all child Renderers, while the handles use selectedBounds from
            // MeshRenderers only.
            Rect boundsRect = BoundsToScreenRect(Utilities.GetBoundsContainingRenderers(selectedT.GetComponentsInChildren<Renderer>()), levelCamera);

            if (moveAllowed)
            {
                Rect movRect = GetMoveAreaRect();
                movRect.y -= yOff;
                GUI.Box(movRect, string.Empty);
            }

            if (scaleAllowed)
            {
                Rect arrowRect = GetScaleArrowRect(0); //x arrow;
                arrowRect.y -= yOff;
                GUI.DrawTexture(arrowRect, scaleArrow);
                if (selectedTag != "ground" && selectedTag != "ceiling")
                {
                    arrowRect = GetScaleArrowRect(1); //y arrow, no x area for the z axis;
                    arrowRect.y -= yOff;
                    GUI.DrawTexture(arrowRect, scaleArrowVert);
                }
            }

            if (rotateAllowed)
            {
                Rect rotRect = GetRotateAreaRect();
                rotRect.y -= yOff;
                GUI.DrawTexture(rotRect, rotateTexture);
            }

            // The delete icon is drawn first, then a button on the same rect catches the click and
            // calls Delete.
            Rect delRect = GetDeleteRect();
            delRect.y -= yOff;
            GUI.DrawTexture(delRect, deleteTexture);
            if (GUI.Button(delRect, nothingTexture))
            {
                Delete();
            }

            DrawDashedBox(boundsRect, yOff);
        }

        if (Screen.showCursor == false)
        {
            // The cursor texture is centred on the mouse. y is flipped to GUI space and shifted
            // into the group.
            Rect cursorRect = new Rect(mousePos.x - (cursorTexture.width * 0.5f),
                Screen.height - (mousePos.y + (cursorTexture.height * 0.5f)) - yOff,
                cursorTexture.width, cursorTexture.height);


            // The GUI matrix is saved before rotating around the cursor's centre and restored
            // after, so later drawing is not rotated.
            Matrix4x4 temp = GUI.matrix;
            GUIUtility.RotateAroundPivot(cursorAngle,
                new Vector2(cursorRect.x + cursorRect.width * 0.5f, cursorRect.y + cursorRect.height * 0.5f));

            GUI.DrawTexture(cursorRect, cursorTexture, ScaleMode.ScaleToFit, true);
            GUI.matrix = temp;

        }


        GUI.EndGroup();
    }

    void DrawDashedBox(Rect rect, float yOffset)
    {
        // Draws four L-shaped corner textures, then evenly spaced one-pixel dashes along each side
        // between the corners.
        int _cornerSize = dashCornerSize;
        GUI.DrawTexture(new Rect(rect.xMin, rect.yMin - yOffset, _cornerSize, _cornerSize), dashTopLeft);
        GUI.DrawTexture(new Rect(rect.xMax - _cornerSize, rect.yMin - yOffset, _cornerSize, _cornerSize), dashTopRight);
        GUI.DrawTexture(new Rect(rect.xMin, rect.yMax - _cornerSize - yOffset, _cornerSize, _cornerSize), dashBottomLeft);
        GUI.DrawTexture(new Rect(rect.xMax - _cornerSize, rect.yMax - _cornerSize - yOffset, _cornerSize, _cornerSize), dashBottomRight);

        int _lineHeight = dashLineHeight;
        int _lineSpaceHeight = dashLineSpaceHeight;

        // Example: a rect 100 px tall with 8 px corners, 5 px dashes and 3 px gaps gives an 84 px
        // bar, floor(84/8) = 10 dashes, and 84 % 5 = 4 spare pixels. The first dash starts at yMin
        // + 8 + 3 + 2.
        int _verticalBarLength = (int)(rect.yMax - rect.yMin) - _cornerSize * 2;
        int _horizontalBarLength = (int)(rect.xMax - rect.xMin) - _cornerSize * 2;

        int _numVerticalDashes = Mathf.FloorToInt((float)_verticalBarLength / (float)(_lineHeight + _lineSpaceHeight));
        int _numHorizontalDashes = Mathf.FloorToInt((float)_horizontalBarLength / (float)(_lineHeight + _lineSpaceHeight));
        int _verticalDashExtra = _verticalBarLength % _lineHeight;
        int _horizontalDashExtra = _horizontalBarLength % _lineHeight;

        Rect v1 = new Rect(rect.xMin, rect.yMin + _cornerSize + _lineSpaceHeight + _verticalDashExtra / 2f, 1, _lineHeight);
        v1.y -= yOffset;
        // A side is drawn only when its line is within about a pixel of the screen. The loop stops
        // once dashes pass the screen edge.
        if (v1.x > -1f && v1.x < Screen.width + 1)
        {
            for (int i = 0; i < _numVerticalDashes; i++)
            {
                if (v1.y > Screen.height)
                    break;
                GUI.DrawTexture(v1, dashPixel);
                v1.y += _lineHeight + _lineSpaceHeight;
            }
        }

        Rect v2 = new Rect(rect.xMax - 1, rect.yMin + _cornerSize + _lineSpaceHeight + _verticalDashExtra / 2f, 1, _lineHeight);
        v2.y -= yOffset;
        if (v2.x > -1f && v2.x < Screen.width + 1)
        {
            for (int i = 0; i < _numVerticalDashes; i++)
            {
                if (v2.y > Screen.height)
                    break;
                GUI.DrawTexture(v2, dashPixel);
                v2.y += _lineHeight + _lineSpaceHeight;
            }
        }

        Rect h1 = new Rect(rect.xMin + _cornerSize + _lineSpaceHeight + _horizontalDashExtra / 2f, rect.yMin, _lineHeight, 1);
        h1.y -= yOffset;
        if (h1.y > -1f && h1.y < Screen.height + 1)
        {
            for (int i = 0; i < _numHorizontalDashes; i++)
            {
                if (h1.x > Screen.width)
                    break;
                GUI.DrawTexture(h1, dashPixel);
                h1.x += _lineHeight + _lineSpaceHeight;
            }
        }

        Rect h2 = new Rect(rect.xMin + _cornerSize + _lineSpaceHeight + _horizontalDashExtra / 2f, rect.yMax - 1, _lineHeight, 1);
        h2.y -= yOffset;
        if (h2.y > -1f && h2.y < Screen.height + 1)
        {
            for (int i = 0; i < _numHorizontalDashes; i++)
            {
                if (h2.x > Screen.width)
                    break;
                GUI.DrawTexture(h2, dashPixel);
                h2.x += _lineHeight + _lineSpaceHeight;
            }
        }
    }
    Rect BoundsToScreenRect(Bounds b, Camera cam)
    {

        Vector3 tl = cam.WorldToScreenPoint(b.center + new Vector3(b.extents.x, b.extents.y, -b.extents.z));
        Vector3 br = cam.WorldToScreenPoint(b.center + new Vector3(b.extents.x, -b.extents.y, b.extents.z));

        // Both corners share +extents.x and differ in y and z. The GUI rect's y is flipped from
        // screen space. Example: corners at (100,500) and (300,440) on a 768 px screen give
        // (100,268,200,60).
        return new Rect(tl.x, Screen.height - tl.y, br.x - tl.x, tl.y - br.y);
    }
    void GenerateDashTextures()
    {
        // Texture pixel rows count from the bottom, so the top-left corner lights column 0 and the
        // top row, making an L shape.
        dashTopLeft = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
        SetLinePixels(dashTopLeft, 0, dashCornerSize - 1, dashCornerSize, dashCornerSize);
        dashTopLeft.Apply();

        dashTopRight = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
        SetLinePixels(dashTopRight, dashCornerSize - 1, dashCornerSize - 1, dashCornerSize, dashCornerSize);
        dashTopRight.Apply();

        dashBottomLeft = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
        SetLinePixels(dashBottomLeft, 0, 0, dashCornerSize, dashCornerSize);
        dashBottomLeft.Apply();

        dashBottomRight = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
        SetLinePixels(dashBottomRight, dashCornerSize - 1, 0, dashCornerSize, dashCornerSize);
        dashBottomRight.Apply();

        // A single white pixel that GUI.DrawTexture stretches into each dash.
        dashPixel = new Texture2D(1, 1, TextureFormat.RGB24, false);
        dashPixel.SetPixel(0, 0, Color.white);
        dashPixel.Apply();
    }
    void SetLinePixels(Texture2D tex, int _x, int _y, int width, int height)
    {
        for (int i = 0; i < width; i++) // width
        {
            for (int j = 0; j < height; j++) // height
            {
                // A pixel is white when it lies in column _x or row _y, and clear otherwise.
                if (i == _x || j == _y)
                    tex.SetPixel(i, j, Color.white);
                else
                    tex.SetPixel(i, j, Color.clear);
            }
        }
    }

    void AllRigidbodiesToKinematic()
    {
        // Finds every active Rigidbody in the scene, not just those in the level.
        Rigidbody[] rbs = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
        foreach (Rigidbody rb in rbs)
        {
            rb.isKinematic = true;
        }
    }

    /// <summary>
    /// Pairs a tile with its full-height screen-space drop strip.
    /// </summary>
    struct GroundEdge
    {
        public GameObject groundGO;
        public Rect rect;

        public GroundEdge(GameObject _groundGO, Rect _rect)
        {
            groundGO = _groundGO;
            rect = _rect;
        }
    }

    //singleton and instance variables below this point
    public static LevelEditor singleton;
    /// <summary>
    /// Set on every press: true when the press started over the HUD or during a gesture, false when
    /// it reached the level.
    /// </summary>
    public bool downClickedOnHUD = false;

    /// <summary>
    /// Returns 1 off iOS, 3 on iPhoneRetina and 1.6 on every other iOS platform.
    /// </summary>
    float DetermineIconScaleFactor()
    {
        if (!Utilities.IsiOS)
            return 1;

        if (Utilities.platform == Platform.iPhoneRetina)
        {
            return 3f;
        }
        else if (Utilities.platform == Platform.iPad)
        {
            return 1.6f;
        }

        return 1.6f;
    }
}
