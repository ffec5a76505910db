/*
 * Keeps a list of immigrants currently inside the cargo trigger. Entering marks an immigrant alive
 * and caught, switches on its in-cargo physics and adds it to the list without duplicates. Leaving
 * removes it and switches that physics off if it still lives. In the level editor, entering edit
 * mode forces every immigrant that is not exactly a Baby into the cargo.
 */
using System.Collections.Generic;
using UnityEngine;



public class CargoTrigger : MonoBehaviour {
	
	
	List<Immigrant> inCargoImmigrants;
	
	public int InCargoImmigrantCount
	{
		get
		{
			return inCargoImmigrants.Count;	
		}
	}
	
	void Awake()
	{
		// The starting capacity of 12 is only a hint; the list grows if more immigrants enter.
		inCargoImmigrants = new List<Immigrant>(12);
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
		if(editModeEntered)
		{
			ForceEnterCargo();
		}
	}
    
    void OnDestroy()
    {
        if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
        {
            LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
        }
    }
	
	void OnTriggerExit(Collider col)
	{
		if(!GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		
	    if (col.gameObject.layer == Layers.immigrantLayer)
	    {
	        Immigrant immigrant = col.GetComponent<Immigrant>();
			inCargoImmigrants.Remove(immigrant);
			// Dead immigrants are dropped from the list but keep their in-cargo physics.
			if(!immigrant.alive)
			{
				return;
	        }
             
			immigrant.ToggleInCargoPhysics(false);
	    }
	}
	
	void OnTriggerEnter (Collider col)
	{
		if(!GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		
	    if (col.gameObject.layer == Layers.immigrantLayer)
	    {
            Immigrant immigrant = col.GetComponent<Immigrant>();
			
			// An immigrant entering the trigger is treated as alive again before it is reported
			// caught.
			immigrant.alive = true;
            ImmigrantManager.Singleton.ImmigrantCaught(immigrant, false);
            			
			immigrant.ToggleInCargoPhysics(true);
						
			if(!inCargoImmigrants.Contains(immigrant))
			{
				inCargoImmigrants.Add(immigrant);
			}
	    }
	}
	
	void ForceEnterCargo()
	{
		foreach (Immigrant immigrant in ImmigrantManager.Singleton.AllImmigrants) {
			// This is an exact type match, so only Baby itself is skipped, not types derived from
			// it.
			if(immigrant.GetType() == typeof(Baby))
			{
				continue; // don't start the game with all the babies
			}
			ImmigrantManager.Singleton.ImmigrantCaught(immigrant, true);
			// The leave time is set to the maximum float value for immigrants placed by force.
			immigrant.timeLeftCargo = float.MaxValue;
			immigrant.ToggleInCargoPhysics(true);
			
			if(!inCargoImmigrants.Contains(immigrant))
			{
				inCargoImmigrants.Add(immigrant);
			}
		}
	}
}
