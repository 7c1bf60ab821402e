// Stands in for the services the game's streaming features talk to: Twitch (id.twitch.tv device
// flow and tokens, Helix, PubSub) and Muxy GameLink. One small in-memory server on 127.0.0.1;
// every code, token and poll is made here and checked when
// it comes back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StreamServer
{
    public static class StreamServerApp
    {
        public static void Main(string[] args)
        {
            WebApplication app = Start(Environment.GetEnvironmentVariable("STREAM_SERVER_URL") ?? "http://127.0.0.1:5080/");
            Console.WriteLine("Stream stand-in server on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts the server on 127.0.0.1 at the url's port (0 picks a free one; app.Urls then
        /// holds the real address) and returns once it listens.
        /// </summary>
        public static WebApplication Start(string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + new Uri(url).Port);
            WebApplication app = builder.Build();
            app.UseWebSockets();
            new TwitchService().Map(app);
            new MuxyService().Map(app);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        internal static string NewCode(int length, string chars = "abcdefghijklmnopqrstuvwxyz0123456789")
        {
            return RandomNumberGenerator.GetString(chars, length);
        }

        /// <summary>Query string and form body together, as Twitch accepts either.</summary>
        internal static async Task<Dictionary<string, string>> Params(HttpRequest request)
        {
            var values = request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
            if (request.HasFormContentType)
            {
                foreach (var f in await request.ReadFormAsync())
                    values[f.Key] = f.Value.ToString();
            }
            return values;
        }

        internal static string Get(this Dictionary<string, string> values, string key)
        {
            return values.TryGetValue(key, out string v) ? v : "";
        }

        /// <summary>Runs a websocket: each text message goes to handle; sends are serialized.</summary>
        internal static async Task RunSocket(WebSocket socket, Action<string> handle)
        {
            var buffer = new byte[16384];
            var message = new StringBuilder();
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result;
                try { result = await socket.ReceiveAsync(buffer, CancellationToken.None); }
                catch (Exception) { break; }
                if (result.MessageType == WebSocketMessageType.Close)
                    break;
                message.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                if (!result.EndOfMessage)
                    continue;
                string text = message.ToString();
                message.Clear();
                handle(text);
            }
            if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
            {
                try { await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
                catch (Exception) { }
            }
        }

        internal static void Send(WebSocket socket, object message)
        {
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(message);
            lock (socket)
            {
                try { socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult(); }
                catch (Exception) { }
            }
        }
    }
}
