/*
 * Runs the level-select tutorial as a chain of coroutines. Start blocks level-select input,
 * darkens the level list and fades the overlay in, then launches the first step. Each
 * DoTutorialStep fades out the previous step, plays its owlbertPopIn clip, and shows its sections
 * one by one. Update bobs the arrow and, when no step is running, starts the next step on a click
 * or touch. After the last step, EndTutorial restores input, fades the overlay out, saves the
 * shown flag and destroys this object.
 */
using System;
using UnityEngine;
using System.Collections;

public class LevelSelect_Tutorial : MonoBehaviour {

	public LevelSelect_Overlay overlay;
	
	public LevelSelect_TutorialStep[] tutorialSteps;
	public Transform owlbertParentT;
	public Renderer owlbertRenderer;
	public Animation owlbertAnimation;
	public Renderer arrowRenderer;
	private Transform arrowT;
	private float arrowMoveDistance = 0.4f;
	private Vector3 arrowMoveDirection = Vector3.zero;
	private Vector3 arrowStartingPosition;
	private float fadeTextDuration = 0.5f;
	private bool tutorialInProgress = false;
	private int tutorialStepIdx = 0;
	private bool tutorialStepInProgress = false;
	private LevelSelect_TutorialStep lastPlayedStep = null;

	public bool sendBrassMonkeyNotification;
	public static LevelSelect_Tutorial singleton;
	
	void Awake() {
		singleton = this;
		
		arrowT = arrowRenderer.transform;
	}
	
	IEnumerator Start() {
		if(tutorialInProgress) {
			Debug.LogError("Tutorial is already in progress. Someone shouldn't be calling StartTutorial!");
			yield break;
		}
		tutorialInProgress = true;
		
		// Sent only when the flag is set and both the detection instance and its iphone field are
		// present.
		if(sendBrassMonkeyNotification && BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null) {
			BrassMonkeyWebDetection.instance.SendString("LSTutorial");
		}
		
		LevelSelect.Singleton.playButtonGlowAnimation.Stop();
		
		GUIController.sharedInstance.LevelSelectInputEnabled = false;
		LevelList.instance.Darkness = 0.4f;
		
		overlay.ResetHighlightArea();
		
		owlbertRenderer.enabled = true;
		
		// Alpha rises by Time.deltaTime each frame, so reaching defaultAlpha takes about
		// defaultAlpha seconds. The exact value is then set after the loop.
		float alpha = 0f;
		overlay.SetAlpha(alpha);
		while(true) {
			alpha += Time.deltaTime;
			if(alpha > LevelSelect_Overlay.defaultAlpha) break;
			overlay.SetAlpha(alpha);
			yield return null;
		}
		overlay.SetAlpha(LevelSelect_Overlay.defaultAlpha);
		
		StartCoroutine(DoTutorialStep());
	}
	
	IEnumerator EndTutorial() {
		tutorialInProgress = false;
		
		GUIController.sharedInstance.LevelSelectInputEnabled = true;
		LevelList.instance.Darkness = 0f;
		
		owlbertRenderer.enabled = false;
		float alpha = LevelSelect_Overlay.defaultAlpha;
		while(true) {
			alpha -= Time.deltaTime;
			if(alpha < 0f) break;
			overlay.SetAlpha(alpha);
			yield return null;
		}
		overlay.SetAlpha(0f);
		overlay.Hide();
		
		LevelSelect.Singleton.playButtonGlowAnimation.Play();
		
		// The flag is written only once the tutorial has run to its end. The method is virtual, so
		// a subclass can override which pref gets written.
		SetPrefShown();
		
		if(sendBrassMonkeyNotification && BrassMonkeyWebDetection.instance != null && BrassMonkeyWebDetection.iphone != null) {
			BrassMonkeyWebDetection.instance.SendString("LevelSelect");
		}
		
		Destroy(gameObject);
	}
	
	virtual protected void SetPrefShown() {
		PlayerPrefs.SetInt("levelSelectTutorialShown", 1);
	}
	
