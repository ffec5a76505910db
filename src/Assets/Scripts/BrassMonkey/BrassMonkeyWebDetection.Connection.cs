using UnityEngine;
using BrassMonkey.Devices;
using BrassMonkey.IO;

public partial class BrassMonkeyWebDetection
{
	// Invoke'd by Reconnect
	void startupConnection()
	{
		connection = SmartConnection.GetInstance();
		
		connection.clearEvents();
		connection.DeviceStateChange += new DeviceConnectionStateEvent(OnDeviceStateChange);
		connection.ServerError += new ServerErrorEvent(OnServerError);
		
		if(!connection.EstablishConnection()) {
			return;
		}
		
		if(unityDevice == null)	// Start's connection failed before it made the game's device
		{
			brassInitialized = true;
			unityDevice = new BrassMonkey.Devices.UnityDevice("UnityDevice", "UnityPlayer" + UnityEngine.Random.Range(0, 200000));
		}
		connection.ConnectDevice(unityDevice);
		iPhonesAvailable.currentErr = string.Empty;
		resetDevice();
	}
	
	// Invoke'd after the controlling phone is released; a phone that took over meanwhile keeps control
	void resetDevice()
	{
		if(iphone == null)
		{
			deviceConnected = false;
			unityDevice.SetVisible(true);
		}
		iPhonesAvailable.releasingDevice = false;
	}
	
	public void OnDeviceDisconnected(TouchDevice device)
	{
		iPhonesAvailable.deviceDisconnected(device.GetDeviceId());
		if(device == iphone)
		{
			// the controlling phone is gone (it quit or was released): its gas or brake is let go
			if(GameInput.singleton != null) GameInput.singleton.BMAcceleration = 0;
			iphone = null;
			iPhonesAvailable.releasingDevice = true;
			Invoke("resetDevice", 1.5f);
		}
	}
}
