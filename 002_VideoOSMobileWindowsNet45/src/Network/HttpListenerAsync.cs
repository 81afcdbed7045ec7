/*
 * Accepts HTTP connections through a chain of asynchronous accepts on the inherited listener.
 * Start opens the listener and posts the first accept. Each completed accept posts the next one
 * before handing its context to the OnNewHttpClient delegate.
 */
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

			_listener.BeginGetContext(ListenerCallback, _listener);
		}

		#endregion

		private void ListenerCallback(IAsyncResult result)
		{
			HttpListenerContext context = null;
			try
			{
				var httpListener = (HttpListener) result.AsyncState;
				context = httpListener.EndGetContext(result);
				if (httpListener.IsListening)
				{
					// The next accept is posted before the handler runs, so another client can be
					// accepted while this one is served. After Stop or Close, IsListening is false
					// and the chain ends.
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
				// An accept that failed while the listener runs, such as for a client that went
				// away, starts the next one, so the chain goes on.
				if (context == null && _listener.IsListening)
				{
					try
					{
						_listener.BeginGetContext(ListenerCallback, _listener);
					}
					catch (Exception ex)
					{
						Log.Log.Error("HttpListenerAsync.ListenerCallback", ex.Message);
					}
				}
			}

		}
	}

}
