/*
 * Builds server request URLs by joining urlStart, a folder, an action and path segments of the
 * form key:value/, ending in ".xml". For example, SetRatingURL for user ID "42", rating 4 and
 * level "L7" yields urlStart + "ratings/setRating/gameCenterUserID:42/rating:4/levelID:L7/.xml".
 * urlStart must be assigned before use; while empty, every URL is relative.
 */
using UnityEngine;

public static class URLBuilder {
	
	private const string LEVELS_FOLDER = "levels/";
	private const string USERS_FOLDER = "users/";
	private const string RATINGS_FOLDER = "ratings/";
	private const string EXT = ".xml";
	
	private const string GAME_CENTER_USER_ID_KEY = "gameCenterUserID";
	private const string GAME_CENTER_USERNAME_KEY = "gameCenterUsername";
	private const string LEVEL_ID_KEY = "levelID";
	private const string RATING_KEY = "rating";
	private const string NEWEST_LEVELS_KEY = "newest";
	private const string TOP_RATED_LEVELS_KEY = "topRated";
	private const string SEARCH_KEY = "search";
	private const string LIMIT_KEY = "limit";
	private const string OFFSET_KEY = "offset";
	
	public static string urlStart = string.Empty;
	
	public static string ConnectionTestURL(){
		return urlStart + "connectionTest.html";
	}
	
	public static string IsRegisteredUserURL(UserObject user){
		return urlStart + USERS_FOLDER + "isRegisteredUser/" + appendCompleteUser(user) + EXT;
	}
	
	public static string DoesUsernameExistURL(UserObject user){
		return urlStart + USERS_FOLDER + "doesUsernameExist/" + appendCompleteUser(user) + EXT;
	}
	
	public static string DoesUserIDExistURL(UserObject user){
		return urlStart + USERS_FOLDER + "doesUseridExist/" + appendCompleteUser(user) + EXT;
	}
	
	public static string GetLevelListURL(UserObject user){
		return urlStart + LEVELS_FOLDER + "getList/" + appendBasicUser(user) + EXT; 
	}
	
	public static string GetNewestLevelsURL(){
		// With an empty value the segment is "newest:/".
		return urlStart + LEVELS_FOLDER + "getList/" + append(NEWEST_LEVELS_KEY, string.Empty) + EXT; 
	}
	
	public static string GetTopRatedLevelsURL(){
		return urlStart + LEVELS_FOLDER + "getList/" + append(TOP_RATED_LEVELS_KEY, string.Empty) + EXT; 
	}
	
	public static string GetSearchLevelsURL(string searchText){
		// Search text is URL-escaped, while the level IDs given to the methods below are inserted
		// unescaped.
		return urlStart + LEVELS_FOLDER + "getList/" + append(SEARCH_KEY, WWW.EscapeURL(searchText)) + EXT; 
	}
	
	public static string GetLevelDetailsURL(string levelID){ 
		return urlStart + LEVELS_FOLDER + "getDetails/" + append(LEVEL_ID_KEY, levelID) + EXT;
	}
	
	public static string GetLevelDataURL(string levelID){ 
		return urlStart + LEVELS_FOLDER + "getData/" + append(LEVEL_ID_KEY, levelID) + EXT;
	}
	
	public static string IsLevelNameUniqueURL(){ 
		// Carries no parameter segment, so the URL ends in "isNameUnique/.xml".
		return urlStart + LEVELS_FOLDER + "isNameUnique/" + EXT;
	}
	
	public static string SaveUserDataURL(UserObject user){ 
		return urlStart + USERS_FOLDER + "saveUserData/" + appendCompleteUser(user) + EXT; 
	}
	
	public static string SaveLevelDataURL(UserObject user){ 
		return urlStart + LEVELS_FOLDER + "setData/" + appendBasicUser(user) + EXT;
	}
	
	public static string SetRatingURL(UserObject userObj, int rating, string levelID){ 
		return urlStart + RATINGS_FOLDER + "setRating/" + appendBasicUser(userObj)
			+ append(RATING_KEY, ""+rating) + append(LEVEL_ID_KEY, levelID) + EXT; 
	}

	/// <summary>
	/// Produces one "key:value/" segment with the value inserted as given; callers escape it where
	/// needed.
	/// </summary>
	private static string append(string key, string value){
		return key + ":" + value + "/";
	}
	
	/// <summary>
	/// Identifies the user by escaped ID only.
	/// </summary>
	private static string appendBasicUser(UserObject user){
		return append(GAME_CENTER_USER_ID_KEY, WWW.EscapeURL(user.UserID));
	}
	
	/// <summary>
	/// Adds the escaped username after the ID segment.
	/// </summary>
	private static string appendCompleteUser(UserObject user){
		return appendBasicUser(user) + append(GAME_CENTER_USERNAME_KEY, WWW.EscapeURL(user.Username));
	}
}
