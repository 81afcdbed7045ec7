/*
 * Creates a listener of type T with its parameterless constructor, then adds the prefixes through
 * IHttpListenerConfig. The two subclasses fix T to the loop-based listener or the asynchronous
 * listener.
 */
using System.Collections.Generic;
using VideoOS.Mobile.TCP;

namespace VideoOS.Mobile.Windows.Net45.Network
{
	public class HttpListenerFactory<T> : IHttpListenerFactory  where T:IHttpListener, IHttpListenerConfig, new()
	{
		public IHttpListener CreateListener(IEnumerable<string> prefixes)
		{
			var listener = new T();
			listener.SetPrefixes(prefixes);
			return listener;
		}
	}

	public class HttpListenerExtFactory : HttpListenerFactory<HttpListenerExt>
	{
	}

	public class HttpListenerAsyncFactory : HttpListenerFactory<HttpListenerAsync>
	{
	}

}
