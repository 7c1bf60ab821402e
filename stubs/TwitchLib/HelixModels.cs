// Stands in for TwitchLib.Api's Helix models: the users and custom rewards replies, with the
// fields the game reads.
using Newtonsoft.Json;

namespace TwitchLib.Api.Helix.Models.Users
{
    /// <summary>Placeholder: the game imports this namespace without using a type from it.</summary>
    internal class UsersNamespace { }
}

namespace TwitchLib.Api.Helix.Models.Users.GetUsers
{
    public class User
    {
        [JsonProperty("id")] public string Id { get; protected set; }
        [JsonProperty("login")] public string Login { get; protected set; }
    }

    public class GetUsersResponse
    {
        [JsonProperty("data")] public User[] Users { get; protected set; }
    }
}

namespace TwitchLib.Api.Helix.Models.ChannelPoints
{
    public class CustomReward
    {
        [JsonProperty("id")] public string Id { get; protected set; }
        [JsonProperty("title")] public string Title { get; protected set; }
        [JsonProperty("is_enabled")] public bool IsEnabled { get; protected set; }
    }
}

namespace TwitchLib.Api.Helix.Models.ChannelPoints.GetCustomReward
{
    public class GetCustomRewardsResponse
    {
        [JsonProperty("data")] public TwitchLib.Api.Helix.Models.ChannelPoints.CustomReward[] Data { get; protected set; }
    }
}
