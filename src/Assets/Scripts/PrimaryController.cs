/*
 * Keeps the player's identity and level lists for the level editor, and talks to the level server
 * over HTTP. One persistent instance holds the current user (a guest, a saved standalone account
 * or a Game Center player). It also holds the merged list of the user's own levels from local
 * storage and the server, the previously played levels, and whichever list the level browser is
 * showing. Submitting and rating need a user that exists on the server. When there is none yet,
 * the request is parked in onlineActionToContinue and a chain of asynchronous checks runs, one
 * loader component per request type; each completion handler starts the next step and the last one
 * runs the parked action. An edit to a submitted level first swaps in a local copy, so the change
 * is saved without touching the server version.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Meant to be used as a single instance that survives scene loads; Awake removes any duplicate,
/// and Singleton can create the instance on demand.
/// </summary>
public class PrimaryController : MonoBehaviour {
	/// <summary>
	/// Default base for every server URL. Awake uses it only when the "levelPortalURL" player
	/// preference is unset.
	/// </summary>
	private const string URL_START_PATH="https://levelportal.example/smuggle_truck/backend/";
    /// <summary>
    /// Appended to the Game Center alias when that alias is already taken, e.g. "Bob" becomes
    /// "Bob_gc", then "Bob_gc1".
    /// </summary>
    private const string gcSuffix = "_gc";
    private const string prefabPath = "PrimaryController";

    /// <summary>
    /// Stays false until the connection test in Awake or EnableUser succeeds. Several user checks
    /// only start when it is true or when an online action is waiting.
    /// </summary>
    private bool isInternetAvailable = false;

    public LocalStorage localStorage;
    /// <summary>
    /// The user's own levels: local ones plus the server ones, merged by Id. A local copy replaces
    /// a server entry with the same Id.
    /// </summary>
    public List<LevelObject> completeUserLevelList;
    public List<LevelObject> prevPlayedLevelList;
    private List<LevelObject> localLevelList;
    private List<LevelObject> serverUserLevelList;
    private List<LevelObject> friendsLevelList;
    /// <summary>
    /// Points at whichever list the browser shows: the user's levels, previously played levels, or
    /// the latest search result.
    /// </summary>
    public List<LevelObject> currLevelList;
    public LevelObject selectedLevel;
    private UserObject userObject;
    private bool gcSuffixAppended = false;
    private int gcSuffixNum = 0;
    /// <summary>
    /// Continuation run once the user has been confirmed or saved on the server. Failure handlers
    /// clear it and only show a warning while it is set, so background checks fail silently.
    /// </summary>
    private Action onlineActionToContinue;
    /// <summary>
    /// Counts Game Center authentication failures. From the third failure on, a system alert
    /// replaces the in-game warning.
    /// </summary>
    private int failedAuthentications = 0;
    private static PrimaryController singleton;

    public int FailedAuthentications
    {
        get { return failedAuthentications; }
    }

    public UserObject UserObj
    {
        get { return userObject; }
    }

    public bool IsInternetAvailable
    {
        get { return isInternetAvailable; }
    }

    /// <summary>
    /// True only for a non-guest user whose account the server has confirmed or accepted.
    /// SubmitLevel and RateLevel go through EnableUser when it is false.
    /// </summary>
    public bool IsUserOnlineEnabled
    {
        get { return !userObject.IsGuest() && userObject.DoesExistOnServer; }
    }

    /// <summary>
    /// Lazy lookup: it reuses an existing instance in the scene, and otherwise instantiates the
    /// "PrimaryController" prefab from Resources and takes its component.
    /// </summary>
    public static PrimaryController Singleton
    {
        get
        {
            if (singleton == null)
            {
                singleton = FindObjectOfType(typeof(PrimaryController)) as PrimaryController;
                if (singleton == null)
                {
                    singleton = (Instantiate(Resources.Load(prefabPath, typeof(GameObject)) as GameObject) as GameObject).GetComponent<PrimaryController>();
                }
            }
            return singleton;
        }
    }

    #region Initialization
    /// <summary>
    /// Each loader serves one kind of request. Its completion and error events are wired once to
    /// the handler that continues that flow.
    /// </summary>
    private URLLoader testInternetLoader;
    private URLLoader initLoader;
    private URLLoader usernameExistsLoader;
    private URLLoader userIDExistsLoader;
    private HTMLLoaderWithUserID levelListLoader;
    private HTMLLoaderWithLevelObject levelDataLoader;
    private HTMLLoaderWithLevelObject levelSubmitLoader;
    private HTMLLoaderWithLevelObject levelNameValidatorLoader;
    private HTMLLoader saveUserLoader;
    private HTMLLoaderWithLevelObject ratingLevelLoader;
    private URLLoader searchLoader;

    /// <summary>
    /// The order matters. The base URL must be set before any request is built, and the lists must
    /// exist before the loaders' handlers read them. The four URLLoaders must be added before
    /// TestInternetConnection uses testInternetLoader.
    /// </summary>
    private void Awake() {
        // The first instance survives scene changes, and any later copy destroys itself before
        // running setup.
        if (singleton == null) {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        } else if (singleton != this) {
            Destroy(gameObject);
            return;
        }

        URLBuilder.urlStart = PlayerPrefs.GetString("levelPortalURL", URL_START_PATH);
 
        //If the user isn't logged into game center or if we aren't on iphone, default to guest user
        SetupGuestUser();

        //Load the username and user ID if there
        string savedUsername = PlayerPrefs.GetString("levelLobbyUsername", string.Empty);
        // A saved username together with a saved ID counts as an account that already exists on
        // the server, so its server level list is requested straight away without validation.
        if (savedUsername != string.Empty)
        {
            string savedUserID = PlayerPrefs.GetString("levelLobbyUserID", string.Empty);

            if (savedUserID != string.Empty)
            {
                userObject = new UserObject(savedUserID, savedUsername);
                userObject.DoesExistOnServer = true;
                LoadServerLevelList();
            }
            else
            {
                GUIDialogs.Singleton.EnableModalDialog("Error!", "Level Portal username is set but userID is empty. Please contact developer!");
            }
        }

        // Builds the empty lists and fills the user's list from local storage. localStorage is
        // read here, so it has to be assigned before Awake.
        RefreshLevelLists();

        testInternetLoader = gameObject.AddComponent<URLLoader>();
        testInternetLoader.Complete += new URLLoader.EventHandler(ConnectTestComplete);
        testInternetLoader.Error += new URLLoader.EventHandler(ConnectTestFailed);

        initLoader = gameObject.AddComponent<URLLoader>();
        initLoader.Complete += new URLLoader.EventHandler(ValidateUserComplete);
        initLoader.Error += new URLLoader.EventHandler(ValidateUserFailed);

        usernameExistsLoader = gameObject.AddComponent<URLLoader>();
        usernameExistsLoader.Complete += new URLLoader.EventHandler(UsernameExistsCheckComplete);
        usernameExistsLoader.Error += new URLLoader.EventHandler(UsernameExistsCheckFailed);

        userIDExistsLoader = gameObject.AddComponent<URLLoader>();
        userIDExistsLoader.Complete += new URLLoader.EventHandler(UserIDExistsCheckComplete);
        userIDExistsLoader.Error += new URLLoader.EventHandler(UserIDExistsCheckFailed);

        TestInternetConnection();
    }

    private void SetupGuestUser()
    {
        userObject = new UserObject(UserObject.NO_USER_ID, UserObject.GUEST_STR);
    }

    /// <summary>
    /// Each list is reused and cleared, or created on first use, so outside references to these
    /// list objects stay valid. currLevelList is pointed back at the user's list before local
    /// levels are reloaded into it.
    /// </summary>
    public void RefreshLevelLists()
    {
        if (completeUserLevelList == null)
        {
            completeUserLevelList = new List<LevelObject>();
        }
        else
        {
            completeUserLevelList.Clear();
        }

        if (localLevelList == null)
        {
            localLevelList = new List<LevelObject>();
        }
        else
        {
            localLevelList.Clear();
        }

        if (serverUserLevelList == null)
        {
            serverUserLevelList = new List<LevelObject>();
        }
        else
        {
            serverUserLevelList.Clear();
        }

        if (friendsLevelList == null)
        {
            friendsLevelList = new List<LevelObject>();
        }
        else
        {
            friendsLevelList.Clear();
        }

        if (prevPlayedLevelList == null)
        {
            prevPlayedLevelList = new List<LevelObject>();
        }
        else
        {
            prevPlayedLevelList.Clear();
        }

        currLevelList = completeUserLevelList;
        LoadLocalLevelList();
    }

    /// <summary>
    /// Starts online enabling for a user who isn't online enabled yet. Only a guest gets a real
    /// path, the username dialog; other users just log an error. The connection test runs in
    /// parallel so later checks know whether the network is up.
    /// </summary>
    public void EnableUser()
    {
        if (IsUserOnlineEnabled)
        {
            Debug.Log("*** ERROR 777: User is already online enabled. Enable user shouldn't be called.");
            return;
        }

        TestInternetConnection();

        if (userObject.IsGuest())
        {
            GUIDialogs.Singleton.EnableUsernameSelectionDialog();
        }
        else
        {
            if (!userObject.DoesExistOnServer)
            {
                Debug.Log("*** ERROR 888: Standalone user is not guest but doesn't exist on server. Shouldn't happen! User is: " + userObject.ToString());
            }
            else
            {
                Debug.Log("*** ERROR 777: User is already online enabled. Enable user shouldn't be called.");
            }
        }
    }

    /// <summary>
    /// Dropping the continuation means a later successful save or validation will not resume the
    /// submit or rating that was cancelled.
    /// </summary>
    public void UsernameSelectionDialogCanceled()
    {
        onlineActionToContinue = null;
    }

    /// <summary>
    /// Each attempt gets a new random GUID as user ID with the typed name. CheckUsernameExists then
    /// decides between saving this user and going back to guest.
    /// </summary>
    public void TryChooseUsername(string username)
    {
        userObject = new UserObject(Guid.NewGuid().ToString(), username);

        GUIDialogs.Singleton.EnableProgressDialog("Checking username...");
        CheckUsernameExists();
     }

    /// <summary>
    /// Uses the Game Center player ID and alias, plus any suffix saved from an earlier rename. A
    /// guest becomes that player. The same player who is already known only reloads levels or
    /// rechecks the ID. A different player replaces the user and rebuilds the lists. Server checks
    /// start only when the network is up or an online action is waiting.
    /// </summary>
    private void GCPlayerAuthenticated()
    {
        string gcUserID = GameCenterBinding.playerIdentifier();
        string gcUsername = GameCenterBinding.playerAlias() + PlayerPrefs.GetString("gcUsernameSuffix", string.Empty);
        if (userObject.IsGuest())
        {
            userObject = new UserObject(gcUserID, gcUsername);

            if (IsInternetAvailable || onlineActionToContinue != null)
            {
                CheckUserIDExists();
            }
        }
        else
        {
            if (userObject.UserID == gcUserID)
            {
                if (IsInternetAvailable || onlineActionToContinue != null)
                {
                    if (userObject.DoesExistOnServer)
                    {
                        LoadServerLevelList();
                    }
                    else
                    {
                        CheckUserIDExists();
                    }
                }
            }
            else
            {
                userObject = new UserObject(gcUserID, gcUsername);
                RefreshLevelLists();
                if (isInternetAvailable || onlineActionToContinue != null)
                {
                    CheckUserIDExists();
                }
            }
        }
    }

    /// <summary>
    /// Falls back to a guest user and hides progress. Warnings appear only if an online action was
    /// waiting; that action is dropped. Example: failures one and two show the modal, the third
    /// shows the Game Center alert.
    /// </summary>
    private void GCPlayerFailedToAuthenticate(string error)
    {
        failedAuthentications++;
        GUIDialogs.Singleton.ShowProgressDialog = false;
        SetupGuestUser();
        if (onlineActionToContinue != null)
        {
            onlineActionToContinue = null;

            if (failedAuthentications < 3)
            {
                GUIDialogs.Singleton.EnableModalDialog("Warning", "Could not authenticate to Game Center. Please try again soon.");
            }
            else
            {
                iPhoneUtilities.Singleton.ShowAlertOfType(AlertType.GAME_CENTER);
            }
        }
    }

    private void GCPlayerLoggedOut()
    {
        GUIDialogs.Singleton.ShowProgressDialog = false;
        SetupGuestUser();
    }

    /// <summary>
    /// Clear resets the reused loader before each new request. The result only updates
    /// isInternetAvailable, and a failure also cancels any waiting action.
    /// </summary>
    private void TestInternetConnection()
    {
        testInternetLoader.Clear();
        testInternetLoader.Load(URLBuilder.ConnectionTestURL());
    }

    private void ConnectTestComplete(URLLoader sender)
    {
        isInternetAvailable = true;
    }

    private void ConnectTestFailed(URLLoader sender)
    {
        isInternetAvailable = false;
        if (onlineActionToContinue != null)
        {
            onlineActionToContinue = null;
            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Warning", "Please make sure you're connected to the Internet.");
        }
    }

    /// <summary>
    /// Asks the server whether this user is registered. Guests never get a request.
    /// </summary>
    private void ValidateUser()
    {
        if (!userObject.IsGuest())
        {
            if (onlineActionToContinue != null) { GUIDialogs.Singleton.EnableProgressDialog("Validating..."); }

            initLoader.Clear();
            initLoader.Load(URLBuilder.IsRegisteredUserURL(userObject));
        }
        else
        {
            Debug.Log("User Is Guest");
        }
    }

    /// <summary>
    /// A registered user is marked as existing, its levels are loaded and the waiting action
    /// resumes. If the server does not know the user, it is registered through SaveUserToServer,
    /// whose handler resumes the action instead.
    /// </summary>
    private void ValidateUserComplete(URLLoader sender)
    {
        bool success = false;
        success = CustomParser.GetSuccessFromXML(sender.Download.text);

        GUIDialogs.Singleton.ShowProgressDialog = false;
        if (success)
        {
            userObject.DoesExistOnServer = true;
            LoadServerLevelList();
            if (onlineActionToContinue != null)
            {
                onlineActionToContinue();
            }
        }
        else
        {
            if (onlineActionToContinue != null) { GUIDialogs.Singleton.EnableProgressDialog("Saving user..."); }
            SaveUserToServer(userObject);
        }
    }

    private void ValidateUserFailed(URLLoader sender)
    {
        GUIDialogs.Singleton.ShowProgressDialog = false;
        if (onlineActionToContinue != null)
        {
            onlineActionToContinue = null;
            GUIDialogs.Singleton.EnableModalDialog("Warning", "User could not be validated. Please try again soon.");
        }
    }

    //Game Center Specific
    private void ChooseNewGCUsername()
    {
        // First collision: alias plus "_gc". Later collisions: a growing number after it, e.g.
        // "Bob_gc1", then "Bob_gc2". The counters stay on this instance, and
        // SaveUserToServerLoadComplete saves the suffix.
        if (gcSuffixAppended)
        {
            gcSuffixNum++;
            userObject.Username = GameCenterBinding.playerAlias() + gcSuffix + gcSuffixNum;
        }
        else
        {
            userObject.Username = GameCenterBinding.playerAlias() + gcSuffix;
            gcSuffixAppended = true;
        }
    }

    private void CheckUsernameExists()
    {
        if (!userObject.IsGuest())
        {
            usernameExistsLoader.Clear();
            usernameExistsLoader.Load(URLBuilder.DoesUsernameExistURL(userObject));
        }
        else
        {
            Debug.Log("User Is Guest");
        }
    }

    /// <summary>
    /// Taken name on iOS: a new suffix is picked and the check repeats until a free name is found.
    /// Taken name elsewhere: fall back to guest and ask for another name. Free name on iOS: go
    /// through ValidateUser, which saves the user when it is not registered. Free name elsewhere:
    /// save directly.
    /// </summary>
    private void UsernameExistsCheckComplete(URLLoader sender)
    {
        bool exists = false;
        exists = CustomParser.GetSuccessFromXML(sender.Download.text);

        if (exists)
        {
            if (Utilities.IsiOS)
            {
                ChooseNewGCUsername();
                CheckUsernameExists();
            }
            else
            {
                GUIDialogs.Singleton.ShowProgressDialog = false;
                SetupGuestUser();
                GUIDialogs.Singleton.EnableModalDialog("Sorry", "This username is already taken. Please choose a different username.");
            }
        }
        else
        {
            if (Utilities.IsiOS)
            {
                ValidateUser();
            }
            else
            {
                GUIDialogs.Singleton.ShowProgressDialog = false;
                GUIDialogs.Singleton.EnableProgressDialog("Saving user...");
                SaveUserToServer(userObject);
            }
        }
    }

    /// <summary>
    /// Off iOS the half-created standalone user is dropped back to guest. On iOS the Game Center
    /// identity is kept so a later authentication can retry.
    /// </summary>
    private void UsernameExistsCheckFailed(URLLoader sender)
    {
        if (!Utilities.IsiOS)
        {
            SetupGuestUser();
        }
        GUIDialogs.Singleton.ShowProgressDialog = false;
        GUIDialogs.Singleton.EnableModalDialog("Warning", "Could not check username availability. Please try again soon.");
    }

    private void CheckUserIDExists()
    {
        if (!userObject.IsGuest())
        {
            userIDExistsLoader.Clear();
            userIDExistsLoader.Load(URLBuilder.DoesUserIDExistURL(userObject));
        }
        else
        {
            Debug.Log("User Is Guest");
        }
    }

    /// <summary>
    /// A known ID goes on to validation. An unknown ID first needs a free username before it can be
    /// registered.
    /// </summary>
    private void UserIDExistsCheckComplete(URLLoader sender)
    {
        bool exists = false;
        exists = CustomParser.GetSuccessFromXML(sender.Download.text);

        //Move on to userID validation
        if (exists)
        {
            ValidateUser();
        }
        else
        {
            CheckUsernameExists();
        }
    }

    private void UserIDExistsCheckFailed(URLLoader sender)
    {
        GUIDialogs.Singleton.ShowProgressDialog = false;
        GUIDialogs.Singleton.EnableModalDialog("Warning", "Could not check userID availability. Please try again soon.");
    }

    /// <summary>
    /// RefreshLevelLists clears the user's list just before this runs, so the Id match inside only
    /// happens when local storage returns two levels with the same Id. Levels owned by
    /// RANDOM_FRIEND_USER_ID, and levels whose Id matched, go to prevPlayedLevelList; the rest join
    /// the user's list.
    /// </summary>
    private void LoadLocalLevelList()
    {
        localLevelList = localStorage.GetAllLevelsFromLocalStorage();
        bool levelExists = false;
        foreach (LevelObject localLevel in localLevelList)
        {
            levelExists = false;
            for (int i = 0; i < completeUserLevelList.Count; ++i)
            {
                LevelObject levelObj = completeUserLevelList[i];
                if (localLevel.Id == levelObj.Id)
                {
                    completeUserLevelList[i] = localLevel;
                    levelExists = true;
                }
            }
            if (!levelExists && localLevel.UserID != UserObject.RANDOM_FRIEND_USER_ID)
            {
                completeUserLevelList.Add(localLevel);
            }
            else
            {
                prevPlayedLevelList.Add(localLevel);
            }
        }
    }

    /// <summary>
    /// Only one level-list request runs at a time; a call while busy is ignored. The user ID is
    /// stored on the loader so the parser tags the returned levels with the user they were
    /// requested for.
    /// </summary>
    private void LoadServerLevelList()
    {
        if (levelListLoader == null)
        {
            levelListLoader = gameObject.AddComponent<HTMLLoaderWithUserID>();
            levelListLoader.LoadComplete += new HTMLLoader.EventHandler(ServerLevelListLoadComplete);
        }

        if (!levelListLoader.IsBusy)
        {
            levelListLoader.userID = userObject.UserID;
            
            levelListLoader.Load(URLBuilder.GetLevelListURL(userObject));
        }
    }

    /// <summary>
    /// A repeat load first rebuilds the lists from local storage so old server entries don't pile
    /// up. Each server level is then merged by Id. An Unsubmitted local entry is replaced by the
    /// server object carrying the local data; any other matching local entry stays as is. Levels
    /// with no match are appended. The selection moves to the first level if the old one is no
    /// longer in the list.
    /// </summary>
    private void ServerLevelListLoadComplete()
    {
        bool contains = false;
        
        if (serverUserLevelList.Count > 0)
        {
            RefreshLevelLists();
        }

        if (!levelListLoader.IsError)
        {
            serverUserLevelList = CustomParser.GetLevelsFromXML(levelListLoader.Response, levelListLoader.userID);
            foreach (LevelObject sLevel in serverUserLevelList)
            {
                contains = false;

                for (int i = 0; i < completeUserLevelList.Count; i++)
                {
                    LevelObject cLevel = completeUserLevelList[i];

                    if (sLevel.Id == cLevel.Id)
                    {
                        contains = true;

                        if (cLevel.Status == LevelObject.StatusType.Unsubmitted)
                        {
                            sLevel.SetDataFromServerOrLocal(completeUserLevelList[i].Data);
                            completeUserLevelList[i] = sLevel;
                        }
                    }
                }

                if (!contains)
                {
                    completeUserLevelList.Add(sLevel);
                }
            }
            
            if (completeUserLevelList.IndexOf(selectedLevel) < 0 && completeUserLevelList.Count > 0)
            {
                selectedLevel = completeUserLevelList[0];
            }
            currLevelList = completeUserLevelList;

            if (LevelSelect.Singleton != null)
            {
                LevelSelect.Singleton.RefreshMyLevelsIfNecessary();
            }
        }
        else
        {
            Debug.Log("Failure Loading Server Level List - Most likely internet connection was dropped");
        }
    }

    /// <summary>
    /// Downloads one level's data. A call made while an earlier download is still running is
    /// ignored.
    /// </summary>
    public void LoadLevelData(LevelObject levelObj)
    {
        if (levelDataLoader == null)
        {
            levelDataLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            levelDataLoader.LoadComplete += new HTMLLoader.EventHandler(LevelDataLoadComplete);
        }

        if (!levelDataLoader.IsBusy)
        {
            levelDataLoader.levelObj = levelObj;
            levelDataLoader.Load(URLBuilder.GetLevelDataURL(levelObj.Id)); 
        }
    }

    /// <summary>
    /// After the data is applied, matching server-list entries get the same data unless they hold
    /// local changes. The level is saved locally unless the user already has a locally changed
    /// version with that Id, so those edits are not overwritten. It is then inserted into, or
    /// replaced in, the previously played list by Id.
    /// </summary>
    private void LevelDataLoadComplete() {
        String buffer = string.Empty, content = string.Empty;

        if (!levelDataLoader.IsError)
        {
            buffer = levelDataLoader.Response;
            content = CustomParser.XMLErrorContentAtStart(buffer);

            // A non-empty result means the response body opens with an error message, even though
            // the HTTP request itself succeeded.
            if (content != string.Empty)
            {
                String errorMessage = "Could not load level data. Please try again soon.";

                if (LevelSelect.Singleton != null)
                {
                    LevelSelect.Singleton.LevelLoadError(errorMessage);
                }
            }
            else
            {
                levelDataLoader.levelObj.SetDataFromServerOrLocal(levelDataLoader.Response);

                if (levelDataLoader.levelObj.Status != LevelObject.StatusType.Unsubmitted && serverUserLevelList.IndexOf(levelDataLoader.levelObj) < 0)
                {
                    for (int i = 0; i < serverUserLevelList.Count; i++)
                    {
                        if (serverUserLevelList[i].Id == levelDataLoader.levelObj.Id && serverUserLevelList[i].Status != LevelObject.StatusType.SubmittedWithLocalChanges)
                        {
							Debug.Log("Add Load Level Data");
                            serverUserLevelList[i].SetDataFromServerOrLocal(levelDataLoader.Response);
                        }
                    }
                }

                bool isLevelFoundInCompleteLevelList = false;
                if (completeUserLevelList != null)
                {
                    for (int i = 0; i < completeUserLevelList.Count; i++)
                    {
                        if (completeUserLevelList[i].Id == levelDataLoader.levelObj.Id &&
                            completeUserLevelList[i].Status == LevelObject.StatusType.SubmittedWithLocalChanges)
                        {
                            isLevelFoundInCompleteLevelList = true;
                            break;
                        }
                    }
                }
                if (!isLevelFoundInCompleteLevelList)
                {
                    SaveChangesLocally(levelDataLoader.levelObj);
                }

                int index = -1;
                for (int i = 0; i < prevPlayedLevelList.Count; i++)
                {
                    if (prevPlayedLevelList[i].Id == levelDataLoader.levelObj.Id)
                    {
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                {
                    prevPlayedLevelList.Add(levelDataLoader.levelObj);
                }
                else
                {
                    prevPlayedLevelList[index] = levelDataLoader.levelObj;
                }
                
                if (LevelSelect.Singleton != null)
                {
                    LevelSelect.Singleton.LevelLoadSuccess(levelDataLoader.levelObj);
                }
            }
        }
        else
        {
            String errorMessage = "Could not load level data. Please try again soon.";
            Debug.Log(errorMessage);

            if (LevelSelect.Singleton != null)
            {
                LevelSelect.Singleton.LevelLoadError(errorMessage);
            }
        }
    }

    /// <summary>
    /// Storage builds the level for the current user ID. It is added to both the local and the
    /// merged list and becomes the selection, so the edit setters act on it.
    /// </summary>
    public void CreateNewLevel(String sourceLevelName)
    {
        LevelObject levelObj = localStorage.CreateNewLevel(userObject.UserID, sourceLevelName);
        localLevelList.Add(levelObj);
        completeUserLevelList.Add(levelObj);
        currLevelList = completeUserLevelList;

        selectedLevel = levelObj;
    }

    private void SaveChangesLocally(LevelObject levelObj)
    {
        localStorage.SaveLevel(levelObj);
    }

    /// <summary>
    /// When the server also has this Id, the server version takes the local copy's place at the
    /// same index (the last server match wins). Otherwise the level is removed and the selection
    /// falls back to the first level, or null when the list is empty.
    /// </summary>
    public void DeleteLocalLevelReplaceWithServerLevel(LevelObject localLevel)
    {
        int localLevelIndex = completeUserLevelList.IndexOf(localLevel);
        int serverLevelIndex = -1;
        for (int j = 0; j < serverUserLevelList.Count; j++)
        {
            if (serverUserLevelList[j].Id == localLevel.Id)
            {
                serverLevelIndex = j;
            }
        }

        if (localLevelIndex >= 0 && serverLevelIndex >= 0)
        {
            localStorage.DeleteLevelFromLocalStorage(localLevel.Id);
            localLevelList.Remove(localLevel);
            completeUserLevelList[localLevelIndex] = serverUserLevelList[serverLevelIndex];
            if (localLevel == selectedLevel)
            {
                selectedLevel = completeUserLevelList[localLevelIndex];
            }
        }
        else
        {
            localStorage.DeleteLevelFromLocalStorage(localLevel.Id);
            localLevelList.Remove(localLevel);
            completeUserLevelList.Remove(localLevel);
            if (completeUserLevelList.Count > 0)
            {
                selectedLevel = completeUserLevelList[0];
            }
            else
            {
                selectedLevel = null;
            }
        }
    }

    /// <summary>
    /// The selection changes only when the deleted level was the selected one.
    /// </summary>
    public void DeleteLocalLevel(LevelObject localLevel)
    {
        localStorage.DeleteLevelFromLocalStorage(localLevel.Id);
        localLevelList.Remove(localLevel);
        completeUserLevelList.Remove(localLevel);
        if (localLevel == selectedLevel)
        {
            if (completeUserLevelList != null && completeUserLevelList.Count > 0)
            {
                selectedLevel = completeUserLevelList[0];
            }
            else
            {
                selectedLevel = null;
            }
        }
    }

    /// <summary>
    /// Returns true for every level, so the edit setters' permission check always passes.
    /// </summary>
    public bool CanEditLevel(LevelObject levelObj)
    {
        return true;
    }

    /// <summary>
    /// Copy on write for levels already on the server. The first edit clones the level, marks the
    /// clone as having local changes, puts it in the merged list at the original's index and saves
    /// it. levelObj must be in completeUserLevelList when a copy is made. Callers must use the
    /// returned object, as the setters do by reassigning selectedLevel.
    /// </summary>
    public LevelObject CreateLocalCopyIfRequired(LevelObject levelObj)
    {
        LevelObject modifiedLevel = levelObj;
        if (levelObj.Status == LevelObject.StatusType.Submitted && !localStorage.DoesLocalLevelExist(levelObj.Id))
        {
            modifiedLevel = levelObj.Clone();
            modifiedLevel.OverrideStatus(LevelObject.StatusType.SubmittedWithLocalChanges);
            localLevelList.Add(modifiedLevel);
            completeUserLevelList[completeUserLevelList.IndexOf(levelObj)] = modifiedLevel;
            localStorage.SaveLevel(modifiedLevel);
        }

        return modifiedLevel;
    }

    /// <summary>
    /// Not yet online enabled: park ContinueSubmitLevel and start EnableUser; the submit restarts
    /// after the user exists on the server. New levels check name uniqueness before upload; edits
    /// of submitted levels upload directly. The progress dialog stays up through the whole chain.
    /// </summary>
    public void SubmitLevel()
    {
        if (!IsUserOnlineEnabled)
        {
            onlineActionToContinue = ContinueSubmitLevel;
            EnableUser();
            return;
        }

        GUIDialogs.Singleton.EnableProgressDialog("Submitting...");
        
        selectedLevel.Name = selectedLevel.Name.Trim();
        selectedLevel.ShortDescription = selectedLevel.ShortDescription.Trim(); 

        if (selectedLevel.Status == LevelObject.StatusType.Unsubmitted)
        {
            IsLevelNameUnique(selectedLevel);
        }
        else //Editing level
        {
            SubmitLevelInternal(selectedLevel);
        }
    }

    /// <summary>
    /// Clears the continuation before retrying, so a second failure cannot loop back into itself.
    /// </summary>
    private void ContinueSubmitLevel()
    {
        onlineActionToContinue = null;
        SubmitLevel();
    }

    #region Submission

    /// <summary>
    /// Only already submitted levels send levelID, which makes the request update a level instead
    /// of creating one. Medal fields are numbered from 1: Medals[0] is sent as medal1Cargo and
    /// medal1Time.
    /// </summary>
    private void SubmitLevelInternal(LevelObject levelObj)
    {
        if (levelSubmitLoader == null)
        {
            levelSubmitLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            levelSubmitLoader.LoadComplete += new HTMLLoader.EventHandler(LevelSubmitComplete);
        }

        if (!levelSubmitLoader.IsBusy)
        {
            levelSubmitLoader.levelObj = levelObj;

            WWWForm form = new WWWForm();
            if (levelObj.Status != LevelObject.StatusType.Unsubmitted)
            {
                form.AddField("levelID", levelObj.Id);
            }
            form.AddField("name", levelObj.Name);
            form.AddField("shortDescription", levelObj.ShortDescription);
            form.AddField("levelData", levelObj.Data);

            for (int i = 0; i < levelObj.Medals.Count; i++)
            {
                form.AddField("medal" + (i + 1) + "Cargo", levelObj.Medals[i].Cargo);
                form.AddField("medal" + (i + 1) + "Time", levelObj.Medals[i].Time);
            }
            
            levelSubmitLoader.Load(URLBuilder.SaveLevelDataURL(userObject), form);
        }
        else
        {
            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Error", "Another submission is in progress. Please try again soon.");
        }
    }

    /// <summary>
    /// On success the level gets the current user as owner and is marked submitted. It is then
    /// inserted into, or replaced in, the server list by its old Id. The local record is deleted
    /// under the old Id before the server's new ID is assigned and saved again. Example: a local
    /// level "abc" answered with ID "42" leaves only "42" stored.
    /// </summary>
    private void LevelSubmitComplete() {
        String buffer = string.Empty;
        bool success = false;

        if (!levelSubmitLoader.IsError)
        {
            Debug.Log(levelSubmitLoader.Response);
            buffer = levelSubmitLoader.Response;
            success = CustomParser.GetSuccessFromXML(buffer);

            if (success)
            {
                String newLevelID = CustomParser.GetLevelIDFromXML(levelSubmitLoader.Response);
                if (newLevelID != string.Empty)
                {
                    LevelObject levelObj = levelSubmitLoader.levelObj;
                    levelObj.UserID = userObject.UserID;
                    levelObj.Username = userObject.Username;
                    levelObj.Submitted();
                    bool contains = false;

                    for (int i = 0; i < serverUserLevelList.Count; i++)
                    {
                        if (serverUserLevelList[i].Id == levelSubmitLoader.levelObj.Id)
                        {
                            if (serverUserLevelList[i] == selectedLevel)
                            {
                                selectedLevel = levelObj;
                            }
                            serverUserLevelList[i] = levelObj;
                            contains = true;
                        }
                    }

                    if (!contains)
                    {
                        serverUserLevelList.Add(levelObj);
                    }

                    localStorage.DeleteLevelFromLocalStorage(levelObj.Id);
                    levelObj.Id = newLevelID;
                    localStorage.SaveLevel(levelObj);

                    GUIDialogs.Singleton.ShowProgressDialog = false;
                    GUIDialogs.Singleton.ShowSubmitDialog = false;
                    GUIDialogs.Singleton.EnableModalDialog("Success!", "Level successfully submitted.");

                    if (Achievement.singleton != null)
                    {
                        Achievement.singleton.EarnAchievement(AchievementTypes.submitLevelAchievement, 1);
                    }
                }
                else
                {
                    GUIDialogs.Singleton.ShowProgressDialog = false;
                    GUIDialogs.Singleton.EnableModalDialog("Submission Error", "Level Submitted but could not retrieve new level ID. Please contact the developers.");
                }
            }
            else
            {
                GUIDialogs.Singleton.ShowProgressDialog = false;
                GUIDialogs.Singleton.EnableModalDialog("Submission Error", "Could not submit level. Please try again later.");
            }
        }
        else
        {
            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Submission Error", "Could not submit level. Make sure you're connected to the internet.");
        }
    }

    /// <summary>
    /// Sends only the trimmed name. The handler continues to SubmitLevelInternal with the same
    /// level object that was stored on the loader.
    /// </summary>
    private void IsLevelNameUnique(LevelObject levelObj)
    {
        if (levelNameValidatorLoader == null)
        {
            levelNameValidatorLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            levelNameValidatorLoader.LoadComplete += new HTMLLoader.EventHandler(IsLevelNameUniqueLoadComplete);
        }

        if (!levelNameValidatorLoader.IsBusy)
        {
            levelNameValidatorLoader.levelObj = levelObj;

            WWWForm form = new WWWForm();
            form.AddField("name", levelObj.Name);
            levelNameValidatorLoader.Load(URLBuilder.IsLevelNameUniqueURL(), form);
        }
        else
        {
            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Error", "Level name uniqueness could not be validated at the moment. Please try again soon.");
        }
    }

    private void IsLevelNameUniqueLoadComplete()
    {
        bool success = false;
        if (!levelNameValidatorLoader.IsError)
        {
            success = CustomParser.GetSuccessFromXML(levelNameValidatorLoader.Response);
            if (success)
            {
                SubmitLevelInternal(levelNameValidatorLoader.levelObj);
            }
            else
            {
                GUIDialogs.Singleton.ShowProgressDialog = false;
                GUIDialogs.Singleton.EnableModalDialog("Submission Error", "Level name already exists in the Level Portal. Please choose a different level name.");
            }
        }
        else
        {
            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Submission Error", "Failure checking level name. Please make sure you're connected to the Internet.");
        }
    }
    #endregion

    /// <summary>
    /// Registers the current user. A call while a save is running is ignored, and any progress
    /// dialog stays open until that save's result arrives.
    /// </summary>
    private void SaveUserToServer(UserObject userObj)
    {
        if (saveUserLoader == null)
        {
            saveUserLoader = gameObject.AddComponent<HTMLLoader>();
            saveUserLoader.LoadComplete += new HTMLLoader.EventHandler(SaveUserToServerLoadComplete);
        }

        if (!saveUserLoader.IsBusy)
        {
            saveUserLoader.Load(URLBuilder.SaveUserDataURL(userObj));
        }
    }

    /// <summary>
    /// Success marks the user as existing. On iOS it saves any Game Center suffix: "_gc" when
    /// gcSuffixNum is 0, else "_gc" plus the number, e.g. "_gc2". On other platforms it saves the
    /// username and ID so Awake restores them next launch. Levels are then loaded and the waiting
    /// action resumes. On failure, Standalone and WebPlayer builds revert to guest.
    /// </summary>
    private void SaveUserToServerLoadComplete()
    {
        bool success = false;

        if (!saveUserLoader.IsError)
        {
            success = CustomParser.GetSuccessFromXML(saveUserLoader.Response);
            if (success)
            {
                userObject.DoesExistOnServer = true;
                if (Utilities.IsiOS)
                {
                    //We need to save the suffixes for GameCenter
                    if (gcSuffixAppended)
                    {
                        PlayerPrefs.SetString("gcUsernameSuffix", (gcSuffixNum == 0) ? gcSuffix : gcSuffix + gcSuffixNum);
                    }
                }
                else //Standalone
                {
                    PlayerPrefs.SetString("levelLobbyUsername", userObject.Username);
                    PlayerPrefs.SetString("levelLobbyUserID", userObject.UserID);

                    GUIDialogs.Singleton.ShowUsernameSelectionDialog = false;
                }

                LoadServerLevelList();

                GUIDialogs.Singleton.ShowProgressDialog = false;

                if (onlineActionToContinue != null)
                {
                    onlineActionToContinue();
                }
            }
            else
            {
                if (Utilities.platform == Platform.Standalone || Utilities.platform == Platform.WebPlayer)
                {
                    SetupGuestUser();
                }
                
                GUIDialogs.Singleton.ShowProgressDialog = false;
                GUIDialogs.Singleton.EnableModalDialog("Error", "Could not save user to server. Please try again soon.");
            }
        }
        else
        {
            if (Utilities.platform == Platform.Standalone || Utilities.platform == Platform.WebPlayer)
            {
                SetupGuestUser();
            }

            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Error", "Could not save user to server. Please make sure you're connected to the Internet.");
        }
    }

    #region Ratings
    /// <summary>
    /// Kept on the instance so ContinueRateLevel can replay the same rating after the user has been
    /// enabled.
    /// </summary>
    private LevelObject levelToRate;
    private int levelRating;

    /// <summary>
    /// Refuses levels with no owner ID and the user's own levels before any network work. The level
    /// and rating are stored before the online check, because the continuation reads them. A second
    /// rating while one is still in flight gets a warning instead.
    /// </summary>
    public void RateLevel(LevelObject levelObj, int rating)
    {
        if (levelObj.UserID == UserObject.NO_USER_ID)
        {
            GUIDialogs.Singleton.EnableModalDialog("Error!", "The level you're trying to rate does not have a userID associated with it. Please contact the developers.");
            return;
        }
        if (levelObj.UserID == userObject.UserID)
        {
            GUIDialogs.Singleton.EnableModalDialog("Warning", "You can't rate your own levels.");
            return;
        }

        levelToRate = levelObj;
        levelRating = rating;

        if (!IsUserOnlineEnabled)
        {
            onlineActionToContinue = ContinueRateLevel;
            EnableUser();
            return;
        }

        GUIDialogs.Singleton.EnableProgressDialog("Rating...");

        if (ratingLevelLoader == null)
        {
            ratingLevelLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            ratingLevelLoader.LoadComplete += new HTMLLoader.EventHandler(RateLevelLoadComplete);
        }

        if (!ratingLevelLoader.IsBusy)
        {
            ratingLevelLoader.levelObj = levelObj;
            ratingLevelLoader.Load(URLBuilder.SetRatingURL(userObject, rating, levelObj.Id));
        }
        else
        {
            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Warning", "Another level is currently being rated. Please try again in a few seconds.");
            return;
        }
    }

    private void ContinueRateLevel()
    {
        onlineActionToContinue = null;
        RateLevel(levelToRate, levelRating);
    }

    /// <summary>
    /// The server answers with the new average rating, which is stored on the level as returned and
    /// saved locally. The player's own value goes to PlayerRating on the same level.
    /// </summary>
    private void RateLevelLoadComplete()
    {
        bool success = false;
        string buffer = string.Empty;

        if (!ratingLevelLoader.IsError)
        {
            success = CustomParser.GetSuccessFromXML(ratingLevelLoader.Response);

            if (success)
            {
                buffer = CustomParser.GetAvgRatingFromXML(ratingLevelLoader.Response);
                ratingLevelLoader.levelObj.Rating = buffer;
                localStorage.SaveRating(ratingLevelLoader.levelObj);
                levelToRate.PlayerRating = levelRating;
                LevelSelect.Singleton.bestRunRegion.ShowLevelRating(levelToRate);
                GUIDialogs.Singleton.ShowProgressDialog = false;
            }
            else
            {
                GUIDialogs.Singleton.ShowProgressDialog = false;
                GUIDialogs.Singleton.EnableModalDialog("Error", "Could not rate " + levelToRate.Name);
            }
        }
        else
        {
            GUIDialogs.Singleton.ShowProgressDialog = false;
            GUIDialogs.Singleton.EnableModalDialog("Error", "Could not rate " + levelToRate.Name + ". Make sure you're connected to the Internet.");
        }
    }
    #endregion

    #region Search
    /// <summary>
    /// All three list queries share one search loader, and SearchComplete handles whichever query
    /// finished.
    /// </summary>
    public void LoadTopRatedList()
    {
        SetupSearchLoaderIfNecessary();

        searchLoader.Load(URLBuilder.GetTopRatedLevelsURL());
    }

    public void LoadNewestList()
    {
        SetupSearchLoaderIfNecessary();
        
        searchLoader.Load(URLBuilder.GetNewestLevelsURL());
    }

    public void SearchForList(string searchText)
    {
        SetupSearchLoaderIfNecessary();

        searchLoader.Load(URLBuilder.GetSearchLevelsURL(searchText));
    }

    /// <summary>
    /// Switches the browser to the previously played list without any request.
    /// </summary>
    public void LoadPrevPlayed()
    {
        currLevelList = prevPlayedLevelList;
    }

    private void SetupSearchLoaderIfNecessary()
    {
        if (searchLoader == null)
        {
            searchLoader = gameObject.AddComponent<URLLoader>();
            searchLoader.Complete += new URLLoader.EventHandler(SearchComplete);
            searchLoader.Error += new URLLoader.EventHandler(SearchFailed);
        }
    }

    /// <summary>
    /// Results are parsed as levels of RANDOM_FRIEND_USER_ID. Any result whose Id is among the
    /// user's own levels gets that level's owner and data, so it shows the user's copy. The first
    /// result becomes the selection; an empty result keeps the old selection.
    /// </summary>
    private void SearchComplete(URLLoader sender)
    {
        currLevelList = CustomParser.GetLevelsFromXML(sender.Download.text, UserObject.RANDOM_FRIEND_USER_ID);
        foreach (LevelObject searchLevel in currLevelList)
        {
            foreach (LevelObject userCompleteLevel in completeUserLevelList)
            {
                if (searchLevel.Id == userCompleteLevel.Id)
                {
                    searchLevel.UserIDOverride(userCompleteLevel.UserID);
                    searchLevel.SetDataFromServerOrLocal(userCompleteLevel.Data);
                }
            }
        }

        if (currLevelList != null && currLevelList.Count > 0)
        {
            selectedLevel = currLevelList[0];
        }

        if (LevelSelect.Singleton != null)
        {
            LevelSelect.Singleton.SearchComplete();
        }
    }

    private void SearchFailed(URLLoader sender)
    {
        if (LevelSelect.Singleton != null)
        {
            LevelSelect.Singleton.SearchFailed();
        }
    }
    #endregion
    #endregion
    #region Other Methods
    /// <summary>
    /// The comparison ignores case with invariant culture, so "Desert Run" matches an existing
    /// "desert run". A list that doesn't exist yet counts as no match.
    /// </summary>
    public bool UserLevelsContainName(string levelName)
    {
        if (completeUserLevelList == null)
        {
            return false;
        }
        foreach (LevelObject levelObj in completeUserLevelList)
        {
            if (levelObj.Name.Equals(levelName,StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    #region Input_Setters
    /// <summary>
    /// Only a real change goes through copy on write and saves just the name field. Setting the
    /// current name does nothing.
    /// </summary>
    public string EditName
    {
        set
        {
            if (selectedLevel.Name != value && CanEditLevel(selectedLevel))
            {
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Name = value;
                localStorage.SaveLevelName(selectedLevel);
            }
        }
    }

    public string EditShortDescription
    {
        set
        {
            if (selectedLevel.ShortDescription != value && CanEditLevel(selectedLevel))
            {
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.ShortDescription = value;
                localStorage.SaveLevelShortDescription(selectedLevel);
            }
        }
    }

    public string EditData
    {
        set
        {
            if (selectedLevel.Data != value && CanEditLevel(selectedLevel))
            {
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Data = value;
                localStorage.SaveLevelData(selectedLevel);
            }
        }
    }

    /// <summary>
    /// Medal slots by index: 0 bronze, 1 silver, 2 gold, 3 green card, 4 smugglers run. Each pair
    /// of setters edits the cargo or time of one slot.
    /// </summary>
    public string EditMedalBronzeCargo
    {
        set{ EditMedalCargoByMedalIndex(value, 0); }
    }

    public string EditMedalBronzeTime
    {
        set{ EditMedalTimeByMedalIndex(value,0); }
    }

    public string EditMedalSilverCargo
    {
        set{ EditMedalCargoByMedalIndex(value,1); }
    }

    public string EditMedalSilverTime
    {
        set{ EditMedalTimeByMedalIndex(value,1); }
    }

    public string EditMedalGoldCargo
    {
        set{ EditMedalCargoByMedalIndex(value,2); }
    }

    public string EditMedalGoldTime
    {
        set{ EditMedalTimeByMedalIndex(value,2); }
    }

    public string EditMedalGreenCardCargo
    {
        set{ EditMedalCargoByMedalIndex(value,3); }
    }

    public string EditMedalGreenCardTime
    {
        set{ EditMedalTimeByMedalIndex(value,3); }
    }

    public string EditMedalSmugglersRunCargo
    {
        set{ EditMedalCargoByMedalIndex(value,4); }
    }

    public string EditMedalSmugglersRunTime
    {
        set{ EditMedalTimeByMedalIndex(value,4); }
    }

    /// <summary>
    /// The text is first compared with the stored number as text, to skip unchanged input. An empty
    /// field counts as 0, and text that isn't an integer is ignored. Example: stored 30, input "30"
    /// does nothing; input "" sets 0 and saves; input "abc" does nothing.
    /// </summary>
    private void EditMedalTimeByMedalIndex(string value, int medalIndex){
        if (("" + selectedLevel.Medals[medalIndex].Time) != value)
        {
            if (value == "") { value = "0"; }
            int newValue;
            if (int.TryParse(value, out newValue) && selectedLevel.Medals[medalIndex].Time != newValue && CanEditLevel(selectedLevel))
            {
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Medals[medalIndex].Time = newValue;
                localStorage.SaveMedals(selectedLevel);
            }
        }
    }

    /// <summary>
    /// Same rules as the time setter, applied to the cargo value: empty input becomes 0,
    /// non-integer text is ignored, and only a changed value makes a local copy and saves the
    /// medals.
    /// </summary>
    private void EditMedalCargoByMedalIndex(string value, int medalIndex){
        if (("" + selectedLevel.Medals[medalIndex].Cargo) != value)
        {
            if (value == "") { value = "0"; }
            int newValue;
            if (int.TryParse(value, out newValue) && selectedLevel.Medals[medalIndex].Cargo != newValue && CanEditLevel(selectedLevel))
            {
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Medals[medalIndex].Cargo = newValue;
                localStorage.SaveMedals(selectedLevel);
            }
        }
    }

    #endregion
    #endregion
}
