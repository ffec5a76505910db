// Stands in for the Brass Monkey SDK (namespace BrassMonkey): a phone is a device, and no phone is here.
// Devices, their connection state and the channels the game reads them on; see Phones.cs for the phone stand-in.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using BrassMonkey.Devices;
using BrassMonkey.IO;

namespace BrassMonkey
{
	public class BMDevice
	{
		string id, name;
		ConnectionState state = ConnectionState.DISCONNECTED;
		internal bool visible = true;
		internal Dictionary<int, NetChannel> channels = new Dictionary<int, NetChannel>();

		internal BMDevice(string name, string id)
		{
			this.name = name;
			this.id = id;
		}

		public string GetDeviceId() { return id; }
		public string GetDeviceName() { return name; }
		public ConnectionState GetConnectionState() { return state; }

		// The game reads what this device sends on the channel's number.
		public void AddChannel(NetChannel channel)
		{
			channels[channel.channel] = channel;
		}

		public void Send(Packet packet)
		{
			SmartConnection connection = SmartConnection.current;
			if (connection != null) {
				connection.Deliver(this, packet);
			}
		}

		public void SetVisible(bool visible)
		{
			this.visible = visible;
		}

		public void UpdateConnectionState(ConnectionState state)
		{
			ConnectionState from = this.state;
			if (from == state) {
				return;
			}
			this.state = state;
			SmartConnection.StateChanged(this, from, state);
		}
	}

	public class BrassMonkeyException : Exception
	{
		public const int SOCKET_ERROR = 0;
		public const int FATAL_ERROR = 1;
		public const int ACK_TIMEOUT = 2;

		public int type;
		public string message;
	}

	public class BrassMonkeySocketException : BrassMonkeyException
	{
		public SocketException exception;
	}

	// Mono, which Unity runs the SDK on, gives a socket error's Winsock code on every platform (.NET on Unix gives errno).
	class WinsockException : SocketException
	{
		internal WinsockException(SocketError error) : base((int)error) { }

		public override int ErrorCode { get { return (int)SocketErrorCode; } }
	}

	public static class SettingsManager
	{
		public static string UID;
	}
}
