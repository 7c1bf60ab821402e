using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace jalnenia
{
    /// <summary>
    /// Reads Twitch's snake_case JSON (access_token, broadcaster_type) onto the camelCase models of
    /// TwitchApiAuthDataModels.
    /// </summary>
    public static class JsonNetSerializer
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        };

        public static T DeserializeResponse<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content, settings);
        }
    }
}
