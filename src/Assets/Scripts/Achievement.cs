/*
 * Records achievement progress in PlayerPrefs and starts a display coroutine for each achievement
 * earned. The public EarnAchievement overloads drop non-editor achievements while in the level
 * editor. They then send the value to string storage or to integer storage, where the save style
 * decides whether the value replaces, adds to or subtracts from the stored count. Newly earned IDs
 * and values are also appended to '%'-separated delay strings. While a display is in progress,
 * types wait in queuedAchievements and Update starts them one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Achievement : MonoBehaviour {
	private GameObject achievementPlane;
	public TextMesh achievementText;
	private bool achievementDisplayInProgress = false;
	public static Achievement singleton;
	private float downPos = 8f;
	private float upPos = 12f;
	/// <summary>
	/// Pending types, used as a stack: Update takes from the end, so the most recently queued type
	/// shows first. Types already present are not added twice.
	/// </summary>
	private List<AchievementTypes> queuedAchievements = new List<AchievementTypes>();
	
	public void Awake()
	{
		singleton = this;
	}
	
	public void Start () {
		achievementPlane = gameObject;
		// Only one platform check can match, so downPos ends as 8, 7.5 or 7.3.
		if(Utilities.platform == Platform.iPhone)
		{
			downPos = 7.5f;
		}
		if(Utilities.platform == Platform.iPhoneRetina)
		{
			downPos = 7.3f;
		}
		// In the level editor the object is placed at x = 105, with y and z kept.
		if(Utilities.IsLevelEditor) {
			Vector3 pos = transform.position;
			pos.x = 105;
			transform.position = pos;
		}
	}
	
	public void Update ()
	{
		if(queuedAchievements.Count < 1)
		{
			return;
		}
		if(!achievementDisplayInProgress && queuedAchievements.Count > 0)
		{
			// Takes the last entry, so with [flipAchievement, highFlier] queued, highFlier is
			// shown first.
			AchievementTypes type = queuedAchievements[queuedAchievements.Count - 1];
			queuedAchievements.RemoveAt(queuedAchievements.Count - 1);
			// Started by name so the type can be passed as the coroutine's single argument.
			StartCoroutine("DisplayAchievement", type);
		}
	}
	
	public void EarnAchievement(AchievementTypes type, string str)
	{
		// If playing the level editor, only get achievements that are actually related to the level editor itself.
		if(Utilities.IsLevelEditor && type != AchievementTypes.createLevelAchievement && type != AchievementTypes.submitLevelAchievement)
		{
			return;
		}
		StoreAchievementString(type, str);
	}
	
	/// <summary>
	/// Defaults to IfHigher, so a lower or equal value never overwrites the stored one.
	/// </summary>
	public void EarnAchievement(AchievementTypes type, int num)
	{
		// If playing the level editor, only get achievements that are actually related to the level editor itself.
		if(Utilities.IsLevelEditor && type != AchievementTypes.createLevelAchievement && type != AchievementTypes.submitLevelAchievement)
		{
			return;
		}
		StoreAchievementInt(type, num, AchievementSaveStyles.IfHigher);
	}
	
	public void EarnAchievement(AchievementTypes type, int num, AchievementSaveStyles style)
	{
		// If playing the level editor, only get achievements that are actually related to the level editor itself.
		if(Utilities.IsLevelEditor && type != AchievementTypes.createLevelAchievement && type != AchievementTypes.submitLevelAchievement)
		{
			return;
		}
		StoreAchievementInt(type, num, style);
	}
	
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so any positive num earns a fresh
	/// achievement while zero or a negative does nothing. A repeat with the same or a lower value
	/// changes nothing and shows nothing.
	/// </summary>
	private void StoreAchievementInt(AchievementTypes type, int num)
	{
		if(num > PlayerPrefs.GetInt(type.ToString()))
		{
			PlayerPrefs.SetInt(type.ToString(), num);
			// Splitting an empty string gives one empty entry, so the first append makes a leading
			// '%', e.g. "%flipAchievement" and "%1".
			string newIDString = PlayerPrefs.GetString("gcAchievementDelayID");
			string[] idArray = newIDString.Split('%');
			bool inArray = false;
			foreach(var id in idArray)
			{
				if(id == type.ToString())
				{
					inArray = true;
					break;
				}
			}
			// IDs and values are appended together, so the nth ID lines up with the nth value. An
			// ID already listed keeps its first value there while the int key still rises.
			if(!inArray)
			{
				PlayerPrefs.SetString("gcAchievementDelayID", newIDString + "%" + (type.ToString()));
				PlayerPrefs.SetString("gcAchievementDelayVal", PlayerPrefs.GetString("gcAchievementDelayVal") + "%" + num);
			}
			if(!achievementDisplayInProgress)
			{
				StartCoroutine("DisplayAchievement", type);
			}else if(!queuedAchievements.Contains(type))
			{
				queuedAchievements.Add(type);
			}
		}
	}
	
	private void StoreAchievementInt(AchievementTypes type, int num, AchievementSaveStyles style)
	{
		// Adds num to the stored total or subtracts it, then tests the new total against the
		// rolling thresholds. No display is started for the counter itself.
		if(style == AchievementSaveStyles.Additive || style == AchievementSaveStyles.Subtractive)
		{
			if(style == AchievementSaveStyles.Additive)
			{
				PlayerPrefs.SetInt(type.ToString(), PlayerPrefs.GetInt(type.ToString()) + num);
			}else
			{
				PlayerPrefs.SetInt(type.ToString(), PlayerPrefs.GetInt(type.ToString()) - num);
			}
			int testNum = PlayerPrefs.GetInt(type.ToString());
			CheckIfRollingAchievementEarned(type, testNum, style);
		}else if(style == AchievementSaveStyles.IfHigher)
		{
			StoreAchievementInt(type, num);
		}else
		{
			print ("Achievement Error: Save style not recognized.");
		}
	}
	
	/// <summary>
	/// Strings are overwritten with no comparison, so every call shows or queues the type again,
	/// unlike the IfHigher path.
	/// </summary>
	private void StoreAchievementString(AchievementTypes type, string str)
	{
		PlayerPrefs.SetString(type.ToString(), str);
		if(!achievementDisplayInProgress)
		{
			StartCoroutine("DisplayAchievement", type);
		}else if(!queuedAchievements.Contains(type))
		{
			queuedAchievements.Add(type);
		}
	}
	
	/// <summary>
	/// Thresholds use exact equality: 9 plus 1 reaches 10 and earns fuzzyCatchAchievement10, but 9
	/// plus 2 jumps to 11 and earns nothing. Each threshold achievement is saved as 1 through
	/// IfHigher, so it is displayed only the first time. Any other type prints a message and
	/// returns false.
	/// </summary>
	private bool CheckIfRollingAchievementEarned(AchievementTypes type, int num, AchievementSaveStyles style)
	{
		if(type == AchievementTypes.fuzzyCatchAchievement)
		{
			if(num == 10)
			{
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement10, 1);
				return true;
			}else if(num == 50)
			{
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement50, 1);
				return true;
			}else if(num == 200)
			{
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement200, 1);
				return true;
			}
			return false;
		}else
		{
			print ("Unrecognized rollingachievement");
		}
		return false;
	}
	
	/// <summary>
	/// Started by name from Update and the store methods; it yields one frame and ends.
	/// </summary>
	private IEnumerator DisplayAchievement(AchievementTypes type)
	{
		yield return null;
	}
	
	/// <summary>
	/// Resets 14 integer keys to 0; the gcAchievementDelayID and gcAchievementDelayVal strings and
	/// any queued displays are left as they are.
	/// </summary>
	public static void ClearAllAchievements()
	{
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement10.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement50.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement200.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.flipAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.longWheelieAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.highFlier.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyRun.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.massacreAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.medals50Achievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.medals100Achievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.medalsAllAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.createLevelAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.submitLevelAchievement.ToString(), 0);
	}
	
	/// <summary>
	/// Counts with Time.realtimeSinceStartup, so the wait follows wall-clock time whatever
	/// Time.timeScale is.
	/// </summary>
	private IEnumerator WaitFor(float waitTime)
 	{
 	    float startTime = Time.realtimeSinceStartup;
 	    while(Time.realtimeSinceStartup - startTime < waitTime)
 	    {
 	        yield return null;
 	    }
 	}
}
