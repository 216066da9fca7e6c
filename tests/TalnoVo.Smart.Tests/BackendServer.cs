using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TalnoVo.Smart.Tests
{
    /// <summary>
    /// The calculation server stand-in on a loopback port, set as the HTTP proxy of this process as
    /// the start script sets it for the app.
    /// </summary>
    public static class BackendServer
    {
        private static readonly int Port = FreePort();
        private static WebApplication _server;

        /// <summary>The bodies of the requests that the server got, in order.</summary>
        public static ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public static void Start()
        {
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{Port}");
            if (_server == null)
            {
                _server = Backend.Server.Build(new[] { "--urls", $"http://127.0.0.1:{Port}", "--Logging:LogLevel:Default=Warning" });
                _server.Use(async (context, next) =>
                {
                    context.Request.EnableBuffering();
                    Requests.Enqueue(await new StreamReader(context.Request.Body, leaveOpen: true).ReadToEndAsync());
                    context.Request.Body.Position = 0;
                    await next();
                });
                // Away from the app's main-thread context, which nobody pumps while this waits.
                Task.Run(() => _server.StartAsync()).GetAwaiter().GetResult();
            }
        }

        public static void Stop()
        {
            var server = _server;
            if (server != null)
            {
                Task.Run(() => server.StopAsync()).GetAwaiter().GetResult();
            }

            _server = null;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
