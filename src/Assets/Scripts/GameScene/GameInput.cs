/*
 * Turns touches and accelerometer readings into per-frame car controls. Each touch inside the
 * current platform's gas or brake rectangles adds +1 or -1 to carAcceleration, and device tilt
 * sets carTilt. Update gathers input once per frame, and the static getters call it on demand so
 * that scripts updating earlier in the frame still see fresh values. LateUpdate then clears the
 * gathered flag. FixedUpdate high-pass filters two accelerometer sources to detect shakes; a
 * shake, or a double tap on a control rectangle, calls Activate to fire an accrued rocket powerup,
 * and tapping carRect plays the horn.
 */
using UnityEngine;

public class GameInput : MonoBehaviour
{
	
	/// <summary>
	/// Rects use GUI coordinates with y measured from the top of the screen. The unsuffixed arrays
	/// serve iPad and, in CheckIfRectsContainsTap, any platform not named there.
	/// </summary>
	public Rect[] gasRects;
	public Rect[] brakeRects;
	
	public Rect[] gasRectsiPhone;
	public Rect[] brakeRectsiPhone;
	
	public Rect[] gasRectsiPhoneRetina;
	public Rect[] brakeRectsiPhoneRetina;
	
	public Rect[] gasRectsMeeGoNokia;
	public Rect[] brakeRectsMeeGoNokia;
	
	public Rect carRect;
	
	public bool inputEnabled = true;
	
	public static GameInput singleton;
	
	/// <summary>
	/// This is a sum over touches. Example: two touches on gas give 2, and one on gas plus one on
	/// brake give 0.
	/// </summary>
	float carAcceleration;
	public static float CarAcceleration
	{
		get
		{
			if(singleton == null)
			{
				Debug.Log("No GameInput singleton found. Returning zero.");
				return 0.0f;
			}
			// Gathering here lets a script whose Update runs before this one read this frame's
			// input.
			if(singleton.inputGathered == false)
				singleton.Update();
			return singleton.carAcceleration;
		}
	}
	
	float carTilt;
	public static float CarTilt
	{
		get
		{
			if(singleton == null)
			{
				Debug.Log("No GameInput singleton found. Returning zero.");
				return 0.0f;
			}
			if(singleton.inputGathered == false)
				singleton.Update();
			return singleton.carTilt;
		}
	}
	
	/// <summary>
	/// Lerp factor for both low-pass filters: (1/60) / 1 second gives about 0.0167 per sample.
	/// </summary>
	float LowPassFilterFactor;
	float LowPassKernelWidthInSeconds = 1;
	float AccelerometerUpdateInterval = 1.0f / 60.0f;
	public float shakeSensitivity = 1.1F;
	
	Vector3 lowPassValue = Vector3.zero;
	Vector3 IphoneAcc;
	Vector3 IphoneDeltaAcc;
	
	/// <summary>
	/// Kept separate from lowPassValue so samples from the two accelerometer sources never mix in
	/// one average.
	/// </summary>
	Vector3 BMLowPassValue = Vector3.zero;
	Vector3 BMIphoneAcc;
	Vector3 BMIphoneDeltaAcc;

	/// <summary>
	/// Stores the realtimeSinceStartup of the last began touch, not an elapsed time.
	/// </summary>
	float timeSinceLastTap = 0f;
	public float doubleTapTime;
	[HideInInspector]public int BMAcceleration;
	
	void Awake()
	{
		singleton = this;
		LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds; // tweakable
	}
	bool inputGathered;
	void Update()
	{
		// This guard makes Update run at most once per frame, even when a getter calls it first.
		if(inputGathered) return;
		
		ResetInputs();
		// While events are off, LateUpdate skips its reset, so inputGathered stays true and the
		// last gathered values are held until events resume.
		if(GameController.singleton.gameEventsEnabled == false)
		{
			inputGathered = true;
			return;
		}
		
		GatheriPhoneInput();
		inputGathered = true;
	}
		
	void LateUpdate()
	{
		if(GameController.singleton.gameEventsEnabled == false) return;
		// Runs after every Update in the frame, so the next frame gathers afresh.
		inputGathered = false;
	}
	
	void FixedUpdate()
	{
		if(GameController.singleton.gameEventsEnabled == false) return;
		
		IphoneAcc = Input.acceleration;
		// Subtracting the slow low-pass average leaves only the sudden change, so steady tilt
		// never counts as a shake. Example: z jumps from 0 to 1.2 with the average at 0; the
		// average moves to 0.02, and the delta of 1.18 exceeds the default 1.1.
		IphoneDeltaAcc = IphoneAcc - LowPassFilter(IphoneAcc);
		if(Mathf.Abs(IphoneDeltaAcc.z) >= shakeSensitivity)
		{
			// Every FixedUpdate step above the threshold calls Activate, which fires only if a
			// powerup has accrued.
			Activate();
		}
		
		if(BrassMonkeyWebDetection.iphone != null)
		{
			BMIphoneAcc = BrassMonkeyWebDetection.iphone.acceleration;
			BMIphoneDeltaAcc = BMIphoneAcc - LowPassFilterBM(BMIphoneAcc);
			float delta = Mathf.Abs(BMIphoneDeltaAcc.z);
			if(delta >= shakeSensitivity)
			{
				Activate();
			}
		}

		
	}
	
