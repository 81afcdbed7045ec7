/*
 * Creates a client context, secured or plain, as the flag asks.
 */
namespace VideoOS.Mobile.SDK.Portable.Server.HTTP
{
	public interface IWsClientFactory
	{
		IClientContext Create(bool isSecured);
	}
}
