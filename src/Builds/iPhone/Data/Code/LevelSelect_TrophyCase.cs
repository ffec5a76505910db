/*
 * Drives a trophy case of five medal slots. Indices 0–2 are the ordered medals, 3 follows
 * visaCardAchieved and 4 follows smugglersRunAchieved. Their materials come from LevelSelect's
 * earned and unearned arrays. ShowMedals paints every slot from one LevelScore, and
 * HideAchievedMedals hides the slots gained between two scores. ShowMedalSelector moves a
 * highlight onto one slot. Slot 3's material also follows the theme: SnuggleSwitchHandler runs
 * once at Start and again on each SnuggleEvent.
 */
using UnityEngine;

public class LevelSelect_TrophyCase : MonoBehaviour {

	public Renderer[] earnedMedalRenderers;
	[HideInInspector]
	public Transform[] earnedMedalPlaceholderTransforms;
	public Renderer[] trophyShadowRenderers;
	public Renderer tutorialMedalRenderer;
	public Renderer tutorialShadowRenderer;
	private Renderer medalSelectorRenderer;
	public Material medalSelectorCircleMat;
	public Material medalSelectorRectMat;
	
	public static LevelSelect_TrophyCase singleton;
	
	void Awake() {
		// The first instance wins. A later one destroys its own game object, but the rest of its
		// Awake still runs.
		if(singleton == null) {
			singleton = this;
		}
		else if(singleton != this) {
			Destroy(gameObject);
		}
		
		// Creates one empty placeholder per medal, under the medal's parent and at its local
		// position, so each slot's spot is held by an object of its own.
		earnedMedalPlaceholderTransforms = new Transform[earnedMedalRenderers.Length];
		for(int i = 0; i < earnedMedalRenderers.Length; i++) {
			earnedMedalPlaceholderTransforms[i] = new GameObject("medalPlaceholder").transform;
			earnedMedalPlaceholderTransforms[i].parent = earnedMedalRenderers[i].transform.parent;
			earnedMedalPlaceholderTransforms[i].localPosition = earnedMedalRenderers[i].transform.localPosition;
		}
		
		medalSelectorRenderer = transform.FindChild("medalSelector").renderer;
	}
	
	void Start() {
		// Subscribing and then calling once makes slot 3 match the current theme at once.
		// OnDestroy removes the handler if the persistent controller still exists.
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		SnuggleSwitchHandler();
	}
	
	void OnDestroy() {
		if(PersistentGameController.singleton != null)
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
	}
	
	public void SnuggleSwitchHandler() {
		// The score string is keyed by "_level" plus the selected level name. An empty string is
		// used when nothing is saved.
		string medalPref = PlayerPrefs.GetString("_level" + LevelSelect.Singleton.SelectedLevelName, string.Empty);
		LevelScore score = new LevelScore(medalPref);
		// Only slot 3 depends on the theme. A value of 1 counts as earned, and anything else picks
		// the unearned material.
		int visaAchieved = score.visaCardAchieved;
		
		if(Options.SnuggleEnabled) { // Snuggle Theme
			if ( visaAchieved == 1 ) {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalSnuggle;
			} else {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalUnearnedSnuggle;
			}
		} else { // Original Theme
			if ( visaAchieved == 1 ) {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalOriginal;
			} else {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalUnearnedOriginal;
			}							
		}
	}
	
	/// <summary>
	/// Each slot earned in the selected score but not in the starting score gets its earned
	/// material and is hidden. Example: a starting medalsCompleted of 1 and a selected one of 3
	/// hides slots 1 and 2 and leaves slot 0 untouched.
	/// </summary>
	public void HideAchievedMedals(LevelScore startingLevelScore, LevelScore selectedLevelScore) {
		// Bronze
		if(startingLevelScore.medalsCompleted <= 0 && selectedLevelScore.medalsCompleted > 0) {
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[0];
			earnedMedalRenderers[0].enabled = false;
		}
		
		// Silver
		if(startingLevelScore.medalsCompleted <= 1 && selectedLevelScore.medalsCompleted > 1) {
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[1];
			earnedMedalRenderers[1].enabled = false;
		}
		
		// Gold
		if(startingLevelScore.medalsCompleted <= 2 && selectedLevelScore.medalsCompleted > 2) {
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[2];
			earnedMedalRenderers[2].enabled = false;
		}
		
		// Visa
		if(startingLevelScore.visaCardAchieved == 0 && selectedLevelScore.visaCardAchieved == 1) {
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[3];
			earnedMedalRenderers[3].enabled = false;
		}
		
		// Smugglers Run
		if(startingLevelScore.smugglersRunAchieved == 0 && selectedLevelScore.smugglersRunAchieved == 1) {
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[4];
			earnedMedalRenderers[4].enabled = false;
		}
	}

