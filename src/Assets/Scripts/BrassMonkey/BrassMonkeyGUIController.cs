/*
 * An empty subclass that gives GUIController a separate type for controller screens.
 */
using UnityEngine;

public class BrassMonkeyGUIController : GUIController
{}
