/*
 * Tutorial speech bubble with text chosen per platform. PopupBubble tweens it open, hides the
 * pause button and stops bonus planes; a touch, Space or a powerup event closes it. CloseBubble
 * resumes the time scaler and restores the pause button but does not hide the bubble itself. Other
 * code watches bubblePopped to react. timeOfBubblePopup is static and shared by every bubble, so
 * CloseBubble measures from the latest popup of any bubble.
 */
using UnityEngine;

public class TutorialBubble : MonoBehaviour
{
	public TextMesh bubbleText;
	public string tutString;
	public string tutStringiOS;
	public string tutStringBM;

	public bool bubblePopped;
	public bool autoPopBubble;
	
	bool powerupEvent;
	
	/// <summary>
	/// float.MaxValue makes the elapsed time in CloseBubble negative, so closing is refused until a
	/// popup sets a real time.
	/// </summary>
	static float timeOfBubblePopup = float.MaxValue;

	void Awake()
	{
		ApplyText();

		// An already-popped auto bubble jumps straight to its final scale and position without
		// tweening. An unpopped one animates open. Without autoPopBubble the bubble starts hidden.
		if(autoPopBubble == true) {
			if(bubblePopped) {
				float newScale = 2f;
				if( Utilities.platform == Platform.iPhone ) newScale = 3.5f;
				else if( Utilities.platform == Platform.iPhoneRetina ) newScale = 2.75f;
				transform.localScale = Vector3.one * newScale;
				transform.localPosition = new Vector3(0.2f,0f,0.2f);
			}
			else {
				PopupBubble();
			}
		}
		else {
			HideBubble();
		}
		
		
		if(BrassMonkeyWebDetection.instance != null) {
			BrassMonkeyWebDetection.instance.PowerupEvent += this.PowerupEventHandler;
		}
	}
	
	void OnDestroy() {
		if(BrassMonkeyWebDetection.instance != null) {
			BrassMonkeyWebDetection.instance.PowerupEvent -= this.PowerupEventHandler;
		}
	}
	
	void PowerupEventHandler() {
		powerupEvent = true;
	}

	void ApplyText()
	{
		// Checks run in order and later matches overwrite earlier ones. iOS text comes first, then
		// the BM text when a phone is set, then the default when neither applies. MeeGo then
		// forces the iOS text, and the snuggle option on tutorialSign4 replaces everything.
		if(Utilities.IsiOS)
		{
			bubbleText.text = tutStringiOS;
		}
		if (BrassMonkeyWebDetection.iphone != null)
		{
			bubbleText.text = tutStringBM;		
		}
		if(!Utilities.IsiOS && BrassMonkeyWebDetection.iphone == null)
		{
			bubbleText.text = tutString;
		}
		if(Utilities.IsMeeGo)
		{
			bubbleText.text = tutStringiOS;
		}
		if(Options.SnuggleEnabled && transform.parent.name == "tutorialSign4")
		{
			bubbleText.text = "The zoo is straight\nahead... Gun it!"; 
		}
	}

	void HideBubble()
	{
		transform.localScale = new Vector3(.05f,.05f,.05f);
		renderer.enabled = false;
	}

	public void PopupBubble()
	{
		bubblePopped = true;
		renderer.enabled = true;
		float newScale = 2f;
		if( Utilities.platform == Platform.iPhone ) newScale = 3.5f;
		else if( Utilities.platform == Platform.iPhoneRetina ) newScale = 2.75f;
		iTween.ScaleTo(gameObject,iTween.Hash("scale",Vector3.one * newScale, "time", 0.5f, "ignoretimescale", true));
		iTween.MoveTo(gameObject,iTween.Hash("position",new Vector3(0.2f,0f,0.2f), "time", 0.5f, "ignoretimescale", true, "islocal", true));

		// realtimeSinceStartup ignores the time scale, so the 0.8-second guard in CloseBubble
		// still counts while the game is paused.
		timeOfBubblePopup = Time.realtimeSinceStartup;
		
		GameGUIController.singleton.HidePauseButton(true);

		//Turn off present planes
		GameObject[] bonusPlanes = GameObject.FindGameObjectsWithTag("bonusPlane");
		
		foreach(GameObject bonusPlane in bonusPlanes )
		{
			if(bonusPlane.animation != null)
				bonusPlane.animation.Stop();
			if(bonusPlane.renderer != null)
				bonusPlane.renderer.enabled = false;
		}
	}

	void Update()
	{
		if(Utilities.IsiOS || Utilities.IsMeeGo)
		{
			// Unlike the Space path, touches close the bubble without checking bubblePopped.
			foreach(Touch t in Input.touches)
			{
				if(t.phase == TouchPhase.Began)
				{
					CloseBubble();
				}
			}
		}
		else if (Input.GetKeyDown(KeyCode.Space) && bubblePopped == true)
			{
					CloseBubble();			
			}
		
		if( powerupEvent ) {
			powerupEvent = false;
			CloseBubble();
		}
	}
	
	public void CloseBubble() {
		// Calls within 0.8 real seconds of the popup are ignored. Once the bubble closes, the
		// reset time blocks further closes until the next popup.
		if(Time.realtimeSinceStartup - timeOfBubblePopup > 0.8f) {
			timeOfBubblePopup = float.MaxValue;
			TimeScaler.Resume();
			bubblePopped = false;
			GameGUIController.singleton.HidePauseButton(false);
		}
	}
}
