/*
 * Sets the renderer's material from a list of platform and material pairs.
 */
using UnityEngine;

public class PlatformSpecifics : MonoBehaviour
{
	[System.Serializable]
	public class MaterialPerPlatform
	{
		public Platform platform;
		public Material material;
		
		public MaterialPerPlatform(Platform platform, Material material)
		{
			this.platform = platform;
			this.material = material;
		}
	}
	
	public MaterialPerPlatform[] materialPerPlatform;
	
	public void ApplyMaterial(Platform platform)
	{
		// The first matching entry wins. With no match the material stays as it was, and All only
		// matches itself.
		foreach (MaterialPerPlatform entry in materialPerPlatform)
		{
			if (entry != null && entry.platform == platform)
			{
				renderer.material = entry.material;
				return;
			}
		}
	}
}
