/*
 * Swaps this object's local position and scale between two inspector-set poses, smaller and
 * normal, applying them only when the requested size differs from the current one.
 */
using UnityEngine;

public class BoundsResizer : MonoBehaviour {
	Transform t;
	public Vector3 smallerLocalPos;
	public Vector3 smallerLocalScale;
	public Vector3 normalLocalPos;
	public Vector3 normalLocalScale;
	bool smallerSize = false;

	void Awake() {
		t = transform;
	}

	/// <summary>
	/// Returns true only on a real switch; since it starts at normal size, an early
	/// SwitchSizes(false) changes nothing.
	/// </summary>
	public bool SwitchSizes(bool smaller) {
		if (smaller != smallerSize) {
			smallerSize = smaller;
			t.localPosition = smallerSize ? smallerLocalPos : normalLocalPos;
			t.localScale = smallerSize ? smallerLocalScale : normalLocalScale;
			return true;
		}
		return false;
	}
}
