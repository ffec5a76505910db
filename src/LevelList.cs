/*
 * Abstract base for a scrollable level list that holds the shared scroll, inertia, selection and
 * tint state, and declares what a subclass must supply: laying out buckets, scrolling to a level,
 * fading in, animating unlocks and a scroll demo. Darkness and Alpha both rebuild the single
 * guiColor, so a tint and a fade combine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LevelList : MonoBehaviour
{
	/// <summary>
	/// Seconds used as the divisor of the inertia fraction that decays scroll velocity after
	/// release.
	/// </summary>
	protected const float inertiaDuration = 1.0f;
	protected LevelSelect levelSelect;
	public float scrollSpeedModifier;
	protected float scrollPosition, currentScrollPosition;
	protected float deltaPosition, lastPosition;
	protected List<Bucket> buckets;
	protected float scrollVelocity;
	protected float timeTouchPhaseEnded;
	private bool inputEnabled;
	protected bool mouseButtonDownObtained;
	protected bool draw;
	/// <summary>
	/// Running row index across all buckets; -1 matches no row, so nothing is highlighted.
	/// </summary>
	protected int selectedRow = -1;
	
	protected float darknessAmount;
	protected float alphaAmount;

	protected float totalScrollSize;
	
	public AudioClip clickSound;
	public AudioClip popSound;
	public GameObject unlockFX;
	
	protected Bucket bucketToAnimate;
	protected int levelIdxInAnimatedBucket;
	
	protected Color guiColor = new Color(1, 1, 1, 1);
	
	public static LevelList instance;
	
	public abstract void ScrollToLevel(int bucketIdx, int levelIdx, bool selectLevel, bool playAudio);
	
	public bool InputEnabled
	{
		get {
			if (GUIController.sharedInstance == null) {
				return inputEnabled;
			} else {
				return GUIController.sharedInstance.InputEnabled && inputEnabled;
			}
		}
		// Turning input off snapshots scrollPosition into currentScrollPosition, which the view is
		// then pinned to until input returns.
		set {
			inputEnabled = value;
			if (!inputEnabled) {
				currentScrollPosition = scrollPosition;
			}
		}
	}
	
	public virtual bool Draw
	{
		get {
			return draw;
		}
		set {
			draw = value;
		}
	}
	
	public virtual float Darkness
	{
		get {
			return darknessAmount;
		}
		set {
			darknessAmount = value;
			// Darkness 0.25 gives 0.75 for each of red, green and blue; alpha is kept, so a
			// running fade is untouched.
			guiColor = new Color(1 - darknessAmount, 1 - darknessAmount, 1 - darknessAmount, guiColor.a);
		}
	}
	
	public virtual float Alpha
	{
		get {
			return alphaAmount;
		}
		set {
			alphaAmount = value;
			guiColor = new Color(guiColor.r, guiColor.g, guiColor.b, alphaAmount);
		}
	}
	
	public abstract void SetBuckets(List<Bucket> _buckets, bool smaller);
	public abstract void SnuggleChangeLevelNames();
	public abstract void RefreshLastMedalAchieved(int selectedBucketIdx, int selectedLevelIdx);
	public abstract void ActivateInput();
	public abstract void ShowGUI();
	public abstract IEnumerator FadeIn();
	public abstract IEnumerator AnimateUnlockNewLevels();
	public abstract IEnumerator ScrollDemonstration();
}
