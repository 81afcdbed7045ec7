using VideoOS.Mobile.SDK.Portable.Server.HTTP;
using VideoOS.Mobile.Windows.Net45;

namespace VideoOS.Mobile.Windows.Net45
{
	/// <summary>
	/// The purpose of the class to mimic VmsMobile environment class for common initialization on all platform.
	/// (Currently it has one member only - the Server.Http.Factory property, but it will be extended if necessary.
	/// </summary>
	public class Environment
	{
		/// <summary>
		/// Initialize access to the object
		/// </summary>
		private Environment() {}

		/// <summary>
		/// Main purpose of this method is to configure Server object - which creates WS requests to the network.
		/// </summary>
		public void Initialize()
		{
			// Replaces the shared WsClient factory, so each call swaps in a new WsFactory and all
			// later WebSocket clients are created through it.
			VideoOS.Mobile.SDK.Portable.Server.HTTP.WsClient.Factory = new WsFactory();
		}
		/// <summary>
		/// Static field to access the environment object.
		/// </summary>
		public static Environment Instance = new Environment();
	}
}
