/*
 * Turns mouse or touch input into menu button presses. Each frame a ray from the camera finds the
 * collider under the pointer, and CheckButtons looks for a Button on it, sets visual states and,
 * on the right press or release, hands the button's action string to MenuController and plays its
 * sound. Buttons found at start, plus any hit later, are reset to normal whenever the ray hits
 * nothing. All handling is gated by three flags combined into inputEnabled. GoToScreen moves the
 * camera to a named screen transform along the chosen axes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIController : MonoBehaviour {

	public Camera cam;
    protected Transform camT;
	
	protected List<Button> buttons;
	
	public StringTransformPair[] screens;
	protected StringTransformPair currentScreen;
	
	public Int3 cameraMoveAxes;
	/// <summary>
	/// Set in Init to 1 on each axis that cameraMoveAxes leaves at 0; for example, moving axes
	/// (1,0,0) give (0,1,1).
	/// </summary>
	protected Int3 invertedCameraMoveAxes;
	
	/// <summary>
	/// Button under the pointer when the press began; a release fires a non-actionOnDown button
	/// only if it is this one.
	/// </summary>
	private Button initialButton;
	
	public MenuController menu;
	
	public static GUIController sharedInstance;
	
	private bool inputEnabled = true;
	public bool InputEnabled
	{
		get { return inputEnabled; }
	}
	
	private bool levelSelectInputEnabled = true;
	public bool LevelSelectInputEnabled
	{
		get { return levelSelectInputEnabled; }
		set
		{
			levelSelectInputEnabled = value;
			CheckInputEnabled();
		}
	}
	
	private bool guiDialogsInputEnabled = true;
	public bool GUIDialogsInputEnabled
	{
		get { return guiDialogsInputEnabled; }
		set
		{
			guiDialogsInputEnabled = value;
			CheckInputEnabled();
		}
	}

	private bool genericInputEnabled = true;
	public bool GenericInputEnabled
	{
		get { return genericInputEnabled; }
		set
		{
			genericInputEnabled = value;
			CheckInputEnabled();
		}
	}
	
	/// <summary>
	/// Input counts as enabled only when all three sources agree; each setter recomputes it, and
	/// nothing else writes inputEnabled.
	/// </summary>
	private void CheckInputEnabled()
	{ 
		inputEnabled = LevelSelectInputEnabled && GUIDialogsInputEnabled && GenericInputEnabled;
	}
	
#region Unity methods
	
	void Start()
	{
		Init();
	}

	
	protected virtual void Init()
	{
		invertedCameraMoveAxes = new Int3( cameraMoveAxes.x == 0 ? 1 : 0, cameraMoveAxes.y == 0 ? 1 : 0, cameraMoveAxes.z == 0 ? 1 : 0 );
		
		// camT must be set before the GoToScreen call below, which moves it.
		camT = cam.transform;
		
		if (currentScreen == null && screens != null && screens.Length > 0)
		{
			currentScreen = screens[0];
		}
		
		if (currentScreen != null)
		{
			GoToScreen(currentScreen.name);
		}
		
		// Collects every Button present at start; buttons created later join the list the first
		// time CheckButtons hits them.
		Button[] buts = (Button[])FindObjectsOfType( typeof(Button) );
		buttons = new List<Button>(buts.Length);
		buttons.AddRange(buts);
		
		SetButtonsToDefault();

	}
	
	void Update()
	{
		if (!inputEnabled) return;
		
		if (cam == null)
		{
			return;
		}

		// A new press forgets the previous initial button, so a release that landed off every
		// button cannot fire one later.
		if (Input.GetMouseButtonDown(0)) initialButton = null;

        if ( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            // On iPhone, rays are cast only while touching, so no hover state ever shows;
            // elsewhere a ray is cast every frame for hover feedback.
            if ( Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0) )
            {
    			Ray r = cam.ScreenPointToRay( Input.mousePosition );
    			RaycastHit hit = new RaycastHit();
    			
    			if ( Physics.Raycast( r, out hit ) )
    			{
    				// check if it's a button ( just do a check for collider -> button component )
    				CheckButtons( hit.collider );
    			}
                else
                {
                    SetButtonsToDefault();
                }
            }
        }
        else
		{
            Ray r = cam.ScreenPointToRay( Input.mousePosition );
            RaycastHit hit = new RaycastHit();
            
            if ( Physics.Raycast( r, out hit ) )
            {
                // check if it's a button ( just do a check for collider -> button component )
                CheckButtons( hit.collider );
            }
			else
			{
				SetButtonsToDefault();
			}
        }
	}
	
	private void SetButtonsToDefault()
	{
		// set normal state on everything
		foreach ( Button but in buttons )
		{
			but.SetState( Button.ButtonStates.normal );
		}
	}
	
	private void CheckButtons(Collider col)
	{	
        Button b = col.GetComponent<Button>();
        // A hit without an enabled Button returns before any reset, so all states stay as they
        // were.
        if (b == null) return;
        if ( !b.buttonEnabled ) return;

        if ( Input.GetMouseButtonDown(0) )	
        {
            initialButton = b;
        }

        if ( !buttons.Contains( b ) )
        {
            buttons.Add( b );
        }
        
        SetButtonsToDefault();

        // On iPhone, actionOnDown buttons fire on the touch-down frame without showing pressed;
        // other buttons show pressed while the touch that began on them stays over them, and fire
        // on release.
        if ( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            if (b.actionOnDown)
            {
                if ( Input.GetMouseButtonDown(0) )
                {
                    menu.DoButtonAction(b.action);
                    b.PlaySound();
                    SetButtonsToDefault();
                }
            }
            else
            {
                if (b == initialButton)
                {
                    b.SetState(Button.ButtonStates.pressed);
                    if ( Input.GetMouseButtonUp(0) )
                    {
                        menu.DoButtonAction(b.action);
                        b.PlaySound();
                        SetButtonsToDefault();
                    }
                }
            }
        }
        else
        {
		    // On desktop, an actionOnDown button shows pressed while merely hovered and fires on
		    // click; other buttons show pressed while held and fire on a release over the button
		    // the press began on.
		    if (b.actionOnDown)
		    {
		        b.SetState(Button.ButtonStates.pressed);
		        if ( Input.GetMouseButtonDown(0) )
		        {
		            menu.DoButtonAction(b.action);
                    b.PlaySound();
		            SetButtonsToDefault();
		        }
		    }
		    else
		    {
		        if (b == initialButton)
		        {
					if ( Input.GetMouseButtonUp(0) )
					{
						menu.DoButtonAction(b.action);
	                    b.PlaySound();
						SetButtonsToDefault();
					}
					else if ( Input.GetMouseButton(0) )
					{
						b.SetState(Button.ButtonStates.pressed);
					}
		        }
		    }
        }
        
	    // Cleared here only when the release happens over a button; otherwise the next press
	    // clears it in Update.
	    if ( Input.GetMouseButtonUp(0) )	
	    {
	        initialButton = null;     
        }
        

	}
	
#endregion

#region Actions and screen handling

	/// <summary>
	/// Runs an action as if clicked, still subject to the input flags, but with no sound and no
	/// state change.
	/// </summary>
	public void SimulateButtonAction(string action)
	{
		if (!inputEnabled) return;
		
		menu.DoButtonAction(action);
	}
	
	public virtual void GoToScreen(string screenName)
	{
		// Every matching name is applied in turn, so with duplicate names the last one wins; an
		// unknown name leaves the camera untouched.
		for (int i = 0; i < screens.Length; ++i)
		{
			if (screens[i].name.Equals(screenName))
			{
				currentScreen = screens[i];
                camT.position = Int3.ScaleVector3(screens[i].t.position, cameraMoveAxes) + Int3.ScaleVector3(camT.position, invertedCameraMoveAxes);
			}
		}
	}
	
#endregion
}
