/*
 * Fetches a URL, optionally posting a form, in a coroutine and exposes the response text. Load
 * clears the error flag and starts WaitOnLoad, which marks the loader busy, waits for the
 * download, records any error, stores the text, calls the ParseData hook for subclasses, then
 * clears busy and raises LoadComplete.
 */
using UnityEngine;
using System.Collections;

public class HTMLLoader : MonoBehaviour {
	private bool isBusy = false;
	private string response;
	private bool isError = false;
	
	public delegate void EventHandler();
	
	public event EventHandler LoadComplete;
	
	public string Response 
	{
		get { return response; }
	}
	
	public bool IsBusy 
	{
		get { return isBusy; }
	}	
	
	public bool IsError 
	{
		get { return isError; }
	}
	
	public void Load(string path) 
	{
		WWW download = new WWW(path);
		
		isError = false;
		StartCoroutine(WaitOnLoad(download));
	}
	
	public void Load(string path, WWWForm form) 
	{
		WWW download = new WWW(path, form);
		
		isError = false;
		StartCoroutine(WaitOnLoad(download));
	}
	
	IEnumerator WaitOnLoad (WWW download) 
	{
		isBusy = true;
		yield return download;
		
		if (download.error != null) 
		{
			Debug.Log("ERROR:" + download.error);
			isError = true;
		}
				
		// Text is stored and parsed even after an error, so handlers should check IsError.
		response = download.text;
		ParseData();
		LoadCompleted();
	}
	
	protected virtual void ParseData() 
	{
		
	}
	
	private void LoadCompleted() 
	{
		isBusy = false;
		
		if (LoadComplete != null) 
		{
			LoadComplete();
		}
		
	}
}
