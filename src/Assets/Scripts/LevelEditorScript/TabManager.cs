/*
 * Builds the editor's category tabs for the current level type and keeps a fixed row of item
 * buttons showing a scrolling window of the active tab's items. SelectTab resets the window to the
 * start, and ScrollItemList moves it one item at a time, enables or disables the arrow buttons and
 * refreshes the button textures. GetPrefab maps a clicked button back to the item in its window
 * position. Arrow keys scroll the list in edit mode, with auto-repeat while held, and a snuggle
 * event refreshes the previews.
 */
using UnityEngine;
using System.Collections;

public class TabManager : MonoBehaviour {
	
	/// <summary>
	/// Item button names start with this prefix, followed by their slot index.
	/// </summary>
	public const string itemPrefix = "item";

	public GameObject desertTabsPrefab;
	public GameObject undergroundTabsPrefab;
	public GameObject forestTabsPrefab;
	
	Tab[] tabs;
	/// <summary>
	/// Tab whose items fill the buttons; it is null until SelectTab finds a match.
	/// </summary>
	Tab activeTab;
	
	GameObject tabsParentGO;
	
	public Transform topBarT;
	
	public GameObject[] itemButtons;
	public ToggleMaterials leftArrow;
	public ToggleMaterials rightArrow;
		
	public float activeTabXPos;
	public float inactiveTabXPos;
	
	/// <summary>
	/// Shared by both arrow keys for auto-repeat timing.
	/// </summary>
	float timeKeyHeld;
	/// <summary>
	/// Index of the item shown on the first button; it stays between 0 and the item count minus the
	/// button count.
	/// </summary>
	int itemListOffset;
	
	
	
	public static TabManager singleton;
	
	bool inEditMode = true;
	
	void Awake() {
		singleton = this;
		
		// Subscribing waits one frame so PersistentGameController and LevelEditor exist.
		StartCoroutine(DelayedInit());
	}
	
	IEnumerator DelayedInit() {
		yield return null;
		Init();
	}
	
	void Init() {
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
	}
	
	void  HandleLevelEditorModeChanged (bool editModeEntered)
	{
		inEditMode = editModeEntered;
	}
	
	void ScrollRight() {
		bool success = ScrollItemList(1);
		AudioClip appropriateClip = success ? LevelEditorController.singleton.positiveClick : LevelEditorController.singleton.negativeClick;
		AudioManager.Singleton.Play(appropriateClip);
	}
	
	void ScrollLeft() {
		bool success = ScrollItemList(-1);
		AudioClip appropriateClip = success ? LevelEditorController.singleton.positiveClick : LevelEditorController.singleton.negativeClick;
		AudioManager.Singleton.Play(appropriateClip);
	}
	
	void Update() {
		if (inEditMode) {
			if (Input.GetKeyDown(KeyCode.RightArrow)) {
				ScrollRight();
				timeKeyHeld = 0;
			}
			if (Input.GetKeyDown(KeyCode.LeftArrow)) {
				ScrollLeft();
				timeKeyHeld = 0;
			}
			
			// A held key first repeats after 0.4 s; resetting the timer to 0.35 then repeats it
			// about every 0.05 s.
			if (Input.GetKey(KeyCode.RightArrow)) {
				timeKeyHeld += Time.deltaTime;
				if (timeKeyHeld > 0.4f) {
					ScrollRight();
					timeKeyHeld = 0.35f;
				}
			}
			if (Input.GetKey(KeyCode.LeftArrow)) {
				timeKeyHeld += Time.deltaTime;
				if (timeKeyHeld > 0.4f) {
					ScrollLeft();
					timeKeyHeld = 0.35f;
				}
			}
		}
	}

	/// <summary>
	/// Can be called again: any previous tab set is destroyed before a new one is created.
	/// </summary>
	public void Initialize() {
		if (tabsParentGO != null) {
			Destroy(tabsParentGO);
		}
		
		LevelObject.LevelTypes levelType = GameController.levelObj.LevelType;
		
		GameObject prefabToInstantiate = null;
		
		if (levelType == LevelObject.LevelTypes.desert) {
			prefabToInstantiate = desertTabsPrefab;
		}
		else if (levelType == LevelObject.LevelTypes.underground) {
			prefabToInstantiate = undergroundTabsPrefab;
		}
		else if (levelType == LevelObject.LevelTypes.forest) {
			prefabToInstantiate = forestTabsPrefab;
		}
		
		tabsParentGO = Instantiate(prefabToInstantiate) as GameObject;
		
		Transform tParentT = tabsParentGO.transform;
		// The prefab's local position is read before parenting and set again afterwards, so it
		// ends up relative to the top bar, 0.15 higher.
		Vector3 temp = tParentT.localPosition;
		temp.y += 0.15f;
		tParentT.parent = topBarT;
		tParentT.localPosition = temp;
		
		tabs = tabsParentGO.GetComponentsInChildren<Tab>();
		
		// Cleared so SelectTab does not skip the new "GroundTab" because an old tab had the same
		// name.
		activeTab = null;
		
		SelectTab("GroundTab");
	}

