/*
 * Game-side handling of a phone controller. Awake keeps one instance that persists across scenes.
 * Start sets the app UID, starts UDP discovery once, subscribes to SmartConnection events and
 * registers a Unity device. OnDeviceStateChange sends each device state change to a handler. When
 * a device connects, it becomes the controlling device and gets a string channel on channel 4.
 * Update polls that channel each frame and maps the text to GUI button actions, a powerup, level
 * stepping or an acceleration value. Update also sets the menu icon's material to show the
 * connection state. SendString sends text back to the phone.
 */
using System;
using UnityEngine;
using BrassMonkey;
using BrassMonkey.Discovery;
using BrassMonkey.Devices;
using BrassMonkey.IO;

public partial class BrassMonkeyWebDetection : MonoBehaviour
{
	#region Public vars
	public AudioClip connectedAudioClip;
	#endregion Public vars
	
	private Renderer monkeyIconRenderer;
	public Material bmLogoMat, bmLogoWithDeviceMat, bmLogoErrorMat, bmLogoWithConnectionMat;
	public delegate void PowerupEventHandler();
	public event PowerupEventHandler PowerupEvent; 
	
	#region Private vars
	static BrassMonkey.Util.Logging.InGameLogger logger = new BrassMonkey.Util.Logging.InGameLogger();
	/// <summary>
	/// Static so the state outlives a single instance. OnDestroy of the kept instance resets it, so
	/// a later instance starts discovery again.
	/// </summary>
	static bool brassInitialized = false;
	/// <summary>
	/// Fetched in Start after the AppUID check. If the AppUID is empty it stays null, and the
	/// methods that use it will throw.
	/// </summary>
	protected IphonesAvailable iPhonesAvailable;
	protected SmartConnection connection;
	#endregion Private vars
	
	#region Members
	/// <summary>
	/// Static text passed to iPhonesAvailable. It is written only while hasFatalError is false, so
	/// the first fatal error's message is the one kept.
	/// </summary>
	public static string fatalErrorMsg = "";
	public bool keyboardControl = true;
	private bool deviceConnected = false;
	public static BrassMonkeyWebDetection instance = null;
	
	private static BrassMonkey.BMDevice unityDevice;
	public static TouchDevice iphone;
	public static BMDevice dToConnect;
	
	public bool hasFatalError = false;
	private static DeviceManager DM;
	
	public static StringChannel strChannel;
	/// <summary>
	/// Sequence number for outgoing packets, increased once per SendString send.
	/// </summary>
	private int strSeq = 0;
	
