// Stands in for the Brass Monkey SDK (namespace BrassMonkey.Discovery): a phone is a device, and no phone is here.
// There is no network: no port is opened; phones are announced by the phone stand-in (Phones.cs).
namespace BrassMonkey.Discovery
{
	public interface IDiscoveryService { }

	public class UDPDiscoveryService : IDiscoveryService
	{
		public UDPDiscoveryService(int listenPort, int broadcastPort) { }
	}
}
