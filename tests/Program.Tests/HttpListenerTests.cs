/*
 * Exercises both IHttpListener implementations through their factories against a real loopback
 * port. FreePort finds a usable port by binding to port 0 and releasing it, and other test classes
 * use it too. A second test reaches into the async listener by reflection to make one accept fail,
 * then shows the listener still accepts the next request.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using VideoOS.Mobile.TCP;
using VideoOS.Mobile.Windows.Net45.Network;
using Xunit;

namespace Program.Tests
{
    public class HttpListenerTests
    {
        public static int FreePort()
        {
            // Port 0 asks the system for any free port, and the probe is stopped before the number
            // is returned.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Theory]
        [InlineData(typeof(HttpListenerExtFactory))]
        [InlineData(typeof(HttpListenerAsyncFactory))]
        public void FactoryListenerHandsEachRequestToOnNewHttpClientAndStops(System.Type factoryType)
        {
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            var factory = (IHttpListenerFactory) System.Activator.CreateInstance(factoryType);
            IHttpListener listener = factory.CreateListener(new[] {prefix});
            // The handler writes "got " followed by the request path and closes the response, so a
            // request for "/a" yields "got /a".
            listener.OnNewHttpClient = context =>
            {
                byte[] body = System.Text.Encoding.UTF8.GetBytes("got " + context.Request.Url.AbsolutePath);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            };
            listener.Start();
            using (var client = new HttpClient())
            {
                Assert.Equal("got /a", client.GetStringAsync(prefix + "a").Result);
                Assert.Equal("got /b", client.GetStringAsync(prefix + "b").Result);
                // After Stop and Close, a third request must fail with some exception.
                listener.Stop();
                listener.Close();
                Assert.ThrowsAny<System.Exception>(() => client.GetStringAsync(prefix + "c").Result);
            }
        }

        [Fact]
        public void AnAcceptThatFailsWhileTheAsyncListenerRunsStartsTheNextOne()
        {
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            IHttpListener listener = new HttpListenerAsyncFactory().CreateListener(new[] {prefix});
            listener.OnNewHttpClient = context =>
            {
                context.Response.StatusCode = 204;
                context.Response.Close();
            };
            // The wrapped HttpListener is taken from the base class's private field and started
            // directly, without calling Start on the wrapper.
            var inner = (HttpListener) typeof(HttpListenerBase).GetField("_listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener);
            inner.Start();
            // Listening with no accept pending, the callback gets a result that EndGetContext refuses.
            typeof(HttpListenerAsync).GetMethod("ListenerCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(listener, new object[] {Task.Factory.StartNew(state => { }, inner)});
            using (var client = new HttpClient {Timeout = System.TimeSpan.FromSeconds(10)})
            {
                // A 204 answer shows that the failed callback went on to begin another accept.
                Assert.Equal(HttpStatusCode.NoContent, client.GetAsync(prefix).Result.StatusCode);
            }
            listener.Stop();
            listener.Close();
        }
    }
}
