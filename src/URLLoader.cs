/*
 * Runs web requests through Unity's WWW class and reports each outcome to subscribers. Load starts
 * the request and a coroutine that waits for it to finish. The coroutine raises Error when WWW
 * reports an error and Complete otherwise, passing this loader so handlers read the response from
 * Download.
 */
using System;
using System.Collections;
using UnityEngine;

public class URLLoader : MonoBehaviour {
	public delegate void EventHandler(URLLoader sender);
	public event EventHandler Complete;
	public event EventHandler Error;
	private WWW download;
	
	public bool IsDone{
		get{
			return download != null && download.isDone;
		}
	}
	
	public WWW Download{
		get{
			return download;
		}
	}
	
	
	/// <summary>
	/// Replaces the tracked request. A coroutine from an earlier call still raises its event, and
	/// its handlers then see the newer request in Download.
	/// </summary>
	public void Load(string url){
		download = new WWW(url);
		StartCoroutine(WaitOnLoad(download));	
	}
	
	public void Load(string url, WWWForm form){
		download = new WWW(url, form);
		StartCoroutine(WaitOnLoad(download));	
	}
	

	/// <summary>
	/// Disposes and forgets the request, so IsDone is false afterwards.
	/// </summary>
	public void Clear(){
		if(download != null){
			download.Dispose();
			download = null;
		}
	}
	
	IEnumerator WaitOnLoad(WWW www){
		yield return www;
		if(www.error != null){
			LoadError();
		}else{
			LoadCompleted();
		}
	}
	
	void LoadCompleted(){
		if(Complete != null){
			Complete(this);
		}
	}
	
	void LoadError(){
		if(Error != null){
			Error(this);
		}
	}
}
