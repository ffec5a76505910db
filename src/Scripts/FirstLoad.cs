/*
 * On the first launch, sets the rating prompt countdown to 20 and marks two first-load flags so
 * later launches skip this.
 */
using UnityEngine;

public class FirstLoad : MonoBehaviour {

	// Use this for initialization
	void Awake () 
    {
		if(PlayerPrefs.GetInt("firstLoadHappened")==0)
		{
			PlayerPrefs.SetInt("numTimesUntilShowRating", 20);
            PlayerPrefs.SetInt("firstLoadHappened", 1);
		}
        if (PlayerPrefs.GetInt("v15firstLoadHappened") == 0)
        {
            PlayerPrefs.SetInt("v15firstLoadHappened", 1);
        }
	}
}
