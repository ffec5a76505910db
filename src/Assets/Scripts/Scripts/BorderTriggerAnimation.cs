/*
 * Plays the border smash animation and one sound the first time the car enters the trigger. In the
 * level editor, entering edit mode rewinds the animation to its first frame and clears the played
 * flag, so the next play-through can fire it again.
 */
using UnityEngine;

public class BorderTriggerAnimation : MonoBehaviour
{	
	public Animation anim;	
	public AudioClip smashFenceClip;
	public AudioClip smashWoodClip;
	public bool fence;
	
	/// <summary>
	/// Blocks repeat triggers until ResetAnim clears it.
	/// </summary>
	bool played; // whether sound has played
	
	void Start()
	{
		if(Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		if(editModeEntered)
		{
			ResetAnim();
		}
	}
    
    // play the anim when triggered; once, and play sound once
    void OnTriggerEnter(Collider acollider)
    {
        //check layer - car
        if (acollider.gameObject.layer == Layers.carLayer && !played)
        {
            anim.Play();
            if(fence)
            {
                AudioManager.Singleton.Play(smashFenceClip);
            }
            else
            {
                AudioManager.Singleton.Play(smashWoodClip);
            }
            played = true;
        }
    }
	
	void OnDestroy(){
		if(Utilities.IsLevelEditor)
		{
            if (LevelEditor.singleton != null)
            {
                LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
            }
		}		
	}
	
    void ResetAnim()
	{
		// Sampling the clip at time 0 puts the object back in its unbroken pose without playing
		// the animation.
		anim.gameObject.SampleAnimation(anim.clip, 0);
        played = false;
	}
}
