/*
 * Sets the prompt text once at start: the tap text on iOS or MeeGo, the Activate text when
 * BrassMonkeyWebDetection.iphone is set, and the space-bar text otherwise. It then removes only
 * this component.
 */
using UnityEngine;

public class PressSpace : MonoBehaviour {

	public TextMesh tm;
	
	private static string iPhoneText = "Tap anywhere to continue...";
	private static string standaloneText = "Press Space Bar to continue...";
	private static string BMText = "Press Activate to continue...";
	
	void Start() {
		if(Utilities.IsiOS || Utilities.IsMeeGo) {
			tm.text = iPhoneText;
		} else if (BrassMonkeyWebDetection.iphone != null) {
			tm.text = BMText;
		} else {
			tm.text = standaloneText;
		}		
		Destroy(this); //Handled this way because text may need to override
	}
}
