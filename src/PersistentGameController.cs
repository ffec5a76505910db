/*
 * Keeps a single controller alive across scene loads and raises SnuggleEvent when snuggle mode is
 * refreshed. Singleton finds the instance or creates one. Awake keeps the first instance and
 * destroys any later copy.
 */
using UnityEngine;

public class PersistentGameController : MonoBehaviour
{
	public delegate void SnuggleEventHandler();
	public event SnuggleEventHandler SnuggleEvent;
	
	public static PersistentGameController singleton;
	
	public static PersistentGameController Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(PersistentGameController)) as PersistentGameController;
				
				// Creates a controller when the scene has none, so Singleton returns an instance
				// instead of null.
				if (singleton == null)
				{
					GameObject go = new GameObject("PersistentGameController");
					singleton = go.AddComponent<PersistentGameController>();
				}
			}
			return singleton;
		}
	}
	
	void Awake()
	{
		if (singleton == null || singleton == this)
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// A later copy is destroyed along with its whole GameObject.
			Destroy(gameObject);
		}
	}
	
	void OnDestroy()
	{
		if (singleton == this)
		{
			singleton = null;
		}
	}
	
	public void SwapSnuggle()
	{
		Options.SnuggleEnabled = !Options.SnuggleEnabled;
		// Flips the flag first, so listeners read the new mode.
		RefreshSnuggleMode();
	}
	
	public void RefreshSnuggleMode()
	{
		if (SnuggleEvent != null)
		{
			SnuggleEvent();
		}
	}
}
