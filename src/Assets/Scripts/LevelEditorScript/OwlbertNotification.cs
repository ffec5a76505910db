/*
 * Counts level editor visits in PlayerPrefs and shows quotes through the GUI controller's speech
 * bubble while the editor is in edit mode. On the first visit the first-time quote is shown once
 * after 5 s of edit time. On later visits a random quote is shown each time the edit time passes
 * an interval that grows by 10 s after every quote.
 */
using UnityEngine;

public class OwlbertNotification : MonoBehaviour {
	public string[] quotes;
	public string firstTimeQuote;
	public float timeBetweenAnnoys = 45;
	public bool firstTimeInLevelEditor = false;
	
	float editModeTime;
	
	bool helpPresented;
	
	bool inEditMode = true;
	

	// Use this for initialization
	void Awake() {
		int numTimesEnteredTemp = PlayerPrefs.GetInt("numTimesEnteredLevelEditorScene");
		// The count is read before it is incremented, so only a stored value of 0, including a
		// missing key, marks the first visit.
		firstTimeInLevelEditor = (numTimesEnteredTemp == 0) ? true : false;
		PlayerPrefs.SetInt("numTimesEnteredLevelEditorScene", numTimesEnteredTemp + 1);
	}
	
	void Start () {
		LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
	}
	
	
	void OnDestroy() {
		if (LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void  HandleLevelEditorModeChanged (bool editModeEntered)
	{
		inEditMode = editModeEntered;
		
		if (!editModeEntered) {
			LevelEditorGUIController.singleton.StopQuote();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (inEditMode) {
			// Edit time stops counting in play mode and resumes afterwards without being reset.
			editModeTime += Time.deltaTime;
		}
		
		// While this flag is set the random-quote branch cannot run, so a first visit shows only
		// the first-time quote.
		if (firstTimeInLevelEditor) {
			if (editModeTime > 5 && !helpPresented) {
				
				StartCoroutine(LevelEditorGUIController.singleton.SayQuote(firstTimeQuote));
				
				helpPresented = true;
				editModeTime = 0;
			}
		}
		else if (editModeTime > timeBetweenAnnoys) {
			
			StartCoroutine(LevelEditorGUIController.singleton.SayQuote(quotes[Random.Range(0, quotes.Length)]));
			editModeTime = 0;
			// Each random quote pushes the next one further off: 45 s, then 55 s, then 65 s.
			timeBetweenAnnoys += 10;
		}
		
	}
}
