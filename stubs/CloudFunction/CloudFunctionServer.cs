// Stand-in for the game's cloud function (https://functions.example): a tiny HTTP server on
// 127.0.0.1 answering GET /timestamp with {"timestamp": <unix seconds>}. The whole class is host side:
// the host and the tests start it, and the engine stand-in maps https://functions.example to its URL.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CloudFunction
{
    public static class CloudFunctionServer
    {
        static readonly object gate = new object();
        static TcpListener listener;
        static CancellationTokenSource stopping;
        static string baseUrl;

        /// <summary>Starts the server on a free port (once; later calls return the same URL), e.g. "http://127.0.0.1:40123".</summary>
        public static string Start()
        {
            lock (gate)
            {
                if (listener != null) return baseUrl;
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                baseUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                stopping = new CancellationTokenSource();
                TcpListener started = listener;
                CancellationToken token = stopping.Token;
                Task.Run(() => Accept(started, token));
                return baseUrl;
            }
        }

        public static void Stop()
        {
            lock (gate)
            {
                if (listener == null) return;
                stopping.Cancel();
                listener.Stop();
                stopping.Dispose();
                listener = null;
                stopping = null;
                baseUrl = null;
            }
        }

        static async Task Accept(TcpListener server, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await server.AcceptTcpClientAsync(token);
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        // One request per connection, answered with "Connection: close".
        static async Task Serve(TcpClient client)
        {
            using (client)
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    var head = new StringBuilder();
                    var buffer = new byte[4096];
                    while (head.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0 && head.Length < 65536)
                    {
                        int read = await stream.ReadAsync(buffer, 0, buffer.Length, timeout.Token);
                        if (read == 0) break;
                        head.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    }

                    string[] requestLine = head.ToString().Split("\r\n")[0].Split(' ');
                    string method = requestLine.Length > 0 ? requestLine[0] : "";
                    string target = requestLine.Length > 1 ? requestLine[1] : "";
                    string path = target.Split('?')[0];

                    string status, body;
                    if (path != "/timestamp")
                    {
                        status = "404 Not Found";
                        body = "{\"error\":\"not found\"}";
                    }
                    else if (method != "GET")
                    {
                        status = "405 Method Not Allowed";
                        body = "{\"error\":\"method not allowed\"}";
                    }
                    else
                    {
                        status = "200 OK";
                        body = "{\"timestamp\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}";
                    }

                    byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
                    string response = "HTTP/1.1 " + status + "\r\n"
                        + "Content-Type: application/json; charset=utf-8\r\n"
                        + "Content-Length: " + bodyBytes.Length + "\r\n"
                        + "Connection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(response);
                    await stream.WriteAsync(headBytes, 0, headBytes.Length, timeout.Token);
                    await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length, timeout.Token);
                }
                catch (Exception)
                {
                    // A client that went away or timed out: nothing to answer.
                }
            }
        }
    }
}
