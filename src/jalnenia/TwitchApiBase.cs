using System.Collections;
using System.Net.Http;
using TwitchLib.Api;
using UnityEngine;
using TwitchLib.Unity;
using jalnenia;
using System.Collections.Generic;
using TwitchLib.Api.Helix.Models.ChannelPoints;
using TwitchLib.Api.Helix.Models.Users.GetUsers;
using TwitchLib.Api.Helix.Models.Users;
using TwitchLib.Api.Helix.Models.ChannelPoints.GetCustomReward;
using static jalnenia.MuxyManager;
using Newtonsoft.Json.Linq;

namespace jalnenia
{
    /// <summary>
    /// Base class for all Twitch Interactions after connection to TwitchAPI is established.
    /// </summary>
    public class TwitchApiBase : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Assigned in the inspector; its ClientId and IsAuthenticated drive the set-up.
        /// </summary>
        [SerializeField]
        private TwitchApiAuth twitchApiAuth;

        /// <summary>
        /// Twitch Keys used for PlayerPrefs
        /// </summary>
        private string TWITCH_PLAYERPREF_ACCESS_TOKEN = "TwitchAPIAccessToken";
        private string TWITCH_PLAYERPREF_REFRESH_TOKEN = "TwitchAPIRefreshToken";
        private string TWITCH_PLAYERPREF_USERNAME = "TwitchAPIUsername";

        /// <summary>
        /// Unique identifier to send requests regarding the user's account.
        /// </summary>
        private string _broadcasterId;
        /// <summary>
        /// Unique identifier to send request regarding the user's account about channel points.
        /// </summary>
        private List<string> _rewardIds = new List<string>();

        private TwitchLib.Unity.Api _api;
        private bool _isAuthenticated;
        private string _username;
        private bool runRefreshRoutine = false;
        #endregion
        #region Twitch Configuration
        private void Start()
        {
            Debug.Log("Initializing Twitch API");
            InitializeTwitchAPI();
        }

        private void InitializeTwitchAPI()
        {
            this._api = new TwitchLib.Unity.Api();
            this._api.Settings.ClientId = this.twitchApiAuth.ClientId;
            // The stored token is the ciphered form from TwitchApiAuth; the API client gets it deciphered.
            this._api.Settings.AccessToken = new AccessTokenData { accessToken = PlayerPrefs.GetString(TWITCH_PLAYERPREF_ACCESS_TOKEN, "") }.GetDecryptedToken();
            this._username = PlayerPrefs.GetString(TWITCH_PLAYERPREF_USERNAME, "");

            // Keeps InitializeTwitchAPI, which runs again from Update, from starting a second
            // loop.
            if(!runRefreshRoutine)
            {
                StartCoroutine(RefreshRoutine());
            }
        }

        /// <summary>
        /// Loop that waits for the soft limit of 4 hours of token validity
        /// </summary>
        /// <returns></returns>
        private IEnumerator RefreshRoutine()
        {
            runRefreshRoutine = true;
            while(true)
            {
                // 60 * 60 * 4 = 14400 seconds; real time, so a change in timeScale does not
                // stretch it. The loop does no work when it wakes.
                yield return new WaitForSecondsRealtime(60 * 60 * 4);
            }
        }

        private void Update()
        {
            // Copies the auth flag only once it becomes true and the sign-in has saved the login;
            // the API is built again on that first change.
            if(!this._isAuthenticated)
            {
                this._isAuthenticated = this.twitchApiAuth.IsAuthenticated && PlayerPrefs.GetString(TWITCH_PLAYERPREF_USERNAME, "") != "";
                if (this._isAuthenticated)
                {
                    Debug.Log("Twitch API is Authenticated");
                    InitializeTwitchAPI();
                    StartCoroutine(GetUserDetails(this._username));
                }
            }
        }

        /// <summary>
        /// Fetches User information by given username
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        private IEnumerator GetUserDetails(string username)
        {
            Debug.Log(username);

            GetUsersResponse getUsersResponse = null;
            yield return this._api.InvokeAsync<GetUsersResponse>(this
                ._api
                .Helix
                .Users
                .GetUsersAsync(ids: null, logins: new List<string>() { username }), 
                (response) => getUsersResponse = response);

            Debug.Log("Response arrived");
            // Assumes a non-empty user list; an unknown login would throw here.
            this._broadcasterId = getUsersResponse.Users[0].Id;
            Debug.Log("Twitch ID - " + this._broadcasterId + ":" + getUsersResponse.Users[0].Login);
            yield return GetChannelPointCustomRewards(this._broadcasterId);
        }

        private IEnumerator GetChannelPointCustomRewards(string broadcasterId, List<string> ids = null)
        {
            Debug.Log("User ID:" + broadcasterId);
            GetCustomRewardsResponse getCustomRewardResponse = null;
            yield return this._api.InvokeAsync<GetCustomRewardsResponse>(this._api.Helix.ChannelPoints.GetCustomReward(broadcasterId, ids), (response) =>
            {
                getCustomRewardResponse = response;
            });

            Debug.Log("CP Custom Rewards");
            this.GetListOfChannelPointCustomRewards(getCustomRewardResponse.Data);

            // Clears the list; the titles returned by the helper are not kept.
            this._rewardIds = null;
        }

        /// <summary>
        /// Helper results from a fetched result
        /// </summary>
        /// <param name="channelPointCustomRewards"></param>
        /// <returns></returns>
        private List<string> GetListOfChannelPointCustomRewards(CustomReward[] channelPointCustomRewards)
        {
            Debug.Log("Listing " + channelPointCustomRewards.Length + " CP Custom Rewards for broadcaster " + this._broadcasterId + "[" + this._username + "]");
            List<string> rewardValueList = new List<string>();
            foreach (CustomReward c in channelPointCustomRewards)
            {
                rewardValueList.Add(c.Title);
                Debug.Log(c.Id + ":" + c.Title + " : " + c.IsEnabled);
            }
            return rewardValueList;
        }

        #endregion
    }

}
