/*
 * Draws a modal device picker with immediate-mode GUI while alpha is non-zero. show turns it on,
 * blocks generic input and dims the screen. hide undoes all three. Each OnGUI pass draws one of
 * two panels. With a fatal error set, it shows a panel with reconnect and ignore buttons.
 * Otherwise it lists devices from DeviceStore as toggles, with buttons to use the chosen device or
 * play without one. The buttons do nothing while connectingDevice or releasingDevice is set.
 */
using UnityEngine;
using BrassMonkey;
using BrassMonkey.Devices;

public class IphonesAvailable : MonoBehaviour
{
	public bool showing = false;
	
	public GUIStyle textStyleHeader;
	public GUIStyle textStyleLabels;
	public GUIStyle errorStyle;
	public GUIStyle reconnectStyle;
	public GUIStyle ignoreStyle;
	public GUISkin buttonSkin;
	public GUISkin headerSkin;
	private BrassMonkeyWebDetection brassMonkeyDetection = null;
	
	private float alpha = 0;
	
	public Texture2D bgTexture;
	public GUIStyle useDeviceStyle;
	public GUIStyle useKeyboardStyle;
	
	public Texture2D availHeaderTexture;
	
	private int selectedDevice = -1;
	
	/// <summary>
	/// This is the size of the outer GUI group, in pixels. The panels are centered inside it.
	/// </summary>
	private int sw = 810;
	private int sh = 540;
	
	private float TOP = 120f;
	private float LEFT = 134f;
	private float GAP = 5f;
	private float BUTTON_WIDTH = 200f;
	private float BUTTON_HEIGHT = 25f;
	
	private bool connectingDevice = false;
	public bool releasingDevice = false;
	public string currentErr = string.Empty;
	
	/// <summary>
	/// Rows use the light colour when selected and the dark colour otherwise.
	/// </summary>
	private Color textColor = new Color(226f/255f, 213f/255f, 168f/255f, 1.0f); // light
	private Color darkTextColor = new Color(183f/255f, 175f/255f, 146f/255f, 1.0f); // dark
	
	public bool hasFatalError = false;
	public string fatalErrorMsg = string.Empty;
	
	private Vector2 deviceScrollPos = new Vector2();
	
	/// <summary>
	/// This is static, so the chosen device ID is shared by all instances and kept between shows.
	/// </summary>
	static private string selectedDeviceID = string.Empty;
	
	private bool canPressButton()
	{
		return (!connectingDevice && !releasingDevice);
	}
	
	private void drawFatalError(float gw, float gh)
	{
		// The style objects are shared, so the colour changes made here persist. textStyleHeader
		// is set back to white after its two labels.
		headerSkin.box.normal.textColor = new Color(1.0f, 0f, 0f, 1.0f);
		GUI.skin = headerSkin;
		GUI.BeginGroup(new Rect(sw*0.5f - gw*0.5f, sh*0.5f - gh*0.5f, gw, gh));
		
			textStyleHeader.normal.textColor = new Color(1.0f, 0f, 0f, 1.0f);
			GUI.Label(new Rect(0f, 10, gw, 20), "FATAL ERROR", textStyleHeader);
			GUI.Label(new Rect(0f, 100, gw, 106), fatalErrorMsg, textStyleHeader);
			textStyleHeader.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			if(GUI.Button(new Rect(182, gh - 26.0f - 10f, 152f, 26f), string.Empty, ignoreStyle))
			{
				hide();
			}
			
			if(GUI.Button(new Rect(15, gh - 26.0f - 10f, 152f, 26f), string.Empty, reconnectStyle))
			{
				brassMonkeyDetection.Reconnect();
			}
		
		GUI.EndGroup();
	}
	
