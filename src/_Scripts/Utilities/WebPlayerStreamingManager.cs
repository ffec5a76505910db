/*
 * Shows in an on-screen label, updated each frame, how much of the GameLevel scene the web player
 * has streamed.
 */
using UnityEngine;

public class WebPlayerStreamingManager : MonoBehaviour {
	
	string streamingStatus = "Thinking...";

	// Update is called once per frame
	void Update () {
		streamingStatus = Application.GetStreamProgressForLevel("GameLevel").ToString();
	}
	
	void OnGUI()
	{
		GUILayout.Label("Streaming Status: " + streamingStatus);
	}
}
