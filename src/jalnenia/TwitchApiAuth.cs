/*
 * Signs the game into Twitch with the OAuth device-code flow and keeps the tokens in PlayerPrefs,
 * the access token only in ciphered form. Awake reloads saved tokens and, when both exist, runs a
 * refresh_token grant; otherwise RequestDeviceCode posts for a user code, shows it, opens the
 * activation page and starts a coroutine that polls the token endpoint. On either path a
 * successful token response is ciphered, saved, marks the component authenticated, fetches
 * helix/users to save the user id and login, and connects PubSub. Requests run unawaited, so
 * results land in shared fields such as twitchIntegrationStatus and isAuthenticated, which other
 * components poll.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Security.Policy;
using UnityEngine;
using TMPro;
using Newtonsoft.Json.Linq;
using static jalnenia.MuxyManager;

namespace jalnenia
{
    public class TwitchApiAuth : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake to whichever component ran it last; there is no check for an existing
        /// instance.
        /// </summary>
        public static TwitchApiAuth Instance;

        [SerializeField]
        private string idUrl = "https://id.twitch.tv/";

        [SerializeField]
        private string apiUrl = "https://api.twitch.tv/";

        [SerializeField]
        private string activationUrl = "https://twitch.tv/activate";

        /// <summary>
        /// Sent as client_id on every id.twitch.tv request and as the Client-Id header to helix;
        /// TwitchApiBase also reads it through ClientId.
        /// </summary>
        [SerializeField]
        private string clientId = "CLIENT-ID"; //your-client-id

        /// <summary>
        /// Sent only on the refresh_token grants in AsyncVerifyRefreshToken and AsyncRefreshToken,
        /// never on the device-code requests.
        /// </summary>
        private string clientSecret = "CLIENT-SECRET"; //your-client-secret

        /// <summary>
        /// Space-separated scope list, sent once as the "scopes" parameter of the device-code
        /// request.
        /// </summary>
        private string scopes = "channel:read:redemptions channel:manage:redemptions";



        /// <summary>
        /// Receives the user code so the player can type it on the activation page.
        /// </summary>
        [Header("MENU RELATED")]
        [SerializeField]
        private TMP_InputField codeDisplay;

        [Header("OBJECT RELATED")]
        private RestClient restClient = null;

        /// <summary>
        /// Replaced by the parsed device-code response; its deviceCode is what every poll in
        /// AsyncVerifyDeviceCode sends back.
        /// </summary>
        private DeviceAuthData deviceAuthData = new DeviceAuthData();
        /// <summary>
        /// Replaced by each parsed token response, error bodies included, so after a 400 it carries
        /// status and message instead of tokens.
        /// </summary>
        private AccessTokenData accessTokenData = new AccessTokenData();

        private const string passphrase = "PASSPHRASE";
        private TwitchUsersList twitchUsers;
        private TwitchIntegrationStatus twitchIntegrationStatus;

        /// <summary>
        /// Unlike the other keys this one is public, but the same text is also written inline in
        /// TwitchApiBase and TwitchPubSubImplementation, so a rename must change all of them.
        /// </summary>
        public const string TWITCH_PLAYERPREF_REFRESH_TOKEN = "TwitchAPIRefreshToken";

        string grantType = "refresh_token";
        /// <summary>
        /// These key strings must stay equal to the ones in TwitchApiBase and
        /// TwitchPubSubImplementation, which read the same PlayerPrefs entries.
        /// </summary>
        private string TWITCH_PLAYERPREF_ACCESS_TOKEN = "TwitchAPIAccessToken";
        private string TWITCH_PLAYERPREF_USERNAME = "TwitchAPIUsername";
        private string TWITCH_PLAYERPREF_USERID = "TwitchAPIUserId";

        private string twitchAccessToken;
        private string twitchRefreshToken;

        /// <summary>
        /// Polled every frame by TwitchApiBase and TwitchPubSubImplementation; UpdateMenu rewrites
        /// it from the status, so it is true only while the status is Connected or just after a
        /// successful token save.
        /// </summary>
        private bool isAuthenticated = false;

        public string UserCode { get { return this.deviceAuthData.userCode; } }
        public bool IsAuthenticated { get { return this.isAuthenticated; } set { this.isAuthenticated = value; } }

        public string ClientId { get { return this.clientId; } }
        public AccessTokenData AccessToken { get { return this.accessTokenData; } set { this.accessTokenData = value; } }

        private void Awake()
        {
            Instance = this;

            twitchRefreshToken = PlayerPrefs.GetString(TWITCH_PLAYERPREF_REFRESH_TOKEN, "");
            twitchAccessToken = PlayerPrefs.GetString(TWITCH_PLAYERPREF_ACCESS_TOKEN, "");
            // Both tokens must be present; with either missing nothing is sent, and sign-in waits
            // for CheckAuthenticationStatus or RequestDeviceCode.
            if(twitchRefreshToken != "" && twitchAccessToken != "")
            {
                accessTokenData.refreshToken = twitchRefreshToken;
                accessTokenData.accessToken = twitchAccessToken;
                // The task is not awaited, so Awake returns before Twitch answers and the outcome
                // arrives later through the shared fields.
                AsyncVerifyRefreshToken();
            }
        }

        public void Reconnect()
        {
            AsyncVerifyRefreshToken();
        }
        /// <summary>
        /// The device-code request runs on unawaited, so the status returned is the one held before
        /// its response arrives; the updated status is only visible afterwards.
        /// </summary>
        public TwitchIntegrationStatus RequestDeviceCode()
        {
            AsyncRequestDeviceCode();
            return twitchIntegrationStatus;
        }

        public void CheckAuthenticationStatus()
        {
            Debug.Log("Checking Auth Status");
            this.twitchAccessToken = PlayerPrefs.GetString(TWITCH_PLAYERPREF_ACCESS_TOKEN, "");
            this.twitchRefreshToken = PlayerPrefs.GetString(TWITCH_PLAYERPREF_REFRESH_TOKEN, "");
            // Only non-empty stored values overwrite accessTokenData, so a missing key leaves the
            // in-memory token as it was.
            if (this.twitchAccessToken != "")
            {
                this.accessTokenData.accessToken = this.twitchAccessToken;
            }
            if (this.twitchRefreshToken != "")
            {
                this.accessTokenData.refreshToken = this.twitchRefreshToken;
            }

            // Connected here means only that both tokens are stored; their validity is tested by
            // the helix call below, whose 401 starts a refresh.
            if (this.twitchAccessToken != "" && this.twitchRefreshToken != "")
            {
                Debug.Log("Connected");
                this.twitchIntegrationStatus = TwitchIntegrationStatus.Connected;
                this.UpdateMenu(this.twitchIntegrationStatus);
                this.AsyncGetUserData(saveToLocalData: true);
            }
            else
            {
                Debug.Log("Disconnected");
                this.twitchIntegrationStatus = TwitchIntegrationStatus.NotConnected;
                this.UpdateMenu(this.twitchIntegrationStatus);
            }
        }

        /// <summary>
        /// Removes Tokens and userinfo from PlayerPrefs. Resets Menu.
        /// </summary>
        public void DisconnectTwitchAccount()
        {
            Debug.Log("Removing Local tokens");
            // The in-memory accessTokenData is left as it is; only the stored keys are removed.
            this.twitchIntegrationStatus = TwitchIntegrationStatus.NotConnected;

            PlayerPrefs.DeleteKey(TWITCH_PLAYERPREF_ACCESS_TOKEN);
            PlayerPrefs.DeleteKey(TWITCH_PLAYERPREF_REFRESH_TOKEN);
            PlayerPrefs.DeleteKey(TWITCH_PLAYERPREF_USERNAME);

            UpdateMenu(this.twitchIntegrationStatus);
            // The keys were just deleted, so this call always takes its Disconnected branch.
            this.CheckAuthenticationStatus();
        }

        public void OpenTwitchActivateURL()
        {
            Application.OpenURL(this.activationUrl);
        }

        /// <summary>
        /// Requests a device code from twitch to complete the menu
        /// </summary>
        /// <returns></returns>
        private async Task<DeviceAuthData> AsyncRequestDeviceCode()
        {
            App.MuxyManager.ChangeStatusText(MuxyIntegrationStatus.TwitchPending);
            // Every async method builds a new RestClient and stores it in the same field, so each
            // request replaces the client of the one before.
            this.restClient = new RestClient(this.idUrl);
            RestRequest restRequest = new RestRequest("oauth2/device", Method.POST);
            DeviceAuthData deviceAuthResult = new DeviceAuthData();

            restRequest.AddParameter("client_id", this.clientId);
            restRequest.AddParameter("scopes", this.scopes);

            var checkTask = this.restClient.ExecutePostAsync<DeviceAuthData>(restRequest);
            try
            {
                var response = await checkTask;
                if (response != null && response.Content != null)
                {
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        this.deviceAuthData = JsonNetSerializer.DeserializeResponse<DeviceAuthData>(response.Content);
                        // An empty user code stops the flow here: nothing is shown and no polling
                        // starts.
                        if (this.deviceAuthData.userCode != "")
                        {
                            this.twitchIntegrationStatus = TwitchIntegrationStatus.RequestedUserCode;
                            this.codeDisplay.text = this.deviceAuthData.userCode;
                            // The activation page opens only when not yet authenticated, after a
                            // 2000 ms pause that leaves the code on screen first.
                            if (!this.isAuthenticated)
                            {
                                await Task.Delay(2000);
                                this.OpenTwitchActivateURL();
                            }
                            // RequestedUserCode, set above, keeps the coroutine's loop running;
                            // the interval is the number of seconds Twitch returned.
                            StartCoroutine(this.CheckDeviceCodeAuthenticationStatus(deviceAuthData.interval));
                        }
                    }
                }
                else
                {
                    Debug.Log("Request has no response yet");
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Request Device Code Error: " + ex.Message);
            }
            // This is the empty object built above; the parsed response is kept in deviceAuthData
            // and read through UserCode.
            return deviceAuthResult;
        }

        /// <summary>
        /// Refreshes a still valid token to get new accesstoken and new refresh token
        /// </summary>
        /// <returns></returns>
        private async Task<AccessTokenData> AsyncVerifyRefreshToken()
        {
            // The status text stays at TwitchPending until a later call changes it.
            App.MuxyManager.ChangeStatusText(MuxyIntegrationStatus.TwitchPending);
            this.restClient = new RestClient(this.idUrl);
            RestRequest restRequest = new RestRequest("oauth2/token", Method.POST);
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddParameter("client_id", this.clientId);
            restRequest.AddParameter("client_secret", this.clientSecret);
            restRequest.AddParameter("grant_type", "refresh_token");
            // Sends the refresh token saved last, which after a device-code sign-in is not yet
            // in the field that Awake and CheckAuthenticationStatus load.
            this.twitchRefreshToken = PlayerPrefs.GetString(TWITCH_PLAYERPREF_REFRESH_TOKEN, this.twitchRefreshToken);
            restRequest.AddParameter("refresh_token", this.twitchRefreshToken);
            var checkTask = this.restClient.ExecutePostAsync<AccessTokenData>(restRequest);
            try
            {
                var response = await checkTask;
                if (response != null && response.Content != null)
                {
                    if ((response != null && response.StatusCode == HttpStatusCode.OK)
                        || (response != null && response.StatusCode == HttpStatusCode.BadRequest))
                    {
                        // As in AsyncVerifyDeviceCode, a 200 and a 400 are parsed into the same model.
                        this.accessTokenData = JsonNetSerializer.DeserializeResponse<AccessTokenData>(response.Content);
                        // Only a 200 reaches the save path; a 400 is handled in the branch below.
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            // The new token is ciphered before SaveTokens, so PlayerPrefs only ever
                            // holds the ciphered value.
                            this.accessTokenData.accessToken = this.accessTokenData.GetEncryptedToken();
                            // SaveTokens writes nothing if ciphering failed and returned an empty
                            // access token, though the steps after it still run.
                            this.SaveTokens(accessToken: this.accessTokenData.accessToken, refreshToken: this.accessTokenData.refreshToken);
                            this.isAuthenticated = true;
                            this.twitchIntegrationStatus = TwitchIntegrationStatus.Connected;
                            UpdateMenu(this.twitchIntegrationStatus);
                            // Neither the user lookup nor the PubSub connect is awaited; PubSub
                            // sends its topics only once isAuthenticated is true and the user id
                            // this lookup saves is in PlayerPrefs.
                            AsyncGetUserData(saveToLocalData: true);

                            TwitchPubSubImplementation.instance.Connect(); //This is the connect to the Twitch Pubsub API
                        }
                        else if (response != null && response.StatusCode == HttpStatusCode.BadRequest && this.accessTokenData.status == 400 && this.accessTokenData.message != "")
                        {
                            // Any other message leaves the status as it was before UpdateMenu
                            // runs.
                            if(this.accessTokenData.message == "invalid refresh code")
                            {
                                this.twitchIntegrationStatus = TwitchIntegrationStatus.InvalidDeviceCode;
                            }
                            else if (this.accessTokenData.message == "authorization_pending")
                            {
                                this.twitchIntegrationStatus = TwitchIntegrationStatus.AuthorizationPending;
                            }
                            // A refused refresh signs Twitch out; with Muxy signed in, OpenPollSettings
                            // then asks for a new device-code sign-in.
                            UpdateMenu(this.twitchIntegrationStatus);
                            App.MuxyManager.OpenPollSettings();
                        }
                    }
                }

                else
                {
                    Debug.Log("Request has no response yet");
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Verify Device Code Error: " + ex.Message);
            }
            return this.accessTokenData;
        }

        /// <summary>
        /// Verifies a still valid device code to get a new accesstoken
        /// </summary>
        /// <returns></returns>
        private async Task<AccessTokenData> AsyncVerifyDeviceCode()
        {
            // Started once per interval by the polling coroutine and never awaited, so several of
            // these requests can be in flight at once.
            this.restClient = new RestClient(this.idUrl);
            // The grant type travels in the query string while client_id and device_code are added
            // as POST parameters.
            RestRequest restRequest = new RestRequest("oauth2/token?grant_type=urn:ietf:params:oauth:grant-type:device_code", Method.POST);
            restRequest.AddParameter("client_id", this.clientId);
            restRequest.AddParameter("device_code", this.deviceAuthData.deviceCode);

            var checkTask = this.restClient.ExecutePostAsync<AccessTokenData>(restRequest);
            try
            {
                var response = await checkTask;
                if (response != null && response.Content != null)
                {
                    if ((response != null && response.StatusCode == HttpStatusCode.OK)
                        || (response != null && response.StatusCode == HttpStatusCode.BadRequest))
                    {
                        this.accessTokenData = JsonNetSerializer.DeserializeResponse<AccessTokenData>(response.Content);
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            // An OK body without an access token leaves the status unchanged, so
                            // polling keeps going.
                            if (this.accessTokenData.accessToken != "")
                            {
                                this.accessTokenData.accessToken = accessTokenData.GetEncryptedToken();
                                this.SaveTokens(accessToken: this.accessTokenData.accessToken, refreshToken: this.accessTokenData.refreshToken);
                                this.isAuthenticated = true;
                                // Connected ends the polling coroutine's loop at its next check.
                                this.twitchIntegrationStatus = TwitchIntegrationStatus.Connected;

                                this.UpdateMenu(this.twitchIntegrationStatus);
                                this.ClosePanel();
                                this.AsyncGetUserData(saveToLocalData: true);
                                App.MuxyManager.OnTwitchConnected();

                                TwitchPubSubImplementation.instance.Connect(); //This is the connect to the Twitch Pubsub API

                            }
                        }
                        else if (response != null && response.StatusCode == HttpStatusCode.BadRequest && this.accessTokenData.status == 400 && this.accessTokenData.message != "")
                        {
                            // Neither InvalidDeviceCode nor AuthorizationPending ends the polling;
                            // only Connected, NotConnected or running out of tries does.
                            if (this.accessTokenData.message == "invalid device code")
                            {
                                this.twitchIntegrationStatus = TwitchIntegrationStatus.InvalidDeviceCode;
                            }
                            else if (this.accessTokenData.message == "authorization_pending")
                            {
                                this.twitchIntegrationStatus = TwitchIntegrationStatus.AuthorizationPending;
                            }
                        }
                    }
                }

                else
                {
                    Debug.Log("Request has no response yet");
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Verify Device Code Error: " + ex.Message);
            }
            return this.accessTokenData;
        }

        /// <summary>
        /// Refreshes a still valid accesstoken and returns new access token and refresh token
        /// </summary>
        /// <param name="accessTokenDetails"></param>
        /// <returns></returns>
        private async Task<AccessTokenData> AsyncRefreshToken(AccessTokenData accessTokenDetails = null, bool updateLocalData = true)
        {
            // Without token details no request is made and the caller gets null.
            if (accessTokenDetails == null)
            {
                return null;
            }
            this.restClient = new RestClient(this.idUrl);
            // Every value goes into the query string; the stored access token is ciphered, so it
            // is deciphered before it is sent.
            RestRequest restRequest = new RestRequest(string.Format("oauth2/token?grant_type={0}&access_token={1}&refresh_token={2}&client_id={3}&client_secret={4}", new object[] { this.grantType, accessTokenDetails.GetDecryptedToken(), accessTokenDetails.refreshToken, this.clientId, this.clientSecret }), Method.POST);

            var checkTask = this.restClient.ExecutePostAsync<AccessTokenData>(restRequest);
            try
            {
                var response = await checkTask;
                if (response != null && response.Content != null)
                {
                    if ((response != null && response.StatusCode == HttpStatusCode.OK)
                        || (response != null && response.StatusCode == HttpStatusCode.BadRequest))
                    {
                        // The fresh token arrives in plain form and is ciphered before it is
                        // saved, as on the device-code path.
                        this.accessTokenData = JsonNetSerializer.DeserializeResponse<AccessTokenData>(response.Content);
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            // With updateLocalData false the parsed token stays in plain form in
                            // accessTokenData and nothing is saved.
                            if (accessTokenData != null && accessTokenData.accessToken != "" && updateLocalData)
                            {
                                this.accessTokenData.accessToken = this.accessTokenData.GetEncryptedToken();
                                // updateAccessToken saves both tokens through SaveTokens and sets
                                // isAuthenticated.
                                this.updateAccessToken();
                                this.ClosePanel();
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("Request has no response yet");
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Request Error: " + ex.Message);
            }
            return this.accessTokenData;
        }

        private void ClosePanel()
        {
            // Forwards the successful sign-in to MuxyManager.
            App.MuxyManager.OnTwitchConnected();
        }

        /// <summary>
        /// Required to get Broadcaster ID alongside other user data
        /// </summary>
        /// <param name="saveToLocalData"></param>
        /// <param name="syncRewards"></param>
        /// <returns></returns>
        private async Task<AccessTokenData> AsyncGetUserData(bool saveToLocalData = true, bool syncRewards = false)
        {
            this.restClient = new RestClient(this.apiUrl);
            RestRequest restRequest = new RestRequest("helix/users", Method.GET);
            restRequest.AddHeader("Client-Id", this.clientId);
            // GetDecryptedToken returns an empty string when deciphering fails, so the header is
            // then just "Bearer ".
            restRequest.AddHeader("Authorization", "Bearer " + accessTokenData.GetDecryptedToken());
            // The body is taken from Content and parsed below as a user list; the typed result is
            // not used.
            var checkTask = this.restClient.ExecuteGetAsync<AccessTokenData>(request: restRequest);
            try
            {
                var response = await checkTask;
                if (response != null && response.StatusCode == HttpStatusCode.OK && response.Content != null)
                {
                    this.twitchUsers = JsonNetSerializer.DeserializeResponse<TwitchUsersList>(response.Content);
                    if (this.twitchUsers.data.Count > 0)
                    {
                        // Only an affiliate account saves its id and login; for example,
                        // broadcasterType "partner" matches neither branch, so nothing is stored
                        // and PubSub finds no user id.
                        if (this.twitchUsers.data[0].broadcasterType == "affiliate")
                        {
                            // Valid user with channel_read:rewards right
                            if (saveToLocalData && this.twitchUsers.data[0].id != "")
                            {
                                try
                                {
                                    PlayerPrefs.SetString(TWITCH_PLAYERPREF_USERID, this.twitchUsers.data[0].id);
                                    PlayerPrefs.SetString(TWITCH_PLAYERPREF_USERNAME, this.twitchUsers.data[0].login);
                                }
                                catch (Exception ex)
                                {
                                    Debug.Log(ex.Message);
                                }
                            }
                        }
                        else if (this.twitchUsers.data[0].broadcasterType == "")
                        {
                            TwitchErrorResponse twitchErrorResponse = new TwitchErrorResponse();
                            twitchErrorResponse.error = "Forbidden";
                            twitchErrorResponse.status = HttpStatusCode.Forbidden;
                            twitchErrorResponse.message = "channel points are not available for the broadcaster";
                            Debug.Log(twitchErrorResponse.message);
                        }
                    }
                    else
                    {
                        Debug.Log("No User deserialized");
                    }
                }
                else
                {
                    // Reached for any non-OK answer, including a null response or one without
                    // Content.
                    TwitchErrorResponse twitchErrorResponse = JsonNetSerializer.DeserializeResponse<TwitchErrorResponse>(response.Content);
                    // On a 401 the component drops to unauthenticated and starts a refresh without
                    // awaiting it; if it succeeds, AsyncRefreshToken saves the new tokens and sets
                    // isAuthenticated again.
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        this.isAuthenticated = false;
                        if (this.accessTokenData.refreshToken != "")
                        {
                            this.AsyncRefreshToken(accessTokenDetails: this.accessTokenData, updateLocalData: true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
            return this.accessTokenData;
        }

        /// <summary>
        /// Saves the tokens now held in accessTokenData and marks the component authenticated;
        /// returns false only for a null model or a thrown exception.
        /// </summary>
        private bool updateAccessToken()
        {
            if (this.accessTokenData == null)
            {
                return false;
            }
            try
            {
                // SaveTokens stores only the two tokens; the username argument is not written
                // anywhere.
                this.SaveTokens(accessToken: this.accessTokenData.accessToken, refreshToken: this.accessTokenData.refreshToken, username: "");
                this.isAuthenticated = true;
                Debug.Log("Saved new Access Token from Refresh");
            }
            catch(Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs while the status is neither NotConnected nor Connected, for at most 20 polls; with
        /// an interval of 5 that is roughly 100 seconds before it gives up.
        /// </summary>
        private IEnumerator CheckDeviceCodeAuthenticationStatus(int interval = 2)
        {
            int maxTries = 20;
            while (this.twitchIntegrationStatus != TwitchIntegrationStatus.NotConnected && this.twitchIntegrationStatus != TwitchIntegrationStatus.Connected)
            {
                if (maxTries <= 0)
                {
                    yield break;
                }
                // Starts a poll without waiting for it, so a response can still change the status
                // after the coroutine has stopped.
                this.AsyncVerifyDeviceCode();
                yield return new WaitForSeconds(interval);
                maxTries--;
            }
            yield break;
        }

        /// <summary>
        /// Only maps the status onto isAuthenticated: Connected gives true, every other status
        /// false.
        /// </summary>
        private void UpdateMenu(TwitchIntegrationStatus status)
        {
            if(status == TwitchIntegrationStatus.Connected)
            {
                this.isAuthenticated = true;
            }
            else
            {
                this.isAuthenticated = false;
            }
        }


        #region WORK WITH TOKENS
        /// <summary>
        /// Refuses to write when either token is empty, so a half-filled response never replaces
        /// stored tokens; errors from PlayerPrefs.SetString are logged and reported as false.
        /// </summary>
        private bool SaveTokens(string accessToken = "", string refreshToken = "", string username = "")
        {
            if (accessToken == "" || refreshToken == "")
            {
                return false;
            }
            try
            {
                PlayerPrefs.SetString(TWITCH_PLAYERPREF_ACCESS_TOKEN, accessToken);
                PlayerPrefs.SetString(TWITCH_PLAYERPREF_REFRESH_TOKEN, refreshToken);
            }
            catch(Exception ex)
            {
                Debug.Log(ex.Message);
                return false;
            }
            return true;
        }
        #endregion
    }
}
