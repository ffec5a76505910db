/*
 * Models one level: its listing details, serialized data, medal targets, the player's progress
 * read from PlayerPrefs, and its submission status. The name, short description and data setters
 * move a Submitted level to SubmittedWithLocalChanges when the value changes. The constructor,
 * Clone and SetDataFromServerOrLocal write fields directly, so loading a level does not count as
 * an edit. RefreshLastMedalAchieved and CalculateNextMedal derive medal progress from a stored
 * score. PlayerRating caches a per-name PlayerPrefs value on first read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LevelObject {
	public enum LevelTypes{
		desert, underground, forest
	}
	
	/// <summary>
	/// Stored as the rating when none is given; the Rating setter substitutes it for an empty
	/// string.
	/// </summary>
	public const string NO_RATING = "N/A";	
	
	/// <summary>
	/// Number of medals a level is expected to carry: the constructor fills in this many defaults
	/// and Clone copies this many positions.
	/// </summary>
	public const int NUM_OF_MEDALS = 5;
	
	/// <summary>
	/// MarkDetailsDirty and MarkDataDirty only move Submitted to SubmittedWithLocalChanges;
	/// Unsubmitted is never changed by them.
	/// </summary>
	public enum StatusType { Submitted, SubmittedWithLocalChanges, Unsubmitted }
	
	private string shortDescription = string.Empty;
	private LevelTypes levelType;
	private string contestWinner = string.Empty;
	private string author = string.Empty;
	private string leaderboardName = string.Empty;
	private string initialDateSubmittedStr;
	private string id;
	/// <summary>
	/// Starts as NO_USER_ID, which is the only value the UserID setter will overwrite.
	/// </summary>
	private string userID = UserObject.NO_USER_ID;
	private string username;
	private string data = string.Empty;
	private string name;
	private List<MedalObject> medals;
	
	/// <summary>
	/// -1 means no medal recorded; RefreshLastMedalAchieved sets it.
	/// </summary>
	private int lastAchievedMedalIdx = -1;
	/// <summary>
	/// Stays 0 until CalculateNextMedal is called, since the constructor does not call it.
	/// </summary>
	private int nextMedalIdx;
	private string rating = NO_RATING;
	private StatusType status = StatusType.Unsubmitted;
	
	private List<TileInfo> groundTiles;
	private List<TileInfo> ceilingTiles;
	private List<ObstacleDecoInfo> obstacles;
	private List<ObstacleDecoInfo> decorations;
	private List<SpecialInfo> specials;
	private List<Vector3> babies;
	
	private int playerRating = -1;
	/// <summary>
	/// Records whether playerRating has been loaded or written, so a cached -1 is not read from
	/// PlayerPrefs again.
	/// </summary>
	private bool playerRatingSet;
	
	public LevelObject(){
	}
	
	/// <summary>
	/// Assigns fields directly, so no dirty marking happens and the given status is kept. A null
	/// list, or one with fewer than NUM_OF_MEDALS entries, is replaced by five medals with type IDs
	/// 0 to 4 and zero cargo and time. A longer list is used as passed.
	/// </summary>
	public LevelObject(string id, string userID, string username, string name, string shortDescription, string initialDateSubmittedStr, LevelObject.StatusType status, List<MedalObject> medalList, string rating){
		this.id = id;
		this.userID = userID;
		this.username = username;
		this.name = name;
		this.shortDescription = shortDescription;
		this.initialDateSubmittedStr = initialDateSubmittedStr;
		this.status = status;
		if(medalList == null || medalList.Count < NUM_OF_MEDALS){
			medals = new List<MedalObject>(NUM_OF_MEDALS);
			for(int i=0; i < NUM_OF_MEDALS; i++){
				medals.Add(new MedalObject(i, 0, 0));
			}
		}else{
			medals = medalList;
		}
		// Goes through the property, so an empty rating becomes NO_RATING.
		Rating = rating;
		// Needs Name already assigned, because the progress key is built from it.
		RefreshLastMedalAchieved();
	}
	
	/// <summary>
	/// Derives the highest achieved medal index from the score string saved under "_level" plus
	/// Name. It starts at medalsCompleted - 1, so 0 medals gives -1, and the visa and smuggler
	/// flags then override it. Example: 3 medals with both flags gives 2, then 5; 3 medals with
	/// only visa gives 3. With 2 medals and both flags the combined case is skipped and the result
	/// ends at 4, because the smuggler check runs after the visa one.
	/// </summary>
	public void RefreshLastMedalAchieved() {
		// The tutorial reads its own completion flag instead of a score string; when that flag is
		// not 1 the index is left unchanged.
		if (Name == "Tutorial") {
			if (PlayerPrefs.GetInt("tutorialCompleted", 0) == 1) {
				lastAchievedMedalIdx = 7;
			}
			return;
		}
		string levelScore = PlayerPrefs.GetString("_level" + Name, string.Empty);
		LevelScore selectedLevelScore = new LevelScore(levelScore);
		lastAchievedMedalIdx = selectedLevelScore.medalsCompleted - 1;
		bool hasVisaCard = selectedLevelScore.visaCardAchieved == 1;
		bool hasSmuggRun = selectedLevelScore.smugglersRunAchieved == 1;	
		if (hasVisaCard && hasSmuggRun && lastAchievedMedalIdx == 2) {
			lastAchievedMedalIdx = 5;
		} else {
			if (hasVisaCard) {
				lastAchievedMedalIdx = 3;
			}
			if (hasSmuggRun) {
				lastAchievedMedalIdx = 4;
			}
		}
	}
	
	public string Id{
		set{ id = value; }
		get{ return id; }
	}
	
	/// <summary>
	/// Only replaces an ID that is still NO_USER_ID; UserIDOverride changes an assigned one.
	/// </summary>
	public string UserID{
		set{ 
			if(userID == UserObject.NO_USER_ID){
				userID = value;
			}
		}
		get{ return userID; }
	}
	
	public string Username{
		set{ 
			if(username != value){
				username = value;
			}
		}
		get{ return username; }
	}
	
	/// <summary>
	/// A changed name marks details dirty. RefreshLastMedalAchieved and PlayerRating build
	/// PlayerPrefs keys from the current name, and a cached PlayerRating is not reloaded after a
	/// rename.
	/// </summary>
	public string Name{
		set{
			if(name != value){
				name = value;
				MarkDetailsDirty();
			}
		}
		get{
			return name;
		}
	}
	
	public string ShortDescription{
		set{
			if(shortDescription != value){
				shortDescription = value;
				MarkDetailsDirty();
			}
		}
		get{
			return shortDescription;
		}
	}
	
	public LevelTypes LevelType{
		set{
			levelType = value;
		}
		get{
			return levelType;
		}
	}
	
	public string ContestWinner{
		set{
			contestWinner = value;
		}
		get{
			return contestWinner;
		}
	}
	
	public string Author{
		set{
			author = value;
		}
		get{
			return author;
		}
	}
	
	public string LeaderboardName{
		set{
			leaderboardName = value;
		}
		get{
			return leaderboardName;
		}
	}
	
	public string InitialDateSubmittedStr{
		set{
			initialDateSubmittedStr = value;
		}
		get{
			return initialDateSubmittedStr;
		}
	}
	
	/// <summary>
	/// A changed value marks the data dirty; SetDataFromServerOrLocal writes the field instead to
	/// avoid this.
	/// </summary>
	public string Data{
		set{
			if(data != value){
				data = value;
				MarkDataDirty();
			}
		}
		get{
			return data;
		}
	}
	
	/// <summary>
	/// The setter compares cargo and time only over the positions both lists share, and marks
	/// details dirty when any of them differ. Replacing a null list, setting null, or setting a
	/// list that differs only in length stores it without marking. The getter turns a null list
	/// into an empty one, with Count 0 and capacity NUM_OF_MEDALS.
	/// </summary>
	public List<MedalObject> Medals{
		set{
			if(medals != value){
				if(medals != null){
					bool medalDataIsDifferent = false;
					if(value != null){
						for(int i=0; i < medals.Count && i < value.Count; i++){
							if(value[i].Cargo != medals[i].Cargo || value[i].Time != medals[i].Time){
								medalDataIsDifferent = true;
							}
						}
						if(medalDataIsDifferent){
							MarkDetailsDirty();
						}
					}
				}
				medals = value;
			}
		}
		get{
			if(medals == null){
				medals = new List<MedalObject>(NUM_OF_MEDALS);
			}
			return medals;
		}
	}
	
	/// <summary>
	/// Linear search returning the first medal with that TypeID, or null when none matches. The
	/// medal-value properties below dereference the result, so the list must hold a medal of that
	/// type.
	/// </summary>
	public MedalObject GetMedalWithID(int ID){
		foreach(MedalObject medal in medals){
			if(medal.TypeID == ID){
				return medal;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Picks the index of the medal to aim for next. While fewer than 3 medals are complete it is
	/// that count, so 1 gives 1 (silver). With both visa and smuggler achieved it is -1, with only
	/// visa it is 4, and otherwise it is 3.
	/// </summary>
	public void CalculateNextMedal(LevelScore selectedLevelScore) {
		nextMedalIdx = 0;
		if (selectedLevelScore.medalsCompleted < 3) {
			nextMedalIdx = selectedLevelScore.medalsCompleted;
		} else if (selectedLevelScore.visaCardAchieved == 1 && selectedLevelScore.smugglersRunAchieved == 1) {
			nextMedalIdx = -1;
		} else if (selectedLevelScore.visaCardAchieved == 1) {
			nextMedalIdx = 4;
		} else {
			nextMedalIdx = 3;
		}  
	}
	
	public int BronzeTime{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Bronze).Time; }
	}
	
	public int BronzeCargo{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Bronze).Cargo; }
	}
	
	public int SilverTime{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Silver).Time; }
	}
	
	public int SilverCargo{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Silver).Cargo; }
	}
	
	public int GoldTime{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Gold).Time; }
	}
	
	public int GoldCargo{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Gold).Cargo; }
	}
	
	public int VisaCargo{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Visa).Cargo; }
	}
	
	public int SmugglerTime{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Smuggler).Time; }
	}
	
	public int SmugglerCargo{
		get{ return GetMedalWithID((int)MedalObject.MedalIDs.Smuggler).Cargo; }
	}
	
	public int LastAchievedMedalIdx {
		get{ return lastAchievedMedalIdx; }
	}
	
	public int NextMedalIdx{
		get{ return nextMedalIdx; }
	}
	
	public List<TileInfo> GroundTiles{
		set{ groundTiles = value; }
		get{ return groundTiles; }
	}
	
	public List<TileInfo> CeilingTiles{
		set{ ceilingTiles = value; }
		get{ return ceilingTiles; }
	}
	
	public List<ObstacleDecoInfo> Obstacles{
		set{
			if(obstacles != value){
				obstacles = value;
			}
		}
		get{ return obstacles; }
	}
	
	public List<ObstacleDecoInfo> Decorations{
		set{
			if(decorations != value){
				decorations = value;
			}
		}
		get{ return decorations; }
	}
	
	public List<SpecialInfo> Specials{
		set{
			if(specials != value){
				specials = value;
			}
		}
		get{ return specials; }
	}
	
	public List<Vector3> Babies{
		set{
			if(babies != value){
				babies = value;
			}
		}
		get{ return babies; }
	}

	/// <summary>
	/// Only an empty string is replaced with NO_RATING; null is stored as given.
	/// </summary>
	public string Rating {
		set{
			rating = value;
			if(rating == string.Empty){
				rating = NO_RATING;
			}		
		}
		get{ return rating; }
	}
	
	/// <summary>
	/// The first read loads "playerRating" plus Name from PlayerPrefs, or -1 when absent, and
	/// caches it. The setter writes to PlayerPrefs immediately and updates the cache.
	/// </summary>
	public int PlayerRating {
		get {
			if (!playerRatingSet) {
				playerRating = PlayerPrefs.GetInt("playerRating" + Name, -1);
				playerRatingSet = true;
			}
			return playerRating;
		}
		set {
			playerRating = value;
			PlayerPrefs.SetInt("playerRating" + Name, playerRating);
			playerRatingSet = true;
		}
	}
	
	public StatusType Status{
		get{ return status; }
	}
	
	public override string ToString(){
		string str = "id:" + id + ", userID:"+userID +", username:"+username+ ", name:" + name + ", shortDescription:" + 
				shortDescription + 
				", initialDateSubmittedStr:" + initialDateSubmittedStr + 
				", data:" + data;
		
		if(medals != null){
			str += ", medals:";
			foreach(MedalObject medal in medals){
				str += medal.ToString();
			}
		}
		
		return str;
	}
	
	/// <summary>
	/// Only a Submitted level changes; Unsubmitted and SubmittedWithLocalChanges levels keep their
	/// status.
	/// </summary>
	public void MarkDetailsDirty(){
		if(status == StatusType.Submitted){
			status = StatusType.SubmittedWithLocalChanges;
		}
	}
	
	/// <summary>
	/// Call this after the level has been modified.
	/// </summary>
	public void MarkDataDirty(){
		if(status == StatusType.Submitted){
			status = StatusType.SubmittedWithLocalChanges;
		}
	}
	
	/// <summary>
	/// Serializes through LevelSerializer and assigns via the Data setter, so a changed result
	/// marks a Submitted level dirty.
	/// </summary>
	public void WriteData(){
		Data = LevelSerializer.LevelToString(this);
	}
	
	public void Submitted(){
		status = StatusType.Submitted;
	}
	
	public void OverrideStatus(StatusType newStatus){
		status = newStatus;
	}
	
	/// <summary>
	/// A null medal list makes the constructor build NUM_OF_MEDALS placeholders. Each placeholder
	/// is then replaced by a copy of this level's medal at the same position, so this level needs
	/// at least that many medals. Data is copied into the field so the passed status is kept. Tile,
	/// obstacle, decoration, special and baby lists, the level type, author, contest winner and
	/// leaderboard name are not copied.
	/// </summary>
	public LevelObject Clone(){
		LevelObject clone = new LevelObject(id,	userID, username, name, shortDescription, initialDateSubmittedStr,
				status, null, rating);
		
		clone.data = data;
		for(int i=0 ; i < LevelObject.NUM_OF_MEDALS; i++){
			clone.Medals[i] = medals[i].Clone();
		}
		return clone;
	}
	
	/// <summary>
	/// Data goes into the field rather than the Data setter, and LevelLoader.ProcessLevelData then
	/// works on this object. Restoring the captured status afterwards undoes any status change made
	/// during processing.
	/// </summary>
	public void SetDataFromServerOrLocal(string newData){
		StatusType loadedStatus = status; // a load is no local change
		data = newData;
		LevelLoader.ProcessLevelData(this);
		status = loadedStatus;
	}
	
	/// <summary>
	/// This should only be used after a friend level is downloaded and needs to 
	/// masquerade as one of the user's own levels.
	/// </summary>
	/// <param name="newUserID">New user ID.</param>
	public void UserIDOverride(string newUserID){
		userID = newUserID;
	}
	
}
