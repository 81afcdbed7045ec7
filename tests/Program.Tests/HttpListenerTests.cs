using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using VideoOS.Mobile.TCP;
using VideoOS.Mobile.Windows.Net45.Network;
using Xunit;

namespace Program.Tests
{
    public class HttpListenerTests
    {
        public static int FreePort()
        {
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
                listener.Stop();
                listener.Close();
                Assert.ThrowsAny<System.Exception>(() => client.GetStringAsync(prefix + "c").Result);
            }
        }
    }
}
