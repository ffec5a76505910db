/*
 * Fills the level-select panel that shows a level's best run, a text-only status message, and a
 * star rating. Each public Show method resets the panel through Hide or HideRating and then
 * enables only the pieces it needs, so the methods can be called in any order. The rating area is
 * turned on separately through ShowLevelRating, and its star buttons are enabled only while the
 * stars are visible.
 */
using UnityEngine;

public class LevelSelect_BestRunRegion : MonoBehaviour {
	
	#region loovin' dah Inspector!
	public GameObject regionParent;
	public TextMesh fastestRunLabelText;
	public TextMesh bestRunCargoLabelText;
	public TextMesh bestNumCargoText;
	public TextMesh bestTimeText;
	public TextMesh firstTimeRatingText;
	public Transform cargoWordT;
	public Transform secondsWordT;
	//rating region
	public Renderer ratingBackgroundRenderer;
	public TextMesh ratingHeaderText;
	public Renderer[] ratingStarBackgroundRenderers;
	public Transform[] ratingStarTransforms;
	#endregion
	
	/// <summary>
	/// Collected once in Awake; Hide and ShowBestRunData toggle only these, so renderers added
	/// under this object later are not affected.
	/// </summary>
	private Renderer[] allRenderers;
	/// <summary>
	/// Gap in local units between the end of a number and the word placed after it.
	/// </summary>
	private static float wordOffset = 0.13f;
	private void Awake() {
		allRenderers = GetComponentsInChildren<Renderer>();
	}
	
	/// <summary>
	/// bestTime is in hundredths of a second: 1234 is shown as 12.34.
	/// </summary>
	public void ShowBestRunData(int bestTime, int bestAliveCargo) {
		foreach (Renderer r in allRenderers)
			r.enabled = true;
		
		// Enabling every child renderer above also turned on the rating area, so it is switched
		// off again here; ShowLevelRating turns it back on when needed.
		HideRating();
		
		fastestRunLabelText.text = "Fastest Run";
		bestTimeText.text = (bestTime/100f).ToString();
		secondsWordT.renderer.enabled = true;
		bestRunCargoLabelText.text = "Most Successful Run";
		bestNumCargoText.renderer.enabled = true;
		
		bestNumCargoText.text = bestAliveCargo.ToString();
		cargoWordT.renderer.enabled = true;
				
		// Alignment runs after the texts are set, since the rendered text bounds give the width
		// used for the offset.
		AlignWordWithTextMeshRenderer(cargoWordT, bestNumCargoText.renderer);
		AlignWordWithTextMeshRenderer(secondsWordT, bestTimeText.renderer);
	}
	
	/// <summary>
	/// Places the word to the right of the text: new x = text local x + rendered text width +
	/// wordOffset, e.g. 1.0 + 0.5 + 0.13 = 1.63. The width is the bounds' x size on the main menu
	/// and level editor menu and the z size elsewhere; the word's y and z stay unchanged.
	/// </summary>
	private void AlignWordWithTextMeshRenderer(Transform word, Renderer textMeshRenderer) {
		Transform textTransform = textMeshRenderer.transform;
		Vector3 wordLocalPos = word.localPosition;
		float offsetAxis = Utilities.IsMainMenu || Utilities.IsLevelEditorMenu ? textMeshRenderer.bounds.size.x : textMeshRenderer.bounds.size.z;
		wordLocalPos.x = textTransform.localPosition.x + offsetAxis + wordOffset;
		word.localPosition = wordLocalPos;
	}
	
	public void ShowLevelNotYetPlayed() {
		Hide();
		fastestRunLabelText.renderer.enabled = true;
		fastestRunLabelText.text = "Level not yet played";
	}
	
	public void ShowOnlyInFullVersion() {
		Hide();
		fastestRunLabelText.renderer.enabled = true;
		fastestRunLabelText.text = "Level only available\nin Full version.";
	}
	
	public void ShowCustomLevelStatus(string statusText) {
		Hide();
		fastestRunLabelText.renderer.enabled = true;
		fastestRunLabelText.text = "Level Status";
		bestTimeText.renderer.enabled = true;
		bestTimeText.text = statusText;
	}
	
	public void Hide() {
		foreach (Renderer r in allRenderers)
			r.enabled = false;
		HideRating();
	}
	
	/// <summary>
	/// PlayerRating -1 shows the level's overall rating; any other value is shown as the player's
	/// own rating.
	/// </summary>
	public void ShowLevelRating(LevelObject levelObj) {
		HideRating();
		if (levelObj.PlayerRating == -1) {
			// "N/A" maps to 0 stars; otherwise the string is parsed with the invariant culture and
			// rounded, so "3.6" gives 4 and "0.4" gives 0, which also shows "Not yet rated".
			int ratingInt = levelObj.Rating == "N/A" ? 0 : Mathf.RoundToInt(float.Parse(levelObj.Rating, System.Globalization.CultureInfo.InvariantCulture));
			ShowRating(ratingInt, ratingInt == 0 ? "Not yet rated" : "Rating");
		} else {
			ShowRating(levelObj.PlayerRating, "Your Rating");
		}
	}
	
	/// <summary>
	/// Lights the first rating stars over the full row of star backgrounds, e.g. a rating of 3
	/// enables star transforms 0 to 2. The first-time hint appears only while the hasSeenRatingArea
	/// preference is 0.
	/// </summary>
	private void ShowRating(int rating, string headerText) {
		firstTimeRatingText.renderer.enabled = false;
		if (PlayerPrefs.GetInt("hasSeenRatingArea") == 0)
			firstTimeRatingText.renderer.enabled = true;
		ratingHeaderText.renderer.enabled = true;
		ratingHeaderText.text = headerText;
		ratingBackgroundRenderer.enabled = true;
		foreach (Renderer r in ratingStarBackgroundRenderers)
			r.enabled = true;
		for (int i = 0; i < rating; i++)
			ratingStarTransforms[i].renderer.enabled = true;
		ToggleRatingButtonAction(true);
	}
	
	public void HideRating() {
		firstTimeRatingText.renderer.enabled = false;
		ratingHeaderText.renderer.enabled = false;
		ratingBackgroundRenderer.enabled = false;
		foreach (Renderer r in ratingStarBackgroundRenderers)
			r.enabled = false;
		foreach (Transform t in ratingStarTransforms)
			t.renderer.enabled = false;
		ToggleRatingButtonAction(false);
	}
	
	/// <summary>
	/// Star buttons are switched together with the rating display, so stars can be pressed only
	/// while the rating is shown.
	/// </summary>
	private void ToggleRatingButtonAction(bool enable) {
		foreach (Transform t in ratingStarTransforms)
			t.GetComponent<Button>().buttonEnabled = enable;
	}
	
}
