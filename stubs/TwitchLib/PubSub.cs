// Stands in for TwitchLib.PubSub: a websocket client of the stand-in server's PubSub (LISTEN on
// channel-points topics, reward-redeemed messages), with the members the game calls. Events are
// raised on the thread that made the client (the engine's main thread) when it has a
// SynchronizationContext, as TwitchLib.Unity does.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TwitchLib.Api;
using TwitchLib.PubSub.Events;
using TwitchLib.PubSub.Models.Responses.Messages.Redemption;

namespace TwitchLib.PubSub
{
    public class TwitchPubSub
    {
        private readonly List<string> topics = new List<string>();
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private SynchronizationContext context = SynchronizationContext.Current;
        private ClientWebSocket socket;

        public event EventHandler OnPubSubServiceConnected;
        public event EventHandler OnPubSubServiceClosed;
        public event EventHandler<OnChannelPointsRewardRedeemedArgs> OnChannelPointsRewardRedeemed;

        private void Raise(Action raise)
        {
            if (context != null)
                context.Post(_ => raise(), null);
            else
                raise();
        }

        /// <summary>Opens a new connection, dropping any open one (its listens go with it).</summary>
        public void Connect()
        {
            context = SynchronizationContext.Current ?? context;
            ClientWebSocket old = socket;
            var ws = new ClientWebSocket();
            socket = ws;
            old?.Abort();
            Uri uri = new Uri(StandInServer.BaseUri.ToString().Replace("http", "ws") + "pubsub");
            // No PING is ever sent on this connection, whereas TwitchLib's client pings the PubSub
            // server periodically to keep it open.
            Task.Run(() => Run(ws, uri));
        }

        public void Disconnect()
        {
            ClientWebSocket ws = socket;
            socket = null;
            if (ws == null)
                return;
            ws.Abort();
            Raise(() => OnPubSubServiceClosed?.Invoke(this, EventArgs.Empty));
        }

        private async Task Run(ClientWebSocket ws, Uri uri)
        {
            try
            {
                await ws.ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false);
                Raise(() => OnPubSubServiceConnected?.Invoke(this, EventArgs.Empty));
                var buffer = new byte[16384];
                var text = new StringBuilder();
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await ws.ReceiveAsync(buffer, CancellationToken.None).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        OnMessage(text.ToString());
                        text.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
            if (socket == ws)
            {
                socket = null;
                Raise(() => OnPubSubServiceClosed?.Invoke(this, EventArgs.Empty));
            }
        }

        private void OnMessage(string text)
        {
            JObject message = JObject.Parse(text);
            // RESPONSE replies are dropped here, so a failed LISTEN (a bad topic or token) goes
            // unreported, whereas TwitchLib reports them through its OnListenResponse event.
            if ((string)message["type"] != "MESSAGE")
                return;
            string topic = (string)message["data"]?["topic"] ?? "";
            JObject inner = JObject.Parse((string)message["data"]["message"]);
            if (topic.StartsWith("channel-points-channel-v1.") && (string)inner["type"] == "reward-redeemed")
            {
                var args = new OnChannelPointsRewardRedeemedArgs(inner["data"].ToObject<RewardRedeemed>());
                Raise(() => OnChannelPointsRewardRedeemed?.Invoke(this, args));
            }
        }

        public void ListenToRewards(string channelTwitchId)
        {
            topics.Add("community-points-channel-v1." + channelTwitchId);
        }

        public void ListenToChannelPoints(string channelTwitchId)
        {
            topics.Add("channel-points-channel-v1." + channelTwitchId);
        }

        /// <summary>Sends a LISTEN (or UNLISTEN) for the topics gathered since the last call.</summary>
        public void SendTopics(string oauth = null, bool unlisten = false)
        {
            string json = JsonConvert.SerializeObject(new
            {
                type = unlisten ? "UNLISTEN" : "LISTEN",
                nonce = Guid.NewGuid().ToString("N"),
                data = new { topics = topics.ToArray(), auth_token = oauth }
            });
            topics.Clear();
            ClientWebSocket ws = socket;
            if (ws == null)
                return;
            Task.Run(async () =>
            {
                await sendLock.WaitAsync().ConfigureAwait(false);
                try { await ws.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false); }
                catch (Exception) { }
                finally { sendLock.Release(); }
            });
        }
    }
}

namespace TwitchLib.PubSub.Events
{
    public class OnChannelPointsRewardRedeemedArgs : EventArgs
    {
        public OnChannelPointsRewardRedeemedArgs(RewardRedeemed rewardRedeemed)
        {
            RewardRedeemed = rewardRedeemed;
        }

        public RewardRedeemed RewardRedeemed { get; }
    }
}

namespace TwitchLib.PubSub.Models.Responses.Messages.Redemption
{
    public class RewardRedeemed
    {
        [JsonProperty("redemption")] public Redemption Redemption { get; protected set; }
    }

    public class Redemption
    {
        [JsonProperty("user")] public User User { get; protected set; }
        [JsonProperty("reward")] public Reward Reward { get; protected set; }
    }

    public class User
    {
        [JsonProperty("display_name")] public string DisplayName { get; protected set; }
    }

    public class Reward
    {
        [JsonProperty("title")] public string Title { get; protected set; }
    }
}
