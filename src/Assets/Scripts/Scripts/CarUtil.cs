/*
 * Gives a singleton horn with a cooldown. Each frame it also passes GameInput a padded
 * screen-space rectangle around the car plane, when one exists.
 */
using UnityEngine;

public class CarUtil : MonoBehaviour
{
	
	public static CarUtil singleton;
	
	Camera cam;
	Rect newCarRect;
	Renderer carRenderer;
	
	public AudioClip carHornSound;
	
	float hornDelay = 0.3f;
	float nextHornAllowedTime = 0;
	
	void Awake()
	{
		singleton = this;
	}
	
	public void PlayHorn()
	{
		// The horn is rate-limited to one play per 0.3 s. A call at 1.0 sets the next allowed time
		// to 1.3, so a call at 1.2 is ignored.
		if(Time.time > nextHornAllowedTime)
		{
			nextHornAllowedTime = Time.time + hornDelay;
			
			AudioManager.Singleton.Play(carHornSound);	
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		cam = Camera.main;
		GameObject carPlane = GameObject.Find("/Car/carPlane");
		if (carPlane != null)
		{
			carRenderer = carPlane.renderer;
		}
	}
	
	void Update ()
	{
		if (carRenderer != null) UpdateCarRect();
	}
    
	void UpdateCarRect()
    {
        newCarRect = BoundsXYToScreenRectWithPadding(carRenderer.bounds, cam);
        GameInput.singleton.carRect = newCarRect;
	}
	
	Rect BoundsXYToScreenRectWithPadding(Bounds bounds, Camera cam) 
	  { 
	  	Vector2 lowerLeft = (Vector2)cam.WorldToScreenPoint(bounds.min);
	    Vector2 topRight = (Vector2)cam.WorldToScreenPoint(bounds.max);
	     
	    // Screen points have their origin at the bottom, while this Rect is top-based, so y is
	    // flipped. The box grows by 50 pixels above and 50 below.
	    return new Rect(lowerLeft.x, Screen.height - topRight.y - 50, topRight.x - lowerLeft.x, topRight.y - lowerLeft.y + 100);
	}
}