	private void drawDeviceSelection(float gw, float gh)
	{
		// When an error is shown, the message box sits 15 pixels above the panel and the group
		// shifts 15 down. With sh 540 and gh 244, the box is at y 133 and the group at y 163.
		float errHeight = (currentErr==string.Empty ? 0 : 15);
		
		
		headerSkin.box.normal.textColor = (connectingDevice || releasingDevice) ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(1.0f, 0f, 0f, 1.0f);
		GUI.skin = headerSkin;
		if(currentErr != string.Empty)
		{
			GUI.Box(new Rect(sw*0.5f - gw*0.5f, sh*0.5f - gh*0.5f - errHeight, gw, 25), currentErr);
		}
		
		GUI.BeginGroup(new Rect(sw*0.5f - gw*0.5f, sh*.5f - gh*0.5f + errHeight, gw + 100f, gh + 100f));
		
			GUI.DrawTexture(new Rect((gw - 325 + 10) * 0.5f, 40f, 325, 42), availHeaderTexture);
		
			BMDevice[] devices = DeviceStore.GetInstance().ToArray();
			
			GUI.color = textColor;
			
			// With exactly one device, that device is selected again on every frame.
			if(devices.Length == 1)
			{
				selectedDeviceID = devices[0].GetDeviceId();
			}
			
			// The content height is the greater of 110 and one 30-pixel row per device. Five
			// devices give 150 and can scroll; two give 60, so 110 is used.
			deviceScrollPos = GUI.BeginScrollView(new Rect(LEFT, TOP-15, 260, 110), deviceScrollPos, new Rect(0,0,240, Mathf.Max(110, (devices.Length * (BUTTON_HEIGHT + GAP)))));
			
			// The selected index is rebuilt each frame from the stored ID. If that device is no
			// longer listed, it stays -1 and the use button does nothing.
			selectedDevice = -1;
			for(int i=0; i < devices.Length; i++)
			{
				float x = 0f;
				float y = 0f + i * (BUTTON_HEIGHT + GAP);
	
				BMDevice device = devices[i];
				bool selected = false;
				
				if(device.GetDeviceId() == selectedDeviceID)
				{
					selected = true;
					selectedDevice = i;
				}
				
				Color oldColor = GUI.color;
				GUI.color = selected ? textColor : darkTextColor;
				
				// Only one ID is stored, so choosing a row deselects the others. Clicking the row
				// already selected keeps it selected.
				if(GUI.Toggle(new Rect(x, y, BUTTON_WIDTH, BUTTON_HEIGHT), selected, "  "+device.GetDeviceName(), textStyleLabels))
				{
					selectedDeviceID = device.GetDeviceId();
					selectedDevice = i;
				}

				GUI.color = oldColor;
				
			}
			
			GUI.EndScrollView();
			
			GUI.skin = buttonSkin;
			
			if(devices.Length > 0)
			{
				if(GUI.Button(new Rect((gw + 80f) * 0.5f, gh - 50f, 222, 150), string.Empty, useDeviceStyle))
				{
					if(selectedDevice > -1)
					{
						if(canPressButton())
						{
							connectingDevice = true;
							
							currentErr = "Connecting: " + (devices[selectedDevice].GetDeviceName()) + "...";
							
							// This device hides the picker at once. The group opened in this
							// method is closed before returning, which keeps the begin and end
							// calls balanced with the outer group in OnGUI.
							if(devices[selectedDevice] == BrassMonkeyWebDetection.iphone)
							{	
								hide();
								GUI.EndGroup();
								return;
							}
							brassMonkeyDetection.ConnectDevice(devices[selectedDevice]);
						}
					}
				}
				
				if(GUI.Button(new Rect((gw - 360f) * 0.5f, gh - 30f, 196, 112), string.Empty, useKeyboardStyle))
				{
					if(canPressButton()) {
						
						selectedDeviceID = string.Empty;
						brassMonkeyDetection.PlayOnline();
					}
				}
			}else{
				GUI.Label(new Rect(10f, 100f, gw + 10f, 106f), "NO DEVICES AVAILABLE*\n\nTo control the game using the Brass Monkey Remote,\nyou will need to run Snuggle Truck on your iOS device.", textStyleHeader);
				
				if(GUI.Button(new Rect((gw - 196) * 0.5f, gh - 30f, 196, 112), string.Empty, useKeyboardStyle))
				{
					if(canPressButton()) {
						
						selectedDeviceID = string.Empty;
						brassMonkeyDetection.PlayOnline();
					}
				}
			}
			
			GUI.skin = headerSkin;
			
		GUI.EndGroup();	
	}
	
	void OnGUI()
	{
		// Zero alpha means hidden, so nothing is drawn.
		if(alpha == 0)
			return;

		float gw = 350;
		float gh = 244;
		
		GUI.depth = 100;
		GUI.DrawTexture(new Rect(Screen.width*0.5f - 235, Screen.height*0.35f - 138, 470f, 276f), bgTexture);
		
		// Subtracting half of sw, 405, centres the 810-wide group horizontally.
		GUI.BeginGroup(new Rect(Screen.width*0.5f - 405, Screen.height*0.35f - 270, sw, sh));
		
		if(hasFatalError)
		{
			drawFatalError(gw, gh);
		}else{
			drawDeviceSelection(gw, gh);
		}
		
		GUI.EndGroup();
		
		GUI.depth = 0;
	}
	
	public void hide()
	{
		alpha = 0;
		showing = false;
		
		GUIController.sharedInstance.GenericInputEnabled = true;	
		FadePlane.Singleton.TargetAlpha = 0;
	}
	
	public void deviceDisconnected(string deviceID)
	{
		// The connecting state is cleared only when the device that dropped is the one being
		// connected.
		if(connectingDevice && selectedDeviceID == deviceID)
			connectingDevice = false;
	}
	
	public void show(BrassMonkeyWebDetection brassMonkeyDetection, string err = "")
	{
		GUIController.sharedInstance.GenericInputEnabled = false;
		FadePlane.Singleton.TargetAlpha = 0.6f;
		connectingDevice = false;
		
		currentErr = err;
		this.brassMonkeyDetection = brassMonkeyDetection;
		alpha = 1;
		showing = true;
		
		BMDevice[] devices = DeviceStore.GetInstance().ToArray();
		
		// Each show preselects the first listed device, replacing any earlier choice.
		if(devices.Length > 0)
		{
			BMDevice device = devices[0];
			selectedDeviceID = device.GetDeviceId();
			selectedDevice = 0;
		}
	}
	
}
