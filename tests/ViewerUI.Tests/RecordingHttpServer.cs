using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ViewerUI.Tests
{
    /// <summary>
    /// Answers one HTTP request on 127.0.0.1 with the given body and keeps what was asked.
    /// </summary>
    internal sealed class RecordingHttpServer
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which Port reads back once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Task Serving;

        public string RequestLine { get; private set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body { get; private set; }
        public int Port => ((IPEndPoint)Listener.LocalEndpoint).Port;
        public string Address => "http://127.0.0.1:" + Port;

        public RecordingHttpServer(string ResponseBody)
        {
            Listener.Start();
            // Only the first connection is accepted, then the listener stops.
            Serving = Serve(ResponseBody);
        }

        /// <summary>
        /// This fails after 10 seconds instead of hanging when no request arrives.
        /// </summary>
        public Task Served => Serving.WaitAsync(TimeSpan.FromSeconds(10));

        private async Task Serve(string ResponseBody)
        {
            using (TcpClient Client = await Listener.AcceptTcpClientAsync())
            using (NetworkStream Stream = Client.GetStream())
            {
                var Reader = new StreamReader(Stream, Encoding.UTF8);
                RequestLine = await Reader.ReadLineAsync();
                for (string Line = await Reader.ReadLineAsync(); !string.IsNullOrEmpty(Line); Line = await Reader.ReadLineAsync())
                {
                    int Colon = Line.IndexOf(':');
                    Headers[Line.Substring(0, Colon)] = Line.Substring(Colon + 1).Trim();
                }
                // Content-Length is used as a character count, so the body comes through whole
                // only when every character is one byte.
                var BodyChars = new char[Headers.TryGetValue("Content-Length", out string Length) ? int.Parse(Length) : 0];
                if (BodyChars.Length > 0)
                    await Reader.ReadBlockAsync(BodyChars, 0, BodyChars.Length);
                Body = new string(BodyChars);

                byte[] Content = Encoding.UTF8.GetBytes(ResponseBody);
                // Connection: close plus an exact Content-Length lets the client finish reading
                // without waiting on the socket.
                byte[] Head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {Content.Length}\r\nConnection: close\r\n\r\n");
                await Stream.WriteAsync(Head);
                await Stream.WriteAsync(Content);
            }
            Listener.Stop();
        }
    }
}
