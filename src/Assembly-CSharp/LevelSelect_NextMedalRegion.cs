/*
 * Drives the level-select medal panel: for the selected level it shows the next medal still to
 * earn with its cargo and time requirements, a medal picked from the trophy case, a custom level's
 * terrain type, or a tutorial or unavailable state. Medal names come from one of two name tables
 * chosen by Options.SnuggleEnabled, and SnuggleSwitchHandler, subscribed in Start, swaps the
 * tables and rewrites the label and visa material in place when that option changes. shownMedal
 * records what is on display, so ShowMedalData only animates and notifies the trophy case when the
 * medal changes. Coroutines delay the next-medal display and the medal-earned message.
 */
using UnityEngine;
using System.Collections;

public class LevelSelect_NextMedalRegion : MonoBehaviour {
	
	/// <summary>
	/// Values 0 to 4 index the medal name tables and earnedMedalMaterials; NextMedal (5) has no
	/// name entry and marks the next-medal view.
	/// </summary>
	public enum ShownMedal { Bronze, Silver, Gold, Visa, SmugglersRun, NextMedal }
	
	#region loovin' dah Inspector!
	[HideInInspector]
	public ShownMedal shownMedal;
	private string[] medalNames;
	private string[] nextMedalNames;
	/// <summary>
	/// The four name tables are parallel: entries at the same index name the same medal, and the
	/// Next tables hold the short form used after nextMedalPrefix.
	/// </summary>
	private static string[] defaultMedalNames = new string[] { "Bronze Medal", "Silver Medal", "Gold Medal", "Visa Card", "Smuggler's Run" };
	private static string[] defaultNextMedalNames = new string[] { "Bronze", "Silver", "Gold", "Visa", "Smuggler's Run"};
	private static string[] snuggleMedalNames = new string[] { "Bronze Medal", "Silver Medal", "Gold Medal", "Ark Medal", "Speed Run" };
	private static string[] snuggleNextMedalNames = new string[] { "Bronze", "Silver", "Gold", "Ark", "Speed Run"};
	
	public LevelSelect_TrophyCase trophyCase;
	
	public GameObject regionParent;
	
	private int nextMedalTimeRequirement;
	
	private int nextMedalCargoRequirement;
	public TextMesh cargoRequirementText;
	public TextMesh timeRequirementText;
	public Renderer infinityRenderer;
	
	public Material tutorialMedalMaterial;
	public Renderer nextMedalRenderer;
	public TextMesh nextMedalText;
	public TextMesh medalEarnedText;
	public GameObject nextMedalRegionWords;
	public Material visaCardMaterial;
	public Material visaCardSnuggleMaterial;
	
	public Material desertLevelPreviewMat;
	public Material undergroundLevelPreviewMat;
	public Material forestLevelPreviewMat;
	
	public Renderer tutorialNextMedalDescriptionRenderer;
	#endregion
	
	/// <summary>
	/// Index of the level's next medal, or -1 when all medals are earned; kept so the name can be
	/// read again after a table switch.
	/// </summary>
	private int nextMedalIdx = -1;
	private string nextMedalName = string.Empty;
	private static string nextMedalPrefix = "Next medal: ";
	/// <summary>
	/// Base scale the medal renderer is reset to before each punch animation.
	/// </summary>
	private Vector3 originalNextMedalScale = new Vector3(20f, 1f, 20f);
	private void Awake() {
		medalNames = Options.SnuggleEnabled ? snuggleMedalNames : defaultMedalNames;
		nextMedalNames = Options.SnuggleEnabled ? snuggleNextMedalNames : defaultNextMedalNames;
	}
	
	private void Start() {
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
	}
	
