/*
 * Replaces the renderer's materials with the snuggle set while snuggle mode is on, and puts the
 * originals back when it goes off. It applies the current mode at Start and then follows
 * SnuggleEvent.
 */
using UnityEngine;

public class SnuggleChanges : MonoBehaviour
{
	[System.Serializable]
	public class SnuggleMaterial
	{
		public Material mat;
	}
	
	public SnuggleMaterial[] snuggleMaterial;
	
	private Material[] replacedMaterials;
	
	void Start()
	{
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		SnuggleSwitchHandler();
	}
	
	void OnDestroy()
	{
		if (PersistentGameController.singleton != null)
		{
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}
	
	void SnuggleSwitchHandler()
	{
		if (Options.SnuggleEnabled)
		{
			Material[] mats = renderer.materials;
			if (replacedMaterials == null)
			{
				// Copies the originals only the first time, so a second "on" event doesn't save
				// the snuggle materials as the originals.
				replacedMaterials = (Material[])mats.Clone();
			}
			// Only the slots that both arrays cover are replaced.
			for (int i = 0; i < snuggleMaterial.Length && i < mats.Length; i++)
			{
				mats[i] = snuggleMaterial[i].mat;
			}
			// Reading renderer.materials returns a copy, so the edited array has to be assigned
			// back.
			renderer.materials = mats;
		}
		else if (replacedMaterials != null)
		{
			renderer.materials = replacedMaterials;
			replacedMaterials = null;
		}
	}
}
