// Stands in for the Brass Monkey SDK (namespace BrassMonkey.Discovery): a phone is a device, and no phone is here.
// No discovery runs on the network: phones are announced by the phone stand-in (Phones.cs). The service keeps its
// listen port, where the connection (SmartConnection) holds the game's server socket.
namespace BrassMonkey.Discovery
{
	public interface IDiscoveryService { }

	public class UDPDiscoveryService : IDiscoveryService
	{
		internal int listenPort;

		public UDPDiscoveryService(int listenPort, int broadcastPort)
		{
			this.listenPort = listenPort;
		}
	}
}
