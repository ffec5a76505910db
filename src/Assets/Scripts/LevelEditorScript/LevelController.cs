/*
 * An empty MonoBehaviour: it can be attached to a GameObject but adds no fields or methods.
 */
using UnityEngine;

public class LevelController : MonoBehaviour
{
}
