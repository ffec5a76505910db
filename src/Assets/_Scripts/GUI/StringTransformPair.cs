/*
 * Pairs a name with a transform, stored as a serializable field.
 */
using UnityEngine;

[System.Serializable]
public class StringTransformPair
{
	public string name;
	public Transform t;
}
