// Stands in for Muxy's GameLink websocket transport: connects to the stand-in server's GameLink
// socket (STREAM_SERVER_URL, default http://127.0.0.1:5080/) in the background; Update, called
// once a frame, sends the SDK's queued requests and hands it the messages received since.
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace MuxyGameLink
{
    public class WebsocketTransport
    {
        private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        private readonly Channel<string> toSend = Channel.CreateUnbounded<string>();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private ClientWebSocket socket;

        private static Uri ServerUri(Stage stage)
        {
            string url = Environment.GetEnvironmentVariable("STREAM_SERVER_URL");
            url = string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url.TrimEnd('/') + "/";
            return new Uri(url.Replace("http", "ws") + "muxy/gamelink?stage=" + stage.ToString().ToLowerInvariant());
        }

        public void OpenAndRunInStage(SDK instance, Stage stage)
        {
            socket = new ClientWebSocket();
            Uri uri = ServerUri(stage);
            Task.Run(() => Run(socket, uri));
        }

        private async Task Run(ClientWebSocket ws, Uri uri)
        {
            try
            {
                await ws.ConnectAsync(uri, stop.Token).ConfigureAwait(false);
                _ = Task.Run(async () =>
                {
                    await foreach (string payload in toSend.Reader.ReadAllAsync(stop.Token).ConfigureAwait(false))
                        await ws.SendAsync(Encoding.UTF8.GetBytes(payload), WebSocketMessageType.Text, true, stop.Token).ConfigureAwait(false);
                });
                var buffer = new byte[16384];
                var text = new StringBuilder();
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await ws.ReceiveAsync(buffer, stop.Token).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        received.Enqueue(text.ToString());
                        text.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Update(SDK instance)
        {
            if (instance == null)
                return;
            instance.ForeachPayload(payload => toSend.Writer.TryWrite(payload));
            while (received.TryDequeue(out string message))
                instance.ReceiveMessage(message);
        }

        public void Stop()
        {
            stop.Cancel();
            socket?.Abort();
        }
    }
}
