/*
 * Keeps one persistent full-screen black GUITexture whose alpha eases toward a target each frame,
 * for fading the view. The first instance survives scene loads, and later copies destroy
 * themselves. Each loaded scene resizes the texture to the screen and makes it transparent again.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class FadePlane : MonoBehaviour {
	
	public const float defaultAlphaLerpTime = 0.2f;
	
	private GUITexture gui;
	
	private float alpha;
	private float targetAlpha;
	private float alphaLerpTime;
	
	#region Properties
	
	public float Alpha
	{
		get { return alpha; }
		set
		{ 
			// This is because the guiTexture is black with alpha 50 max
			alpha = value * 0.5f;
			gui.color = new Color( 0f, 0f, 0f, alpha );
		}
	}
	
	public float TargetAlpha
	{
		get { return targetAlpha; }
		set
		{ 
			// This is because the guiTexture is black with alpha 50 max
			targetAlpha = value * 0.5f;
		}
	}
	
	public float AlphaLerpTime
	{
		get { return alphaLerpTime; }
		set
		{ 
			alphaLerpTime = value;
		}
	}

    private static FadePlane singleton;
    public static FadePlane Singleton
    {
        get
        {
            if ( singleton == null )
            {
                singleton = FindObjectOfType( typeof( FadePlane ) ) as FadePlane;
            }
            return singleton;
        }
    }
	
	#endregion
	
	#region Unity events
	
	void Awake()
	{
        if (singleton == null )
        {
            singleton = this;
            DontDestroyOnLoad( gameObject );
        }
        else if ( singleton != this )
        {
            Destroy( gameObject );
            return;
        }

        gui = guiTexture;
        
		Resize();
		Alpha = 0f;
		TargetAlpha = 0f;
		alphaLerpTime = defaultAlphaLerpTime;
	}
	
	void OnLevelWasLoaded( int levelNum )
	{
		if ( gui == null )
		{
			gui = guiTexture;
		}
		
		Resize();
		Alpha = 0f;
		TargetAlpha = 0f;
		alphaLerpTime = defaultAlphaLerpTime;
	}
	
	private void Resize()
	{
		Rect inset = new Rect();
		
		inset.width = Screen.width + 4;
		inset.height = Screen.height + 4;
		// The inset is four pixels larger than the screen and centred: a 1024x768 screen gives x
		// -514, y -386, width 1028, height 772.
		inset.x = -(Screen.width / 2) - 2;
		inset.y = -(Screen.height / 2) - 2;
		
		gui.pixelInset = inset;
	}
	
	void Update()
	{
		// The lerp factor applies per frame, so 0.2 closes a fifth of the gap each frame: going
		// from 0 toward 0.5, alpha becomes 0.1, 0.18, 0.244.
		alpha = Mathf.Lerp( alpha, targetAlpha, alphaLerpTime );
		gui.color = new Color( 0f, 0f, 0f, alpha );
	}

    void OnDestroy()
    {
        if ( singleton == this )
        {
            singleton = null;
        }
    }
	#endregion
}
