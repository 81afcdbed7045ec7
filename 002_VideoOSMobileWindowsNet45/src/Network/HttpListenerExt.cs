/*
 * Accepts HTTP connections in a blocking loop run by the CycleTaskMember that both constructors
 * create. Start opens the listener before starting that task, and Stop signals the task before
 * stopping the listener. Each handler runs inside the loop, so a slow handler delays the next
 * accept.
 */
using System;
using System.Collections.Generic;
using System.Net;
using VideoOS.Mobile.Portable.Utilities;
using VideoOS.Mobile.Windows.Log;

namespace VideoOS.Mobile.Windows.Net45.Network
{

	public class HttpListenerExt : HttpListenerBase
	{
		protected CycleTaskMember ServerThread;

		public HttpListenerExt()
		{
			Initialize();
		}

		public HttpListenerExt(IEnumerable<string> prefixes) : base(prefixes)
		{
			Initialize();
		}

		private void Initialize()
		{
			ServerThread = new CycleTaskMember(ServerThreadFunc, null, null, 1) {Name = "HttpListenerExt.ServerThreadFunc"};
		}

		#region IHttpListener

		public override void Start()
		{
			base.Start();
			ServerThread.StartTask();
		}

		public override void Stop()
		{
			ServerThread.SignalTaskToStop();
			base.Stop();
		}

		#endregion

		private void ServerThreadFunc()
		{
			try
			{
				// The loop is left only through an exception, thrown by GetContext or by the
				// handler, and that exception is logged.
				while (true)
				{
					HttpListenerContext context = _listener.GetContext();
					OnNewHttpClient(context);
				}
			}
			catch (Exception e)
			{
				Log.Log.Error("HttpListenerExt.ServerThreadFunc", e.Message);
			}
		}
	}

}
