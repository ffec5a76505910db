/*
 * Shows an on-screen marker while the baby is above the top of the view. The marker slides
 * sideways across the HUD to follow the baby. It is created lazily and destroyed once the baby
 * comes back into view, dies, or the editor enters edit mode.
 */
using UnityEngine;

public class BabyIndicator : MonoBehaviour
{
	public GameObject babyIndicator;
	private Immigrant immigrant;
	Camera hudCamera;
	Camera mainCam;
	GameObject bi;
	
	public bool trackBaby = false;
    void Awake()
    {
        hudCamera = GameObject.Find( "/HUD/HUDCamera" ).GetComponent<Camera>();
        mainCam = Camera.main;
        immigrant = GetComponent<Immigrant>();
    }
    
    void Start()
    {
        if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }
    }
    
    void HandleLevelEditorModeChanged (bool editModeEntered)
    {
        if (editModeEntered)
        {
            if (bi != null)
                Destroy(bi);
            Destroy(this);
        }
    }
    
    void OnDestroy()
    {
        if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
        {
            LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
        }
    }

	void CreateBabyIndicator()
	{
		trackBaby = true;
		bi = Instantiate(babyIndicator) as GameObject;
	}

	void Update()
	{
		// A viewport y above 1 means the position lies above the top edge of the main camera.
		if(mainCam.WorldToViewportPoint(transform.position).y > 1)//Not on screen
		{
			if(bi == null) {
				CreateBabyIndicator();
			}

			if(trackBaby && bi != null)
			{
				bi.renderer.enabled = true;
				
				float viewportX = mainCam.WorldToViewportPoint(transform.position).x;
				float z1 = hudCamera.ViewportToWorldPoint(new Vector3(0,1, 0)).z;
				float z2 = hudCamera.ViewportToWorldPoint(new Vector3 (1, 1, 0)).z;
				
				//Set X location
				Vector3 tempPos = bi.transform.position;
				// The baby's viewport x blends between the world z of the HUD's top-left and
				// top-right corners. For example, 0.5 lands halfway. Mathf.Lerp clamps t, so
				// off-screen x values keep the marker at an edge.
				tempPos.z = Mathf.Lerp(z1, z2, viewportX);
				bi.transform.position = tempPos;

			}
		}
		else if (bi != null)
		{
			Destroy(bi);
			bi = null;
			trackBaby = false;
		}
		 // A dead baby loses its marker even while it is still off-screen.
		 if (!immigrant.alive)
	        {
	            if (bi)
	            {
					Destroy(bi);
                }
				trackBaby = false;
	        }
	}
}
