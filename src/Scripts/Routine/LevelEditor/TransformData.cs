/*
 * Holds a transform's local position, rotation and scale as plain values, with no link back to any
 * Transform.
 */
using UnityEngine;

public class TransformData
{
    public Vector3 localPosition;
    public Quaternion localRotation;
    public Vector3 localScale;
    
    public TransformData(Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
    {
        this.localPosition = localPosition;
        this.localRotation = localRotation;
        this.localScale = localScale;
    }
}
