/*
 * Builds a new WsClient per call, passing on whether the secure scheme is wanted.
 */
using VideoOS.Mobile.SDK.Portable.Server.HTTP;

namespace VideoOS.Mobile.Windows.Net45
{

	public class WsFactory : IWsClientFactory
	{
		public IClientContext Create(bool isSecured)
		{
			return new WsClient(isSecured);
		}
	}

}
