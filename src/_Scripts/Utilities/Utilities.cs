/*
 * Static helpers shared across scenes. The platform is detected once and cached, and the scene
 * checks compare Application.loadedLevelName against fixed names. The class also has in-place
 * insertion sorts, child-by-tag queries, waits measured in real time and parsers for
 * comma-separated vectors. The rest convert bounds to GUI rects, bucket the screen's aspect ratio,
 * and edit material colours. None of the helpers keep state except the platform cache and the
 * testing flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class Utilities
{
	/// <summary>
	/// Set by the first read of platform so later reads return calculatedPlatform without checking
	/// Application.platform again.
	/// </summary>
	private static bool platformCalculated = false;
	private static Platform calculatedPlatform;
	public static bool usePlayerPrefForTesting = false;
	
	private const float ratioTolerance = 0.03f;
	
	public static Platform platform
	{
		get
		{
			if (!platformCalculated)
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
				}
				else if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
				{
					calculatedPlatform = Platform.WebPlayer;
				}
				else if(Application.platform == RuntimePlatform.MeeGoPlayer)
				{
					calculatedPlatform = Platform.MeeGoNokia;
				}
				else
				{
					calculatedPlatform = Platform.Standalone;
				}
				
				platformCalculated = true;
			}
			
			return calculatedPlatform;
		}
	}
	
	public static bool IsGameLevel
	{
		get { return Application.loadedLevelName == "GameLevel"; }
	}
	
	public static bool IsiOS
	{
		get { return platform == Platform.iPad || platform == Platform.iPhone || platform == Platform.iPhoneRetina; }
	}
	
	public static bool IsMeeGo
	{
		get { return platform == Platform.MeeGoNokia; }
	}
	
	public static bool IsLevelEditor
	{
		get { return Application.loadedLevelName == "LevelEditorScene"; }
	}
	
	public static bool IsMainMenu
	{
		get { return Application.loadedLevelName == "MainMenu"; }
	}
	
	public static bool IsBrassMonkeyController
	{
		get { return Application.loadedLevelName == "BrassMonkeyController"; }
	}
	
	public static bool ReadAndWriteUsingXML
	{
		get
		{
			// Web players never use XML, and the testing flag forces the PlayerPrefs path on other
			// platforms as well.
			if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
				return false;
			
			if (usePlayerPrefForTesting)
				return false;
			
			return true;
		}
	}
	
	public static bool IsLevelEditorMenu
	{
		get
		{
			return Application.loadedLevelName == "LevelEditorMenu";
		}
	}
	
	//insertion sort
	public static float[] Sort(float[] array)
	{
		// Sorts in place and returns the same array. For example, [3,1,2]: key 1 shifts 3 right
		// and lands at 0, giving [1,3,2]; key 2 shifts 3 and stops at 1, giving [1,2,3]. Equal
		// values are never shifted, so their order is kept.
		float key = 0f;
		int j = 0;
		bool done = false;
		for(int i = 1; i < array.Length; i++)
		{
			key = array[i];
			j = i - 1;
			done = false;
			
			do
			{
				// j is at least 0 on entry because i starts at 1; the loop stops once j drops
				// below 0 or a value no larger than key is found.
				if(array[j] > key)
				{
					array[j + 1] = array[j];
					j--;
					
					if(j < 0)
						done = true;
				}
				else
				{
					done = true;
				}
				
			}while(!done);
			
			array[j + 1] = key;
		}
		
		return array;
	}
	
	/// <summary>
	/// Same insertion sort as Sort, ordered by the x component only; y is carried along.
	/// </summary>
	public static Vector2[] SortVector2ByX(Vector2[] array)
	{
		Vector2 key = Vector2.zero;
		int j = 0;
		bool done = false;
		for(int i = 1; i < array.Length; i++)
		{
			key = array[i];
			j = i - 1;
			done = false;
			
			do
			{
				if(array[j].x > key.x)
				{
					array[j + 1] = array[j];
					j--;
					
					if(j < 0)
						done = true;
				}
				else
				{
					done = true;
				}
				
			}while(!done);
			
			array[j + 1] = key;
		}
		
		return array;
	}

	/// <summary>
	/// Same insertion sort ordering objects by world z; every element must be non-null, since each
	/// is read through transform.
	/// </summary>
	public static GameObject[] SortGroundTiles(GameObject[] array)
	{
		GameObject key = null;
		int j = 0;
		bool done = false;
		for(int i = 1; i < array.Length; i++)
		{
			key = array[i];
			j = i - 1;
			done = false;
			
			do
			{
				if(array[j].transform.position.z > key.transform.position.z)
				{
					array[j + 1] = array[j];
					j--;
					
					if(j < 0)
						done = true;
				}
				else
				{
					done = true;
				}
				
			}while(!done);
			
			array[j + 1] = key;
		}
		
		return array;
	}

	/// <summary>
	/// Checks only direct children, and matches any tag that contains the given text, so "Ground"
	/// also matches "GroundEdge".
	/// </summary>
	public static List<GameObject> GetChildrenWithTagContains(Transform t, string tag)
	{
		List<GameObject> children = new List<GameObject>(t.childCount);
		
		foreach (Transform child in t)
		{
			if (child.tag.Contains(tag))
				children.Add(child.gameObject);
		}
		
		return children;
	}
	
	/// <summary>
	/// Direct children whose tag equals the given tag exactly.
	/// </summary>
	public static List<GameObject> GetChildrenWithTag(Transform t, string tag)
	{
		List<GameObject> children = new List<GameObject>(t.childCount);
		
		foreach(Transform child in t)
		{
			if (child.CompareTag(tag))
				children.Add(child.gameObject);
		}
		
		return children;
	}
	
	/// <summary>
	/// Measures with realtimeSinceStartup, so the delay runs even when timeScale is 0.
	/// </summary>
	public static IEnumerator DelayedToggleGUITexture(GUITexture guiTexture, bool _enabled, float delay)
	{
		float startTime = Time.realtimeSinceStartup;
		
		while(Time.realtimeSinceStartup - startTime < delay)
		{
			yield return null;
		}
		
		guiTexture.enabled = _enabled;
	}
	
	public static IEnumerator WaitForRealtime(float waitTime)
	{
		float startTime = Time.realtimeSinceStartup;
		
		while(Time.realtimeSinceStartup - startTime < waitTime)
		{
			yield return null;
		}
	}
	
	public static IEnumerator WaitForFakeRealtime(float waitTime)
	{
		float accumulatedTime = 0f;
		
		while(accumulatedTime < waitTime)
		{
			// Divides out timeScale to turn scaled frame time back into real time; for example,
			// timeScale 0.5 and deltaTime 0.01 add 0.02. The 0.01 floor avoids division by zero.
			accumulatedTime += Time.deltaTime / Mathf.Max(Time.timeScale, .01f);
			yield return null;
		}
	}
	
	/// <summary>
	/// Walks up the hierarchy recursively and returns the ancestor (or child itself) whose parent
	/// is otherTransform, or null when a root is reached first.
	/// </summary>
	public static Transform FindParentThatIsChildOfOtherTransform(Transform child, Transform otherTransform)
	{
		if (child.parent == otherTransform)
			return child;
		
		if (child.parent == null)
			return null;
		
		return FindParentThatIsChildOfOtherTransform(child.parent, otherTransform);
	}
	
	public static Rect BoundsYZToScreenRect(Bounds bounds, Camera cam)
	{
		Vector2 bl = cam.WorldToScreenPoint(bounds.min);
		Vector2 tr = cam.WorldToScreenPoint(bounds.max);
		
		// Takes the left-most x and top-most y, whatever the order the corners project in.
		float x = (bl.x < tr.x) ? bl.x : tr.x;
		float y = (tr.y > bl.y) ? tr.y : bl.y;
		
		// Screen points count y from the bottom and GUI rects count it from the top. For example,
		// with a screen height of 600, a top edge at y 400 becomes rect y 200.
		Rect boundsRect = new Rect(x, Screen.height - y, Mathf.Abs(tr.x - bl.x), Mathf.Abs(tr.y - bl.y));
		
		return boundsRect;
	}
	
	public static Bounds GetBoundsContainingRenderers(Renderer[] renderers)
	{
		// The array must hold at least one renderer; bounds start from the first and grow to
		// enclose the rest.
		Bounds bounds = renderers[0].bounds;
		
		for (int i=1; i < renderers.Length; i++)
		{
			bounds.Encapsulate(renderers[i].bounds);
		}
		
		return bounds;
	}
	
	public static Vector3 ParseVector3(string value)
	{
		// Invariant culture means "1.5,2,3" parses with a dot decimal separator in any locale. A
		// wrong value count logs and returns zero, and non-numeric parts make float.Parse throw.
		string[] values = value.Split(',');
		
		if (values.Length != 3)
		{
			Debug.Log("There needs to be 3 comma delimited values for " + value + " to be parsed into a Vector3. Returning Vector3.zero");
			return Vector3.zero;
		}
			
		return new Vector3(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
	}

	public static Vector2 ParseVector2(string value)
	{
		string[] values = value.Split(',');
		
		if (values.Length != 2)
		{
			Debug.Log("There needs to be 2 comma delimited values for " + value + " to be parsed into a Vector2. Returning Vector2.zero");
			return Vector2.zero;
		}
			
		return new Vector2(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture));
	}
	
	public static float Vector3SqrDistance(Vector3 vec1, Vector3 vec2)
	{
		return (vec2 - vec1).sqrMagnitude;
	}
	
	public static bool IsValidEmail(string email)
	{
		string pattern = @"^[-a-zA-Z0-9][-.a-zA-Z0-9]*@[-.a-zA-Z0-9]+(\.[-.a-zA-Z0-9]+)*\.
	    (com|edu|info|gov|int|mil|net|org|biz|name|museum|coop|aero|pro|tv|[a-zA-Z]{2})$";
		
		// IgnorePatternWhitespace stops the pattern's line break and indentation from being
		// matched as text.
		System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
		
		bool returnBool = false;
		
		if (string.IsNullOrEmpty(email))
		{ 
			returnBool = false; 
		}
		else
		{
			returnBool = regex.IsMatch(email);
		}
		
		return returnBool;
	}
	
	public static void WebDebugLog(string log)
	{
		// Wraps the text in a console.log(...) call written as plain log text.
		Debug.Log("console.log(\"[Unity] " + log + "\")");
	}
	
	public static void GoToURL(string url)
	{
		// Backslashes are escaped first so the backslashes added for quotes and newlines are not
		// doubled; the result is placed inside a double-quoted script string.
		string safeUrl = (url ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r");
		Application.ExternalEval("window.location.href = \"" + safeUrl + "\";");
	}
	
	public static void OpenURLWithModalDialogOnStandalone(string url)
	{
		// On desktop players in fullscreen, the game leaves fullscreen and shows a dialog
		// explaining how to return before the browser opens.
		if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			if (Screen.fullScreen)
			{
				Screen.fullScreen = false;
				GUIDialogs.Singleton.EnableModalDialog("Attention", "A webpage has been opened in your browser. " +
															(Application.platform == RuntimePlatform.OSXPlayer ? "Hit Cmd+F when you come back to re-enter fullscreen mode." : "Hit Alt+Enter when you come back to re-enter fullscreen mode."));
			}
		}
		
		Application.OpenURL(url);
	}
	
	public static AspectRatios GetAspectRatio()
	{
		float w = (float)Screen.width;
		float h = (float)Screen.height;
		float ratio = w / h;
		
		// An exact match within ratioTolerance wins; 1024x768 (1.3333) gives 4:3 and 1280x720
		// (1.7778) gives 16:9.
		if (Mathf.Abs(1.333f - ratio) < ratioTolerance)
			return AspectRatios.fourByThree;
		
		if (Mathf.Abs(1.777f - ratio) < ratioTolerance)
			return AspectRatios.sixteenByNine;
		
		if (Mathf.Abs(1.6f - ratio) < ratioTolerance)
			return AspectRatios.sixteenByTen;
		
		// Otherwise the nearest ratio is used. For example, 1280x1024 (1.25) differs by 0.083,
		// 0.527 and 0.35, so it maps to 4:3. Ties fall through to 4:3.
		float dif1 = Mathf.Abs(1.333f - ratio);
		float dif2 = Mathf.Abs(1.777f - ratio);
		float dif3 = Mathf.Abs(1.6f - ratio);
		
		if (dif2 < dif1 && dif2 < dif3)
			return AspectRatios.sixteenByNine;
		
		if (dif3 < dif1)
			return AspectRatios.sixteenByTen;
		
		return AspectRatios.fourByThree;
	}
	
	public static void SetMaterialColor(Material mat, float color)
	{
		// Color is a struct, so it is copied, edited and assigned back. Red, green and blue all
		// get the same grey level and alpha is kept.
		Color matColor = mat.color;
		matColor.r = color;
		matColor.g = color;
		matColor.b = color;
		mat.color = matColor;
	}
	
	public static void SetMaterialAlpha(Material mat, float alpha)
	{
		Color matColor = mat.color;
		matColor.a = alpha;
		mat.color = matColor;
	}
}

/// <summary>
/// Serializable so instances can be stored on components and edited in the inspector.
/// </summary>
[System.Serializable]
public class VectorTransformPair
{
	public Vector3 vec;
	public Transform t;
	
	public VectorTransformPair(Vector3 vector, Transform transform)
	{
		vec = vector;
		t = transform;
	}
}
