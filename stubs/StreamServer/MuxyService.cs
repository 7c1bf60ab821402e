// Stands in for Muxy GameLink: a websocket of JSON requests and replies (authenticate by PIN or
// refresh token, subscriptions, broadcasts, polls); GET muxy/pin is the extension's configuration
// page handing out a PIN, POST muxy/vote a viewer's vote (the poll's creator gets a poll update),
// GET muxy/polls lists the polls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StreamServer
{
    /// <summary>
    /// Imitates the Muxy GameLink service with in-memory state (PINs, accounts, polls keyed by id,
    /// broadcasts), every read and change of which happens under the one gate lock. A PIN from GET
    /// muxy/pin, valid ten minutes, names an account by lowercased login ("streamer" when none is
    /// given); authenticating over the gamelink socket with it consumes it and issues a new refresh
    /// token, and later sockets can authenticate with that token instead. Other socket actions are
    /// refused until the session has authenticated, and text that is not JSON gets no reply. Votes
    /// posted to muxy/vote are keyed by viewer, or by a fresh Guid when none is given, and push the
    /// poll's counts to the socket that created it.
    /// </summary>
    internal class MuxyService
    {
        private class Account { public string Login, Name, Refresh; }
        private class Pin { public string Code; public Account Account; public DateTime Expires; }
        private class Session { public WebSocket Socket; public Account Account; }
        private class Poll { public string Id, Prompt; public List<string> Options; public bool Open = true; public Session Owner; public Dictionary<string, int> Votes = new Dictionary<string, int>(); }

        private readonly object gate = new object();
        private readonly List<Pin> pins = new List<Pin>();
        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<string, Poll> polls = new Dictionary<string, Poll>();
        private readonly List<object> broadcasts = new List<object>();

        private static int[] Counts(Poll poll)
        {
            return Enumerable.Range(0, poll.Options.Count).Select(i => poll.Votes.Values.Count(v => v == i)).ToArray();
        }

        private static object Describe(Poll poll)
        {
            int[] results = Counts(poll);
            return new { poll = new { poll_id = poll.Id, prompt = poll.Prompt, options = poll.Options, status = poll.Open ? "active" : "expired" }, results, count = results.Sum() };
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/muxy/pin", (string login) =>
            {
                login = string.IsNullOrEmpty(login) ? "streamer" : login.ToLowerInvariant();
                lock (gate)
                {
                    Account account = accounts.FirstOrDefault(a => a.Login == login);
                    if (account == null)
                        accounts.Add(account = new Account { Login = login, Name = char.ToUpper(login[0]) + login.Substring(1) });
                    var pin = new Pin { Code = StreamServerApp.NewCode(6, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"), Account = account, Expires = DateTime.UtcNow.AddMinutes(10) };
                    pins.Add(pin);
                    return Results.Json(new { pin = pin.Code, expires_in = 600 });
                }
            });

            app.MapGet("/muxy/polls", () =>
            {
                lock (gate)
                    return Results.Json(polls.Values.Select(Describe).ToList());
            });

            app.MapGet("/muxy/broadcasts", () =>
            {
                lock (gate)
                    return Results.Json(broadcasts.ToList());
            });

            // A viewer's vote: one a viewer (a new vote replaces the old), on an open poll only.
            app.MapPost("/muxy/vote", async (HttpRequest request) =>
            {
                var p = await StreamServerApp.Params(request);
                lock (gate)
                {
                    if (!polls.TryGetValue(p.Get("poll_id"), out Poll poll))
                        return Results.Json(new { error = "unknown poll" }, statusCode: 404);
                    if (!int.TryParse(p.Get("option"), out int option) || option < 0 || option >= poll.Options.Count)
                        return Results.Json(new { error = "no such option" }, statusCode: 400);
                    if (!poll.Open)
                        return Results.Json(new { error = "poll is closed" }, statusCode: 409);
                    string viewer = p.Get("viewer");
                    poll.Votes[viewer == "" ? Guid.NewGuid().ToString() : viewer] = option;
                    StreamServerApp.Send(poll.Owner.Socket, new { meta = new { action = "update", target = "poll" }, data = Describe(poll) });
                    return Results.Json(Describe(poll));
                }
            });

            app.Map("/muxy/gamelink", async (HttpContext context) =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                    return Results.BadRequest();
                var session = new Session { Socket = await context.WebSockets.AcceptWebSocketAsync() };
                await StreamServerApp.RunSocket(session.Socket, text => OnMessage(session, text));
                return Results.Empty;
            });
        }

        private void OnMessage(Session session, string text)
        {
            JsonNode request;
            try { request = JsonNode.Parse(text); }
            catch (Exception) { return; }
            string action = (string)request?["action"] ?? "";
            JsonNode parameters = request["params"];
            JsonNode data = request["data"];
            var meta = new { request_id = (int?)parameters?["request_id"] ?? 0, action, target = (string)parameters?["target"] ?? "", timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            object reply;
            lock (gate)
                reply = Handle(session, action, meta.target, data);
            if (reply is string error)
                StreamServerApp.Send(session.Socket, new { meta, errors = new[] { new { number = 400, title = "Bad Request", detail = error } } });
            else
                StreamServerApp.Send(session.Socket, new { meta, data = reply });
        }

        /// <summary>The reply's data, or a string: the error's detail.</summary>
        private object Handle(Session session, string action, string target, JsonNode data)
        {
            if (action == "authenticate")
            {
                string pinCode = ((string)data?["pin"])?.Trim().ToUpperInvariant();
                Account account;
                if (!string.IsNullOrEmpty(pinCode))
                {
                    Pin pin = pins.FirstOrDefault(x => x.Code == pinCode && x.Expires > DateTime.UtcNow);
                    if (pin == null)
                        return "Invalid authorization token";
                    pins.Remove(pin);
                    account = pin.Account;
                    account.Refresh = StreamServerApp.NewCode(48);
                }
                else
                {
                    account = accounts.FirstOrDefault(a => a.Refresh != null && a.Refresh == (string)data?["refresh"]);
                    if (account == null)
                        return "Unknown or expired token";
                }
                session.Account = account;
                return new { jwt = StreamServerApp.NewCode(64), refresh = account.Refresh, twitch_login = account.Login, twitch_name = account.Name };
            }
            if (session.Account == null)
                return "Not authenticated";
            string pollId = (string)data?["poll_id"] ?? "";
            switch (action)
            {
                case "subscribe":
                    return new { ok = true };
                case "broadcast":
                    broadcasts.Add(new { topic = (string)data?["topic"], data = data?["data"]?.ToJsonString() });
                    return new { ok = true };
                case "create" when target == "poll":
                    var options = (data?["options"] as JsonArray)?.Select(o => (string)o).ToList();
                    if (pollId == "" || options == null || options.Count == 0)
                        return "A poll needs an id and options";
                    polls[pollId] = new Poll { Id = pollId, Prompt = (string)data["prompt"] ?? "", Options = options, Owner = session };
                    return Describe(polls[pollId]);
                case "get" when target == "poll":
                    return polls.TryGetValue(pollId, out Poll poll) ? Describe(poll) : "Unknown poll " + pollId;
                case "expire" when target == "poll":
                    if (!polls.TryGetValue(pollId, out Poll stopped))
                        return "Unknown poll " + pollId;
                    stopped.Open = false;
                    return Describe(stopped);
            }
            return "Unknown action " + action;
        }
    }
}
