/*
 * The service's work is an HTTP listener. Start initializes the platform environment, opens a
 * listener on Prefix and answers every request with one plain-text line naming the request's path.
 * Stop stops the listener and then closes it.
 */
using System;
using System.Net;
using System.Text;
using VideoOS.Mobile.Portable.Interfaces;
using VideoOS.Mobile.TCP;
using VideoOS.Mobile.Windows.Net45.Network;

namespace MobileServerHost
{
    /// <summary>
    /// The service's worker: answers every request on the prefix that the environment variable
    /// MOBILE_SERVER_PREFIX gives, by default http://127.0.0.1:8081/.
    /// </summary>
    public class Worker : IControl
    {
        private IHttpListener _listener;

        public static string Prefix
        {
            get
            {
                // Read anew on each access. Only an unset variable falls back to the default; an
                // empty one is passed on as is.
                return Environment.GetEnvironmentVariable("MOBILE_SERVER_PREFIX") ?? "http://127.0.0.1:8081/";
            }
        }

        public void Start()
        {
            // The environment is initialized before the listener factory is used.
            VideoOS.Mobile.Windows.Net45.Environment.Instance.Initialize();
            _listener = new HttpListenerAsyncFactory().CreateListener(new[] {Prefix});
            _listener.OnNewHttpClient = Answer;
            _listener.Start();
        }

        public void Stop()
        {
            // Start must have run first, since _listener is set only there.
            _listener.Stop();
            _listener.Close();
        }

        private static void Answer(HttpListenerContext context)
        {
            // A request for /status?x=1 gets "Mobile server host: /status" and a newline, since
            // AbsolutePath leaves out the query.
            byte[] body = Encoding.UTF8.GetBytes("Mobile server host: " + context.Request.Url.AbsolutePath + "\n");
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            // Close ends the response and sends it to the client.
            context.Response.Close();
        }
    }
}