	IEnumerator DoTutorialStep() {
		if(!tutorialInProgress) {
			yield break;
		}
		
		tutorialStepInProgress = true;

		// An index past the end gives null, which later ends the tutorial.
		LevelSelect_TutorialStep currentStep = tutorialStepIdx < tutorialSteps.Length ? tutorialSteps[tutorialStepIdx] : null;

		// A step with a non-empty platform list runs only if the list holds the current platform
		// or Platform.All. Otherwise the index advances and a fresh coroutine takes the next step.
		// Leaderboard steps are skipped the same way when Game Center is unavailable.
		if(currentStep != null && currentStep.platforms != null && currentStep.platforms.Length > 0) {
			bool platformFound = false;
			for(int j = 0; j < currentStep.platforms.Length; j++) {
				if(currentStep.platforms[j] == Utilities.platform || currentStep.platforms[j] == Platform.All) {
					platformFound = true;
					break;
				}
			}

			if(!platformFound) {
				tutorialStepInProgress = false;
				tutorialStepIdx++;
				StartCoroutine(DoTutorialStep());
				yield break;
			}
		}

		if(currentStep != null && currentStep.leaderboardStep) {

			if (Options.GameCenterAvailable) {
				LevelSelect.Singleton.FindAndChangeToLevel("In The Groove");
			} else {
				tutorialStepInProgress = false;
				tutorialStepIdx++;
				StartCoroutine(DoTutorialStep());
				yield break;
			}
		}

		// All of this runs in parallel for fadeTextDuration. The previous step's text fades and is
		// destroyed, and the arrow fades and is hidden. The highlight resets if the previous
		// step's last section used one.
		if(lastPlayedStep != null) {
			if(arrowRenderer.enabled) {
				StartCoroutine(FadeRenderer(arrowRenderer, 1f, 0f, fadeTextDuration, true, false));
			}
			
			for(int i = 0; i < lastPlayedStep.sections.Length; i++) {
				StartCoroutine(FadeRenderer(lastPlayedStep.sections[i].textMesh.renderer, 1f, 0f, fadeTextDuration, false, true));
			}
			
			if(lastPlayedStep.LastSection.colliderForBounds != null) {
				overlay.ResetHighlightArea();
			}
			
			yield return new WaitForSeconds(fadeTextDuration);
			
			// The previous pop-in clip plays backwards from its end only when the next step uses a
			// different clip, or there is no next step. A shared clip stays in place and is not
			// replayed below.
			if(lastPlayedStep.owlbertPopIn != null && (currentStep == null || lastPlayedStep.owlbertPopIn != currentStep.owlbertPopIn)) {
				AnimationState lastPopState = owlbertAnimation[lastPlayedStep.owlbertPopIn.name];
				lastPopState.speed = -1f;
				lastPopState.normalizedTime = 1f;
				owlbertAnimation.Play(lastPlayedStep.owlbertPopIn.name);
				yield return new WaitForSeconds(lastPlayedStep.owlbertPopIn.length);
			}
		}
		
		if(currentStep == null) {
			tutorialStepInProgress = false;
			StartCoroutine(EndTutorial());
			yield break;
		}

		if(currentStep.changeToTrophyLevel) {
			LevelSelect.Singleton.FindAndChangeToLevel(Utilities.platform == Platform.WebPlayer ? "Land Of Twilight" : "See Me Rollin'");
		}
		
		if(currentStep.owlbertPopIn != null && (lastPlayedStep == null || lastPlayedStep.owlbertPopIn != currentStep.owlbertPopIn)) {
			AnimationState popState = owlbertAnimation[currentStep.owlbertPopIn.name];
			popState.speed = 1f;
			popState.normalizedTime = 0f;
			owlbertAnimation.Play(currentStep.owlbertPopIn.name);
			yield return new WaitForSeconds(currentStep.owlbertPopIn.length);
		}
		
		// Handles each section in order. It may fade the old arrow out first, then sets or clears
		// the highlight and places the arrow on the section's arrowT pose. It then fades the text
		// in, may run the level-list scroll demo, and waits textDelay or until input.
		for(int i = 0; i < currentStep.sections.Length; i++) {
			LevelSelect_TutorialStepSection section = currentStep.sections[i];
			
			if(section.hidePreviousArrow && arrowRenderer.enabled) {
				yield return StartCoroutine(FadeRenderer(arrowRenderer, 1f, 0f, fadeTextDuration, true, false));
			}
			
			if(section.colliderForBounds == null) {
				overlay.ResetHighlightArea();
			} else {
				overlay.SetHighlightArea(section.highlightType, section.colliderForBounds.bounds);
			}
			
			if(section.showArrow) {
				if(!arrowRenderer.enabled) {
					arrowRenderer.enabled = true;
					StartCoroutine(FadeRenderer(arrowRenderer, 0f, 1f, fadeTextDuration, false, false));
				}
				arrowStartingPosition = section.arrowT.localPosition;
				// The section's forward direction is turned into the arrow parent's space, so
				// Update bobs the arrow along that line.
				arrowMoveDirection = arrowT.parent.InverseTransformDirection(section.arrowT.forward);
				
				arrowT.localPosition = arrowStartingPosition;
				arrowT.localEulerAngles = section.arrowT.localRotation.eulerAngles;
			}

			yield return StartCoroutine(FadeRenderer(section.textMesh.renderer, 0f, 1f, fadeTextDuration, false, false));

			if(section.scrollLevelList) {
				yield return LevelList.instance.StartCoroutine(LevelList.instance.ScrollDemonstration());
			}

			yield return StartCoroutine(WaitForSecondsInterruptable(section.textDelay));
		}
		
		// Reached only with a non-null currentStep, so tutorialStepIdx is in range here.
		lastPlayedStep = tutorialSteps[tutorialStepIdx];
		tutorialStepIdx++;
		tutorialStepInProgress = false;
	}
	