	/// <summary>
	/// The AppUID to use for all device discovery negotiation.  This should be the same one used on all mobile applications.
	/// 
	/// ex: com.yourdomain.myUniqueAppName
	/// </summary>
	public string AppUID = string.Empty;
	#endregion Members
	
	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			// Only the first instance persists across scenes. Later ones destroy their whole
			// GameObject.
			DontDestroyOnLoad(gameObject);
		}
		else if(instance != this)
		{
			Destroy(gameObject);
			return;
		}
		// The icon is looked up only in the main menu. Elsewhere the renderer stays null and
		// Update skips the icon.
		if (Utilities.IsMainMenu) {
			GameObject bmIconGO = GameObject.Find("StartScreen/BMIcon");
			if (bmIconGO != null) {
				monkeyIconRenderer = bmIconGO.renderer;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		if(AppUID == string.Empty)
		{
			Debug.LogError("AN AppUID *MUST* be defined on the BrassMonkey prefab.  Please set this Unique ID and use the same one on your mobile application.  Full namespaces preferred");
			// Returning here leaves discovery, the connection and iPhonesAvailable all
			// uninitialised.
			return;
		}
			
		BrassMonkey.SettingsManager.UID = AppUID;
		
		iPhonesAvailable = GetComponent<IphonesAvailable>();
		if(!brassInitialized)
		{
			BrassMonkey.Util.Logging.LoggerFactory.SetLogger(logger);
			
			DM = DeviceManager.GetInstance().Initialize(new UDPDiscoveryService(9051, 9050));
			DM.Start();	
		}
		
		connection = SmartConnection.GetInstance();
		
		connection.clearEvents();
		connection.DeviceStateChange += new DeviceConnectionStateEvent(OnDeviceStateChange);
		connection.ServerError += new ServerErrorEvent(OnServerError);		
		
		// On failure, Start returns before brassInitialized is set, so the next Start runs
		// discovery initialisation again.
		if(!connection.EstablishConnection()) {
			return;
		}
			
			
		if(!brassInitialized)
		{
			brassInitialized = true;
			// Range(0, 200000) with ints gives 0 to 199999, making names like "UnityPlayer4521" to
			// tell players apart.
			unityDevice = new BrassMonkey.Devices.UnityDevice("UnityDevice", "UnityPlayer" + UnityEngine.Random.Range(0, 200000));
			connection.ConnectDevice(unityDevice);
		}
	}
	
	public void OnServerError(BrassMonkey.BrassMonkeyException exception)
	{
		logger.Debug("FATAL ERROR: {0} -- {1}",exception.type,exception.message);
		if(exception.type == BrassMonkeyException.SOCKET_ERROR)
        {
			BrassMonkeySocketException bmse = exception as BrassMonkeySocketException;
			System.Net.Sockets.SocketException se = bmse.exception;

			// Socket errors are ignored while a phone is connected.
			if(iphone != null && iphone.GetConnectionState() == ConnectionState.CONNECTED)
			{
				return; 
			}
			else if(se.ErrorCode == 10048)
			{
				PlayOnline();
				if(!hasFatalError)
				{
					hasFatalError = true;
					fatalErrorMsg = "This connection is already bound.\n  Make sure only one instance of the game\n is running or try and\n restart your browser.";
				}
			}
		} else if (exception.type == BrassMonkeyException.FATAL_ERROR) {
			PlayOnline();
			if(!hasFatalError) {
				hasFatalError = true;
				fatalErrorMsg = exception.message;
			}
			
		} else if (exception.type != BrassMonkeyException.ACK_TIMEOUT) {
			iPhonesAvailable.currentErr = exception.message;
		}
	}

	public void OnDeviceStateChange(BrassMonkey.IO.INetConnection connection, BMDevice device, ConnectionState fromState, ConnectionState toState)
	{
		// If the device is not a TouchDevice, the cast gives null, and that null is passed to the
		// handlers.
		TouchDevice d = device as TouchDevice;
		
		// Any other target state is ignored.
		switch(toState)
		{
			case BrassMonkey.IO.ConnectionState.AVAILABLE:
				OnDeviceAvailable(d);
				break;
			case BrassMonkey.IO.ConnectionState.CONNECTED:	
				OnDeviceConnected(d);
				break;
			case BrassMonkey.IO.ConnectionState.DISCONNECTED:
				OnDeviceDisconnected(d);
				break;
		}
	}
	
	void Update() {
		if (monkeyIconRenderer != null) {
			// Later checks override earlier ones, so the order of priority is error, then
			// connected phone, then any device in the store, then the plain logo.
			monkeyIconRenderer.sharedMaterial = bmLogoMat;
			bool connected = BrassMonkey.Devices.DeviceStore.GetInstance().Size() > 0;
			if (connected) {
				monkeyIconRenderer.sharedMaterial = bmLogoWithDeviceMat;
			}
			if (iphone != null) {
				monkeyIconRenderer.sharedMaterial = bmLogoWithConnectionMat;
			}
			if (hasFatalError) {
				monkeyIconRenderer.sharedMaterial = bmLogoErrorMat;
			}
		}
		
		if(unityDevice != null && iphone != null)
		{
			string str = strChannel.value;
			if(str != string.Empty)
			{
				// Clearing the value after reading it stops the same command from running again on
				// the next frame.
				strChannel.value = string.Empty;
				if(str == "selectlevel") {
					if (MenuGUIController.singleton != null) {
						MenuGUIController.singleton.SimulateButtonAction("startgame");
					}
				} else if (str == "play") {
					if (MenuGUIController.singleton != null) {
						MenuGUIController.singleton.SimulateButtonAction("play");
					} else if (GameGUIController.singleton != null) {
						GameGUIController.singleton.SimulateButtonAction("play");
					}
				} else if (str == "backtomenu") {
					if (MenuGUIController.singleton != null) {
						MenuGUIController.singleton.SimulateButtonAction("backtomenu");
					} else if (GameGUIController.singleton != null) {
						GameGUIController.singleton.SimulateButtonAction("backtomenu");
					}
				} else if (str == "pausegame") {
					if (GameGUIController.singleton != null) {
						GameGUIController.singleton.SimulateButtonAction("pause");
					}
				} else if (str == "restart") {
					if (GameGUIController.singleton != null) {
						GameGUIController.singleton.SimulateButtonAction("restart");
					}
				} else if (str == "resume") {
					if (GameGUIController.singleton != null) {
						GameGUIController.singleton.SimulateButtonAction("resume");
					}
				} else if (str == "powerup") {
					if (GameInput.singleton != null) {
						GameInput.singleton.Activate();
						
					}
					if (PowerupEvent != null) {
						PowerupEvent();
					}
				} else if (str == "nextlevel") {
					// Level stepping is skipped while GUI input is disabled.
					if (LevelSelect.Singleton != null && GUIController.sharedInstance.InputEnabled) {
						LevelSelect.Singleton.SelectNextLevel();
					}
				} else if (str == "previouslevel") {
					if (LevelSelect.Singleton != null && GUIController.sharedInstance.InputEnabled) {
						LevelSelect.Singleton.SelectPreviousLevel();
					}
				} else {
					// Any other string is read as an acceleration. TryParse leaves 0 if parsing
					// fails, so "1" gives 1, "-1" gives −1, and text that is not a number gives 0.
					// These match the values BrassMonkeyGameScreen sends.
					if (GameInput.singleton != null) {
						int val = 0;
						int.TryParse(str, out val);
						GameInput.singleton.BMAcceleration = val;
					}
				}
			}
		}
	}
	
	public void BMIconPressed() {
		
		// The device list opens only until a device has connected.
		if (deviceConnected == false) {
			iPhonesAvailable.hasFatalError = hasFatalError;
			iPhonesAvailable.fatalErrorMsg = fatalErrorMsg;
			iPhonesAvailable.show(this);
		}
	}

	public void OnDeviceAvailable(TouchDevice device)
	{
		iPhonesAvailable.hasFatalError = hasFatalError;
		iPhonesAvailable.fatalErrorMsg = fatalErrorMsg;
		iPhonesAvailable.show(this);
	}
	
	public void handleAvailableDevice() {
		
	}
	
	public bool canHandleWaitingDevice()
	{
		return !deviceConnected;
	}

	public void OnDeviceConnected(TouchDevice device)
	{
		deviceConnected = true;
		// Failures in channel setup or audio are only logged. The Unity device is hidden and the
		// list closed either way.
		try {
			iphone = device;
			
			// Channel 4 matches the channel number SendString puts on outgoing packets.
			strChannel = new StringChannel(4, ConnectionReliability.RELIABLE);
		
			iphone.AddChannel(strChannel);
			if(connectedAudioClip != null) {
				AudioManager.Singleton.Play(connectedAudioClip);
			}
		
		} catch (System.Exception ex) {
			Debug.Log("GOT AN ERROR: " + ex);
		}
		unityDevice.SetVisible(false);
		iPhonesAvailable.hide();
	}
	
	public void PlayOnline() {
		keyboardControl = true;
		if(iphone != null) { ReleaseControllingDevice(); }
		iPhonesAvailable.hide();
	
	}
	
	public void Reconnect() {
		hasFatalError = false;
		iPhonesAvailable.hasFatalError = hasFatalError;
		iphone = null;
		connection.Dispose();
		connection = null;
		// Invoke calls the method named startupConnection on this object after 5 seconds. The
		// connection is already disposed and null before then.
		Invoke("startupConnection", 5f);
		iPhonesAvailable.releasingDevice = true;
		iPhonesAvailable.currentErr = "Establishing Connection";
	}
	
	public void ReleaseControllingDevice()
	{
		if(iphone != null)
		{
			// The device is marked disconnected, resetDevice is called by name after 1.5 seconds,
			// and clearing iphone makes Update stop polling the string channel.
			iphone.UpdateConnectionState(BrassMonkey.IO.ConnectionState.DISCONNECTED);
			Invoke ("resetDevice", 1.5f);
			iphone = null;
		}
		
	}	
	
	public void ConnectDevice(BMDevice device)
	{	
		keyboardControl = false;
		// Connecting the device that is already in control does nothing. A different controlling
		// device is released before the new one connects.
		if(device == iphone)
			return;
		if(iphone != null && iphone != device)
		{
			ReleaseControllingDevice();
		}
		dToConnect = device;
		connection.ConnectDevice(device);
	}
	
	void OnDestroy() {  
   
        if(instance == this)
        {
			// Reset only here and not in OnApplicationQuit, so a replacement instance sets up
			// discovery again.
			brassInitialized = false;
			DeviceManager.GetInstance().Dispose();
			if(connection != null)
			{
				connection.Dispose();
			}
            instance = null;
        }
		
	}
	
	void OnApplicationQuit() {  
   
        if(instance == this)
        {
			DeviceManager.GetInstance().Dispose();
			if(connection != null)
			{
				connection.Dispose();
			}
            instance = null;
        }
		
	}
	
	void OnLevelWasLoaded(int levelIdx) {
		if (Application.loadedLevelName == "GameLevel") {
			// In the game level, discovery stops unless a phone is in control; returning to
			// MainMenu starts it again.
			if(iphone == null) DeviceManager.GetInstance().Stop();
			
		}
		else if (Application.loadedLevelName == "MainMenu") {
			DeviceManager.GetInstance().Start();
		}
    }
	
	public void SendString(string str)
	{
		// Without both the Unity device and a controlling phone, the string is dropped.
		if(unityDevice != null && iphone != null)
		{
			Packet request = new Packet();
			request.PacketType = BrassMonkey.IO.PacketType.UNICAST;
			request.Channel = 4;	//string channel
			request.Reliability = BrassMonkey.IO.ConnectionReliability.UNRELIABLE;
			request.Sequence = strSeq++;
			request.Message = new StringLiteral(str);
			
			unityDevice.Send(request);
			
		}	
	}
	
}
