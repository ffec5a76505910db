// Stands in for the Brass Monkey SDK (namespace BrassMonkey.Devices): a phone is a device, and no phone is here.
// The device store holds the phones found (none unless a phone stand-in is made available, see Phones.cs).
using System.Collections.Generic;
using UnityEngine;
using BrassMonkey.Discovery;
using BrassMonkey.IO;

namespace BrassMonkey.Devices
{
	// A phone running the controller app.
	public class TouchDevice : BMDevice
	{
		public Touch[] touches = new Touch[0];
		public Vector3 acceleration;
		internal List<Packet> received = new List<Packet>();	// what the game sent to this phone

		internal TouchDevice(string name, string id) : base(name, id) { }
	}

	// The game's own end of the connection.
	public class UnityDevice : BMDevice
	{
		public UnityDevice(string name, string id) : base(name, id) { }
	}

	public class DeviceStore
	{
		internal static DeviceStore instance;
		List<BMDevice> devices = new List<BMDevice>();

		DeviceStore() { }

		public static DeviceStore GetInstance()
		{
			if (instance == null) {
				instance = new DeviceStore();
			}
			return instance;
		}

		public int Size() { return devices.Count; }
		public BMDevice[] ToArray() { return devices.ToArray(); }

		// A phone is listed while it is available or connected.
		internal void Update(BMDevice device)
		{
			if (device.GetConnectionState() == ConnectionState.DISCONNECTED) {
				devices.Remove(device);
			} else if (!devices.Contains(device)) {
				devices.Add(device);
			}
		}
	}

	// Discovery: finds the phones that announce themselves while it runs.
	public class DeviceManager
	{
		internal static DeviceManager instance;
		internal IDiscoveryService discovery;
		bool discovering;
		internal List<TouchDevice> waiting = new List<TouchDevice>();	// phones announced, not found yet

		DeviceManager() { }

		public static DeviceManager GetInstance()
		{
			if (instance == null) {
				instance = new DeviceManager();
			}
			return instance;
		}

		public DeviceManager Initialize(IDiscoveryService discovery)
		{
			this.discovery = discovery;
			return this;
		}

		public void Start()
		{
			discovering = true;
			Find();
		}

		public void Stop()
		{
			discovering = false;
		}

		public void Dispose()
		{
			discovering = false;
			discovery = null;
		}

		internal void Announce(TouchDevice phone)
		{
			waiting.Add(phone);
			Find();
		}

		void Find()
		{
			while (discovering && discovery != null && waiting.Count > 0) {
				TouchDevice phone = waiting[0];
				waiting.RemoveAt(0);
				phone.UpdateConnectionState(ConnectionState.AVAILABLE);
			}
		}
	}
}
