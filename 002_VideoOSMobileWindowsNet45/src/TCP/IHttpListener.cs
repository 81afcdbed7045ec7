/*
 * HTTP listener that passes each new client to OnNewHttpClient.
 */
namespace VideoOS.Mobile.TCP
{
	public interface IHttpListener
	{
		OnHttpClient OnNewHttpClient { get; set; }

		bool TcpKeepAlive { get; set; }

		void Start();

		void Stop();

		void Close();
	}
}
