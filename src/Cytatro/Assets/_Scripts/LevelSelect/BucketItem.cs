/*
 * Shows or hides one level-list group header by switching its text and background renderers
 * together, leaving its level items as they are.
 */
using UnityEngine;
using System.Collections.Generic;

public class BucketItem : MonoBehaviour {
	
	public TextMesh bucketText;
	public Renderer bucketTextRenderer;
	public Renderer bucketBgRenderer;
	public List<LevelItem> levelItems;
	
	private bool visible = true;
	public bool Visible
	{
		get { return visible; }
		set
		{
			visible = value;
			bucketTextRenderer.enabled = visible;
			bucketBgRenderer.enabled = visible;
		}
	}
}