	private void OnDestroy() {
		// Reads the singleton field directly and unsubscribes only if it is still set.
		if (PersistentGameController.singleton != null) {
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}
	
	/// <summary>
	/// Captures what the label shows before swapping tables, since both checks compare against the
	/// old names. With shownMedal at NextMedal (5), wasMedalShown is false because 5 is not below
	/// the table length of 5; the Tutorial prompt also starts with the prefix but is excluded,
	/// having no medal name to translate.
	/// </summary>
	private void SnuggleSwitchHandler() {
		int intMedal = (int)shownMedal;
		bool wasMedalShown = intMedal > -1 && intMedal < medalNames.Length
							&& nextMedalText.text == medalNames[(int)shownMedal];
		bool wasNextMedalSet = nextMedalText.text.StartsWith(nextMedalPrefix)
							&& nextMedalIdx != -1
							&& !nextMedalText.text.EndsWith("Tutorial");
		
		medalNames = Options.SnuggleEnabled ? snuggleMedalNames : defaultMedalNames;
		nextMedalNames = Options.SnuggleEnabled ? snuggleNextMedalNames : defaultNextMedalNames;
		
		if (nextMedalIdx != -1) {
			nextMedalName = nextMedalNames[nextMedalIdx];
		}
		if (wasMedalShown) {
			nextMedalText.text = medalNames[(int)shownMedal];
		} else if (wasNextMedalSet) {
			nextMedalText.text = nextMedalPrefix + nextMedalName;
		}
		
		// if showing the visa card, it needs to be replaced, too!
		if (nextMedalRenderer.sharedMaterial == visaCardMaterial && Options.SnuggleEnabled) {
			nextMedalRenderer.sharedMaterial = visaCardSnuggleMaterial;
		} else if (nextMedalRenderer.sharedMaterial == visaCardSnuggleMaterial && !Options.SnuggleEnabled) {
			nextMedalRenderer.sharedMaterial = visaCardMaterial;
		}
	}
	
	/// <summary>
	/// A level of any other type leaves the material null and the label empty.
	/// </summary>
	public void ShowCustomLevelType(LevelObject.LevelTypes levelType) {
		Material levelTypeMat = null;
		string levelTypeString = string.Empty;
		if (levelType == LevelObject.LevelTypes.desert) {
			levelTypeMat = desertLevelPreviewMat;
			levelTypeString = "Desert";
		} else if (levelType == LevelObject.LevelTypes.underground) {
			levelTypeMat = undergroundLevelPreviewMat;
			levelTypeString = "Underground";
		} else if (levelType == LevelObject.LevelTypes.forest) {
			levelTypeMat = forestLevelPreviewMat;
			levelTypeString = "Forest";
		}
		
		// Hide clears the label, description and medal words; the medal renderer is enabled again
		// just below.
		Hide();
		
		//show type
		nextMedalRenderer.enabled = true;
		nextMedalRenderer.sharedMaterial = levelTypeMat;
		nextMedalText.text = levelTypeString;
	}
	
	/// <summary>
	/// Setting shownMedal to NextMedal means the next ShowMedalData call always counts as a change
	/// and plays its punch animation. Requirements reset to 0 and the name defaults to the first
	/// entry, so a level with no next medal (index -1) keeps no values from a previously selected
	/// level.
	/// </summary>
	public void HandleNextMedal(string selectedLevelName) {
		shownMedal = ShownMedal.NextMedal;
		trophyCase.HideMedalSelector();
		nextMedalIdx = LevelSelect.Singleton.SelectedLevelObject.NextMedalIdx;
		nextMedalTimeRequirement = 0;
		nextMedalCargoRequirement = 0;
		nextMedalName = nextMedalNames[0];
		if (nextMedalIdx != -1) {
			MedalObject nextMedal = LevelSelect.Singleton.SelectedLevelObject.GetMedalWithID(nextMedalIdx);
			nextMedalTimeRequirement = nextMedal.Time;
			nextMedalCargoRequirement = nextMedal.Cargo;
			nextMedalName = nextMedalNames[nextMedalIdx];
		}
		// Three display cases follow: the Tutorial level, the My Buckets list or full-version
		// placeholder, and any other level.
		if (selectedLevelName == "Tutorial") {
			//show Tutorial descriptions
			nextMedalRenderer.enabled = true;
			nextMedalRenderer.sharedMaterial = tutorialMedalMaterial;
			SetNextMedalRegionWordsVisible(false);
			timeRequirementText.renderer.enabled = false;
			cargoRequirementText.renderer.enabled = false;
			infinityRenderer.enabled = false;
			
			// The tutorialCompleted preference defaults to 0, so an unset key shows the Complete
			// the Tutorial prompt.
			if (PlayerPrefs.GetInt("tutorialCompleted", 0) == 1) {
				tutorialNextMedalDescriptionRenderer.enabled = false;
				nextMedalText.text = "Tutorial completed!";
			} else {
				tutorialNextMedalDescriptionRenderer.enabled = true;
				tutorialNextMedalDescriptionRenderer.GetComponent<TextMesh>().text = "Complete the Tutorial";
				nextMedalText.text = nextMedalPrefix + "Tutorial";
			}
		} else if (LevelSelect.Singleton.IsMyBuckets || selectedLevelName == "Only In Full Version!") {
			SetNextMedalRegionWordsVisible(false);
			nextMedalRenderer.enabled = false;
			timeRequirementText.renderer.enabled = false;
			cargoRequirementText.renderer.enabled = false;
			infinityRenderer.enabled = false;
			tutorialNextMedalDescriptionRenderer.enabled = false;
			nextMedalText.text = string.Empty;
		} else {
			//default description text handling
			nextMedalRenderer.enabled = true;
            tutorialNextMedalDescriptionRenderer.enabled = false;
			if (nextMedalIdx != -1) {
				SetNextMedalRegionWordsVisible(true);
				timeRequirementText.renderer.enabled = true;
				cargoRequirementText.renderer.enabled = true;
				cargoRequirementText.text = nextMedalCargoRequirement.ToString();
				// A time requirement of int.MaxValue means no time limit and is shown by the
				// infinity symbol instead of a number.
				if (nextMedalTimeRequirement == int.MaxValue) {
					infinityRenderer.enabled = true;
					timeRequirementText.renderer.enabled = false;
				} else {
					infinityRenderer.enabled = false;
					timeRequirementText.renderer.enabled = true;
					timeRequirementText.text = nextMedalTimeRequirement.ToString();
				}
				nextMedalRenderer.sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[nextMedalIdx];
				nextMedalText.text = nextMedalPrefix + nextMedalName;
				// The name at index 4 is drawn at 0.8 scale; every other name uses scale 1.
				if (nextMedalName == nextMedalNames[4])
					nextMedalText.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				else
					nextMedalText.transform.localScale = Vector3.one;
			} else {
				// Index 5 of earnedMedalMaterials is used when nextMedalIdx is -1.
				nextMedalRenderer.sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[5];
				nextMedalText.text = "All medals obtained!";
				SetNextMedalRegionWordsVisible(false);
				timeRequirementText.renderer.enabled = false;
				cargoRequirementText.renderer.enabled = false;
				infinityRenderer.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// medalIdx selects the name, material and requirements and is cast to ShownMedal, so it must
	/// be 0 to 4 for a name to exist. The panel animates only when the resulting medal differs from
	/// shownMedal.
	/// </summary>
	public void ShowMedalData(int medalIdx, LevelScore selectedLevelScore, LevelObject levelObj) {
		int time = 0;
		int cargo = 0;
		SetNextMedalRegionWordsVisible(true);
		ShownMedal newShownMedal = (ShownMedal)medalIdx;
		nextMedalRenderer.enabled = true;
		nextMedalRenderer.sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[medalIdx];
		nextMedalText.text = medalNames[medalIdx];
		
		MedalObject medal = levelObj.GetMedalWithID(medalIdx);
		time = medal.Time;
		cargo = medal.Cargo;
		nextMedalText.transform.localScale = Vector3.one;
		
		if (time == int.MaxValue) {
			// in the case of the infinite time requirement medal (which has time value int.MaxValue), show infinity renderer
			infinityRenderer.enabled = true;
			timeRequirementText.renderer.enabled = false;
		} else {
			infinityRenderer.enabled = false;
			timeRequirementText.renderer.enabled = true;
			timeRequirementText.text = time.ToString();
		}
		cargoRequirementText.renderer.enabled = true;
		cargoRequirementText.text = cargo.ToString();
		if (newShownMedal != shownMedal) {
			//only punch if a new medal is being shown
			iTween.Stop(nextMedalRenderer.gameObject);
			nextMedalRenderer.transform.localScale = originalNextMedalScale;
			iTween.PunchScale(nextMedalRenderer.gameObject, iTween.Hash(
				"x", 15,
				"z", 15,
				"time", 0.5f));
			// The coroutine sets the scale back to 20, 1, 20 after one second, after the 0.5
			// second punch has ended.
			StartCoroutine(LevelSelect.Singleton.ResetScaleAfterTime(nextMedalRenderer.transform, 1.0f, new Vector3(20f, 1f, 20f)));
			
			shownMedal = newShownMedal;
			// The trophy case selector follows the newly shown medal.
			trophyCase.ShowMedalSelector(shownMedal);
		}
	}
	
	public void Hide() {
		nextMedalRenderer.enabled = false;
		infinityRenderer.enabled = false;
		nextMedalText.text = string.Empty;
		tutorialNextMedalDescriptionRenderer.enabled = false;
		SetNextMedalRegionWordsVisible(false);
	}
	
	/// <summary>
	/// Looks up child renderers on each call, so words added later under nextMedalRegionWords are
	/// included.
	/// </summary>
	private void SetNextMedalRegionWordsVisible(bool visible) {
		Renderer[] localRenderers = nextMedalRegionWords.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in localRenderers) {
			r.enabled = visible;
		}
	}
	
	#region coroutines
	/// <summary>
	/// Waits the given seconds, then runs HandleNextMedal for the given level name.
	/// </summary>
	public IEnumerator DelayedShowNextMedalText(float time, string selectedLevelName) {
		yield return new WaitForSeconds(time);
		HandleNextMedal(selectedLevelName);
	}
	
	/// <summary>
	/// Shows text at full alpha after initialDelay; if fade is set, holds for fullAlphaDelay, fades
	/// to 0 over fadeDelay, then hides the text.
	/// </summary>
	public IEnumerator DelayedShowMedalEarnedText(string text, float initialDelay, bool fade, float fullAlphaDelay, float fadeDelay) {
		yield return new WaitForSeconds(initialDelay);
		medalEarnedText.renderer.enabled = true;
		medalEarnedText.text = text;
		// Renderer.material gives this renderer its own material instance, so alpha changes here
		// do not reach other objects using the same material.
		Material mat = medalEarnedText.renderer.material;
		Color c = mat.color;
		c.a = 1f;
		mat.color = c;
		
		if (! fade) {
			yield break;
		}
		
		yield return new WaitForSeconds(fullAlphaDelay);
		iTween.FadeTo(medalEarnedText.gameObject, 0f, fadeDelay);
		yield return new WaitForSeconds(fadeDelay);
		medalEarnedText.renderer.enabled = false;
		// Alpha is restored after hiding so the next call starts opaque.
		c.a = 1f;
		medalEarnedText.renderer.material.color = c;
	}
	#endregion
	
}
