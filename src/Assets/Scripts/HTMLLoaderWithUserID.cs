/*
 * A loader that also carries a public user ID string, empty by default.
 */
using UnityEngine;

public class HTMLLoaderWithUserID : HTMLLoader {
	public string userID = string.Empty;
}
