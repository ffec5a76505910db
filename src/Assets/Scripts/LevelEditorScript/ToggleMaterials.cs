/*
 * Sets the renderer's material to one of two assigned materials, chosen by a flag.
 */
using UnityEngine;

public class ToggleMaterials : MonoBehaviour
{
	public Material onMaterial;
	public Material offMaterial;
	
	public void SetMaterial(bool on)
	{
		renderer.material = on ? onMaterial : offMaterial;
	}
}
