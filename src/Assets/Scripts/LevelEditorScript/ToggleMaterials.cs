using UnityEngine;

// Shows the on or off material on this object's renderer (the level editor's scroll arrows).
public class ToggleMaterials : MonoBehaviour
{
	public Material onMaterial;
	public Material offMaterial;
	
	public void SetMaterial(bool on)
	{
		renderer.material = on ? onMaterial : offMaterial;
	}
}
