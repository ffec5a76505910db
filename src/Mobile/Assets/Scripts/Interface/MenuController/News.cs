/*
 * Slides a banner up or down with iTween on each Hit, downloading its image through WWW on the way
 * up and freeing the texture and request after it goes down. The bannerPopped flag and the www
 * field are the shared state. PopBanner acts only when the requested direction differs from
 * bannerPopped, LoadBanner fills www, and UnloadBanner clears both, so a new download starts only
 * after the previous one was unloaded.
 */
using UnityEngine;
using System.Collections;

public class News : MonoBehaviour {
	
	public GameObject bannerPlane;
    public GameObject bannerParent; // stores the up and down positions
    public float upPosition;
    public float downPosition;
	
	public bool bannerPopped = false;
	
	private WWW www;

    public void Hit( )
    {
        bool up = !this.bannerPopped;

        this.PopBanner(up);
    }
	
	/// <summary>
	/// Pops banner up or down depending whether up is true. Loads and unloads image.
	/// </summary>
	/// <param name='up'>
	/// If set to <c>true</c> the banner is popped up, otherwise down.
	/// </param>	
	public void PopBanner(bool up){
		
        // Going down leaves bannerPopped true; UnloadBanner resets it only after its half-second
        // delay.
        if(!up && this.bannerPopped) {
            iTween.MoveTo(this.bannerParent, iTween.Hash("y", this.downPosition, "time", 0.8f, "transition", "easeOutQuint"));
            if(www != null) {
                StartCoroutine(UnloadBanner());
            }
        }
        else if(up && !this.bannerPopped) {
            this.bannerPopped = true;
            iTween.MoveTo(this.bannerParent, iTween.Hash("y", this.upPosition, "time", 0.8f, "transition", "easeOutQuint"));

            if(www == null) {
                StartCoroutine(LoadBanner());
            }
		}
	}
	
	private IEnumerator LoadBanner()
    {
		Debug.Log("Loading banner...");
        string url = PlayerPrefs.GetString("newsBannerURL", "http://banner.example/files/banner/banner.png");
		
		// No download is made while a banner is already being shown.
		if(!this.bannerPlane.renderer.enabled)
        {
			www = new WWW(url);
			// Waits at most 8 seconds; if that runs out, www stays set but not done, and the
			// branches below only log it.
			yield return StartCoroutine(WaitForWWW(www, 8));
			
			if(www != null && www.error == null && www.isDone) {
				DisplayBanner();
			}
			else if(www != null && www.isDone) {
				Debug.Log("Network error: " + www.error);
			}
			else if(www != null && !www.isDone){ 
				Debug.Log("WWW wasnt done");
			}
			else {
				Debug.Log("WWW was null");
			}
		}
	}
	
	private void DisplayBanner()
    {
		this.bannerPlane.renderer.material.mainTexture = www.texture;
		this.bannerPlane.renderer.enabled = true;
	}
	
	private IEnumerator UnloadBanner()
    {
        yield return new WaitForSeconds(0.5f);
        if (this.bannerPlane.renderer.enabled) Destroy(this.bannerPlane.renderer.material.mainTexture);
        this.bannerPlane.renderer.enabled = false;
        if (this.www != null) this.www.Dispose();
        this.www = null;
        this.bannerPopped = false;
    }
	
	private IEnumerator WaitForWWW(WWW www, float timeout)
    {
		// Uses realtimeSinceStartup so the timeout keeps counting while Time.timeScale is slowed
		// or paused.
		float waitUntil = Time.realtimeSinceStartup + timeout;
		
		while(Time.realtimeSinceStartup < waitUntil) {
			if(www.isDone) {
				yield break;
			}
			yield return null;
		}
	}
}