	public void SelectTab(string tabName) {
		// Reselecting the active tab does nothing, so its scroll position is kept.
		if (activeTab != null && activeTab.name == tabName) {
			return;
		}
		
		
		for (int i = 0; i < tabs.Length; i++) {
			if (tabs[i].name == tabName) {
				activeTab = tabs[i];
				activeTab.Select();
				
				// Ceiling items show their previews flipped over.
				if (tabs[i].name == "CeilingTab") {
					RotateCeilingPreviews(true);
				}
				else {
					RotateCeilingPreviews(false);
				}
			}
			else {
				tabs[i].Deselect();
			}
		}
		
		itemListOffset = 0;
		leftArrow.SetMaterial(false);
		// The right arrow lights only when there are more items than buttons; the left arrow is
		// off because the list starts at 0.
		rightArrow.SetMaterial(activeTab.tabItems.Length > itemButtons.Length);
		
		ReassignItemTextures();
	}
	
	public void RotateCeilingPreviews(bool upsideDown) {
		foreach (GameObject go in itemButtons) {
			if (upsideDown) {
				go.transform.rotation = Quaternion.Euler(0, 180, 180);
			}
			else {
				go.transform.rotation = Quaternion.identity;
			}
		}
	}
	
	/// <summary>
	/// Scrolls the item list.
	/// </summary>
	/// <returns>
	/// false if the scroll didn't go through
	/// </returns>
	public bool ScrollItemList(int offset) {
		
		if (activeTab == null) {
			Debug.LogError("No tab is active!");
			return false;
		}
		
		int newItemLoc = itemListOffset + offset;
		
		// For example, 10 items and 6 buttons allow offsets 0 to 4; a step outside that range is
		// refused and nothing changes.
		if (newItemLoc < 0 || newItemLoc > activeTab.tabItems.Length - itemButtons.Length) {
			return false;
		}
		
		
		//turn arrow off if we're at the beginning/end of the list
		if (newItemLoc == 0 || newItemLoc == activeTab.tabItems.Length - itemButtons.Length) {
			// At either end, the arrow for the direction just scrolled is dimmed.
			ToggleMaterials arrowToToggle = offset == 1 ? rightArrow : leftArrow;
			arrowToToggle.SetMaterial(false);
		}
		
		itemListOffset = newItemLoc;
		
		ReassignItemTextures();
		
		//turn "other" arrow on if scroll wasn't forced to stop
		ToggleMaterials otherArrowToToggle = offset == -1 ? rightArrow : leftArrow;
		// The opposite arrow is lit because scrolling back is now possible.
		otherArrowToToggle.SetMaterial(true);

		return true;
	}
	
	void SnuggleSwitchHandler() {
		ReassignItemTextures();
	}

	void OnDestroy() {
		if (PersistentGameController.singleton != null) {
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
		
		if (LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	void ReassignItemTextures() {

		for (int i = 0; i < itemButtons.Length; i++) {
			int itemNum = i + itemListOffset;
			// Buttons past the end of the item list are deactivated.
			if (itemNum < activeTab.tabItems.Length) {
				itemButtons[i].active = true;
				
				// The snuggle preview is used only when the option is on and the item has one;
				// otherwise the normal preview is shown.
				if (Options.SnuggleEnabled && activeTab.tabItems[itemNum].snugglePreview != null) {
					itemButtons[i].renderer.material.mainTexture = activeTab.tabItems[itemNum].snugglePreview;
				}
				else {
					itemButtons[i].renderer.material.mainTexture = activeTab.tabItems[itemNum].preview;
				}
			}
			else {
				itemButtons[i].active = false;	
			}
		}
	}
	
	public GameObject GetPrefab(string itemName) {
		// Strips the prefix and parses the slot number, for example "item2" gives 2.
		int tabItemIndex = int.Parse(itemName.Remove(0, itemPrefix.Length));
		
		// The window offset is added to the slot; for example, slot 2 with offset 3 gives item 5.
		int folowsItemModifierTabItemIndex = tabItemIndex + itemListOffset;
		
		if (folowsItemModifierTabItemIndex < activeTab.tabItems.Length) {
			return activeTab.tabItems[folowsItemModifierTabItemIndex].prefab;
		}
		else {
			return null;
		}
	}
}
