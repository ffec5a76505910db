// Stands in for the Brass Monkey SDK's other end: a phone is a device, and no phone is here.
// For the Player and tests: a phone running the controller app, which the game's discovery finds,
// the game connects, and which sends strings on a channel and keeps what the game sent it.
using System.Collections.Generic;
using BrassMonkey.Devices;
using BrassMonkey.IO;

namespace BrassMonkey
{
	internal static class Phones
	{
		static int count;

		// As a new process has it: no phone, no connection (its port let go), no discovery.
		internal static void Reset()
		{
			count = 0;
			Util.Logging.LoggerFactory.logger = null;
			if (SmartConnection.current != null) {
				SmartConnection.current.Dispose();
			}
			DeviceStore.instance = null;
			DeviceManager.instance = null;
		}

		// The phone announces itself; discovery finds it (AVAILABLE) while it runs.
		internal static TouchDevice MakeAvailable(string name)
		{
			count++;
			TouchDevice phone = new TouchDevice(name, "Phone" + count);
			DeviceManager.GetInstance().Announce(phone);
			return phone;
		}

		internal static void SendString(TouchDevice phone, int channel, string text)
		{
			Packet packet = new Packet();
			packet.PacketType = PacketType.UNICAST;
			packet.Channel = channel;
			packet.Message = new StringLiteral(text);
			phone.Send(packet);
		}

		// The strings the game sent to the phone, oldest first.
		internal static List<string> Received(TouchDevice phone)
		{
			List<string> strings = new List<string>();
			foreach (Packet packet in phone.received) {
				StringLiteral literal = packet.Message as StringLiteral;
				if (literal != null) {
					strings.Add(literal.value);
				}
			}
			return strings;
		}

		// The phone quits the controller app.
		internal static void Disconnect(TouchDevice phone)
		{
			DeviceManager.GetInstance().waiting.Remove(phone);
			phone.UpdateConnectionState(ConnectionState.DISCONNECTED);
		}
	}
}
