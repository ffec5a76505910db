/*
 * Holds an item's preview texture and prefab, plus an alternate preview used when snuggle is
 * enabled.
 */
using UnityEngine;

[System.Serializable]
public class TabItem {

	public Texture2D preview;
    public GameObject prefab;
    public Texture2D snugglePreview;

}
