using System.Net;

namespace VideoOS.Mobile.TCP
{
	/// <summary>
	/// Receives each request that a listener accepts.
	/// </summary>
	public delegate void OnHttpClient(HttpListenerContext context);
}