	/// <summary>
	/// Ends at the deadline, on the first frame the left mouse button goes down, or on any frame
	/// the remote iphone reports a touch.
	/// </summary>
	IEnumerator WaitForSecondsInterruptable(float delay) {
		float endTime = Time.time + delay;
		while(Time.time < endTime) {
			if(Input.GetMouseButtonDown(0)) break;
			if(BrassMonkeyWebDetection.iphone != null && BrassMonkeyWebDetection.iphone.touches.Length > 0) {
				break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Changes the renderer's own material instance. Mathf.Lerp clamps its fraction, so the frame
	/// where elapsed time passes duration sets alpha exactly to targetAlpha before the loop exits.
	/// </summary>
	IEnumerator FadeRenderer(Renderer rend, float startAlpha, float targetAlpha, float duration, 
			bool hideOnComplete, bool destroyOnComplete) {
		rend.enabled = true;
		Material mat = rend.material;
		Color c = mat.color;
		float alpha = startAlpha;
		mat.color = c;
		float startTime = Time.time;
		while(true) {
			float percentage = (Time.time - startTime) / duration;
			alpha = Mathf.Lerp(alpha, targetAlpha, percentage);
			c.a = alpha;
			mat.color = c;
			
			if(percentage > 1f) break;
			yield return null;
		}
		
		if(hideOnComplete) {
			rend.enabled = false;
		}
		
		if(destroyOnComplete) {
			Destroy(rend.gameObject);
		}
	}
	
	void Update() {
		if(!tutorialInProgress) return;

		if(arrowRenderer.enabled) {
			// PingPong(Time.time * 2, 1) runs 0 to 1 and back each second, and SmoothStep eases
			// that into -1..1. The arrow therefore moves up to 0.4 units either side of its start,
			// passing through it at the midpoint.
			float s = Mathf.SmoothStep(-1f, 1f, Mathf.PingPong(Time.time * 2f, 1f)) * arrowMoveDistance;
			arrowT.localPosition = arrowStartingPosition + s * arrowMoveDirection;
		}
		
		if(tutorialStepInProgress) {
			return;
		}

		// Input starts a step only after the first, which Start launches itself. The
		// tutorialStepInProgress check above keeps a click from running two steps at once.
		if(Input.GetMouseButtonDown(0) && tutorialStepIdx != 0) {
			StartCoroutine(DoTutorialStep());
			return;
		}
			
		if(BrassMonkeyWebDetection.iphone != null && BrassMonkeyWebDetection.iphone.touches.Length > 0 && tutorialStepIdx != 0) {
			StartCoroutine(DoTutorialStep());
			return;
		}
	}
}

[Serializable]
public class LevelSelect_TutorialStep {
	public Platform[] platforms;
	public AnimationClip owlbertPopIn;
	public LevelSelect_TutorialStepSection[] sections;
	
	public bool leaderboardStep;
	public bool changeToTrophyLevel;
	
	/// <summary>
	/// Both accessors need at least one section, and DoTutorialStep reads LastSection of every step
	/// it has played.
	/// </summary>
	public LevelSelect_TutorialStepSection FirstSection { get { return sections[0]; } }
	public LevelSelect_TutorialStepSection LastSection { get { return sections[sections.Length - 1]; } }
}

[Serializable]
public class LevelSelect_TutorialStepSection {
	public TextMesh textMesh;
	public float textDelay;
	
	public bool showArrow;
	public bool hidePreviousArrow;
	public Transform arrowT;
	
	public HighlightType highlightType;
	public BoxCollider colliderForBounds;
	
	public bool scrollLevelList;
}
