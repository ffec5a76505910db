/*
 * Animated thumb hint for the gas or brake control. It plays the double clip on iPhone, iPhone
 * Retina and MeeGo Nokia and the regular clip elsewhere. It starts disappearing once the matching
 * control is touched or the level is more than half done. Disappear waits for the animation to
 * stop, fades the alpha by one unit per second, then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class TutorialThumb : MonoBehaviour
{
	public bool left;
	public AnimationClip regularClip;
	public AnimationClip doubleClip;

	private  bool disappearing;
	private Animation anim;

	void Awake()
	{
		anim = animation;
		if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina || Utilities.platform == Platform.MeeGoNokia ) {
			anim.clip = doubleClip;
		}
		else {
			anim.clip = regularClip;
		}
		anim.Play();
	}

	void Update()
	{
		if(disappearing) return;

		// && binds tighter than ||, so the left thumb watches the brake rects and the right thumb
		// watches the gas rects.
		if(!left && GameInput.singleton.IsTouchInGasRects() || left && GameInput.singleton.IsTouchInBrakeRects())
		{
			disappearing = true;
			StartCoroutine(Disappear());
		} else if (LevelProgress.singleton.levelProgress > 0.5f) {
			disappearing = true;
			StartCoroutine(Disappear());
		}


	}

	IEnumerator Disappear()
	{
		while(true)
		{
			if(!anim.isPlaying)
			{
				break;
			}
			yield return null;
		}

		Material mat = renderer.material;
		Color c = mat.color;
		float alpha = c.a;

		while(true)
		{
			alpha -= Time.deltaTime;
			if(alpha < 0f)
			{
				break;
			}

			c.a = alpha;
			mat.color = c;
			yield return null;
		}

		Destroy(gameObject);
	}
}
