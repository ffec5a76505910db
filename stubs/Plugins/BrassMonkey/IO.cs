// Stands in for the Brass Monkey SDK (namespace BrassMonkey.IO): a phone is a device, and no phone is here.
// The connection links the game's device with the phone stand-ins in this process; it holds the server's port
// (a listening socket on 127.0.0.1), so a second copy of the game finds the port taken, as with the SDK.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using BrassMonkey.Devices;
using BrassMonkey.Discovery;
using BrassMonkey.Util.Logging;

namespace BrassMonkey.IO
{
	public enum ConnectionReliability { RELIABLE, UNRELIABLE }

	public enum ConnectionState { AVAILABLE, CONNECTED, DISCONNECTED }

	public enum PacketType { UNICAST }

	public delegate void DeviceConnectionStateEvent(INetConnection connection, BMDevice device, ConnectionState fromState, ConnectionState toState);

	public delegate void ServerErrorEvent(BrassMonkeyException exception);

	public interface INetConnection { }

	public class Message { }

	public class StringLiteral : Message
	{
		public string value;

		public StringLiteral(string value)
		{
			this.value = value;
		}
	}

	public class Packet
	{
		public PacketType PacketType;
		public int Channel;
		public ConnectionReliability Reliability;
		public int Sequence;
		public Message Message;
	}

	// What a device sends on the channel's number reaches ReadPacket once the channel is connected.
	public abstract class NetChannel
	{
		public ConnectionReliability reliability;
		internal int channel;
		internal bool connected;

		public NetChannel(int channel)
		{
			this.channel = channel;
		}

		public void Connect()
		{
			connected = true;
		}

		public abstract void ReadPacket(Packet packet);
	}

	public class SmartConnection : INetConnection
	{
		internal static SmartConnection current;
		bool established;
		Socket server;	// the server's port, held while the connection is established
		List<BMDevice> devices = new List<BMDevice>();	// connected through this connection

		SmartConnection() { }

		public event DeviceConnectionStateEvent DeviceStateChange;
		public event ServerErrorEvent ServerError;

		public static SmartConnection GetInstance()
		{
			if (current == null) {
				current = new SmartConnection();
			}
			return current;
		}

		public void clearEvents()
		{
			DeviceStateChange = null;
			ServerError = null;
		}

		// Binds the server's port: the discovery service's listen port (9051 as the game starts it), the port this end
		// listens on; the broadcast port (9050) is where announcements go out to, not one held here. Another process
		// holding it (a second copy of the game) fails the bind: a socket error, reported with its Winsock code.
		public bool EstablishConnection()
		{
			int port = ((UDPDiscoveryService)DeviceManager.GetInstance().discovery).listenPort;
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try {
				socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
				socket.Listen(1);
			} catch (SocketException e) {
				socket.Close();
				if (ServerError != null) {
					ServerError(new BrassMonkeySocketException { type = BrassMonkeyException.SOCKET_ERROR, message = e.Message,
						exception = new WinsockException(e.SocketErrorCode) });
				}
				return false;
			}
			server = socket;
			established = true;
			return true;
		}

		public void ConnectDevice(BMDevice device)
		{
			if (!established) {
				return;
			}
			if (!devices.Contains(device)) {
				devices.Add(device);
			}
			device.UpdateConnectionState(ConnectionState.CONNECTED);
		}

		// Closes the connection: its devices are disconnected without telling the game, and the next GetInstance makes a new one.
		public void Dispose()
		{
			established = false;
			if (server != null) {
				server.Close();
				server = null;
			}
			foreach (BMDevice device in devices.ToArray()) {
				device.UpdateConnectionState(ConnectionState.DISCONNECTED);
			}
			if (current == this) {
				current = null;
			}
		}

		// A phone's packet reaches the channel the game added on that phone; the game's packet reaches the connected phones.
		internal void Deliver(BMDevice from, Packet packet)
		{
			if (!established || !devices.Contains(from)) {
				return;
			}
			TouchDevice phone = from as TouchDevice;
			if (phone != null) {
				NetChannel channel;
				if (phone.channels.TryGetValue(packet.Channel, out channel) && channel.connected) {
					channel.ReadPacket(packet);
				}
				return;
			}
			foreach (BMDevice device in devices) {
				TouchDevice to = device as TouchDevice;
				if (to != null) {
					to.received.Add(packet);
				}
			}
		}

		// The game's own device is not reported to it; a phone's change is, and the device store follows it.
		internal static void StateChanged(BMDevice device, ConnectionState from, ConnectionState to)
		{
			SmartConnection connection = current;
			if (connection != null && to != ConnectionState.CONNECTED) {
				connection.devices.Remove(device);
			}
			if (LoggerFactory.logger != null) {
				LoggerFactory.logger.Debug("{0} ({1}): {2} -> {3}", device.GetDeviceName(), device.GetDeviceId(), from, to);
			}
			if (device is UnityDevice) {
				return;
			}
			DeviceStore.GetInstance().Update(device);
			if (connection != null && connection.established && connection.DeviceStateChange != null) {
				connection.DeviceStateChange(connection, device, from, to);
			}
		}
	}
}
