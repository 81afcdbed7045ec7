namespace VideoOS.Mobile.SDK.Portable.Server.HTTP
{
	public interface IClientContext
	{
		/// <summary>
		/// The scheme the client connects with, such as "ws://".
		/// </summary>
		string Protocol { get; }

		IRequest CreateRequest(string webAddress);
	}
}
