/*
 * Turns touches on three on-screen areas into controller input and sends it through
 * BrassMonkeyController. OnEnable builds the three rectangles from the renderers' bounds, so they
 * are rebuilt each time the menu controller re-enables this component. Update sends the throttle
 * value only when it changes, and sends "powerup" on every frame the powerup area is held or a
 * double tap happens.
 */
using System;
using UnityEngine;

public class BrassMonkeyGameScreen : MonoBehaviour
{
	#region Member vars
	public Renderer brakeRenderer;
	public Renderer accelerateRenderer;
	public Renderer powerupRenderer;
	
	private Rect brakeRect;
	private Rect accelerateRect;
	private Rect powerupRect;
	
	private int oldAccelValue;
	
	public static BrassMonkeyGameScreen singleton;

	/// <summary>
	/// Maximum gap in seconds between two touch starts for them to count as a double tap.
	/// </summary>
	private float doubleTapTime = 0.38f;
	private float timeSinceLastTap;
	#endregion
	#region Monobehavior
	void Awake ()
	{
		singleton = this;		
	}
	
	void OnEnable ()
	{
		brakeRect 		= Utilities.BoundsYZToScreenRect(brakeRenderer.bounds, Camera.main);
		accelerateRect 	= Utilities.BoundsYZToScreenRect(accelerateRenderer.bounds, Camera.main);
		powerupRect	 	= Utilities.BoundsYZToScreenRect(powerupRenderer.bounds, Camera.main);
	}
	
	void Update()
	{
		int accVal = 0, brakeVal = 0;
		bool powerup = false;

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t 	= Input.GetTouch(i);
			Vector2 pos = t.position;
			// Touch positions count y from the bottom of the screen. Flipping y makes it count
			// from the top, which is the space the rectangles are tested in.
			pos.y = Screen.height - pos.y;
			
			if(brakeRect.Contains(pos))		brakeVal 	= -1;
			if(accelerateRect.Contains(pos))accVal 		= 1;
			if(powerupRect.Contains(pos))	powerup 		= true;

			if (t.phase == TouchPhase.Began){
				if(brakeRect.Contains(pos) || accelerateRect.Contains(pos)){
					if(Time.realtimeSinceStartup - timeSinceLastTap < doubleTapTime)
					{
						powerup = true;
					}

				}
				// This is recorded for a touch starting anywhere, not just on a pedal. For
				// example, a tap at 10.00 s anywhere, then a brake tap at 10.30 s: the gap of 0.30
				// is under 0.38, so powerup fires.
				timeSinceLastTap = Time.realtimeSinceStartup;
			}
				
		}
		
		// The result is in the range −1 to 1. Holding both pedals gives −1 + 1 = 0, the same as
		// holding neither.
		int val = brakeVal + accVal;
		if (val != oldAccelValue) {
			oldAccelValue = val;
			BrassMonkeyController.singleton.SendString(val.ToString());
		}
		if ( powerup == true ) {
			BrassMonkeyController.singleton.SendString("powerup");
		}
	}
	#endregion
}
