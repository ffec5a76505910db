/*
 * Draws and runs a set of immediate-mode GUI dialogs from one persistent component: a modal
 * message, a URL notice, level settings and submission, search, a progress spinner, a level style
 * picker, username selection and a reset prompt. Each dialog is switched on through a Show
 * property or an Enable method. Each setter calls CheckAnyDialogVisible, which recomputes the
 * shared anyDialogVisible flag and updates the cursor, GUIController input and the fade plane.
 * OnGUI draws every visible dialog on each GUI event in a fixed order, so progress, modal and URL
 * dialogs are painted over the others, and the lower dialogs disable their own controls while a
 * blocking one is up. Text fields on the search and submit dialogs open an iPhoneKeyboard on the
 * frame they first gain focus, and the HasFocus flags record which field that was. Level
 * validation in TrySaveLevelSettings reports each failure through the modal dialog.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class GUIDialogs : MonoBehaviour
{	
	/// <summary>
	/// Parameterless callback run when the user answers a modal dialog with a choice, or cancels a
	/// progress dialog that has a Cancel button.
	/// </summary>
	public delegate void ModalResponse();
	
	/// <summary>
	/// Title used for validation errors, the URL dialog and the Safari warning.
	/// </summary>
	public const string defaultModalDialogLabel = "Attention!";
	
	/// <summary>
	/// Background style drawn behind every dialog box.
	/// </summary>
	public GUIStyle boxStyle;
	/// <summary>
	/// Assigned to GUI.skin.font on iPhoneRetina, together with the 2x GUI scaling done in OnGUI.
	/// </summary>
	public Font retinaFontReplacement;
	
	/// <summary>
	/// Each name is attached to its text field with GUI.SetNextControlName, so that
	/// GUI.GetNameOfFocusedControl can tell which field has just received focus and the matching
	/// keyboard can be opened.
	/// </summary>
	const string searchFieldControlName = "searchField";
	private const string nameFieldControlName = "nameField";
	private const string descriptionFieldControlName = "descriptionField";
	private const string bronzeFieldControlName = "bronzeField";
	private const string silverFieldControlName = "silverField";
	private const string goldFieldControlName = "goldField";
	private const string speedrunFieldControlName = "speedrunField";
	private const string medalTimePositiveString =" medal time should be a positive number.";
	
	private const string bronzeString = "Bronze";
	private const string silverString = "Silver";
	private const string goldString = "Gold";
	private const string speedRunString = "Speed Run";
	/// <summary>
	/// Resources path of the prefab that Singleton instantiates when no GUIDialogs exists in the
	/// scene.
	/// </summary>
	private const string prefabPath = "GUIDialogs";
	

	private GUIStyle buttonStyle;
	private GUIStyle labelStyle;
	
	//data storage for modal dialog
	private bool modalChoice = false;
	private ModalResponse modalSuccessMethod = null;
	private ModalResponse modalDismissMethod = null;
	
	//data storage for text fields
	private bool searchFieldHasFocus = false;
	private bool nameFieldHasFocus = false;
	private bool descriptionFieldHasFocus = false;
	private bool bronzeFieldHasFocus = false;
	private bool silverFieldHasFocus = false;
	private bool goldFieldHasFocus = false;
	private bool speedrunFieldHasFocus = false;
	/// <summary>
	/// Most recently opened on-screen keyboard, shared by the search and submit dialogs; it stays
	/// null until a field first gains focus.
	/// </summary>
	private iPhoneKeyboard keyboard = null;
	
	// the dialogs
	public bool AnyDialogVisible{
		get{
			return anyDialogVisible;	
		}
	}
	/// <summary>
	/// Every Show setter follows the same pattern: store the flag, then call CheckAnyDialogVisible
	/// so the cursor, input lock and fade follow the new state.
	/// </summary>
	public bool ShowModalDialog{
		get{
			return showModalDialog;	
		}
		set {
			showModalDialog = value;
			CheckAnyDialogVisible();
		}
	}
    public bool ShowURLDialog
    {
        get { return showURLDialog; }
        set
        {
            showURLDialog = value;
            CheckAnyDialogVisible();
        }
    }
	public bool ShowSubmitDialog{
		get{
			return showSubmitDialog;	
		}
		set{
			// Opening the dialog copies the selected level's name, description and four medal
			// times into the edit buffers, so the fields start from the saved values. The times
			// become text so they can be edited and are parsed again by IsMedalTimeStringValid on
			// save.
			if(value)
			{
				levelName = PrimaryController.Singleton.selectedLevel.Name;
				levelDescription = PrimaryController.Singleton.selectedLevel.ShortDescription;
				bronzeTime = PrimaryController.Singleton.selectedLevel.BronzeTime.ToString();
				silverTime = PrimaryController.Singleton.selectedLevel.SilverTime.ToString();
				goldTime = PrimaryController.Singleton.selectedLevel.GoldTime.ToString();
				speedRunTime = PrimaryController.Singleton.selectedLevel.SmugglerTime.ToString();
			}
			
			showSubmitDialog = value;
			CheckAnyDialogVisible();
		}
	}
	public bool ShowSearchDialog{
		get{
			return showSearchDialog;
		}
		set {
			showSearchDialog = value;
			CheckAnyDialogVisible();
		}
	}
	
	// determines whether the progress dialog is displayed or not, and controls its rotational animation and cancel button while active
	public bool ShowProgressDialog{
		get{
			return showProgressDialog;
		}
		set {
			// Resetting the timestamp on show stops the first Update from measuring a deltaTime
			// that spans the whole time the dialog was hidden, which would jump the spinner
			// forward.
			if(value == true){
				lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			}
			showProgressDialog = value;
			CheckAnyDialogVisible();
		}
	}
	public bool ShowLevelStyleDialog{
		get{
			return showLevelStyleDialog;	
		}
		set {
			showLevelStyleDialog = value;
			CheckAnyDialogVisible();
		}
	}
	public bool ShowUsernameSelectionDialog{
		get{
			return showUsernameSelectionDialog;	
		}
		set {
			showUsernameSelectionDialog = value;
			CheckAnyDialogVisible();
		}
	}
	public bool ShowResetDialog{
		get{
			return showResetDialog;	
		}
		set {
			showResetDialog = value;
			CheckAnyDialogVisible();
		}
	}
	
	public AudioClip clickSound;
    public Texture2D desertPreview;
    public Texture2D undergroundPreview;
    public Texture2D forestPreview;
	public Texture2D spinnerTexture;
	
	static GUIDialogs singleton;
    /// <summary>
    /// Lazy accessor: it first looks for an existing GUIDialogs in the scene, and otherwise
    /// instantiates the prefab at prefabPath and takes its component. Awake also fills the field
    /// for the first instance.
    /// </summary>
    public static GUIDialogs Singleton
    {
        get
        {
            if (singleton == null)
            {
                singleton = FindObjectOfType(typeof(GUIDialogs)) as GUIDialogs;
                if (singleton == null)
					singleton = (Instantiate(Resources.Load(prefabPath, typeof(GameObject)) as GameObject) as GameObject).GetComponent<GUIDialogs>();
            }

            return singleton;
        }
    }
	
	// the modal dialog
	string modalDialogText = string.Empty;
	string modalDialogLabel = string.Empty;
	/// <summary>
	/// Dialog sizes are in GUI units. Each dialog is centred by subtracting half its size from the
	/// screen centre; for example, with a 480-wide screen the 270-wide modal starts at x = 240 -
	/// 135 = 105.
	/// </summary>
	Vector2 modalDialogSize = new Vector2(270, 170);
	
	// the submit dialog
	string username = string.Empty;
	string levelName = string.Empty;
	/// <summary>
	/// Kept between openings, so the search dialog reopens with the last search text.
	/// </summary>
	string searchString = string.Empty;
	string levelDescription = string.Empty;
	/// <summary>
	/// Raw text of the medal time fields; it is only checked as a positive integer when the level
	/// is saved.
	/// </summary>
	string bronzeTime = "0";
	string silverTime = "0";
	string goldTime = "0";
	string speedRunTime = "0";
	
	Vector2 submitDialogSize= new Vector2(400, 200);
	Vector2 searchDialogSize = new Vector2(300, 190);
	Vector2 URLDialogSize = new Vector2(330, 250);
	Vector2 levelStyleDialogSize = new Vector2(505, 220);
	Vector2 usernameSelectionDialogSize = new Vector2(300, 120);
	Vector2 resetDialogSize = new Vector2(250, 210);
	// the progress indicator dialog
	string progressDialogLabel = string.Empty;
	Vector2 progressDialogSize = new Vector2(180, 110);
	/// <summary>
	/// Spinner angle in degrees. At 90 degrees per second one full turn takes four seconds of real
	/// time.
	/// </summary>
	float rotationValue = 0;
	float rotationSpeed = 90;
	/// <summary>
	/// Run just before the progress dialog closes when its Cancel button is pressed.
	/// </summary>
	ModalResponse progressDismissMethod = null;
    string URLText = string.Empty;
    string URLDialogMessage = string.Empty;

	// dialog enable/disable control
	bool anyDialogVisible = false;
	bool showModalDialog = false;
	bool showURLDialog = false;
	bool showSubmitDialog = false;
	bool showSearchDialog = false;
	bool showProgressDialog = false;
	float lastRealtimeSinceStartup = 0;	// used to control animation speed on the rotating progress indicator independent of Time.timeScale
	bool showProgressCancelButton = false;
	bool showLevelStyleDialog = false;
	bool showUsernameSelectionDialog = false;
	bool showResetDialog = false;
	
	
	/// <summary>
	/// The first instance claims the singleton and survives scene loads. Any later duplicate
	/// destroys its own GameObject and returns early, so only one set of dialogs is drawn.
	/// </summary>
	void Awake()
	{
		if(singleton == null)
		{
			singleton = this; // "this" qualification is barely necessary but is for future-clarity
			DontDestroyOnLoad(gameObject);
		}
		else if(singleton != this)	// i.e., if another singleton already exists
		{
			Destroy(gameObject);
			return;
		}
	}
	
	
	/// <summary>
	/// In the web player, runs a page script that checks whether the browser is Chrome or Firefox
	/// on a Mac and, if so, sends WarnAboutSafari to the GameObject named Backend. The PlayerPrefs
	/// flag is set whether or not the warning fires, so the check runs only while the stored flag
	/// is still 0.
	/// </summary>
	void Start()
	{
		// warn about Safari
		if(Application.isWebPlayer == true && PlayerPrefs.GetInt("safariWarning") == 0)
		{
			Application.ExternalEval("var ua = navigator.userAgent.toLowerCase(); if ( (ua.indexOf( 'chrome' ) != -1 ||  ua.indexOf( 'firefox' ) != -1) && (navigator.platform.toLowerCase() == 'macintel' || navigator.platform.toLowerCase() == 'mac' )) { kongregateUnitySupport.getUnityObject().SendMessage('Backend', 'WarnAboutSafari', ''); }");
			
			// to avoid displaying it within this browser session
			PlayerPrefs.SetInt("safariWarning", 1);
		}
	}
	
	
	/// <summary>
	/// Advances the spinner using Time.realtimeSinceStartup rather than Time.deltaTime, so it keeps
	/// turning while Time.timeScale is 0.
	/// </summary>
	void Update()
	{
		// need to do unity timing independent from time scale so this animation always plays...
		if(showProgressDialog == true)
		{
			float deltaTime = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			
			// spinny progress indicator stuff
			rotationValue += rotationSpeed * deltaTime;
			// Example: at 350 degrees with 0.5 s between frames, the angle becomes 350 + 45 = 395
			// and is wrapped to 35.
			if(rotationValue > 360){
				rotationValue -= 360;	
			}
		}
	}
		
	/// <summary>
	/// On iPhoneRetina the GUI matrix is scaled 2x around the screen centre. Because the pivot is
	/// the centre, dialogs positioned around Screen.width / 2 and Screen.height / 2 stay centred
	/// while their size doubles.
	/// </summary>
	void OnGUI()
	{	
		if(Utilities.platform == Platform.iPhoneRetina)
		{
			GUIUtility.ScaleAroundPivot(Vector2.one * 2, new Vector2(Screen.width/2, Screen.height/2));
			GUI.skin.font = this.retinaFontReplacement;
		}
		
		// Draw order sets stacking: search and submit come first, so the progress, modal and URL
		// dialogs drawn after them appear on top.
		if(showSearchDialog == true)
		{
			SearchDialogGUI();
		}
		
		// display submit dialog, if enabled
		if(showSubmitDialog == true)
		{
			SubmitDialogGUI();
		}
		
		// display username selection dialog, if enabled
		if(showUsernameSelectionDialog == true)
		{
			UsernameSelectionDialogGUI();
		}
		
		// display reset dialog, if enabled
		if(showResetDialog == true)
		{
			ResetDialogGUI();
		}		

		// display level style dialog, if enabled
		if(showLevelStyleDialog == true)
		{
			LevelStyleDialogGUI();
		}
		
		// display progress dialog, if enabled
		if(showProgressDialog == true)
		{
			ProgressDialogGUI();
		}
		
		// display modal dialog, if enabled
		if(showModalDialog == true)
		{
			ModalDialogGUI();
		}

        // display URL dialog, if enabled
        if (showURLDialog == true)
        {
            URLDialogGUI();
        }
		
		if(Utilities.platform == Platform.iPhoneRetina)
		{
			// Resets the scale set at the start of OnGUI so it does not carry into other GUI code.
			GUI.matrix = Matrix4x4.identity;
		}
	}
	
	/// <summary>
	/// ORs all eight visibility properties. While any dialog is shown, the cursor is shown,
	/// GUIController input is switched off and the fade plane is aimed at 0.4 alpha; otherwise
	/// input is restored and the fade cleared. The cursor is not hidden again here.
	/// </summary>
	void CheckAnyDialogVisible()
	{
		anyDialogVisible = (ShowModalDialog || ShowURLDialog || ShowSubmitDialog || ShowSearchDialog || ShowProgressDialog || ShowLevelStyleDialog || ShowUsernameSelectionDialog || ShowResetDialog);
		
		if(anyDialogVisible == true)
		{			
			Screen.showCursor = true;
			GUIController.sharedInstance.GUIDialogsInputEnabled = false;
			FadePlane.Singleton.TargetAlpha = 0.4f;
		}else{
			GUIController.sharedInstance.GUIDialogsInputEnabled = true;
			FadePlane.Singleton.TargetAlpha = 0;
		}
	}
	
	// all the individual dialogs...
	
	void SubmitDialogGUI()
	{	
		// block dialogs
		GUI.enabled = !ShowModalDialog && !ShowUsernameSelectionDialog && !ShowProgressDialog;
		// Holds the dialog-level enabled state. Each field disables GUI only for itself and then
		// restores this value, so the per-field lock never clears the block set for modal,
		// username or progress dialogs.
		bool enabled = GUI.enabled;
		
		Rect dialogRect;
		
		// While the keyboard is visible the dialog is raised, by 100 units for the medal time
		// fields and 87 for the text fields. Example: with a screen 320 high, the 200-high dialog
		// normally starts at y = 60, and at -40 while a time field is focused.
		if(iPhoneKeyboard.visible == true)
		{
			if((bronzeFieldHasFocus == true || silverFieldHasFocus == true || goldFieldHasFocus == true || speedrunFieldHasFocus == true))
			{
				dialogRect = new Rect(Screen.width / 2 - submitDialogSize.x / 2, Screen.height / 2 - submitDialogSize.y / 2 - 100, submitDialogSize.x, submitDialogSize.y);
			}else{
				dialogRect = new Rect(Screen.width / 2 - submitDialogSize.x / 2, Screen.height / 2 - submitDialogSize.y / 2 - 87, submitDialogSize.x, submitDialogSize.y);
			}
		}
		else
		{
			dialogRect = new Rect(Screen.width / 2 - submitDialogSize.x / 2, Screen.height / 2 - submitDialogSize.y / 2, submitDialogSize.x, submitDialogSize.y);
		}
		
		GUI.BeginGroup(dialogRect);
		
		GUI.Box(new Rect(0, 0, submitDialogSize.x, submitDialogSize.y), string.Empty, boxStyle);
		
		string title = "Settings & Submission";
		Vector2 titleSize = GUI.skin.label.CalcSize(new GUIContent(title));	// computes the size of the title string
		GUI.Label(new Rect(submitDialogSize.x / 2f - titleSize.x / 2f, 10, 200, 20), title);	// centers the title label
		
		// Level Name
		GUI.Label(new Rect(20, 40, 200, 20), "Level Name");	// places a Label for the Level Name field
		// Only unsubmitted levels can be renamed; submitted levels show their name as a fixed
		// label, while levelName still carries the name loaded when the dialog opened.
		if(PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.Unsubmitted)
		{
			// block level Name TF in case another name field is in focus
			if(keyboard != null && keyboard.active && nameFieldHasFocus == false)
			{
				GUI.enabled = false;
			}
			// SetNextControlName must come immediately before the TextField call so the name is
			// attached to that field.
			GUI.SetNextControlName(nameFieldControlName);
			levelName = GUI.TextField(new Rect(135, 40, 246, 25), levelName);
			GUI.enabled = enabled;
		}
		else
		{
			GUI.Label(new Rect(140, 40, 246, 20), PrimaryController.Singleton.selectedLevel.Name);
		}
		
		// Level Description
		GUI.Label(new Rect(20, 70, 200, 20), "Level Description");	// places a Label for the Level Description field
		
		// block level Description TF in case another name field is in focus
		if(keyboard != null && keyboard.active && descriptionFieldHasFocus == false)
		{
			GUI.enabled = false;
		}
		GUI.SetNextControlName(descriptionFieldControlName);
		levelDescription = GUI.TextField(new Rect( 135, 70, 246, 25), levelDescription);
		GUI.enabled = enabled;
			
		// Bronze time
		GUI.Label(new Rect(20, 100, 200, 20), "Bronze Time");	// Bronze Time Label - first column
		
		// block bronze time TF in case another name field is in focus
		if(keyboard != null && keyboard.active && bronzeFieldHasFocus == false)
		{
			GUI.enabled = false;
		}
		GUI.SetNextControlName(bronzeFieldControlName);
		bronzeTime = GUI.TextField(new Rect( 135, 100, 40, 25), bronzeTime);// bronze field - first column
		GUI.enabled = enabled;
		
		// Silver time
		GUI.Label(new Rect(20, 125, 200, 20), "Silver Time"); // Silver Time Label - first column
		
		// block silver time TF in case another name field is in focus
		if(keyboard != null && keyboard.active && silverFieldHasFocus == false)
		{
			GUI.enabled = false;
		}
		GUI.SetNextControlName(silverFieldControlName);
		silverTime = GUI.TextField(new Rect( 135, 125, 40, 25), silverTime); // silver field - first column
		GUI.enabled = enabled;
			
		// Gold time
		GUI.Label(new Rect(200, 100, 200, 20), "Gold Time"); // Gold Time Label - second column
		
		// block gold time TF in case another name field is in focus
		if(keyboard != null && keyboard.active && goldFieldHasFocus == false)
		{
			GUI.enabled = false;
		}
		GUI.SetNextControlName(goldFieldControlName);
		goldTime = GUI.TextField(new Rect( 315, 100, 40, 25), goldTime); // gold field
		GUI.enabled = enabled;
			
		// Speed Run Time
		GUI.Label(new Rect(200, 125, 200, 20), Options.SnuggleEnabled ? "Speed Run Time":"Smugglers Run");
		
		// block speed run time TF in case another name field is in focus
		if(keyboard != null && keyboard.active && speedrunFieldHasFocus == false)
		{
			GUI.enabled = false;
		}
		GUI.SetNextControlName(speedrunFieldControlName);
		// Speed Run Time
		speedRunTime = GUI.TextField(new Rect( 315, 125, 40, 25), speedRunTime); // speed run field
		GUI.enabled = enabled;
		
		// did focus change since last update?
		string nameOfFocusedControl = GUI.GetNameOfFocusedControl();
		// Only the first frame of a focus change opens a keyboard. SetSubmitFocus marks the new
		// field and clears the others, so the next frame does not reopen it. Name and description
		// use an ASCII keyboard, and the medal times use a number pad; each keyboard starts with
		// the field's current text.
		if(nameOfFocusedControl == nameFieldControlName && nameFieldHasFocus == false)
		{
			SetSubmitFocus(nameFieldControlName);
						
			keyboard = iPhoneKeyboard.Open(levelName, iPhoneKeyboardType.ASCIICapable, false/*autocorrect*/, false/*multiline*/ , false/*secure*/, false/*alert*/);
		}
		else if(nameOfFocusedControl == descriptionFieldControlName && descriptionFieldHasFocus == false)
		{
			SetSubmitFocus(descriptionFieldControlName);
						
			keyboard = iPhoneKeyboard.Open(levelDescription, iPhoneKeyboardType.ASCIICapable, false/*autocorrect*/, false/*multiline*/ , false/*secure*/, false/*alert*/);
		}		
		else if(nameOfFocusedControl == bronzeFieldControlName && bronzeFieldHasFocus == false)
		{
			SetSubmitFocus(bronzeFieldControlName);
					
			keyboard = iPhoneKeyboard.Open(bronzeTime, iPhoneKeyboardType.NumberPad, false/*autocorrect*/, false/*multiline*/ , false/*secure*/, false/*alert*/);
		}
		else if(nameOfFocusedControl == silverFieldControlName && silverFieldHasFocus == false)
		{
			SetSubmitFocus(silverFieldControlName);
					
			keyboard = iPhoneKeyboard.Open(silverTime, iPhoneKeyboardType.NumberPad, false/*autocorrect*/, false/*multiline*/ , false/*secure*/, false/*alert*/);
		}
		else if(nameOfFocusedControl == goldFieldControlName && goldFieldHasFocus == false)
		{
			SetSubmitFocus(goldFieldControlName);
					
			keyboard = iPhoneKeyboard.Open(goldTime, iPhoneKeyboardType.NumberPad, false/*autocorrect*/, false/*multiline*/ , false/*secure*/, false/*alert*/);
		}
		else if(nameOfFocusedControl == speedrunFieldControlName && speedrunFieldHasFocus == false)
		{
			SetSubmitFocus(speedrunFieldControlName);
					
			keyboard = iPhoneKeyboard.Open(speedRunTime, iPhoneKeyboardType.NumberPad, false/*autocorrect*/, false/*multiline*/ , false/*secure*/, false/*alert*/);
		}
		
		// block GUI if keyboard active
		if(keyboard != null && keyboard.active)
		{GUI.enabled = false;}
		
		// All three buttons are drawn with GUI.enabled false while the keyboard is active, so they
		// cannot be pressed mid-edit.
		if(GUI.Button(new Rect (30,157,80,30), "Cancel"))
		{
			CloseSubmitLevelDialog();
		}
		// Save closes the dialog only when validation passes. On failure the dialog stays open
		// behind the modal error message.
		if(GUI.Button(new Rect (140,157,80,30), "Save"))	// Save button
		{
			if(TrySaveLevelSettings())
			{
				CloseSubmitLevelDialog();	
			}
		}
		// Submit validates and saves first, then asks PrimaryController to submit. The dialog is
		// not closed here.
		if(GUI.Button(new Rect (250,157,120,30), "Submit Level"))	// Submit button
		{
			AudioManager.Singleton.Play(clickSound);
			if(TrySaveLevelSettings())
			{
				PrimaryController.Singleton.SubmitLevel();
			}
		}
		
		// Puts back the dialog-level enabled state saved at the start, undoing the keyboard lock
		// before the group ends.
		GUI.enabled = enabled;
		GUI.EndGroup();
		
		GUI.SetNextControlName(string.Empty);
		
		// When the keyboard reports done, every focus flag and the GUI focus are cleared, so the
		// next tap on any field counts as a new focus change and opens a keyboard again.
		if(keyboard != null && keyboard.done)
		{	
			SetSubmitFocus(string.Empty);
			
			GUI.FocusControl(string.Empty);
		}
	}
	
	/// <summary>
	/// The search dialog is blocked only by the modal dialog. It is raised by 101 units while the
	/// keyboard is visible.
	/// </summary>
	void SearchDialogGUI()
	{
		// block dialog
		GUI.enabled = !ShowModalDialog;
		
		Rect dialogRect;
		
		if(iPhoneKeyboard.visible == true)
		{
			dialogRect = new Rect(Screen.width / 2 - searchDialogSize.x / 2, Screen.height / 2 - searchDialogSize.y / 2 - 101, searchDialogSize.x, searchDialogSize.y);
		}
		else
		{
			dialogRect = new Rect(Screen.width / 2 - searchDialogSize.x / 2, Screen.height / 2 - searchDialogSize.y / 2, searchDialogSize.x, searchDialogSize.y);
		}
		
		GUI.BeginGroup(dialogRect);
		
		GUI.Box(new Rect(0, 0, searchDialogSize.x, searchDialogSize.y), string.Empty, boxStyle);
		
		string title = "Search";
		Vector2 titleSize = GUI.skin.label.CalcSize(new GUIContent(title));	// computes the size of the title string
		GUI.Label(new Rect(searchDialogSize.x / 2 - titleSize.x / 2, 10, 200, 20), title);	// centers the title label
		
		// Level Name
		GUI.Label(new Rect(20, 45, 200, 20), "Level name or Author name");	// places a Label for the Level Name field
		GUI.SetNextControlName(searchFieldControlName);
		searchString = GUI.TextField(new Rect(20, 65, 250, 40), searchString);
		
		
		string nameOfFocusedControl = GUI.GetNameOfFocusedControl();
		// Opens the keyboard once per opening of the dialog. searchFieldHasFocus is only cleared
		// again by CancelSearch and DoSearch.
		if(nameOfFocusedControl == searchFieldControlName && searchFieldHasFocus == false)
		{
			searchFieldHasFocus = true;
			keyboard = iPhoneKeyboard.Open(searchString, iPhoneKeyboardType.ASCIICapable, false/*autocorrect*/, false/*multiline*/ , false/*secure*/, false/*alert*/);
		}
		
		if(GUI.Button(new Rect(20, 135, 100, 40), "Cancel"))	// Cancel button
		{
			CancelSearch();
		}
		if(GUI.Button(new Rect(180, 135, 100, 40), "Search"))	// Search button
		{
			DoSearch();
		}
		
		GUI.EndGroup();
		
		// check for key events for PC support (we can't easily use GUI.TextField's onEnter method due to iPhone smart keyboard features)
		Event e = Event.current;
		// Enter and Escape are handled on key-up for the whole screen, after the group is closed
		// and whether or not the field has focus.
		if(e.type == EventType.keyUp)
		{
			if(e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter)
			{
				DoSearch();
			}
		}
		
		if(e.type == EventType.keyUp && e.keyCode == KeyCode.Escape)
		{
			CancelSearch();
		}
	}
	
	/// <summary>
	/// Closes the keyboard if it is still open, hides the dialog, notifies LevelSelect that the
	/// search was cancelled and plays the click.
	/// </summary>
	void CancelSearch()
	{
		searchFieldHasFocus = false;
		if(keyboard != null && keyboard.done == false && keyboard.active == true)
		{
			keyboard.active = false;
		}
		
		ShowSearchDialog = false;
		LevelSelect.Singleton.SearchDialogCanceled();
		AudioManager.Singleton.Play(clickSound);
	}
	
	/// <summary>
	/// Passes the current text to LevelSelect before closing. Because it ends by calling
	/// CancelSearch, a completed search also sends SearchDialogCanceled and plays the click.
	/// </summary>
	void DoSearch()
	{
		searchFieldHasFocus = false;
		if(keyboard != null && keyboard.done == false && keyboard.active == true)
		{
			keyboard.active = false;
		}
		
		LevelSelect.Singleton.DoSearch(searchString);
		CancelSearch();
	}
	
	/// <summary>
	/// Forces GUI.enabled on because a lower dialog may have left it off. Each callback runs before
	/// DismissModal, so a callback that itself calls EnableModalDialog has that new dialog hidden
	/// again straight away.
	/// </summary>
	void ModalDialogGUI()
	{
		// unblock dialog - required due to GUI group stack
		GUI.enabled = true;
		
		GUI.BeginGroup(new Rect(Screen.width / 2 - modalDialogSize.x / 2, Screen.height / 2 - modalDialogSize.y / 2, modalDialogSize.x, modalDialogSize.y));
		
		GUI.Box(new Rect(0, 0, modalDialogSize.x, modalDialogSize.y), string.Empty, boxStyle);
		
		Vector2 titleSize = GUI.skin.label.CalcSize(new GUIContent(modalDialogLabel));	// computes the size of the title string
		GUI.Label(new Rect(modalDialogSize.x / 2 - titleSize.x / 2, 10, 100 ,20), modalDialogLabel);	// centers the title label
		
		// The message keeps a 40-unit margin on each side and can be up to 90 units tall above the
		// buttons.
		GUI.Label(new Rect(40, 45, modalDialogSize.x - 80, 90), modalDialogText);
		
		
		if(modalChoice == true)	// only displays OK and Cancel if instructed
		{
			if (GUI.Button(new Rect (40, 120, 80, 30), "Cancel"))	// Cancel button
			{
				if(modalDismissMethod != null)
				{modalDismissMethod();}
				DismissModal();
			}
			if (GUI.Button(new Rect (150, 120, 80, 30), "OK"))	// OK Button
			{
				if(modalSuccessMethod != null)
				{modalSuccessMethod();}
				DismissModal();
			}
		}
		else	// displays the OK button only if instructed to
		{
			if (GUI.Button(new Rect (95, 120, 80, 30), "OK"))	// OK Button
			{
				DismissModal();
			}
		}
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Draws the title, the rotating spinner and an optional Cancel button. The matrix is saved
	/// before RotateAroundPivot and restored right after DrawTexture, so only the spinner is
	/// rotated and not the button or any later dialog.
	/// </summary>
	void ProgressDialogGUI()
	{	
		// unblock dialog - required due to GUI group stack
		GUI.enabled = true;
		
		// the GUI...
		GUI.BeginGroup(new Rect(Screen.width / 2 - progressDialogSize.x / 2, Screen.height / 2 - progressDialogSize.y / 2, progressDialogSize.x, progressDialogSize.y));
		
		GUI.Box(new Rect(0, 0, progressDialogSize.x, progressDialogSize.y), string.Empty, boxStyle);
		
		Vector2 titleSize = GUI.skin.label.CalcSize(new GUIContent(progressDialogLabel));	// computes the size of the title string
		GUI.Label(new Rect(progressDialogSize.x / 2 - titleSize.x / 2, 10, 180, 25), progressDialogLabel);	// centers the title label
		
		Matrix4x4 oldMatrix = GUI.matrix;
		GUIUtility.RotateAroundPivot(rotationValue, new Vector2(progressDialogSize.x /2, progressDialogSize.y / 2));
		// The 32x32 spinner is centred on the rotation pivot: 180 / 2 - 16 = 74 and 110 / 2 - 16 =
		// 39.
		GUI.DrawTexture(new Rect(progressDialogSize.x /2 - 16, progressDialogSize.y / 2 - 16, 32, 32), spinnerTexture, ScaleMode.ScaleToFit, true, 1);
		GUI.matrix = oldMatrix;
		
		// optionally displays the cancel button
		if(showProgressCancelButton == true && GUI.Button(new Rect(20, 70, 100, 25), "Cancel"))	// Cancel Button
		{
			if(progressDismissMethod != null)
			{progressDismissMethod();}
			CancelProgressDialog();
		}

        GUI.EndGroup();
	}

    void URLDialogGUI()
	{	
		// unblock dialog - required due to GUI group stack
		GUI.enabled = true;
		
		// the GUI...
		GUI.BeginGroup(new Rect(Screen.width / 2 - URLDialogSize.x / 2, Screen.height / 2 - URLDialogSize.y / 2, URLDialogSize.x, URLDialogSize.y));
		
		GUI.Box(new Rect(0, 0, URLDialogSize.x, URLDialogSize.y), string.Empty, boxStyle);
		
		string label = defaultModalDialogLabel;
		Vector2 titleSize = GUI.skin.label.CalcSize(new GUIContent(label));	// computes the size of the string used for the label "Attention!"
		GUI.Label(new Rect(URLDialogSize.x / 2 - titleSize.x / 2, 10, 100, 20), label);	// establishes the position of the Label "Attention!
		
		// The URL is shown in a TextArea, but its return value is discarded, so anything typed
		// there never changes URLText.
		GUI.TextArea(new Rect(40, 130, 250, 50), URLText);
		GUI.Label(new Rect(30, 45, URLDialogSize.x - 60, 120), URLDialogMessage);
		if(GUI.Button(new Rect(120, 200, 80, 30), "OK"))	// OK Button
		{
			ShowURLDialog = false;
		}

        GUI.EndGroup();
	}
	
	/// <summary>
	/// The group is 20 units shorter than resetDialogSize, but it is centred using the full height,
	/// so the box sits 10 units above the screen centre. For example, on a 320-high screen it
	/// starts at y = 55 and is 190 high.
	/// </summary>
	void ResetDialogGUI()
	{
		GUI.enabled = true;
		
		GUI.BeginGroup(new Rect(Screen.width / 2 - resetDialogSize.x / 2, Screen.height / 2 - resetDialogSize.y / 2, resetDialogSize.x, resetDialogSize.y - 20));
		
		GUI.Box(new Rect(0, 0, resetDialogSize.x, resetDialogSize.y - 20), string.Empty, boxStyle);
		
		string resetString = "Reset all game data?";
		
		GUI.Label(new Rect(59, 20, 190, 50), resetString);

		if(GUI.Button(new Rect(25, 80, 200, 30), "Reset"))
		{
			// The game is reset before the dialog closes and the click plays.
			MainMenu.singleton.ResetGame();
			AudioManager.Singleton.Play(clickSound);
			ShowResetDialog = false;
		}
		if(GUI.Button(new Rect(25, 120, 200, 30), "Cancel"))
		{
			AudioManager.Singleton.Play(clickSound);
			ShowResetDialog = false;
		}

		GUI.EndGroup();
	}
	void LevelStyleDialogGUI()
	{
		// unblock dialog - required due to GUI group stack
		GUI.enabled = true;
		
		GUI.BeginGroup(new Rect(Screen.width / 2 - levelStyleDialogSize.x / 2, Screen.height / 2 - levelStyleDialogSize.y / 2, levelStyleDialogSize.x, levelStyleDialogSize.y));
		
		GUI.Box(new Rect(0, 0, levelStyleDialogSize.x, levelStyleDialogSize.y), string.Empty, boxStyle);
		
		string title = "Choose your level style";
		Vector2 titleSize = GUI.skin.label.CalcSize(new GUIContent(title));
		GUI.Label(new Rect(levelStyleDialogSize.x / 2 - titleSize.x / 2, 10, levelStyleDialogSize.x - 60, 90), title);
		
		GUI.Label(new Rect(70, 165, levelStyleDialogSize.x - 60, 90), "Desert");
		GUI.Label(new Rect(215, 165, levelStyleDialogSize.x - 60, 90), "Underground");
		GUI.Label(new Rect(390, 165, levelStyleDialogSize.x - 60, 90), "Forest");

		// Each preview button creates a new level from the named source level, plays the click and
		// closes the picker.
		if(GUI.Button(new Rect(30, 35, 128, 128), desertPreview))
		{
			LevelSelect.Singleton.CreateNewLevelFromSource("DesertSource");
			AudioManager.Singleton.Play(clickSound);
			ShowLevelStyleDialog = false;
		}
		if(GUI.Button(new Rect(188, 35, 128, 128), undergroundPreview))
		{
			LevelSelect.Singleton.CreateNewLevelFromSource("UndergroundSource");
			AudioManager.Singleton.Play(clickSound);
			ShowLevelStyleDialog = false;
		}
		if(GUI.Button(new Rect(345, 35, 128, 128), forestPreview))
		{
			LevelSelect.Singleton.CreateNewLevelFromSource("ForestSource");
			AudioManager.Singleton.Play(clickSound);
			ShowLevelStyleDialog = false;
		}
		
		if(GUI.Button(new Rect(220, 190, 64, 24), "Cancel"))
		{
			AudioManager.Singleton.Play(clickSound);
			ShowLevelStyleDialog = false;
		}
		
		GUI.EndGroup();
	}	
	
	/// <summary>
	/// Blocked while a modal or progress dialog is up. Save does not close this dialog here; only
	/// Cancel does.
	/// </summary>
	void UsernameSelectionDialogGUI()
	{
		// block dialogs
		GUI.enabled = !ShowModalDialog && !ShowProgressDialog;
		
		GUI.BeginGroup(new Rect(Screen.width / 2 - usernameSelectionDialogSize.x / 2, Screen.height / 2 - usernameSelectionDialogSize.y / 2, usernameSelectionDialogSize.x, usernameSelectionDialogSize.y));
		
		GUI.Box(new Rect(0, 0, usernameSelectionDialogSize.x, usernameSelectionDialogSize.y), string.Empty, boxStyle);
		
		string title = "Choose your username";
		Vector2 titleSize = GUI.skin.label.CalcSize(new GUIContent(title));	// computes the size of the title string
		GUI.Label(new Rect(usernameSelectionDialogSize.x / 2 - titleSize.x / 2, 10, 200, 20), title);	// centers the title label
		
		username = GUI.TextField(new Rect(40, 40, usernameSelectionDialogSize.x * 0.75f, 20), username);
		// Sanitizing every frame removes disallowed characters as soon as they are typed.
		username = SanitizeUsername(username);
		
		if(GUI.Button(new Rect(60, 80, 80, 30), "Cancel"))	// Cancel button
		{
			ShowUsernameSelectionDialog = false;
			PrimaryController.Singleton.UsernameSelectionDialogCanceled();
			AudioManager.Singleton.Play(clickSound);
		}
		
		if(GUI.Button(new Rect(160, 80, 80, 30), "Save"))	// Save button
		{
			if(IsUsernameValid(username) == false)
			{
				Singleton.EnableModalDialog("Attention", "Please choose a username that has at least 3 characters and less than 14 characters.");
				AudioManager.Singleton.Play(clickSound);
			}
			else
			{	
				PrimaryController.Singleton.TryChooseUsername(username);
				AudioManager.Singleton.Play(clickSound);
			}
		}
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Accepts lengths 3 through 14 inclusive, so "ab" is rejected and "abc" is accepted.
	/// Characters are not checked here because SanitizeUsername has already removed the disallowed
	/// ones.
	/// </summary>
	bool IsUsernameValid(string username)
	{
		// can contain any characters, if the string has between 3 and 14 characters
		if(username.Length < 3 || username.Length > 14)
		{
			return false;
		}else{
			return true;
		}
	}
	
	string SanitizeUsername(string user)
	{
		// Builds one regex character class from these characters, escaped, and removes every
		// match, space included. For example, "a b<c" becomes "abc".
		string s="<>=%&^# ";
		Regex r = new Regex(string.Format("[{0}]", Regex.Escape(s)));
		return r.Replace(user, string.Empty);
	}
	
	bool TrySaveLevelSettings()
	{	
		// Checks run in a fixed order, and the first failure shows a modal message and returns
		// false. Only when every check passes are the buffers copied to PrimaryController and the
		// level saved.
		LevelObject lo = PrimaryController.Singleton.selectedLevel;
		
		if(lo.UserID == UserObject.RANDOM_FRIEND_USER_ID)
		{
			EnableModalDialog(defaultModalDialogLabel, "Level's ID is -1. This is a serious issue, please contact the developers.");
			return false;
		}
        
		// Name clashes are checked only for unsubmitted levels. A clash with a game level is
		// always rejected, but a clash with the user's own levels is ignored when the name is
		// unchanged, so re-saving a level under its own name passes.
		if(lo.Status == LevelObject.StatusType.Unsubmitted)
		{
			if(LevelSelect.Singleton.GameLevelsContainName(levelName) == true)
			{
				EnableModalDialog(defaultModalDialogLabel, "A game level by the name " + levelName + " already exists.");
				return false;
			}
			else if(lo.Name != levelName && PrimaryController.Singleton.UserLevelsContainName(levelName) == true)
			{
				EnableModalDialog(defaultModalDialogLabel, "You already have a level by the name " + levelName);
				return false;
			}
		}
		
		if(levelName == string.Empty)
		{
			EnableModalDialog(defaultModalDialogLabel, "Level name can not be empty.");
			return false;
		}
		// The prefix test ignores case, so "Level(3)" and "LEVEL(x" are both rejected.
		if(levelName.ToLower().StartsWith("level("))
		{
			EnableModalDialog(defaultModalDialogLabel, "Level name shouldn't start with \"level(\".");
			return false;
		}
		// Names may be at most 17 characters long.
		if(levelName.Length >= 18)
		{
			EnableModalDialog(defaultModalDialogLabel, "Level name should be less than 18 characters.");
			return false;
		}
		
		if(levelDescription == string.Empty)
		{
			EnableModalDialog(defaultModalDialogLabel, "Please enter a valid level description.");
			return false;
		}
		
		if(lo.Data == string.Empty)
		{
			EnableModalDialog(defaultModalDialogLabel, "Level data is empty. Please contact the developers!");
			return false;
		}
		
		// The level must already have exactly LevelObject.NUM_OF_MEDALS medals.
		if(lo.Medals.Count != LevelObject.NUM_OF_MEDALS)
		{
			EnableModalDialog(defaultModalDialogLabel, "The number of medals for this level is not five. Please contact the developers!");
			return false;
		}
	
		// Bronze Time
		if(IsMedalTimeStringValid(bronzeTime) == false)
		{
			EnableModalDialog(defaultModalDialogLabel, "Bronze medal time should be a positive number.");
			return false;
		}
		
		// Silver Time
		if(IsMedalTimeStringValid(silverTime) == false)
		{
			EnableModalDialog(defaultModalDialogLabel, "Silver medal time should be a positive number.");
			return false;
		}
		
		// Gold Time
		if(IsMedalTimeStringValid(goldTime) == false)
		{
			EnableModalDialog(defaultModalDialogLabel, "Gold medal time should be a positive number.");
			return false;
		}
		
		// Speed Run Time
		if(IsMedalTimeStringValid(speedRunTime) == false)
		{
			EnableModalDialog(defaultModalDialogLabel, "Speed Run medal time should be a positive number.");
			return false;
		}
		
		// save parameters back to Primary Controller
		PrimaryController.Singleton.EditName = levelName;
		PrimaryController.Singleton.EditShortDescription = levelDescription;
		PrimaryController.Singleton.EditMedalBronzeTime = bronzeTime;
		PrimaryController.Singleton.EditMedalSilverTime = silverTime;
		PrimaryController.Singleton.EditMedalGoldTime = goldTime;
		PrimaryController.Singleton.EditMedalSmugglersRunTime = speedRunTime;
    
		LevelEditor.singleton.SaveLevel();
		return true;
	}
	
	/// <summary>
	/// Uses int.TryParse, then requires a value above zero. "30" passes; "0", "-5", "1.5" and ""
	/// all fail.
	/// </summary>
	bool IsMedalTimeStringValid(string medalString)
	{
		int timeValue = 0;
		
		if(int.TryParse(medalString, out timeValue) == false)
		{return false;}
		
		if(timeValue <= 0)
		{return false;}
		
		return true;
	}
	
	/// <summary>
	/// The callbacks are not cleared here; the next EnableModalDialog call replaces them.
	/// </summary>
	void DismissModal()
	{
		ShowModalDialog = false;	// disable the modal dialog
		AudioManager.Singleton.Play(clickSound);
	}
	
	
	void CloseSubmitLevelDialog()
	{
		ShowSubmitDialog = false;	// disable the dialog
		AudioManager.Singleton.Play(clickSound);
	}
	
	void CancelProgressDialog()
	{
		ShowProgressDialog = false;
		AudioManager.Singleton.Play(clickSound);
	}
	
	/// <summary>
	/// Shows a progress dialog without a Cancel button or callback.
	/// </summary>
	public void EnableProgressDialog(string dialogLabel)
	{
		EnableProgressDialog(dialogLabel, false, null);
	}
	
	/// <summary>
	/// The label, callback and cancel option are stored before ShowProgressDialog is set, which
	/// also restarts the spinner's timing.
	/// </summary>
	public void EnableProgressDialog(string dialogLabel, bool _showProgressCancelButton, ModalResponse dismissDelegate)
	{
		progressDialogLabel = dialogLabel;
		progressDismissMethod = dismissDelegate;
		showProgressCancelButton = _showProgressCancelButton;
		
		ShowProgressDialog = true;	// enable the progress indicator
	}
	
	
	public void EnableModalDialog(string dialogLabel, string dialogText)
	{
		EnableModalDialog(dialogLabel, dialogText, false, null, null);
	}
	
    /// <summary>
    /// Replaces any modal that is already shown, along with its callbacks. The text and label are
    /// assigned after ShowModalDialog within the same call, so the next OnGUI sees all of them
    /// together.
    /// </summary>
    public void EnableModalDialog(string dialogLabel, string dialogText, bool choice, ModalResponse successDelegate, ModalResponse dismissDelegate)
    {
        modalChoice = choice;
        modalSuccessMethod= successDelegate;
        modalDismissMethod = dismissDelegate;
		
		ShowModalDialog = true;	// enable the modal dialog
		
		modalDialogText = dialogText;
		modalDialogLabel = dialogLabel;
    }

    public void EnableURLDialog(string _URLText, string _URLDialogMessage)
    {
        // The URL and message are stored in the same call that shows the dialog, so they are in
        // place by the next OnGUI.
        ShowURLDialog = true; // enable the URL dialog
        URLText = _URLText;
        URLDialogMessage = _URLDialogMessage;
    }
	
	public void EnableUsernameSelectionDialog()
	{
		ShowUsernameSelectionDialog = true;	// enable the username selection dialog
	}
	
	/// <summary>
	/// Takes a string so it can be called by SendMessage; the argument is not used.
	/// </summary>
	void WarnAboutSafari(string inString)
	{
		EnableModalDialog(defaultModalDialogLabel, "Mac users should play this game in Safari for best performance.");
	}
	
	// used to control which fields need to be blocked when the keybaord is open
	void SetSubmitFocus(string fieldName)
	{
		// Clears all six flags before setting the one that matches. An empty or unknown name
		// leaves every flag false, which is how a finished keyboard releases all fields.
		nameFieldHasFocus = false;
		descriptionFieldHasFocus = false;
		bronzeFieldHasFocus = false;
		silverFieldHasFocus = false;
		goldFieldHasFocus = false;
		speedrunFieldHasFocus = false;
		
		if(fieldName == nameFieldControlName)
		{nameFieldHasFocus = true;}
		if(fieldName == descriptionFieldControlName)
		{descriptionFieldHasFocus = true;}
		if(fieldName == bronzeFieldControlName)
		{bronzeFieldHasFocus = true;}
		if(fieldName == silverFieldControlName)
		{silverFieldHasFocus = true;}
		if(fieldName == goldFieldControlName)
		{goldFieldHasFocus = true;}
		if(fieldName == speedrunFieldControlName)
		{speedrunFieldHasFocus = true;}
	}
}
