// Stands in for Twitch: the id service's device-code flow and tokens, Helix users and custom
// rewards, PubSub channel-point redemptions; plus the activation page a streamer approves a code on
// and a viewer's redemption (POST redeem).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StreamServer
{
    internal class TwitchService
    {
        private const string DeviceGrant = "urn:ietf:params:oauth:grant-type:device_code";
        private const int TokenSeconds = 14400;

        private class User { public string Id, Login, DisplayName; public List<Reward> Rewards = new List<Reward>(); }
        private class Reward { public string Id, Title; }
        private class DeviceCode { public string Code, UserCode, Scopes, ClientId; public DateTime Expires; public User ApprovedBy; }
        private class Token { public string Access, Refresh, ClientId, Scopes; public User User; public DateTime Expires; }
        private class Listener { public WebSocket Socket; public HashSet<string> Topics = new HashSet<string>(); }

        private readonly object gate = new object();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly List<DeviceCode> deviceCodes = new List<DeviceCode>();
        private readonly List<Token> tokens = new List<Token>();
        private readonly List<Listener> listeners = new List<Listener>();

        private static IResult Error(int status, string message)
        {
            return Results.Json(new { status, message }, statusCode: status);
        }

        private User GetUser(string login)
        {
            login = string.IsNullOrEmpty(login) ? "streamer" : login.ToLowerInvariant();
            if (!users.TryGetValue(login, out User user))
            {
                user = new User { Id = Random.Shared.Next(10000000, 99999999).ToString(), Login = login, DisplayName = char.ToUpper(login[0]) + login.Substring(1) };
                user.Rewards.Add(new Reward { Id = Guid.NewGuid().ToString(), Title = "Play As Opponent" });
                user.Rewards.Add(new Reward { Id = Guid.NewGuid().ToString(), Title = "Hydrate" });
                users[login] = user;
            }
            return user;
        }

        private Token Issue(User user, string clientId, string scopes, string refresh = null)
        {
            var token = new Token { Access = StreamServerApp.NewCode(30), Refresh = refresh ?? StreamServerApp.NewCode(50), ClientId = clientId, Scopes = scopes, User = user, Expires = DateTime.UtcNow.AddSeconds(TokenSeconds) };
            tokens.Add(token);
            return token;
        }

        private static IResult TokenReply(Token token)
        {
            return Results.Json(new { access_token = token.Access, expires_in = TokenSeconds, refresh_token = token.Refresh, scope = token.Scopes.Split(' ', StringSplitOptions.RemoveEmptyEntries), token_type = "bearer" });
        }

        /// <summary>The user of a valid, unexpired access token (made for clientId if given), or null.</summary>
        private User Authorize(string accessToken, string clientId = null)
        {
            Token token = tokens.FirstOrDefault(t => t.Access == accessToken && t.Expires > DateTime.UtcNow && (clientId == null || t.ClientId == clientId));
            return token?.User;
        }

        private User Bearer(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") ? Authorize(header.Substring(7), request.Headers["Client-Id"].ToString()) : null;
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/oauth2/device", async (HttpRequest request) =>
            {
                var p = await StreamServerApp.Params(request);
                if (p.Get("client_id") == "")
                    return Error(400, "missing client_id");
                lock (gate)
                {
                    var code = new DeviceCode { Code = StreamServerApp.NewCode(40), UserCode = StreamServerApp.NewCode(8, "ABCDEFGHJKLMNPQRSTUVWXYZ"), Scopes = p.Get("scopes"), ClientId = p.Get("client_id"), Expires = DateTime.UtcNow.AddMinutes(30) };
                    deviceCodes.Add(code);
                    // verification_uri points at this server's own /activate page, whereas Twitch
                    // points the user at its own activation site.
                    return Results.Json(new { device_code = code.Code, expires_in = 1800, interval = 5, user_code = code.UserCode, verification_uri = $"{request.Scheme}://{request.Host}/activate?user_code={code.UserCode}" });
                }
            });

            // What the streamer does in a browser: approves the code shown in the game.
            app.MapGet("/activate", (string user_code, string login) =>
            {
                if (string.IsNullOrEmpty(user_code))
                    return Results.Text("Approve the code the game shows: GET /activate?user_code=CODE[&login=NAME]\n");
                lock (gate)
                {
                    DeviceCode code = deviceCodes.FirstOrDefault(c => c.UserCode == user_code.Trim().ToUpperInvariant() && c.Expires > DateTime.UtcNow);
                    if (code == null)
                        return Results.Text("Unknown or expired code\n", statusCode: 404);
                    code.ApprovedBy = GetUser(login);
                    return Results.Text($"Code {code.UserCode} approved for {code.ApprovedBy.Login}\n");
                }
            });

            app.MapPost("/oauth2/token", async (HttpRequest request) =>
            {
                var p = await StreamServerApp.Params(request);
                lock (gate)
                {
                    if (p.Get("grant_type") == DeviceGrant)
                    {
                        DeviceCode code = deviceCodes.FirstOrDefault(c => c.Code == p.Get("device_code") && c.ClientId == p.Get("client_id") && c.Expires > DateTime.UtcNow);
                        if (code == null)
                            return Error(400, "invalid device code");
                        if (code.ApprovedBy == null)
                            return Error(400, "authorization_pending");
                        deviceCodes.Remove(code);
                        return TokenReply(Issue(code.ApprovedBy, code.ClientId, code.Scopes));
                    }
                    if (p.Get("grant_type") == "refresh_token")
                    {
                        Token old = tokens.LastOrDefault(t => t.Refresh == p.Get("refresh_token") && t.ClientId == p.Get("client_id"));
                        if (old == null)
                            return Error(400, "invalid refresh code");
                        return TokenReply(Issue(old.User, old.ClientId, old.Scopes, old.Refresh));
                    }
                    return Error(400, "unsupported_grant_type");
                }
            });

            // Stands for time passing: every access token issued so far has expired.
            app.MapPost("/twitch/expire", () =>
            {
                lock (gate)
                    tokens.ForEach(t => t.Expires = DateTime.UtcNow);
                return Results.Text("Access tokens expired\n");
            });

            app.MapGet("/helix/users", (HttpRequest request, string login, string id) =>
            {
                lock (gate)
                {
                    User user = Bearer(request);
                    if (user == null)
                        return Results.Json(new { error = "Unauthorized", status = 401, message = "Invalid OAuth token" }, statusCode: 401);
                    // Every user found is reported with broadcaster_type "affiliate" and with no
                    // display_name, type or image fields, whereas Helix gives each channel's real
                    // type (empty for an ordinary account) and those other fields too.
                    IEnumerable<User> found = request.Query.ContainsKey("login") ? users.Values.Where(u => u.Login == login?.ToLowerInvariant())
                        : !string.IsNullOrEmpty(id) ? users.Values.Where(u => u.Id == id) : new[] { user };
                    return Results.Json(new
                    {
                        data = found.Select(u => new { id = u.Id, login = u.Login, broadcaster_type = "affiliate" })
                    });
                }
            });

            app.MapGet("/helix/channel_points/custom_rewards", (HttpRequest request, string broadcaster_id) =>
            {
                lock (gate)
                {
                    // The token's scopes are never checked here, whereas Helix refuses this call
                    // unless the token carries a channel-points redemptions scope.
                    User user = Bearer(request);
                    if (user == null)
                        return Results.Json(new { error = "Unauthorized", status = 401, message = "Invalid OAuth token" }, statusCode: 401);
                    if (user.Id != broadcaster_id)
                        return Results.Json(new { error = "Forbidden", status = 403, message = "The ID in broadcaster_id must match the user ID found in the request's OAuth token." }, statusCode: 403);
                    // Every reward of the user comes back: the id and only_manageable_rewards
                    // filters are ignored here, whereas Helix applies them.
                    return Results.Json(new
                    {
                        data = user.Rewards.Select(r => new { id = r.Id, title = r.Title, is_enabled = true })
                    });
                }
            });

            app.Map("/pubsub", async (HttpContext context) =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                    return Results.BadRequest();
                var listener = new Listener { Socket = await context.WebSockets.AcceptWebSocketAsync() };
                lock (gate)
                    listeners.Add(listener);
                await StreamServerApp.RunSocket(listener.Socket, text => OnPubSubMessage(listener, text));
                lock (gate)
                    listeners.Remove(listener);
                return Results.Empty;
            });

            // A viewer redeems a channel's reward: sent to every PubSub listener of that channel.
            app.MapPost("/redeem", async (HttpRequest request) =>
            {
                var p = await StreamServerApp.Params(request);
                lock (gate)
                {
                    User channel = users.Values.FirstOrDefault(u => u.Login == p.Get("channel").ToLowerInvariant() || u.Id == p.Get("channel"));
                    Reward reward = channel?.Rewards.FirstOrDefault(r => r.Title == p.Get("reward"));
                    if (reward == null || p.Get("viewer") == "")
                        return Error(404, "unknown channel, reward or viewer");
                    string viewer = p.Get("viewer");
                    // Only the viewer's display name and the reward's title are sent, whereas
                    // Twitch's reward-redeemed message also carries ids, the user's login, the
                    // cost, a timestamp and more.
                    var redemption = new
                    {
                        type = "reward-redeemed",
                        data = new
                        {
                            redemption = new
                            {
                                user = new { display_name = viewer },
                                reward = new { title = reward.Title }
                            }
                        }
                    };
                    string topic = "channel-points-channel-v1." + channel.Id;
                    string message = System.Text.Json.JsonSerializer.Serialize(redemption);
                    var targets = listeners.Where(l => l.Topics.Contains(topic)).ToList();
                    foreach (Listener l in targets)
                        StreamServerApp.Send(l.Socket, new { type = "MESSAGE", data = new { topic, message } });
                    return Results.Json(new { delivered = targets.Count });
                }
            });
        }

        private void OnPubSubMessage(Listener listener, string text)
        {
            JsonNode request;
            try { request = JsonNode.Parse(text); }
            catch (Exception) { return; }
            string type = (string)request?["type"];
            if (type != "LISTEN" && type != "UNLISTEN")
                return;
            string nonce = (string)request["nonce"] ?? "";
            var topics = (request["data"]?["topics"] as JsonArray)?.Select(t => (string)t).ToList() ?? new List<string>();
            string error = "";
            lock (gate)
            {
                // Only the token's owner is checked against each topic's channel id; its scopes
                // are not, whereas Twitch PubSub also requires a redemptions scope on the token.
                User user = Authorize((string)request["data"]?["auth_token"]);
                if (topics.Count == 0 || topics.Any(t => !t.StartsWith("channel-points-channel-v1.") && !t.StartsWith("community-points-channel-v1.")))
                    error = "ERR_BADTOPIC";
                else if (user == null || topics.Any(t => t.Substring(t.IndexOf('.') + 1) != user.Id))
                    error = "ERR_BADAUTH";
                else if (type == "LISTEN")
                    listener.Topics.UnionWith(topics);
                else
                    listener.Topics.ExceptWith(topics);
            }
            StreamServerApp.Send(listener.Socket, new { type = "RESPONSE", nonce, error });
        }
    }
}
