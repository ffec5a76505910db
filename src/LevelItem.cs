/*
 * Keeps one level entry's text, lock icon and medal renderers in step with two flags, locked and
 * visible.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour
{
	public TextMesh levelText;
	public Renderer levelTextRenderer;
	public Collider itemCollider;
	public Renderer medalRenderer;
	
	private bool locked;
	public Renderer lockRenderer;
	
	private bool visible = true;
	
	private const string lockedText = "Locked";
	
	public bool Locked
	{
		get {
			return locked;
		}
		set {
			locked = value;
			
			if (locked)
			{
				levelText.text = lockedText;
			}
			
			// The lock icon needs both flags, so setting Locked while hidden keeps it off until
			// Visible becomes true.
			lockRenderer.enabled = (visible && locked);
		}
	}
	
	public bool Visible
	{
		get {
			return visible;
		}
		set {
			visible = value;
			
			levelTextRenderer.enabled = visible;
			lockRenderer.enabled = (visible && locked);
			medalRenderer.enabled = visible;
		}
	}
}
