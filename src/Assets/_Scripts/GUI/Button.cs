/*
 * Drives one clickable GUI element. SetState records normal or pressed and swaps the renderer's
 * shared material to the matching slot, and PlaySound sends the clip to AudioManager; the caller
 * detects input and runs actions.
 */
using UnityEngine;

public class Button : MonoBehaviour {

	public enum ButtonStates
	{
		normal,
		pressed,
	}
	public ButtonStates state;
	
	public Material[] materials;
	
	public string action;
	public bool actionOnDown = false;
	
	public AudioClip buttonAudioClip;
	
	public Renderer buttonRenderer;
	private Renderer rend;
	
	public bool buttonEnabled = true;
	
	#region Unity events
	
	void Awake()
	{
		if (buttonRenderer)
		{
			rend = buttonRenderer;
		}
		else
		{
			rend = this.renderer;
		}
	}
	
	#endregion
	
	#region Public methods
	
	public void SetState(ButtonStates newState)
	{
		// Repeated, disabled or rendererless calls change nothing, not even the stored state.
		if (state != newState && buttonEnabled && rend != null)
		{
			state = newState;
			
			if (materials != null && materials.Length > 1)
            {
				// Enum values index the array: normal picks slot 0, pressed slot 1.
				Material newMat = materials[(int)state];
				if (newMat != null)
                {
                    rend.sharedMaterial = newMat;
				}
            }
		}
	}

    public void PlaySound()
    {
        if (buttonAudioClip)
        {
            AudioManager.Singleton.Play( buttonAudioClip );
        }
    }
	
	#endregion
}