	/// <summary>
	/// Enables all five slots and gives each its earned or unearned material. medalsCompleted
	/// counts the ordered medals, so a value of 2 earns slots 0 and 1 and leaves slot 2 unearned.
	/// </summary>
	public void ShowMedals (LevelScore selectedLevelScore) {
		foreach (Renderer rend in earnedMedalRenderers) { 
			rend.enabled = true;
		}
			
		if(selectedLevelScore.medalsCompleted > 0) {
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[0];
		} else {
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[0];
		}
		
		if(selectedLevelScore.medalsCompleted > 1) {
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[1];
		} else {
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[1];
		}
		
		if(selectedLevelScore.medalsCompleted > 2) {
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[2];
		} else {
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[2];
		}
		
		if(selectedLevelScore.visaCardAchieved == 1) {
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[3];
		} else {
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[3];
		}
		
		if(selectedLevelScore.smugglersRunAchieved == 1) {
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[4];
		} else {
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[4];
		}
		
		// Whenever the real medals are shown, the tutorial medal is hidden and the trophy shadows
		// are shown.
		tutorialMedalRenderer.enabled = false;
		foreach(Renderer rend in trophyShadowRenderers) {
			rend.enabled = true;
		}
	}
	
	public void ShowMedalSelector(LevelSelect_NextMedalRegion.ShownMedal shownMedal) {
		medalSelectorRenderer.enabled = true;
		
		Material material = null;
		Transform t = null;
		// The three round medals get the circle material, and slots 3 and 4 get the rectangular
		// one.
		switch(shownMedal) {
			case LevelSelect_NextMedalRegion.ShownMedal.Bronze:
				material = medalSelectorCircleMat;
				t = earnedMedalRenderers[0].transform;
			break;
			case LevelSelect_NextMedalRegion.ShownMedal.Silver:
				material = medalSelectorCircleMat;
				t = earnedMedalRenderers[1].transform;
			break;
			case LevelSelect_NextMedalRegion.ShownMedal.Gold:
				material = medalSelectorCircleMat;
				t = earnedMedalRenderers[2].transform;
			break;
			case LevelSelect_NextMedalRegion.ShownMedal.Visa:
				material = medalSelectorRectMat;
				t = earnedMedalRenderers[3].transform;
			break;
			case LevelSelect_NextMedalRegion.ShownMedal.SmugglersRun:
				material = medalSelectorRectMat;
				t = earnedMedalRenderers[4].transform;
			break;
		}
		
		medalSelectorRenderer.sharedMaterial = material;
		
		// Only two coordinates are copied from the chosen medal: x and y in the main menu, z and y
		// in a game level. The selector keeps its own third coordinate, and in any other scene it
		// is not moved.
		Vector3 medalSelectorPosition = medalSelectorRenderer.transform.position;
		if(Utilities.IsMainMenu) {
			medalSelectorPosition.x = t.position.x;
			medalSelectorPosition.y = t.position.y;
		} else if(Utilities.IsGameLevel) {
			medalSelectorPosition.z = t.position.z;
			medalSelectorPosition.y = t.position.y;
		}
		medalSelectorRenderer.transform.position = medalSelectorPosition;
	}
	
	public void HideMedalSelector() {
		medalSelectorRenderer.enabled = false;
	}
	
	/// <summary>
	/// Hides the shadows, every medal slot and the selector. The tutorial medal is left as it is.
	/// </summary>
	public void Hide() {
		foreach(Renderer rend in trophyShadowRenderers) {
			rend.enabled = false;
		}
		
		foreach(Renderer rend in earnedMedalRenderers) {
			rend.enabled = false;
		}
		
		HideMedalSelector();
	}
}
