namespace VideoOS.Mobile.SDK.Portable.Server.HTTP
{
	/// <summary>
	/// The portable code's access to WebSocket clients; each platform sets the factory it offers.
	/// </summary>
	public static class WsClient
	{
		public static IWsClientFactory Factory { get; set; }
	}
}