	void GatheriPhoneInput()
	{
		
		if(!inputEnabled) return;
		
		// iPhone specific
		for(int i=0; i<Input.touches.Length; i++)
		{
			Touch t = Input.GetTouch(i);
			// Flips y from bottom-up screen space to the top-down space of the rects.
			Vector2 pos = new Vector2(t.position.x, Screen.height - t.position.y);
			
			// Only the branch for the current platform matches. Each loop breaks on its first hit,
			// so a touch adds at most +1 and at most -1.
			if(Utilities.platform == Platform.iPad)
			{
				// Is the user touching anything?
				for(int j=0; j<gasRects.Length; j++)
				{
					if(gasRects[j].Contains(pos))
					{
						carAcceleration += 1;	
						break; // done checking this touch
					}
				}
				for(int j=0; j<brakeRects.Length; j++)
				{
					if(brakeRects[j].Contains(pos))
					{
						carAcceleration += -1;	
						break; // done checking this touch
					}	
				}
			}
			
			if(Utilities.platform == Platform.iPhone)
			{
				// Is the user touching anything?
				for(int j=0; j<gasRectsiPhone.Length; j++)
				{
					if(gasRectsiPhone[j].Contains(pos))
					{
						carAcceleration += 1;	
						break; // done checking this touch
					}
				}
				for(int j=0; j<brakeRectsiPhone.Length; j++)
				{
					if(brakeRectsiPhone[j].Contains(pos))
					{
						carAcceleration += -1;	
						break; // done checking this touch
					}	
				}
			}
			
			if(Utilities.platform == Platform.MeeGoNokia)
			{
				// Is the user touching anything?
				for(int j=0; j<gasRectsMeeGoNokia.Length; j++)
				{
					if(gasRectsMeeGoNokia[j].Contains(pos))
					{
						carAcceleration += 1;	
						break; // done checking this touch
					}
				}
				for(int j=0; j<brakeRectsMeeGoNokia.Length; j++)
				{
					if(brakeRectsMeeGoNokia[j].Contains(pos))
					{
						carAcceleration += -1;	
						break; // done checking this touch
					}	
				}
			}
			
			if(Utilities.platform == Platform.iPhoneRetina)
			{
				// Is the user touching anything?
				for(int j=0; j<gasRectsiPhoneRetina.Length; j++)
				{
					if(gasRectsiPhoneRetina[j].Contains(pos))
					{
						carAcceleration += 1;	
						break; // done checking this touch
					}
				}
				for(int j=0; j<brakeRectsiPhoneRetina.Length; j++)
				{
					if(brakeRectsiPhoneRetina[j].Contains(pos))
					{
						carAcceleration += -1;	
						break; // done checking this touch
					}	
				}
			}
			
			// The horn needs a new touch inside carRect, so holding a finger there does not repeat
			// it.
			if( carRect.Contains(pos) && t.phase == TouchPhase.Began)
			{
				CarTap();
			}			

			if( t.phase == TouchPhase.Began )
			{
				
				// Activate fires when a began touch lands in a gas or brake rect less than
				// doubleTapTime real seconds after the previous began touch, wherever that earlier
				// touch landed.
				if( CheckIfRectsContainsTap( pos ) )
				{
					if( Time.realtimeSinceStartup - timeSinceLastTap < doubleTapTime )
					{
						Activate();
					}					
				}
				timeSinceLastTap = Time.realtimeSinceStartup;
			}
			
		}	
		
		// Added to a reset value, so this acts as an assignment. Example: y acceleration of -0.5
		// gives a tilt of 45.
		carTilt += -Input.acceleration.y * 90;
	}
	
