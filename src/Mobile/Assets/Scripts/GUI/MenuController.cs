/*
 * Abstract base for menu components that hold a GUIController and run button actions named by a
 * string.
 */
using UnityEngine;

public abstract class MenuController : MonoBehaviour
{
    public GUIController guiCtrl;

    public abstract void DoButtonAction(string action);
}
