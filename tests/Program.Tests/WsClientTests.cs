/*
 * Tests the portable WebSocket client factory against a minimal server on a loopback TcpListener.
 * ServeOneClient runs on its own thread. It reads the upgrade request up to the blank line,
 * answers with the accept value derived from the client's key, and writes one text frame and a
 * Close frame. It then waits for one byte before closing. The test reads through the client's
 * response and expects the text first, then zero once the Close frame has arrived.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using VideoOS.Mobile.SDK.Portable.Server.HTTP;
using Xunit;

namespace Program.Tests
{
    public class WsClientTests
    {
        /// <summary>
        /// Answers one WebSocket handshake, sends the text frame "hello" and then a Close frame.
        /// </summary>
        private static void ServeOneClient(TcpListener server)
        {
            using (TcpClient client = server.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                var request = new StringBuilder();
                // Reads one byte at a time so nothing after the header's blank line is consumed;
                // each byte is cast to a char.
                while (!request.ToString().EndsWith("\r\n\r\n"))
                {
                    request.Append((char) stream.ReadByte());
                }
                string key = null;
                foreach (string line in request.ToString().Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                    {
                        // Everything after the first colon, trimmed, is taken as the client's key.
                        key = line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                }
                // The accept value is the base64 SHA-1 of the key joined with the fixed GUID that
                // the WebSocket handshake uses.
                string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                stream.Write(answer, 0, answer.Length);
                byte[] frames = {0x81, 5, (byte) 'h', (byte) 'e', (byte) 'l', (byte) 'l', (byte) 'o', 0x88, 0};
                stream.Write(frames, 0, frames.Length);
                // Waits for one byte or the end of the stream, so the connection stays open until
                // the client reacts to the Close frame.
                stream.ReadByte();
            }
        }

        [Fact]
        public void PortableFactoryClientConnectsReadsWhatTheServerSendsThenZero()
        {
            VideoOS.Mobile.Windows.Net45.Environment.Instance.Initialize();
            Assert.Equal("wss://", WsClient.Factory.Create(true).Protocol);

            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var serverThread = new Thread(() => ServeOneClient(server));
            serverThread.Start();
            IClientContext context = WsClient.Factory.Create(false);
            IRequest request = context.CreateRequest(context.Protocol + "127.0.0.1:" + ((IPEndPoint) server.LocalEndpoint).Port + "/");

            var buffer = new byte[64];
            int first = -1, second = -1;
            var done = new ManualResetEvent(false);
            request.GetResponse(response =>
            {
                first = response.Read(buffer, 0, buffer.Length);
                // The second read fills the buffer after the first read's bytes, and the Close
                // frame makes it return 0.
                second = response.Read(buffer, first, buffer.Length - first);
                done.Set();
            });
            // Each wait is limited to ten seconds, so a hung client or server fails the test
            // instead of blocking it.
            Assert.True(done.WaitOne(10000));
            Assert.Equal("hello", Encoding.ASCII.GetString(buffer, 0, first));
            Assert.Equal(0, second);
            Assert.True(serverThread.Join(10000));
            server.Stop();
        }
    }
}
