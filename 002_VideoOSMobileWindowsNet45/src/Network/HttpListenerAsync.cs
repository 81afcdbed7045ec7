using System;
using System.Collections.Generic;
using System.Net;
using VideoOS.Mobile.Windows.Log;

namespace VideoOS.Mobile.Windows.Net45.Network
{

	public class HttpListenerAsync : HttpListenerBase
	{
		public HttpListenerAsync()
		{
		}

		public HttpListenerAsync(IEnumerable<string> prefixes) : base(prefixes)
		{
		}

		#region IHttpListener

		public override void Start()
		{
			base.Start();

			// Only one accept is started here; each callback starts the next one.
			_listener.BeginGetContext(ListenerCallback, _listener);
		}

		#endregion

		private void ListenerCallback(IAsyncResult result)
		{
			try
			{
				var httpListener = (HttpListener) result.AsyncState;
				HttpListenerContext context = httpListener.EndGetContext(result);
				// The next accept is started before the handler runs, so a slow handler does not
				// block new clients. After Stop, EndGetContext throws and the chain ends.
				if (httpListener.IsListening)
				{
					httpListener.BeginGetContext(ListenerCallback, httpListener);
				}
				if (context != null)
				{
					OnNewHttpClient(context);
				}
			}
			catch (Exception e)
			{
				Log.Log.Error("HttpListenerAsync.ListenerCallback", e.Message);
			}

		}
	}

}