	/// <summary>
	/// True as soon as any current touch lies in the platform's brake rects. Unlike
	/// CheckIfRectsContainsTap, platforms not named here return false.
	/// </summary>
	public bool IsTouchInBrakeRects()
	{
		for(int i=0; i<Input.touches.Length; i++)
		{
			Touch t = Input.GetTouch(i);
			Vector2 pos = new Vector2(t.position.x, Screen.height - t.position.y);
			if(Utilities.platform == Platform.iPhone)
			{
				// Is the user touching anything?			
				for( int j = 0; j < brakeRectsiPhone.Length; j++ )
				{
					if( brakeRectsiPhone[ j ].Contains( pos ) )
					{
						return true;
					}	
				}
			}
			else if( Utilities.platform == Platform.iPad )
			{
				for( int j = 0; j < brakeRects.Length; j++ )
				{
					if( brakeRects[ j ].Contains( pos ) )
					{
						return true;
					}	
				}				
			}
			else if( Utilities.platform == Platform.iPhoneRetina )
			{
				// Is the user touching anything?
				for( int j = 0; j < brakeRectsiPhoneRetina.Length; j++ )
				{
					if( brakeRectsiPhoneRetina[ j ].Contains( pos ) )
					{
						return true;
					}	
				}
			}
			else if( Utilities.platform == Platform.MeeGoNokia )
			{
				
				for( int j = 0; j < brakeRectsMeeGoNokia.Length; j++ )
				{
					if( brakeRectsMeeGoNokia[ j ].Contains( pos ) )
					{
						return true;
					}	
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same as IsTouchInBrakeRects, but checks the gas rects.
	/// </summary>
	public bool IsTouchInGasRects()
	{
		for(int i=0; i<Input.touches.Length; i++)
		{
			Touch t = Input.GetTouch(i);
			Vector2 pos = new Vector2(t.position.x, Screen.height - t.position.y);
			if(Utilities.platform == Platform.iPhone)
			{
				// Is the user touching anything?			
				for( int j = 0; j < gasRectsiPhone.Length; j++ )
				{
					if( gasRectsiPhone[ j ].Contains( pos ) )
					{
						return true;
					}	
				}
			}
			else if( Utilities.platform == Platform.iPad )
			{
				for( int j = 0; j < gasRects.Length; j++ )
				{
					if( gasRects[ j ].Contains( pos ) )
					{
						return true;
					}	
				}				
			}
			else if( Utilities.platform == Platform.iPhoneRetina )
			{
				// Is the user touching anything?
				for( int j = 0; j < gasRectsiPhoneRetina.Length; j++ )
				{
					if( gasRectsiPhoneRetina[ j ].Contains( pos ) )
					{
						return true;
					}	
				}
			}
			else if( Utilities.platform == Platform.MeeGoNokia )
			{
				
				for( int j = 0; j < gasRectsMeeGoNokia.Length; j++ )
				{
					if( gasRectsMeeGoNokia[ j ].Contains( pos ) )
					{
						return true;
					}	
				}
			}
		}
		return false;
	}

	public void CarTap()
	{
		if(GameController.singleton.gameEventsEnabled == false) return;
		if(CarUtil.singleton != null)
			CarUtil.singleton.PlayHorn();		
	}

	public void Activate()
	{
		if(GameController.singleton.gameEventsEnabled == false) 
			return;
		
		// The rocket is found by scene path on each call, and the null checks turn a missing
		// object, Rocket component or powerup into a no-op.
		GameObject rocketGO = GameObject.Find ("/Car/rocket");
		if(rocketGO != null)
		{
			Rocket rocket = rocketGO.GetComponent<Rocket>();
			if(rocket != null)
			{
				if( rocket.powerup != null )
				{
					if(rocket.powerup.powerupAccrued == true)
						rocket.powerup.AttemptFirePowerup();
				}
			}
		}
	}
	
	void ResetInputs()
	{
		carAcceleration = 0.0f;
		carTilt = 0.0f;	
	}
	
	private Vector3 LowPassFilter( Vector3 newSample )
	{
		// Exponential moving average: each sample moves the stored value about 1.7% of the way
		// toward the new reading.
		lowPassValue = Vector3.Lerp( lowPassValue, newSample, LowPassFilterFactor );
		return lowPassValue;
	}
	
	private Vector3 LowPassFilterBM(Vector3 newSample)
	{
		BMLowPassValue = Vector3.Lerp( BMLowPassValue, newSample, LowPassFilterFactor);
		return BMLowPassValue;
	}
	
	
	
	/// <summary>
	/// Any platform not named, including iPad, falls back to the unsuffixed rects.
	/// </summary>
	private bool CheckIfRectsContainsTap( Vector2 tapPos )
	{
		if(Utilities.platform == Platform.iPhone)
		{
			foreach( Rect area in gasRectsiPhone )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}	
			foreach( Rect area in brakeRectsiPhone )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}	
				
		}
		else if( Utilities.platform == Platform.iPhoneRetina )
		{
			foreach( Rect area in gasRectsiPhoneRetina )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}	
			foreach( Rect area in brakeRectsiPhoneRetina )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}	
				
		}
		else if( Utilities.platform == Platform.MeeGoNokia )
		{
			foreach( Rect area in gasRectsMeeGoNokia )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}	
			foreach( Rect area in brakeRectsMeeGoNokia )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}	
				
		}
		else
		{
			foreach( Rect area in gasRects )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}	
			foreach( Rect area in brakeRects )
			{
				if( area.Contains( tapPos ) )
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
