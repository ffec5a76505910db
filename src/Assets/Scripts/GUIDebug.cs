/*
 * Shows timed debug messages on screen and also sends them to the Unity console. Log adds a
 * message with a countdown in seconds, and Update subtracts frame time and drops expired messages.
 * OnGUI stacks the remaining messages at the bottom left, newest lowest, and fades each one out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIDebug : MonoBehaviour {
	private class StringFloatPair{
		public String str;
		public float flt;
		
		public StringFloatPair(String _str, float _flt){
			str = _str;
			flt = _flt;
		}
	}
	
	private List<StringFloatPair> debugMessages;
	private List<StringFloatPair> messagesToRemove;
	
	static GUIDebug singleton;
	
	static float defaultMessageTime = 8f;
	static int messageHeight = 20;
	static int messageWidth = 800;
	
	void Awake () 
	{
		if(singleton == null)
		{
			singleton = this;
		}
		else if(singleton != this)
		{
			Destroy(this);
		}
		
		debugMessages = new List<StringFloatPair>(5);
		messagesToRemove = new List<StringFloatPair>(5);
	}
	
	
	//////// FOR DEBUGGING ////////
	void Update () 
	{
		if(debugMessages == null || debugMessages.Count == 0) return;
		
		for(int i = 0; i < debugMessages.Count; i++){
			StringFloatPair currentPair = debugMessages[i];
			
			currentPair.flt -= Time.deltaTime;
			// Expired entries are collected and removed after the loop, because removing them
			// inside this indexed loop would skip the next entry.
			if(currentPair.flt < 0){
				messagesToRemove.Add(currentPair);
			}
		}
		
		if(messagesToRemove != null && messagesToRemove.Count > 0){
			foreach(StringFloatPair pairToRemove in messagesToRemove){
				debugMessages.Remove(pairToRemove);
			}
			messagesToRemove.Clear();
		}
	}
	 
	void OnGUI () 
	{
		if(debugMessages == null || debugMessages.Count == 0) return;
		
		int i = 0;
		GUI.Box(new Rect (0,(Screen.height - debugMessages.Count * messageHeight),300,debugMessages.Count * messageHeight), string.Empty);
		
		foreach(StringFloatPair currentPair in debugMessages){
			// Alpha is remaining time minus one, clamped: an 8-second message stays opaque until 2
			// seconds remain and is invisible for its last second.
			GUI.color = new Color(1,1,1, Mathf.Clamp(currentPair.flt - 1, 0, 1));
			GUI.Label (new Rect (5,(Screen.height - (debugMessages.Count - i) * messageHeight),messageWidth, messageHeight), currentPair.str);
			i++;
		}
	}
	
	public static void Log(String message)
	{
		Log(message, defaultMessageTime);
	}
	
	/// <summary>
	/// Needs a GUIDebug whose Awake has run, because the message goes into the singleton's list.
	/// </summary>
	public static void Log(String message, float time)
	{
		singleton.debugMessages.Add(new StringFloatPair(message, time));

		Debug.Log(message);
	}
	//////// END of DEBUGGIN ////////
}
