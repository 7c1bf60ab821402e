// Stands in for TwitchLib's API client (TwitchLib.Unity.Api over TwitchLib.Api's Helix), with the
// members the game calls; it talks to the stand-in server at STREAM_SERVER_URL
// (default http://127.0.0.1:5080/).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TwitchLib.Api.Core;
using TwitchLib.Api.Helix.Models.ChannelPoints.GetCustomReward;
using TwitchLib.Api.Helix.Models.Users.GetUsers;

namespace TwitchLib.Api
{
    internal static class StandInServer
    {
        private static readonly HttpClient http = new HttpClient();

        public static Uri BaseUri
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("STREAM_SERVER_URL");
                return new Uri(string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url.TrimEnd('/') + "/");
            }
        }

        /// <summary>
        /// A Helix GET with the client id and bearer token; a failed status throws with Twitch's
        /// message, as TwitchLib does.
        /// </summary>
        public static async Task<T> HelixGet<T>(ApiSettings settings, string accessToken, string path, IEnumerable<KeyValuePair<string, string>> query)
        {
            string queryString = string.Join("&", query.Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value)));
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(BaseUri, "helix/" + path + (queryString == "" ? "" : "?" + queryString)));
            request.Headers.Add("Client-Id", settings.ClientId ?? "");
            request.Headers.Add("Authorization", "Bearer " + (accessToken ?? settings.AccessToken ?? ""));
            HttpResponseMessage response = await http.SendAsync(request).ConfigureAwait(false);
            string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string message = content;
                try { message = (string)JObject.Parse(content)["message"] ?? content; } catch (JsonException) { }
                // Every failed status throws HttpRequestException here, whereas TwitchLib throws
                // its own exception types chosen by status, such as BadScopeException for a 401.
                throw new HttpRequestException($"Helix {path}: {(int)response.StatusCode} {message}");
            }
            return JsonConvert.DeserializeObject<T>(content);
        }
    }
}

namespace TwitchLib.Api.Core
{
    public class ApiSettings
    {
        public string ClientId { get; set; }
        public string AccessToken { get; set; }
    }
}

namespace TwitchLib.Api.Helix
{
    public class Helix
    {
        public Helix(ApiSettings settings)
        {
            Users = new Users(settings);
            ChannelPoints = new ChannelPoints(settings);
        }

        public Users Users { get; }
        public ChannelPoints ChannelPoints { get; }
    }

    public class Users
    {
        private readonly ApiSettings settings;

        public Users(ApiSettings settings) { this.settings = settings; }

        /// <summary>No ids or logins: the token's own user.</summary>
        public Task<GetUsersResponse> GetUsersAsync(List<string> ids = null, List<string> logins = null, string accessToken = null)
        {
            var query = (ids ?? new List<string>()).Where(i => !string.IsNullOrEmpty(i)).Select(i => new KeyValuePair<string, string>("id", i))
                .Concat((logins ?? new List<string>()).Select(l => new KeyValuePair<string, string>("login", l)));
            return StandInServer.HelixGet<GetUsersResponse>(settings, accessToken, "users", query.ToList());
        }
    }

    public class ChannelPoints
    {
        private readonly ApiSettings settings;

        public ChannelPoints(ApiSettings settings) { this.settings = settings; }

        public Task<GetCustomRewardsResponse> GetCustomReward(string broadcasterId, List<string> rewardIds = null, bool onlyManageableRewards = false, string accessToken = null)
        {
            var query = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("broadcaster_id", broadcasterId ?? "") };
            query.AddRange((rewardIds ?? new List<string>()).Select(r => new KeyValuePair<string, string>("id", r)));
            if (onlyManageableRewards)
                query.Add(new KeyValuePair<string, string>("only_manageable_rewards", "true"));
            return StandInServer.HelixGet<GetCustomRewardsResponse>(settings, accessToken, "channel_points/custom_rewards", query);
        }
    }
}

namespace TwitchLib.Unity
{
    public class Api
    {
        public Api()
        {
            Settings = new ApiSettings();
            Helix = new TwitchLib.Api.Helix.Helix(Settings);
        }

        public ApiSettings Settings { get; }
        public TwitchLib.Api.Helix.Helix Helix { get; }

        /// <summary>
        /// A coroutine that waits for the task and hands its result to action; a failed task throws
        /// its exception, stopping the coroutine.
        /// </summary>
        public IEnumerator InvokeAsync<T>(Task<T> func, Action<T> action)
        {
            while (!func.IsCompleted)
                yield return null;
            if (func.IsFaulted)
                throw func.Exception.GetBaseException();
            action(func.Result);
        }
    }
}
