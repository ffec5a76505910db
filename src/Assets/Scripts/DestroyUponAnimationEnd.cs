/*
 * Destroys its GameObject on the first frame its Animation is not playing.
 */
using UnityEngine;

public class DestroyUponAnimationEnd : MonoBehaviour {

	Animation anim;
	
	void Awake()
	{
		anim = animation;	
	}
	
	void Update () {
		if(!anim.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
