/*
 * Acts as connection, request and response over one ClientWebSocket. CreateRequest connects and
 * returns this same object. GetResponse runs the caller's callback on a Task, and the callback
 * reads through Read; afterwards the task closes and disposes the socket. The socket field is
 * replaced on each CreateRequest, so an instance serves one connection at a time. Protocol only
 * reports the scheme chosen by isSecured.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using VideoOS.Mobile.SDK.Portable.Server.HTTP;
using VideoOS.Mobile.Windows.Log;

namespace VideoOS.Mobile.Windows.Net45
{

	public class WsClient : IClientContext, IRequest, IResponse
	{
		private ClientWebSocket _wsClient;

		public WsClient(bool isSecured)
		{
			Protocol = "ws://";
			if (isSecured)
			{
				Protocol = "wss://";
			}
		}

		#region IClientContext

		public string Protocol { get; private set; }

		public IRequest CreateRequest(string webAddress)
		{
			_wsClient = new ClientWebSocket();
			// Blocks until the connection is made; a connect failure disposes the socket and
			// surfaces as an AggregateException to the caller.
			try
			{
				_wsClient.ConnectAsync(new Uri(webAddress), CancellationToken.None).Wait();
			}
			catch (Exception)
			{
				_wsClient.Dispose();
				throw;
			}
			return this;
		}
		#endregion

		#region IRequest

		public string Method { get; set; }

		public void GetResponse(Action<IResponse> asyncCallback)
		{
			System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				try
				{
					asyncCallback(this);

					// The close handshake gets two minutes. If it has not finished by then, the
					// socket is aborted; it is disposed in finally either way.
					bool isClosed = _wsClient.CloseAsync(WebSocketCloseStatus.NormalClosure, "Websocket close request", CancellationToken.None).Wait(new TimeSpan(hours: 0, minutes: 2, seconds: 0));
					if (!isClosed)
					{
						_wsClient.Abort();
					}
				}
				catch (Exception e)
				{
					Log.Log.Error("WsClient.GetResponse", e.Message);
				}
				finally
				{
					_wsClient.Dispose();
				}
			});
		}

		#endregion

		#region IResponse

		public int Read(byte[] buffer, int nOffset, int nCount)
		{
			int nRes = 0;
			try
			{
				var segment = new ArraySegment<byte>(buffer, nOffset, nCount);

				// If the socket is not Open, for example after a close frame, Read returns 0
				// without receiving.
				if (_wsClient.State == WebSocketState.Open)
				{
					var receiveTask = _wsClient.ReceiveAsync(segment, CancellationToken.None);
					receiveTask.Wait();
					// A close frame starts the close reply without waiting for it and returns 0. A
					// data frame returns its byte count, which may cover only part of a message.
					if (receiveTask.Result.MessageType == WebSocketMessageType.Close)
					{
						_wsClient.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
					}
					else if (receiveTask.Result.Count > 0)
					{
						nRes = receiveTask.Result.Count;
					}
				}
			}
			catch (Exception e)
			{
				if (e is AggregateException)
					e = (e as AggregateException).Flatten();
				Log.Log.Error("WebSocketExt.SendAsync", $"Send failed with error: {e.Message}");
			}

			Thread.Sleep(1);

			return nRes;
		}

		#endregion
	}

}
