/*
 * Holds two arrays of scream clips, one for adults and one for babies.
 */
using UnityEngine;

public class AnimalSounds : MonoBehaviour {
    public AudioClip[] screamClipsSnuggle;
    public AudioClip[] babyScreamClipsSnuggle;
}
