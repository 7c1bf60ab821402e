// Stands in for Muxy's GameLink SDK (namespace MuxyGameLink): builds the JSON requests the
// stand-in server's GameLink websocket answers (authentication, subscriptions, broadcasts, polls)
// and hands the replies to the callbacks; the transport (WebsocketTransport) carries them. Every
// received message also reaches OnDebugMessage as a "recv <json>" line.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MuxyGameLink
{
    public enum Stage
    {
        Production
    }

    public class SDK
    {
        public delegate void AuthenticationCallback(AuthenticationResponse auth);
        public delegate void TransactionCallback(Transaction purchase);
        public delegate void DatastreamCallback(DatastreamUpdate data);
        public delegate void PollUpdateResponseCallback(PollUpdateResponse poll);
        public delegate void GetPollCallback(GetPollResponse poll);
        public delegate void OnDebugMessageCallback(string message);

        private readonly string clientId;
        private readonly Queue<string> payloads = new Queue<string>();
        private readonly Dictionary<int, Action<JObject>> pending = new Dictionary<int, Action<JObject>>();
        private int nextRequestId = 1;
        private bool authenticated;
        private TransactionCallback transactionCallbacks;
        private DatastreamCallback datastreamCallbacks;
        private PollUpdateResponseCallback pollUpdateCallbacks;
        private OnDebugMessageCallback debugCallbacks;

        public SDK(string clientId)
        {
            this.clientId = clientId;
        }

        private void Send(string action, string target, object data, Action<JObject> onReply = null)
        {
            int requestId = nextRequestId++;
            if (onReply != null)
                pending[requestId] = onReply;
            payloads.Enqueue(JsonConvert.SerializeObject(new { action, @params = new { request_id = requestId, target }, data }));
        }

        /// <summary>The requests waiting to be sent, oldest first; the transport drains them.</summary>
        public void ForeachPayload(Action<string> send)
        {
            while (payloads.Count > 0)
                send(payloads.Dequeue());
        }

        /// <summary>One message from the server: a reply to a request, or a poll update.</summary>
        public void ReceiveMessage(string message)
        {
            debugCallbacks?.Invoke("recv " + message);
            JObject json = JObject.Parse(message);
            int requestId = (int?)json["meta"]?["request_id"] ?? 0;
            if (pending.TryGetValue(requestId, out Action<JObject> onReply))
            {
                pending.Remove(requestId);
                onReply(json);
            }
            else if ((string)json["meta"]?["action"] == "update" && (string)json["meta"]?["target"] == "poll")
            {
                pollUpdateCallbacks?.Invoke(new PollUpdateResponse(json));
            }
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public void AuthenticateWithPIN(string pin, AuthenticationCallback callback)
        {
            Authenticate(new { pin, client_id = clientId }, callback);
        }

        public void AuthenticateWithRefreshToken(string refreshToken, AuthenticationCallback callback)
        {
            Authenticate(new { refresh = refreshToken, client_id = clientId }, callback);
        }

        private void Authenticate(object data, AuthenticationCallback callback)
        {
            Send("authenticate", "", data, reply =>
            {
                var response = new AuthenticationResponse(reply);
                authenticated = response.GetFirstError() == null;
                callback?.Invoke(response);
            });
        }

        public void SubscribeToAllPurchases()
        {
            Send("subscribe", "twitchPurchaseBits", new { sku = "*" });
        }

        public void SubscribeToDatastream()
        {
            Send("subscribe", "datastream", new { });
        }

        public void OnTransaction(TransactionCallback callback)
        {
            // This stub only stores the callback: ReceiveMessage never calls it, so no purchase
            // ever reaches it. The GameLink SDK calls it for each purchase event it receives.
            transactionCallbacks += callback;
        }

        public void OnDatastream(DatastreamCallback callback)
        {
            // This stub only stores the callback: ReceiveMessage never calls it, so no datastream
            // update ever reaches it. The GameLink SDK calls it for each datastream event it
            // receives.
            datastreamCallbacks += callback;
        }

        public void OnPollUpdate(PollUpdateResponseCallback callback)
        {
            pollUpdateCallbacks += callback;
        }

        public void OnDebugMessage(OnDebugMessageCallback callback)
        {
            debugCallbacks += callback;
        }

        public void SendBroadcast(string topic, string json)
        {
            Send("broadcast", "", new { topic, data = JToken.Parse(string.IsNullOrEmpty(json) ? "{}" : json) });
        }

        /// <summary>Creates (or replaces) the poll of this id, open for votes.</summary>
        public void CreatePoll(string pollId, string prompt, List<string> options)
        {
            Send("create", "poll", new { poll_id = pollId, prompt, options });
        }

        /// <summary>Closes the poll to votes; its results stay.</summary>
        public void StopPoll(string pollId)
        {
            Send("expire", "poll", new { poll_id = pollId });
        }

        /// <summary>The poll's results; callback is not called when the server knows no such poll.</summary>
        public void GetPoll(string pollId, GetPollCallback callback)
        {
            Send("get", "poll", new { poll_id = pollId }, reply =>
            {
                if (reply["errors"] == null)
                    callback?.Invoke(new GetPollResponse(reply));
            });
        }
    }

    public class Error
    {
        public Error(JToken error)
        {
            Code = (int?)error["number"] ?? 0;
            Title = (string)error["title"];
            Detail = (string)error["detail"];
        }

        public int Code { get; }
        public string Title { get; }
        public string Detail { get; }
    }

    public class AuthenticationResponse
    {
        private readonly List<Error> errors;

        public AuthenticationResponse(JObject reply)
        {
            errors = (reply["errors"] as JArray)?.Select(e => new Error(e)).ToList() ?? new List<Error>();
            JToken data = reply["data"];
            JWT = (string)data?["jwt"];
            RefreshToken = (string)data?["refresh"];
            TwitchName = (string)data?["twitch_name"];
        }

        public string JWT { get; }
        public string RefreshToken { get; }
        public string TwitchName { get; }

        public Error GetFirstError()
        {
            return errors.FirstOrDefault();
        }
    }

    public class Transaction
    {
        public string SKU;
        public string UserName;
    }

    public class DatastreamUpdate
    {
        public string Json;
    }

    public class PollUpdateResponse
    {
        public PollUpdateResponse(JObject message)
        {
            PollId = (string)message["data"]?["poll"]?["poll_id"];
            Results = message["data"]["results"].ToObject<List<int>>();
        }

        public string PollId;
        public List<int> Results;
    }

    public class GetPollResponse
    {
        public GetPollResponse(JObject reply)
        {
            PollId = (string)reply["data"]?["poll"]?["poll_id"];
            Options = reply["data"]?["poll"]?["options"]?.ToObject<List<string>>() ?? new List<string>();
            Results = reply["data"]?["results"]?.ToObject<List<int>>() ?? new List<int>();
        }

        public string PollId { get; }
        public List<string> Options { get; }
        public List<int> Results { get; }

        /// <summary>
        /// The option with the most votes; a tie goes to the earliest of them, so a poll nobody
        /// voted on gives its first option.
        /// </summary>
        public int GetWinnerIndex()
        {
            int winner = 0;
            for (int i = 1; i < Results.Count; i++)
            {
                if (Results[i] > Results[winner])
                    winner = i;
            }
            return winner;
        }
    }
}
