/*
 * Drives the in-game HUD: it shows the caught-immigrant count and, when ImmigrantManager reports a
 * catch or a caught immigrant's death, plays a pulse animation and a pooled "+1" or "-1" text
 * effect. It also slides the pause and car-flip menus on and off screen, along with the bottom HUD
 * and pause button. Awake sets the singletons and pre-creates initialFXCount effect objects. Start
 * runs Init, which subscribes to the ImmigrantManager events, and OnDestroy unsubscribes. Effect
 * renderers are reused: a disabled renderer counts as free, and another is instantiated when none
 * is.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameGUIController : GUIController
{
	#region Bubble stuff
	public GameObject bubbleGroup;
	public TextMesh bubbleText;
	public Animation bubbleAnimation;
	#endregion
	
	public TextMesh numCaughtImmigrantsText;
	private Animation numCaughtImmigrantsAnimation;
	private List<Renderer> immigrantCountFXRenderers;
	public GameObject immigrantCountFXPrefab;
	public int initialFXCount;
	public Material positiveCountMaterial, negativeCountMaterial;
	/// <summary>
	/// Built once as a deferred LINQ query over the list, so each enumeration sees current enabled
	/// states and any renderers added later.
	/// </summary>
	private IEnumerable<Renderer> freeRendererQuery;

	#region Pause stuff
	public GameObject pauseMenu;
	public GameObject carFlipMenu;
	public Vector3 menuHiddenPosition;
	public Vector3 menuVisiblePosition;
	public Vector3 menuHiddenPositioniPhone;
	public Vector3 menuVisiblePositioniPhone;
	public float menuMoveTime;
	public GameObject bottomHUD;
	public Transform pauseParentT;
	private Vector3 bottomHUDOnscreenPosition;
	/// <summary>
	/// Hidden positions are fixed local offsets, while onscreen positions are captured in Awake
	/// from the scene layout.
	/// </summary>
	private Vector3 bottomHUDOffscreenPosition = new Vector3(108.0f, -12.0f, 0.0f);
	private Vector3 pausebottonOnscreenPosition;
	private Vector3 pausebuttonOffscreenPosition = new Vector3(109.0f, 10.5f, 11.0f);
	#endregion
	
	public static GameGUIController singleton;

    /// <summary>
    /// Returns the first disabled effect renderer, or instantiates and registers a new one when
    /// every renderer is enabled. Example: with three renderers all playing, a fourth is created,
    /// so the pool only grows.
    /// </summary>
    Renderer NextFreeFXRenderer
    {
        get
        {
            if (freeRendererQuery == null)
                freeRendererQuery = from item in immigrantCountFXRenderers where !item.enabled select item;
            Renderer result = freeRendererQuery.FirstOrDefault();
            if (result == null)
                result = CreateImmigrantCountFX();
            return result;
        }
    }
    
	void Awake()
	{
		singleton = this;
		if( !Utilities.IsLevelEditor )
		{
			// In the level editor the shared GUIController instance is left untouched, though
			// singleton is still set.
			GUIController.sharedInstance = this;
		}
		numCaughtImmigrantsAnimation = numCaughtImmigrantsText.animation;
		immigrantCountFXRenderers = new List<Renderer>(initialFXCount);
		int i = 0;
		while(i < initialFXCount)
		{
			CreateImmigrantCountFX();
			i++;
		}
		// These are captured before any hide call so that HideGUI and HidePauseButton can restore
		// the layout's own positions.
		bottomHUDOnscreenPosition = bottomHUD.transform.localPosition;
		pausebottonOnscreenPosition = pauseParentT.localPosition;
		
	}

	protected void Start()
	{
		Init();
		if( Utilities.IsLevelEditor )
		{
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}

	void HandleLevelEditorModeChanged( bool editModeEntered )
	{
		// Disabling stops Unity messages to this component, but the ImmigrantManager event
		// handlers still fire.
		enabled = !editModeEntered;
	}

	void OnDestroy()
	{
		// The null check lets teardown proceed whichever object is destroyed first.
		if( Utilities.IsLevelEditor && LevelEditor.singleton != null )
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
		if (ImmigrantManager.Singleton != null)
		{
			ImmigrantManager.Singleton.ImmigrantCaughtEvent -= ImmigrantCaught;
			ImmigrantManager.Singleton.CaughtImmigrantDiedEvent -= CaughtImmigrantDied;
		}
	}

	protected override void Init ()
	{
		base.Init();
		if( LevelSelect.Singleton == null )
		{
			Debug.Log("level select is null");
		}
		LevelList.instance.InputEnabled = false;
		LevelList.instance.Draw = false;
		// These subscriptions are removed again in OnDestroy.
		ImmigrantManager.Singleton.ImmigrantCaughtEvent += ImmigrantCaught;
		ImmigrantManager.Singleton.CaughtImmigrantDiedEvent += CaughtImmigrantDied;
	}
	

	
	public void HideGUI(bool hide)
	{
		if(hide == true)
		{
			bottomHUD.transform.localPosition = bottomHUDOffscreenPosition;
		}
		else
		{
			bottomHUD.transform.localPosition = bottomHUDOnscreenPosition;
		}
	}

	public void HidePauseButton(bool hide)
	{
		if(hide == true)
		{
			pauseParentT.localPosition = pausebuttonOffscreenPosition;
		}
		else
		{
			pauseParentT.localPosition = pausebottonOnscreenPosition;
		}
	}

    Renderer CreateImmigrantCountFX()
    {
        Renderer newRenderer = (Instantiate(immigrantCountFXPrefab) as GameObject).renderer;
        immigrantCountFXRenderers.Add(newRenderer);
        return newRenderer;
    }
	
	void ImmigrantCaught( Immigrant immigrant, bool immigrantAlreadyCaught )
	{
        if( immigrantAlreadyCaught ) return; // we've already counted these guys

        // The label updates before the guards, so the count stays correct even when effects are
        // suppressed.
        numCaughtImmigrantsText.text = ImmigrantManager.Singleton.CaughtImmigrantCount.ToString();
		if( !GameController.singleton.gameEventsEnabled ) return;
		// Catches in the first 0.1 seconds after level load change the count but play no pulse or
		// "+1".
		if( Time.timeSinceLevelLoad < 0.1f ) return;

		// Stopping first, then playing, restarts the pulse when events arrive in quick succession.
		if( numCaughtImmigrantsAnimation.isPlaying ) numCaughtImmigrantsAnimation.Stop();
		numCaughtImmigrantsAnimation.Play();

        Renderer fxRenderer = NextFreeFXRenderer;
        // Material and text are set every time because pooled renderers are shared between "+1"
        // and "-1" effects.
        fxRenderer.material = positiveCountMaterial;
        fxRenderer.GetComponent<TextMesh>().text = "+1";
        fxRenderer.animation.Play();
	}

	void CaughtImmigrantDied( Immigrant immigrant )
	{
        numCaughtImmigrantsText.text = ImmigrantManager.Singleton.CaughtImmigrantCount.ToString();
        // Unlike ImmigrantCaught, this has no load-time guard, so a death right after load still
        // shows "-1".
        if (!GameController.singleton.gameEventsEnabled) return;

        if (numCaughtImmigrantsAnimation.isPlaying) numCaughtImmigrantsAnimation.Stop();
		numCaughtImmigrantsAnimation.Play();

        Renderer fxRenderer = NextFreeFXRenderer;
        fxRenderer.material = negativeCountMaterial;
        fxRenderer.GetComponent<TextMesh>().text = "-1";
        fxRenderer.animation.Play();
	}
    
	public void ShowPauseMenu(bool up)
	{
		Vector3 position;
		// Retina and non-retina iPhones share one pair of positions, and every other platform uses
		// the default pair.
		if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)
		{
			position = up ? menuVisiblePositioniPhone : menuHiddenPositioniPhone;
		}
		else
		{
			position = up ? menuVisiblePosition : menuHiddenPosition;
		}
		
		// With ignoretimescale, the tween advances even when Time.timeScale is zero.
		iTween.MoveTo(pauseMenu, iTween.Hash("position", position, "time", menuMoveTime, "ignoretimescale", true));
		// Showing the menu hides the HUD and pause button, and hiding the menu brings them back.
		HideGUI(up);
		HidePauseButton(up);
	}

	public void ShowDeathMenu(bool up)
	{
		Vector3 position;
		if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)
		{
			position = up ? menuVisiblePositioniPhone : menuHiddenPositioniPhone;
		}
		else
		{
			position = up ? menuVisiblePosition : menuHiddenPosition;
		}
		// The car-flip menu reuses the pause menu's positions and timing.
		iTween.MoveTo(carFlipMenu, iTween.Hash("position", position, "time", menuMoveTime, "ignoretimescale", true));
		HideGUI(up);
		HidePauseButton(up);

        if (Utilities.IsGameLevel)
        {
            // "Death" is sent only in game levels, and only when BrassMonkeyWebDetection has both
            // an instance and an iphone object.
            if (BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null)
            {
                BrassMonkeyWebDetection.instance.SendString("Death");
            }
        }
	}
}
