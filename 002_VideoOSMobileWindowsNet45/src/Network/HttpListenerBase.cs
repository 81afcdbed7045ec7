/*
 * Wraps one System.Net.HttpListener that subclasses share. Prefixes are added first, through the
 * constructor or SetPrefixes. Start then applies TcpKeepAlive and opens the listener, so
 * TcpKeepAlive must be set before Start. Stop and Close pass straight through to the listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using VideoOS.Mobile.TCP;

namespace VideoOS.Mobile.Windows.Net45.Network
{
	public class HttpListenerBase : IHttpListener, IHttpListenerConfig
	{
		protected readonly HttpListener _listener;

		public HttpListenerBase()
		{
			_listener = new HttpListener();
		}

		public HttpListenerBase(IEnumerable<string> prefixes) : this()
		{
			SetPrefixes(prefixes);
		}

		public void SetPrefixes(IEnumerable<string> prefixes)
		{
			foreach (string s in prefixes)
			{
				_listener.Prefixes.Add(s);
			}
		}

		#region IHttpListener

		public OnHttpClient OnNewHttpClient { get; set; }

		public bool TcpKeepAlive { get; set; }

		public virtual void Start()
		{
			SetTcpKeepAlive(TcpKeepAlive);
			_listener.Start();
		}

		private void SetTcpKeepAlive(bool tcpKeepAlive)
		{
			try
			{
				// When TcpKeepAlive is false, the idle timeout keeps its default. Any exception
				// from TimeoutManager is swallowed, so Start still opens the listener.
				if (tcpKeepAlive)
				{
					_listener.TimeoutManager.IdleConnection = new TimeSpan(hours: 18, minutes: 0, seconds: 0);
				}
			}
			catch (Exception)
			{
			}
		}

		public virtual void Stop()
		{
			_listener.Stop();
		}

		public virtual void Close()
		{
			_listener.Close();
		}
		#endregion

	}

}
