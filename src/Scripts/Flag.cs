/*
 * Ends the level when the car enters the flag's trigger: it ends the game, spawns fireworks scaled
 * by how far up the pole the car was, and tweens the flag up to that height. In the level editor
 * the flag returns to its start whenever edit mode is entered.
 */
using UnityEngine;

public class Flag : MonoBehaviour {
	public Transform flagT;
	public Renderer flagPoleRenderer;
	public FireworkSpawner fireworkSpawner;
	public Transform maxFlagHeightTransform;
	
	private Vector3 flagStartingLocalPosition;
	private float flagTop;
	private float flagBottom;
	
	void Awake()
	{
        CalculateFlagBounds();
		// Stored so the editor can put the flag back after a run has moved it.
		flagStartingLocalPosition = flagT.localPosition;
	}
	
	void Start()
	{
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;	
		}
	}

	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		if(editModeEntered)
		{
			flagT.localPosition = flagStartingLocalPosition;
		}
	}
	
	void OnDestroy()
	{
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;	
		}
	}
	
    void CalculateFlagBounds()
	{
		flagTop = flagPoleRenderer.bounds.max.y;
		flagBottom = flagPoleRenderer.bounds.min.y;
	}
	
	void OnTriggerEnter(Collider aCollider)
	{
		if (aCollider.gameObject.layer != Layers.carLayer )
		{
			return;
		}
		
		if (GameController.singleton.gameEventsEnabled)
		{
			GameController.singleton.EndGame();
	        if (Utilities.IsLevelEditor)
	        {
	            // Pole bounds are measured again in the editor, since the pole may have moved
	            // after Awake.
	            CalculateFlagBounds();    
	        }
			StartCoroutine(fireworkSpawner.SpawnFireworks(HeightPercent(aCollider.transform.position.y)));
			
			float hitHeight = aCollider.transform.position.y > flagTop ? flagTop : aCollider.transform.position.y;
			RaiseFlag(hitHeight);
		}
	}
	
	public void RaiseFlag(float hitHeight)
	{
		// A hit at y = 3 raises the flag to 5, unless maxFlagHeightTransform sits lower.
		float yVal = Mathf.Min(hitHeight + 2, maxFlagHeightTransform.position.y);
		
		Vector3 newFlagPos = new Vector3(flagT.position.x, yVal, flagT.position.z);
		iTween.MoveTo(flagT.gameObject, iTween.Hash( "position", newFlagPos, "time", 2f, "ignoretimescale", true ));
	}
	
	
	float HeightPercent(float yHeight)
	{
		// With a bottom of 0 and a top of 10, y = 5 gives 0.5; a car above the top gives more than
		// 1.
		return ((yHeight - flagBottom)/(flagTop - flagBottom));	
	}
}
