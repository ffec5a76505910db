using UnityEngine;

public class DestroyIfNotInEditor : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(Application.platform != RuntimePlatform.OSXEditor)
		{
			Destroy(gameObject);	
		}
	}
	
}
