/*
 * Scrolls this renderer's texture horizontally by offsetAmount per second, wrapping the offset
 * with % 1.
 */
using UnityEngine;

public class CloudScroll : MonoBehaviour {
	public float offsetAmount = 0f;
	private float offset = 0f;
	private Material mat;
	
	void Awake()
	{
		mat = renderer.material;
	}
	
	void Update () {
		offset += offsetAmount * Time.deltaTime;
		offset %= 1f;
		mat.mainTextureOffset = new Vector2(offset, 0);
	}
}
