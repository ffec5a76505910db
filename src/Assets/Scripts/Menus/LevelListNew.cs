/*
 * Shows buckets of levels as a vertical list drawn by its own camera, built from pooled bucket
 * headers, level rows and separators that are hidden and reused whenever SetBuckets lays out a new
 * set. Scrolling moves that camera's y: drags and clicks in Update, wheel events in OnGUI,
 * decaying inertia after release, and a rubberband that eases overshoot back to the top or bottom
 * limit. A tap is turned into a selection through each row's "bucket:level" name. Fades, darkness
 * and medals are applied to shared materials or per row, and coroutines animate unlocks and a
 * scroll demonstration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrassMonkey;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelListNew : LevelList
{
    /// <summary>
    /// A press and release counts as a tap only if it lasts under 0.5 s and the pointer moves under
    /// 2 pixels vertically.
    /// </summary>
    private const float clickTimeThreshold = 0.5f;
    private const float clickScrollPositionThreshold = 2f;
    /// <summary>
    /// Pool sizes created up front in Awake; the Next* accessors grow a pool one item at a time
    /// when every item is in use.
    /// </summary>
    private const int initialBucketItemCount = 5;
    private const int initialLevelItemCount = 42;
    private const int initialLevelSeparatorCount = 37;

    private bool heightParamsCalculated;
    private Collider initialCollider;
    private float initialTime;
    private float initialScrollPosition;
    private LevelItem lastSelectedLevelItem;
    private float itemStartHeight;
    private float viewportHeight;
    private float topCamHeight;
    private float bottomCamHeight;
    /// <summary>
    /// Overshoot allowed past either scroll limit before clamping, and the speed factor that makes
    /// the return take about 1/7 s.
    /// </summary>
    private float rubberbandDistance = 2.5f;
    private float rubberbandSpeed = 7f;
    private bool rubberbandReturning;

    public float scrollWheelSpeedModifier;
    public float dragScrollSpeedModifier;
    public LevelListNewSettings mySettings;
    public Material[] medalMaterials;
    public GameObject levelItemPrefab;
    public GameObject bucketItemPrefab;
    public GameObject levelSeparatorPrefab;
    private Transform levelListItemsT;
    private bool viewportRectangleCalculated;
    public Renderer boundsRenderer;
    public BoundsResizer boundsResizer;
    public Camera cam;
    public Transform camT;
    private bool trackInput;
    private Transform t;

    [Serializable]
    public class LevelListNewSettings
    {
        public float orthographicSize;
        public Font normalFont;
        public Font boldFont;
        public Material normalBlackFontMaterial;
        public Material boldBlackFontMaterial;
        public Material boldWhiteFontMaterial;
        public float normalTextPos;
        public float selectedTextPos;
        public float levelItemGap;
        public float bucketItemGap;
    }

    private List<BucketItem> bucketItems;
    private IEnumerable<BucketItem> freeBucketItemQuery;

    private List<LevelItem> levelItems;
    private IEnumerable<LevelItem> freeLevelItemQuery;

    private List<GameObject> levelSeparators;
    private IEnumerable<GameObject> freeLevelSeparatorQuery;

    public float ScrollPosition
    {
        get { return scrollPosition; }
        set { SetScrollPosition(value); }
    }

    /// <summary>
    /// The query is deferred, so it is built once but rescans the current list on each read,
    /// including items added later. A returned item stays "free" until its Visible flag is set, so
    /// callers must show it before asking again.
    /// </summary>
    private BucketItem NextBucketItem
    {
        get
        {
            if (freeBucketItemQuery == null)
                freeBucketItemQuery = from item in bucketItems where !item.Visible select item;
            BucketItem result = freeBucketItemQuery.FirstOrDefault();
            if (result == null)
                result = CreateBucketItem();
            return result;
        }
    }

    private LevelItem NextLevelItem
    {
        get
        {
            if (freeLevelItemQuery == null)
                freeLevelItemQuery = from item in levelItems where !item.Visible select item;
            LevelItem result = freeLevelItemQuery.FirstOrDefault();
            if (result == null)
                result = CreateLevelItem();
            return result;
        }
    }

    private GameObject NextLevelSeparator
    {
        get
        {
            // Separators count as free while their GameObject is inactive.
            if (freeLevelSeparatorQuery == null)
                freeLevelSeparatorQuery = from item in levelSeparators where !item.active select item;
            GameObject result = freeLevelSeparatorQuery.FirstOrDefault();
            if (result == null)
                result = CreateLevelSeparator();
            return result;
        }
    }

    public override bool Draw
    {
        get { return draw; }
        set
        {
            draw = value;
            // The viewport rectangle is worked out only the first time the list is drawn, once the
            // bounds renderer can be measured on screen.
            cam.enabled = draw;
            if (draw && !viewportRectangleCalculated)
                CalculateViewportRectangle();
        }
    }

    public override float Darkness
    {
        get { return darknessAmount; }
        set
        {
            darknessAmount = value;
            // Darkness 0.3 gives a colour value of 0.7 on the shared materials.
            SetFadeItemsColor(1.0f - darknessAmount);
        }
    }

    public override float Alpha
    {
        get { return alphaAmount; }
        set
        {
            alphaAmount = value;
            SetItemsAlpha(alphaAmount);
        }
    }

    private void SetScrollPosition(float val)
    {
        // Clamps to the range from bottomCamHeight - 2.5 to topCamHeight + 2.5. Once the pointer
        // is up, a position above 0.01 or below bottomCamHeight starts one rubberband, and the
        // flag blocks a second while it runs.
        var maxScrollPosition = bottomCamHeight - rubberbandDistance;
        var minScrollPosition = topCamHeight + rubberbandDistance;
        scrollPosition = Mathf.Clamp(val, maxScrollPosition, minScrollPosition);
        Vector3 camPos = camT.localPosition;
        camPos.y = scrollPosition;
        camT.localPosition = camPos;

        if (scrollPosition > 0.01f && !Input.GetMouseButton(0) && !rubberbandReturning)
            StartCoroutine(RubberbandBack(scrollPosition));

        if (scrollPosition < bottomCamHeight && !Input.GetMouseButton(0) && !rubberbandReturning)
            StartCoroutine(RubberbandBack(scrollPosition));
    }

    private void Awake()
    {
        // On iOS nothing is set up, so the pools and the instance stay unassigned.
        if (Utilities.IsiOS) return;

        instance = this;

        t = transform;
        useGUILayout = false;
        cam.orthographicSize = mySettings.orthographicSize;

        // The pooled items live in their own persistent container beside this object, one unit
        // along its forward axis.
        var itemsGO = new GameObject("LevelListItems");
        DontDestroyOnLoad(itemsGO);
        levelListItemsT = itemsGO.transform;
        levelListItemsT.parent = t.parent;
        levelListItemsT.localPosition = t.localPosition + t.forward;

        bucketItems = new List<BucketItem>(initialBucketItemCount);
        for (int i = 0; i < initialBucketItemCount; i++)
            CreateBucketItem();

        levelItems = new List<LevelItem>(initialLevelItemCount);
        for (int i = 0; i < initialLevelItemCount; i++)
            CreateLevelItem();

        levelSeparators = new List<GameObject>(initialLevelItemCount);
        for (int i = 0; i < initialLevelSeparatorCount; i++)
            CreateLevelSeparator();

        levelListItemsT.localRotation = Quaternion.identity;
    }

    private void Start()
    {
        // Start also does nothing on iOS, so no handler is subscribed there.
        if (Utilities.IsiOS) return;
        levelSelect = LevelSelect.Singleton;

        PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
    }

    private void OnDestroy()
    {
        if (PersistentGameController.singleton != null)
            PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
    }

    /// <summary>
    /// Refreshes every row's medal. It relies on bucketItems[i].levelItems[j] matching
    /// buckets[i].levelObjects[j], as SetBuckets arranges.
    /// </summary>
    private void SnuggleSwitchHandler()
    {
        for (var i = 0; i < buckets.Count; i++)
        {
            var bucket = buckets[i];
            for (var j = 0; j < bucket.levelObjects.Count; j++)
            {
                var levelObject = bucket.levelObjects[j];
                var item = bucketItems[i].levelItems[j];
                SetLevelItemMedal(item, levelObject);
            }
        }
    }

    private IEnumerator RubberbandBack(float scrollPosition)
    {
        float progress = 0f;
        rubberbandReturning = true;
        // The direction is fixed at start: a positive position returns to 0, any other to
        // bottomCamHeight.
        bool top = scrollPosition > 0f;
        while (true)
        {
            progress += Time.deltaTime * rubberbandSpeed;
            Vector3 camPos = camT.localPosition;
            if (progress < 1f)
            {
                // The camera is moved directly rather than through ScrollPosition, so the clamping
                // and rubberband checks are not re-run each frame.
                camPos.y = Mathf.Lerp(scrollPosition, top ? 0f : bottomCamHeight, progress);
                camT.localPosition = camPos;
                yield return null;
            }
            else
            {
                // The final position goes through ScrollPosition while the flag is still set, so
                // this call cannot start another rubberband. The flag is cleared only after it.
                ScrollPosition = top ? 0f : bottomCamHeight;
                rubberbandReturning = false;
                break;
            }
        }
    }

    private BucketItem CreateBucketItem()
    {
        // New pooled items start hidden and parented to the container, so the free-item queries
        // can hand them out.
        var item = ((GameObject) Instantiate(bucketItemPrefab)).GetComponent<BucketItem>();
        item.Visible = false;
        bucketItems.Add(item);
        item.transform.parent = levelListItemsT;
        return item;
    }

    private LevelItem CreateLevelItem()
    {
        var item = ((GameObject) Instantiate(levelItemPrefab)).GetComponent<LevelItem>();
        item.Visible = false;
        levelItems.Add(item);
        item.transform.parent = levelListItemsT;
        return item;
    }

    private GameObject CreateLevelSeparator()
    {
        var separator = (GameObject) Instantiate(levelSeparatorPrefab);
        separator.active = false;
        levelSeparators.Add(separator);
        separator.transform.parent = levelListItemsT;
        separator.transform.localPosition = Vector3.zero;
        return separator;
    }

    private void CalculateViewportRectangle()
    {
        // Inside a game level the list bounds are measured with the HUD camera, elsewhere with the
        // main camera.
        var boundsCam = Utilities.IsGameLevel ? GameObject.Find("/HUD/HUDCamera").camera : Camera.main;
        var viewportRect = Utilities.BoundsYZToScreenRect(boundsRenderer.bounds, boundsCam);
        viewportRect.x = Mathf.Max(0, viewportRect.x);
        // Flips y from a top-measured rectangle to the bottom-measured pixelRect, for example
        // screen height 768, rect y 100 and height 200 give 468.
        viewportRect.y = Screen.height - (viewportRect.y + viewportRect.height);
        this.camera.pixelRect = viewportRect;
        viewportRectangleCalculated = true;
    }

    private void Update()
    {
        if (!InputEnabled) return;

        if (trackInput)
        {
            // On the press frame the drag state is recorded: starting pointer y, time and the
            // collider under the pointer. The later delta line then computes zero.
            if (Input.GetMouseButtonDown(0))
            {
                scrollVelocity = 0f;
                lastPosition = Input.mousePosition.y;
                initialCollider = GetHitCollider();
                initialTime = Time.time;
                initialScrollPosition = lastPosition;
                mouseButtonDownObtained = true;
            }
            else if (Input.GetMouseButton(0))
            {
                // When the press frame was missed, for example because tracking began while the
                // button was held, the same start state is recorded on the first held frame.
                if (!mouseButtonDownObtained)
                {
                    scrollVelocity = 0f;
                    lastPosition = Input.mousePosition.y;
                    initialCollider = GetHitCollider();
                    initialTime = Time.time;
                    initialScrollPosition = lastPosition;
                    mouseButtonDownObtained = true;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // The release speed is clamped to ±10 pixels per frame and becomes inertia.
                // initialScrollPosition holds the pointer y at press, so the tap test compares
                // pointer travel rather than scroll.
                scrollVelocity = Mathf.Clamp(deltaPosition, -10f, 10f);
                timeTouchPhaseEnded = Time.time;
                if (initialCollider == GetHitCollider() && initialCollider != null && Time.time - initialTime < clickTimeThreshold
                        && Mathf.Abs(lastPosition - initialScrollPosition) < clickScrollPositionThreshold)
                    SelectLevelItem(Utilities.FindParentThatIsChildOfOtherTransform(initialCollider.transform, levelListItemsT).name, true);
                initialCollider = null;
                mouseButtonDownObtained = false;
                // Tracking stops after each release, so the next drag needs another ActivateInput
                // call.
                trackInput = false;
            }

            deltaPosition = Input.mousePosition.y - lastPosition;
            lastPosition = Input.mousePosition.y;
            // Dragging the pointer up lowers the camera, which moves the list up with the finger.
            ScrollPosition -= deltaPosition * dragScrollSpeedModifier;
        }

        // The Lerp factor grows from 0 to 1 over the first second after release, and Mathf.Lerp
        // clamps it. Applied each frame it compounds: at 0.5 s each frame halves the speed, and
        // from 1 s on it is zero.
        var deltaTime = (Time.time - timeTouchPhaseEnded) / 1f;
        scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, deltaTime);
        ScrollPosition -= scrollVelocity * scrollSpeedModifier * Time.deltaTime;
        if (deltaTime >= 1f)
            scrollVelocity = 0f;
    }

    private void OnGUI()
    {
        if (!InputEnabled) return;

        var currentEvent = Event.current;
        if (currentEvent.type == EventType.ScrollWheel)
            ScrollPosition -= currentEvent.delta.y * scrollWheelSpeedModifier;
    }

    private void SelectLevelItem(string levelItemName, bool notifyLevelSelect)
    {
        // Names without exactly one colon are ignored. A non-numeric part would make int.Parse
        // throw.
        var bucketAndLevelIdxs = levelItemName.Split(':');
        if (bucketAndLevelIdxs.Length == 2)
        {
            var bucketIdx = int.Parse(bucketAndLevelIdxs[0]);
            var levelIdx = int.Parse(bucketAndLevelIdxs[1]);
            SelectLevelItem(bucketIdx, levelIdx, notifyLevelSelect, true);
        }
    }

    private void SelectLevelItem(int bucketIdx, int levelIdx, bool notifyLevelSelect, bool playAudio)
    {
        // Out-of-range indexes, locked rows and hidden rows are rejected before any notification,
        // sound or style change.
        if (bucketIdx < 0 || bucketIdx >= buckets.Count)
            return;
        if (levelIdx < 0 || levelIdx >= buckets[bucketIdx].levelObjects.Count)
            return;

        LevelItem selectedLevelItem = bucketItems[bucketIdx].levelItems[levelIdx];
        if (selectedLevelItem.Locked) return;
        if (!selectedLevelItem.Visible) return;

        // Level select is notified only for taps. Programmatic selection from ScrollToLevel passes
        // false.
        if (notifyLevelSelect)
            levelSelect.ChangeLevel(bucketIdx, levelIdx);

        if (playAudio)
            AudioManager.Singleton.Play(clickSound);

        // The previous row's styling is reset first, so only one row appears bold and shifted at a
        // time.
        DeselectLevelItem();
        selectedLevelItem.levelText.font = mySettings.boldFont;
        selectedLevelItem.levelTextRenderer.sharedMaterial = mySettings.boldBlackFontMaterial;
        Vector3 textLocalPos = selectedLevelItem.levelText.transform.localPosition;
        textLocalPos.x = mySettings.selectedTextPos;
        selectedLevelItem.levelText.transform.localPosition = textLocalPos;
        lastSelectedLevelItem = selectedLevelItem;
    }

    /// <summary>
    /// The reference is kept after resetting, so a repeated call only reapplies the normal style.
    /// </summary>
    private void DeselectLevelItem()
    {
        if (lastSelectedLevelItem != null)
        {
            lastSelectedLevelItem.levelText.font = mySettings.normalFont;
            lastSelectedLevelItem.levelTextRenderer.sharedMaterial = mySettings.normalBlackFontMaterial;
            Vector3 textLocalPos = lastSelectedLevelItem.levelText.transform.localPosition;
            textLocalPos.x = mySettings.normalTextPos;
            lastSelectedLevelItem.levelText.transform.localPosition = textLocalPos;
        }
    }

    private Collider GetHitCollider()
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.x -= cam.pixelRect.xMin;
        mousePos.y -= cam.pixelRect.yMax;
        // Converts the pointer into this camera's viewport. For a rect with yMin 100 and height
        // 200 (yMax 300), pointer y 200 gives 1 - (-100 / -200) = 0.5, the middle.
        Vector3 pos = new Vector3(mousePos.x / cam.pixelWidth, 1 - mousePos.y / -cam.pixelHeight, 0);
        Ray ray = cam.ViewportPointToRay(pos);
        RaycastHit hit;
        Collider hitCollider = null;
        if (Physics.Raycast(ray, out hit))
            hitCollider = hit.collider;
        return hitCollider;
    }

    public override void ScrollToLevel(int bucketIdx, int levelIdx, bool selectLevel, bool playAudio)
    {
        // Bounds are checked against the pool, not the bucket list, and an index past the last
        // laid-out row returns early.
        if (bucketIdx < 0 || bucketIdx >= bucketItems.Count)
            return;
        BucketItem bucketItem = bucketItems[bucketIdx];
        if (levelIdx < 0 || levelIdx >= bucketItem.levelItems.Count)
            return;
        LevelItem levelItem = bucketItem.levelItems[levelIdx];

        if (selectLevel)
            SelectLevelItem(bucketIdx, levelIdx, false, playAudio);

        float levelItemHalfHeight = levelItem.itemCollider.bounds.extents.y;
        float levelItemPos = levelItem.transform.position.y;

        if (!draw)
        {
            // While hidden, the camera jumps to the row, kept between bottomCamHeight and
            // topCamHeight.
            ScrollPosition = Mathf.Clamp(levelItemPos, bottomCamHeight, topCamHeight);
        }
        else if (levelItemPos + levelItemHalfHeight > scrollPosition + viewportHeight * 0.5f)
        {
            // While visible, it scrolls only enough to bring the off-screen edge into view. With
            // viewport 10, scroll 0, row at 6 and half-height 0.5, the top edge 6.5 passes 5, so
            // the scroll becomes min(1.5, topCamHeight).
            ScrollPosition = Mathf.Min(levelItemPos + levelItemHalfHeight - viewportHeight * 0.5f, topCamHeight);
        }
        else if (levelItemPos - levelItemHalfHeight < scrollPosition - viewportHeight * 0.5f)
        {
            ScrollPosition = Mathf.Max(levelItemPos - levelItemHalfHeight + viewportHeight * 0.5f, bottomCamHeight);
        }
    }

    public override void ActivateInput()
    {
        // Resetting the delta and last position stops the first tracked frame from jumping by an
        // old pointer distance.
        if (InputEnabled && !trackInput)
        {
            trackInput = true;
            deltaPosition = 0f;
            lastPosition = Input.mousePosition.y;
        }
    }

    public override void RefreshLastMedalAchieved(int selectedBucketIdx, int selectedLevelIdx)
    {
        // No bounds check, so both indexes must refer to a row laid out by SetBuckets.
        var item = bucketItems[selectedBucketIdx].levelItems[selectedLevelIdx];
        var levelObj = buckets[selectedBucketIdx].levelObjects[selectedLevelIdx];
        SetLevelItemMedal(item, levelObj);
    }

    private void SetLevelItemMedal(LevelItem levelItem, LevelObject levelObj)
    {
        // In the "my buckets" view medals are always hidden.
        if (LevelSelect.Singleton.IsMyBuckets)
        {
            levelItem.medalRenderer.enabled = false;
            return;
        }

        var index = levelObj.LastAchievedMedalIdx;
        // With snuggle enabled, medal index 3 is shown with material 6, so medalMaterials needs at
        // least seven entries. Index -1 means no medal.
        if (Options.SnuggleEnabled && index == 3)
            index = 6;

        if (index == -1)
        {
            levelItem.medalRenderer.enabled = false;
        }
        else
        {
            levelItem.medalRenderer.enabled = true;
            levelItem.medalRenderer.sharedMaterial = medalMaterials[index];
        }
    }

    public override void ShowGUI()
    {
    }

    public override void SetBuckets(List<Bucket> _buckets, bool smaller)
    {
        buckets = _buckets;

        // Every pooled item is hidden and the old selection's style reset before relayout, so the
        // Next* accessors can reuse all of them.
        DeselectLevelItem();
        foreach (BucketItem item in bucketItems)
            item.Visible = false;
        foreach (LevelItem item in levelItems)
            item.Visible = false;
        foreach (GameObject separator in levelSeparators)
            separator.active = false;

        if (!heightParamsCalculated)
            CalculateHeightParams();

        float currentHeight = itemStartHeight;

        for (int i = 0; i < buckets.Count; i++)
        {
            Bucket bucket = buckets[i];

            var bucketItem = NextBucketItem;
            bucketItem.levelItems.Clear();
            bucketItem.bucketText.font = mySettings.boldFont;
            bucketItem.bucketText.text = bucket.name;
            bucketItem.bucketTextRenderer.sharedMaterial = mySettings.boldWhiteFontMaterial;
            bucketItem.Visible = true;
            var bucketItemT = bucketItem.transform;
            bucketItemT.localPosition = new Vector3(0f, currentHeight, 0f);
            // A bucket whose header is not drawn takes no vertical space, and its first level sits
            // at the header's height.
            if (bucket.drawInLevelList)
                currentHeight -= mySettings.bucketItemGap;

            for (int j = 0; j < bucket.levelObjects.Count; j++)
            {
                LevelObject levelObj = bucket.levelObjects[j];

                var levelItem = NextLevelItem;
                levelItem.levelText.font = mySettings.normalFont;
                levelItem.levelText.text = Options.SnuggleEnabled ? levelObj.Name : levelObj.Name.Replace("Fuzzy", "Baby");
                levelItem.Locked = bucket.locked;
                levelItem.levelTextRenderer.sharedMaterial = mySettings.normalBlackFontMaterial;
                levelItem.Visible = true;

                SetLevelItemMedal(levelItem, levelObj);
                levelItem.name = i + ":" + j;
                var levelItemT = levelItem.transform;
                levelItemT.localPosition = new Vector3(0f, currentHeight, 0f);
                bucketItem.levelItems.Add(levelItem);

                // Each level takes levelItemGap, and the separator sits halfway to the next row.
                // With a gap of 1, a row at 0 gets a separator at -0.5 and the next row at -1. No
                // separator follows a bucket's last row.
                currentHeight -= mySettings.levelItemGap * 0.5f;
                if (j != bucket.levelObjects.Count - 1)
                {
                    var separatorGO = NextLevelSeparator;
                    separatorGO.active = true;
                    var separatorT = separatorGO.transform;
                    var currentX = separatorT.localPosition.x;
                    separatorT.localPosition = new Vector3(currentX, currentHeight, 0f);
                }
                currentHeight -= mySettings.levelItemGap * 0.5f;
            }
        }

        var totalHeight = itemStartHeight - currentHeight;
        // The smaller bounds are used only when asked for and when 90% of the content is still
        // taller than the viewport. A size change means the viewport rect must be recomputed.
        var smallerSize = smaller && totalHeight * 0.9f > viewportHeight;
        if (boundsResizer.SwitchSizes(smallerSize))
            CalculateViewportRectangle();

        // With topCamHeight 0, content 30 and viewport 10, the bottom limit is -20. Content
        // shorter than the viewport sets both limits equal, so nothing scrolls.
        bottomCamHeight = Mathf.Min(topCamHeight, topCamHeight - totalHeight + viewportHeight);
        ScrollPosition = 0f;
    }

    public override void SnuggleChangeLevelNames()
    {
        for (int i = 0; i < buckets.Count; i++)
        {
            var bucket = buckets[i];
            for (int j = 0; j < bucket.levelObjects.Count; j++)
            {
                var levelObject = bucket.levelObjects[j];
                // Rows are found by their "bucket:level" names under the container. Locked rows
                // keep their current text.
                var item = levelListItemsT.Find(i + ":" + j);
                if (item != null)
                {
                    var levelItem = item.GetComponent<LevelItem>();
                    if (!levelItem.Locked)
                        levelItem.levelText.text = Options.SnuggleEnabled ? levelObject.Name : levelObject.Name.Replace("Fuzzy", "Baby");
                }
            }
        }
    }

    private void CalculateHeightParams()
    {
        // Runs once, before the first layout. It reads the camera's world extent. For example, top
        // 5 and bottom -5 give viewport 10 and topCamHeight 0.
        float topHeight = cam.ViewportToWorldPoint(Vector3.one).y;
        float bottomHeight = cam.ViewportToWorldPoint(Vector3.zero).y;
        viewportHeight = topHeight - bottomHeight;
        topCamHeight = topHeight - viewportHeight * 0.5f;
        // A temporary bucket header is spawned only to measure its renderer bounds. Its half
        // height is taken off the top, so the first row's top meets the viewport top, e.g. 5 - 0.5
        // = 4.5 for a height of 1.
        var dummyItem = (GameObject) Instantiate(bucketItemPrefab);
        topHeight -= Utilities.GetBoundsContainingRenderers(dummyItem.GetComponentsInChildren<Renderer>()).size.y * 0.5f;
        itemStartHeight = topHeight;
        Destroy(dummyItem);
        heightParamsCalculated = true;
    }

    public override IEnumerator FadeIn()
    {
        Draw = true;
        float startAlpha = 0f;
        float endAlpha = 1f;
        float currentAlpha = startAlpha;
        float startTime = Time.time;
        float duration = 0.5f;
        // Alpha rises linearly over 0.5 s. The final call sets exactly 1, since the loop can end
        // just short of it.
        while (Time.time - startTime < duration)
        {
            currentAlpha = Mathf.Lerp(startAlpha, endAlpha, (Time.time - startTime) / duration);
            SetItemsAlpha(currentAlpha);
            yield return null;
        }
        SetItemsAlpha(endAlpha);
    }

    public override IEnumerator AnimateUnlockNewLevels()
    {
        var lastUnlockedBucket = levelSelect.GetLastUnlockedBucket();
        if (lastUnlockedBucket == null)
        {
            // With nothing newly unlocked, input is enabled at once. Otherwise it stays off until
            // the last row has animated.
            InputEnabled = true;
            yield break;
        }
        
        var lastUnlockedBucketIndex = levelSelect.GetLastUnlockedBucketIndex();

        for (int j = 0; j < lastUnlockedBucket.levelObjects.Count; j++)
        {
            ScrollToLevel(lastUnlockedBucketIndex, j, false, true);
            var levelItem = bucketItems[lastUnlockedBucketIndex].levelItems[j];
            levelItem.Locked = false;
            levelItem.levelText.text = Options.SnuggleEnabled ? buckets[lastUnlockedBucketIndex].levelObjects[j].Name : buckets[lastUnlockedBucketIndex].levelObjects[j].Name.Replace("Fuzzy", "Baby");
            var levelItemT = levelItem.transform;
            // The effect spawns 0.1 units toward the viewer on the list's layer, so this list's
            // camera renders it.
            var worldPos = levelItemT.position - levelItemT.forward * 0.1f;
            var fx = (GameObject) Instantiate(unlockFX, worldPos, levelItemT.rotation);
            fx.layer = Layers.levelListLayer;
            // The last argument rises with each row: 1, 1.2, 1.4, and so on, with 0.25 s between
            // rows.
            AudioManager.Singleton.Play(popSound, false, 1, 1 + j * 0.2f);
            yield return new WaitForSeconds(0.25f);
        }
        InputEnabled = true;
    }

    public override IEnumerator ScrollDemonstration()
    {
        // Applies inertia with the opposite sign to Update. The Lerp factor grows by 1/3 per
        // second, reaching 1 after 3 s, which drops the speed to zero and ends the loop.
        scrollVelocity = -12f;
        var startTime = Time.time;
        while (scrollVelocity < -0.01f)
        {   
            var deltaTime = (Time.time - startTime) / 3f;
            scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, deltaTime);
            ScrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
            yield return null;
        }
        // After a one-second pause the same decay runs with positive speed, scrolling back the
        // other way.
        yield return new WaitForSeconds(1f);
        scrollVelocity = 12f;
        startTime = Time.time;
        while (scrollVelocity > 0.01f)
        {
            var deltaTime = (Time.time - startTime) / 3f;
            scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, deltaTime);
            ScrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
            yield return null;
        }
    }

    private void SetFadeItemsColor(float color)
    {
        // Only the first pooled item's shared material is changed, so every renderer using that
        // material changes with it.
        if (bucketItems != null && bucketItems.Count > 0)
            Utilities.SetMaterialColor(bucketItems[0].bucketBgRenderer.sharedMaterial, color);
        if (levelItems != null && levelItems.Count > 0)
            Utilities.SetMaterialColor(levelItems[0].lockRenderer.sharedMaterial, color);
        for (int i = 0; i < medalMaterials.Length; i++)
            Utilities.SetMaterialColor(medalMaterials[i], color);
        Utilities.SetMaterialColor(mySettings.boldWhiteFontMaterial, color);
    }

    private void SetItemsAlpha(float alpha)
    {
        if (bucketItems != null && bucketItems.Count > 0)
            Utilities.SetMaterialAlpha(bucketItems[0].bucketBgRenderer.sharedMaterial, alpha);
        if (levelItems != null && levelItems.Count > 0)
            Utilities.SetMaterialAlpha(levelItems[0].lockRenderer.sharedMaterial, alpha);
        for (int i = 0; i < medalMaterials.Length; i++)
            Utilities.SetMaterialAlpha(medalMaterials[i], alpha);
        // Separators are also faded by alpha, unlike the darkness colour change above.
        if (levelSeparators != null && levelSeparators.Count > 0)
            Utilities.SetMaterialAlpha(levelSeparators[0].renderer.sharedMaterial, alpha);
        Utilities.SetMaterialAlpha(mySettings.boldBlackFontMaterial, alpha);
        Utilities.SetMaterialAlpha(mySettings.boldWhiteFontMaterial, alpha);
        Utilities.SetMaterialAlpha(mySettings.normalBlackFontMaterial, alpha);
    }
}
