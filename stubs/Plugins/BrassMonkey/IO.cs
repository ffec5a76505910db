// Stands in for the Brass Monkey SDK (namespace BrassMonkey.IO): a phone is a device, and no phone is here.
// The connection is local (no network, no sockets): it links the game's device with the phone stand-ins.
using System.Collections.Generic;
using BrassMonkey.Devices;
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
		internal static bool PortInUse;	// another instance of the game holds the server's port
		bool established;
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

		// Fails with the socket error "address in use" while the port is held (PortInUse).
		public bool EstablishConnection()
		{
			if (PortInUse) {
				if (ServerError != null) {
					ServerError(new BrassMonkeySocketException { type = BrassMonkeyException.SOCKET_ERROR, message = "Address already in use",
						exception = new WinsockException(System.Net.Sockets.SocketError.AddressAlreadyInUse) });
				}
				return false;
			}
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
