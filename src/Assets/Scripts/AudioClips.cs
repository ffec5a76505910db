/*
 * Exposes an array of AudioClips that is set in the Inspector.
 */
using UnityEngine;

public class AudioClips : MonoBehaviour {

	public AudioClip[] clips;
}
