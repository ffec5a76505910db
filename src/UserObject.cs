/// <summary>
/// Holds a user's ID, username and a flag for whether the user exists on the server. A user counts
/// as a guest only while the ID equals NO_USER_ID, and ToString joins all three values.
/// </summary>
public class UserObject {
	
	public const string NO_USER_ID = "0";
	public const string RANDOM_FRIEND_USER_ID = "-1";
	public const string GUEST_STR = "Guest";
	
	private string userID;
	private string username;
	private bool doesExistOnServer;
	
	public UserObject(string userID, string username){
		this.userID = userID;
		this.username = username;
	}
	
	public bool IsGuest(){
		return userID == NO_USER_ID;
	}
	
	public string UserID{
		set{userID = value;}
		get{ return userID;}
	}
	
	public string Username{
		set{username = value;}
		get{ return username;}
	}
	
	public bool DoesExistOnServer{
		set{doesExistOnServer = value;}
		get{ return doesExistOnServer;}
	}
	
	public override string ToString(){
		return userID +" - "+ username +" doesExistOnServer: "+doesExistOnServer;
	}
}
