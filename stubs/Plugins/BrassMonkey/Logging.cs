// Stands in for the Brass Monkey SDK (namespace BrassMonkey.Util.Logging): a phone is a device, and no phone is here.
// The SDK logs its devices' state changes through the logger the game sets.
namespace BrassMonkey.Util.Logging
{
	public interface ILogger
	{
		void Debug(string format, params object[] args);
	}

	public class InGameLogger : ILogger
	{
		public void Debug(string format, params object[] args)
		{
			UnityEngine.Debug.Log(string.Format(format, args));
		}
	}

	public static class LoggerFactory
	{
		internal static ILogger logger;

		public static void SetLogger(ILogger logger)
		{
			LoggerFactory.logger = logger;
		}
	}
}
