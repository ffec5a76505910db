using UnityEngine;

public class DestroyIfNotInEditor : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Only editor play keeps this object. Builds remove it on Start.
		if(!Application.isEditor)
		{
			Destroy(gameObject);	
		}
	}
	
}
