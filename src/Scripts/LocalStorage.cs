/*
 * Persists player-made levels in PlayerPrefs under keys made of "Level", the level ID and a field
 * name, plus a "::"-joined list of local level IDs. SaveLevel registers the ID and writes every
 * field. GetLevelObjFromLocalStorage rebuilds a LevelObject from those keys and loads its data
 * without counting it as a local edit, and DeleteLevelFromLocalStorage removes the ID and the
 * keys. CreateNewLevel numbers new levels from a stored counter, copies a level from resources and
 * saves it. One instance is kept across scene loads and reached through Singleton.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalStorage : MonoBehaviour {
	
	/// <summary>
	/// Every per-level key is this prefix, the level ID and one of the suffixes below; for example,
	/// level "InProgress3" stores its name under "LevelInProgress3Name".
	/// </summary>
	private const string LEVEL_KEY_START = "Level"; 
	private const string ID_KEY = "ID"; 
	private const string USER_ID_KEY = "UserID"; 
	private const string USERNAME_KEY = "Username"; 
	private const string NAME_KEY = "Name"; 
	private const string SHORT_DESCRIPTION_KEY = "ShortDescription"; 
	private const string INITIAL_DATE_SUBMITTED_STR_KEY = "InitialDateSubmittedStr"; 
	private const string DATA_KEY = "Data"; 
	private const string NUM_OF_MEDALS_KEY = "MedalCount"; 
	/// <summary>
	/// Medal keys add this, a 1-based position and Cargo or Time, for example
	/// "LevelInProgress3Medal1Cargo" for the first medal.
	/// </summary>
	private const string MEDAL_KEY_START = "Medal"; 
	private const string RATING_KEY = "Rating"; 
	
	private const string LOCAL_LEVEL_ID_LIST_KEY = "LocalLevelIDList"; 
	private const string MEDAL_CARGO_KEY = "Cargo"; 
	private const string MEDAL_TIME_KEY = "Time"; 
	private const string STATUS_KEY = "Status";
	private const string LAST_LEVEL_NUM_KEY = "LastLevelNum"; 
	/// <summary>
	/// Splitting passes this string's characters, so the list splits on each ':' and the empty
	/// piece between the two colons is dropped. An ID that contains ':' would therefore read back
	/// as several IDs.
	/// </summary>
	private const string LIST_SEPERATOR = "::";
	private static LocalStorage singleton;
	
	/// <summary>
	/// Searches the scene when Awake has not yet stored an instance or the stored one was
	/// destroyed.
	/// </summary>
	public static LocalStorage Singleton{
		get{
			if(singleton == null){
				singleton = FindObjectOfType(typeof(LocalStorage)) as LocalStorage;
			}
			return singleton;
		}
	}
	
	/// <summary>
	/// The first instance is kept and its GameObject survives scene loads; any later instance
	/// destroys only its own component, not its GameObject.
	/// </summary>
	void Awake(){
		//create a local instance
		if(singleton == null){
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}else if(singleton != this){
			Destroy(this);
			return;
		}
	}
	
	//-------------------------------------------

	private string getLevelKeyStart(string levelID){
		return LEVEL_KEY_START + levelID;
	}
	
	/// <summary>
	/// Adds the ID only when absent, so the list holds no duplicates, then writes every field.
	/// </summary>
	public void SaveLevel(LevelObject levelObj){
		if(!DoesLocalLevelExist(levelObj.Id)){
			addLocalLevelToList(levelObj.Id);
		}
		
		SaveUserID(levelObj);
		SaveUsername(levelObj);
		SaveLevelName(levelObj);
		SaveLevelShortDescription(levelObj);
		SaveInitialDateSubmitted(levelObj);
		SaveLevelData(levelObj);
		SaveStatus(levelObj);
		SaveRating(levelObj);
		SaveMedals(levelObj);
	}
	
	//-------------------------------------------
	
	private void SaveUserID(LevelObject levelObj){
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + USER_ID_KEY, levelObj.UserID);
	}
	
	//-------------------------------------------
	
	private void SaveUsername(LevelObject levelObj){
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + USERNAME_KEY, levelObj.Username);
	}
	
	//-------------------------------------------
	
	public void SaveLevelName(LevelObject levelObj){
		ChangeStatusIfNecessary(levelObj);
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + NAME_KEY, levelObj.Name);
	}
	
	//-------------------------------------------
	
	public void SaveLevelShortDescription(LevelObject levelObj){
		ChangeStatusIfNecessary(levelObj);
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + SHORT_DESCRIPTION_KEY, levelObj.ShortDescription);
	}
	
	//-------------------------------------------
	
	private void SaveInitialDateSubmitted(LevelObject levelObj){
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + INITIAL_DATE_SUBMITTED_STR_KEY, levelObj.InitialDateSubmittedStr);
	}
	
	//-------------------------------------------

	public void SaveLevelData(LevelObject levelObj){
		ChangeStatusIfNecessary(levelObj);
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + DATA_KEY, levelObj.Data);
	}
	
	//-------------------------------------------

	private void ChangeStatusIfNecessary(LevelObject levelObj){
		if(levelObj.Status == LevelObject.StatusType.SubmittedWithLocalChanges){
			SaveStatus(levelObj);
		}
	}
	
	//-------------------------------------------

	private void SaveStatus(LevelObject levelObj){
		// Stored as the enum member name, which GetLevelObjFromLocalStorage parses back with
		// Enum.Parse.
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + STATUS_KEY, ""+levelObj.Status);
	}

	//-------------------------------------------

	private string GetStatus( string levelID){
		return PlayerPrefs.GetString(LEVEL_KEY_START + levelID + STATUS_KEY);
	}
	
	//-------------------------------------------
	
	public void SaveMedals(LevelObject levelObj){
		ChangeStatusIfNecessary(levelObj);
		string keyStart = LEVEL_KEY_START + levelObj.Id;
		int count = 0;
		List<MedalObject> medals = levelObj.Medals;
		if(medals == null){
			count = 0;
		}else{
			count = medals.Count;
		}
		PlayerPrefs.SetString(keyStart + NUM_OF_MEDALS_KEY, ""+count);
		
		for(int i=0; i < count; i++){
			PlayerPrefs.SetString(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_CARGO_KEY, ""+medals[i].Cargo);
			PlayerPrefs.SetString(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_TIME_KEY, ""+medals[i].Time);
		}
	}
	
	//-------------------------------------------
	
	public void SaveRating(LevelObject levelObj){
		PlayerPrefs.SetString(LEVEL_KEY_START + levelObj.Id + RATING_KEY, levelObj.Rating);
	}

	//-------------------------------------------
	
	public void DeleteLevelFromLocalStorage(string levelID){
		string keyStart = LEVEL_KEY_START + levelID;
		int i=0;
		
		removeLocalLevelFromList(levelID);

		PlayerPrefs.DeleteKey(keyStart + USER_ID_KEY);
		PlayerPrefs.DeleteKey(keyStart + USERNAME_KEY);
		PlayerPrefs.DeleteKey(keyStart + NAME_KEY);
		PlayerPrefs.DeleteKey(keyStart + SHORT_DESCRIPTION_KEY);
		PlayerPrefs.DeleteKey(keyStart + INITIAL_DATE_SUBMITTED_STR_KEY);
		PlayerPrefs.DeleteKey(keyStart + DATA_KEY);
		PlayerPrefs.DeleteKey(keyStart + STATUS_KEY);
		PlayerPrefs.DeleteKey(keyStart + NUM_OF_MEDALS_KEY);
		PlayerPrefs.DeleteKey(keyStart + RATING_KEY);
		
		// Medal keys are probed from position 1 upward and deletion stops at the first missing
		// key. Cargo keys and time keys are walked separately.
		i=0;
		while(PlayerPrefs.HasKey(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_CARGO_KEY)){
			PlayerPrefs.DeleteKey(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_CARGO_KEY);
			i++;
		}
		i=0;
		while(PlayerPrefs.HasKey(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_TIME_KEY)){
			PlayerPrefs.DeleteKey(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_TIME_KEY);
			i++;
		}
	}
		
	//-------------------------------------------
	
	public bool DoesLocalLevelExist(string levelID){
		bool doesExist = false;
		string str = PlayerPrefs.GetString(LOCAL_LEVEL_ID_LIST_KEY);
		string[] strings = str.Split(LIST_SEPERATOR.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		foreach(string id in strings){
			if(id == levelID){
				doesExist = true;
				break;
			}
		}
		return doesExist;
	}
	
	//-------------------------------------------
	
	public List<LevelObject> GetAllLevelsFromLocalStorage(){
		List<LevelObject> levels = new List<LevelObject>();
		string str = PlayerPrefs.GetString(LOCAL_LEVEL_ID_LIST_KEY);
		string[] strings = str.Split(LIST_SEPERATOR.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		for(int i=0; i < strings.Length; i++){
			levels.Add(GetLevelObjFromLocalStorage(strings[i]));
		}
		return levels;
	}
	
	//-------------------------------------------
	
	public LevelObject GetLevelObjFromLocalStorage(string levelID){
		string keyStart = LEVEL_KEY_START + levelID;
		List<MedalObject> medals = new List<MedalObject>();
		int numMedals;
		
		LevelObject.StatusType status = LevelObject.StatusType.Unsubmitted;
		if(PlayerPrefs.HasKey(keyStart + STATUS_KEY) ){
			status = (LevelObject.StatusType) System.Enum.Parse(typeof(LevelObject.StatusType), PlayerPrefs.GetString(keyStart + STATUS_KEY));
		}
		
		numMedals = int.Parse(PlayerPrefs.GetString(keyStart + NUM_OF_MEDALS_KEY));
		for(int i=0; i < numMedals; i++){
			medals.Add(new MedalObject(i,
					int.Parse(PlayerPrefs.GetString(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_CARGO_KEY)),
					int.Parse(PlayerPrefs.GetString(keyStart + MEDAL_KEY_START + (i+1) + MEDAL_TIME_KEY))));
		}
		
		LevelObject levelObj =  new LevelObject(levelID,
				PlayerPrefs.GetString(keyStart + USER_ID_KEY),
				PlayerPrefs.GetString(keyStart + USERNAME_KEY),
				PlayerPrefs.GetString(keyStart + NAME_KEY),
				PlayerPrefs.GetString(keyStart + SHORT_DESCRIPTION_KEY),
				PlayerPrefs.GetString(keyStart + INITIAL_DATE_SUBMITTED_STR_KEY),
				status,
				medals,
				PlayerPrefs.GetString(keyStart + RATING_KEY));

		// Loading the data this way leaves the stored status unchanged.
		levelObj.SetDataFromServerOrLocal(PlayerPrefs.GetString(keyStart + DATA_KEY));
		return levelObj;
	}

	//-------------------------------------------

	private void addLocalLevelToList(string levelID){
		string levelIDList = PlayerPrefs.GetString(LOCAL_LEVEL_ID_LIST_KEY);
		if(levelIDList.Length > 0){
			levelIDList += LIST_SEPERATOR;
		}
		levelIDList += levelID;
		PlayerPrefs.SetString(LOCAL_LEVEL_ID_LIST_KEY, levelIDList);
	}
	
	//-------------------------------------------
	
	private void removeLocalLevelFromList(string levelID){
		string levelIDList = PlayerPrefs.GetString(LOCAL_LEVEL_ID_LIST_KEY);
		string[] ids = levelIDList.Split(LIST_SEPERATOR.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		levelIDList = string.Empty;
		foreach(string id in ids){
			if(id != levelID){
				if(levelIDList.Length > 0){
					levelIDList += LIST_SEPERATOR;
				}
				levelIDList += id;
			}
		}
		PlayerPrefs.SetString(LOCAL_LEVEL_ID_LIST_KEY, levelIDList);
	}
	
	//-------------------------------------------

	public LevelObject CreateNewLevel(string userID, string sourceLevelName){
		int newLevelNum = 1;
		if(PlayerPrefs.HasKey(LAST_LEVEL_NUM_KEY)){
			newLevelNum = PlayerPrefs.GetInt(LAST_LEVEL_NUM_KEY) + 1;
		}
		PlayerPrefs.SetInt(LAST_LEVEL_NUM_KEY, newLevelNum);
		
		LevelObject levelObj = LevelLoader.LoadLevelFromResources(sourceLevelName);
		levelObj.Id = "InProgress" + newLevelNum;
		// Takes effect only if the loaded level still has NO_USER_ID, because of the UserID
		// setter.
		levelObj.UserID = userID;
		levelObj.Username = UserObject.GUEST_STR;
		levelObj.Name = "Level(" + newLevelNum + ")";
		levelObj.ShortDescription = string.Empty;
		levelObj.InitialDateSubmittedStr = string.Empty;
		// Set before WriteData, so the Data setter finds no Submitted status to mark dirty.
		levelObj.OverrideStatus(LevelObject.StatusType.Unsubmitted);
		levelObj.Rating = LevelObject.NO_RATING;
		levelObj.WriteData();
		
		SaveLevel(levelObj);
		
		return levelObj;
	}
}
