using IntegrationGameplayEventModule;
using System;
using TwitchLib.PubSub;
using TwitchLib.PubSub.Events;
using UnityEngine;
using static jalnenia.MuxyManager;

namespace jalnenia
{
    /// <summary>
    /// Singleton implementation of TwitchLibPubSub. 
    /// How to Usage -----------------
    /// First Call the instance and set Twitch Api Authentication. 
    /// Second after verifiing connection with TwitchApi. Call the Connect Method. "TwitchApiAuth verifies, refreshes, requests authorization from the user"
    /// Third wait for sentTopicsSuccessfully to be true. 
    /// Fourth ensure instance waitForTwitchInfo is false
    /// if twitchAuthApi is false or error occurs while connecting just call the Connect method again. 
    /// TwitchAuthApi is automatically updated in terms of Refresh and Disconnecting TwitchAccount.
    /// </summary>
    public class TwitchPubSubImplementation : MonoBehaviour
    {
        /// <summary>
        /// One instance is reused for every redemption, so the mediator gets the same object with
        /// its fields overwritten each time.
        /// </summary>
        private SampleTwitchLibApiData twitchData = new SampleTwitchLibApiData();
        //Access to singleton
        public static TwitchPubSubImplementation instance;
        //Set in the editor

        [SerializeField]
        private TwitchApiAuth twitchApiAuth;

        private bool hasValidAccessToken = false;


        /// <summary>
        ///TwitchKeys for the PlayerPrefs saving refresh token, access token and username
        /// </summary>
        private string TWITCH_PLAYERPREF_ACCESS_TOKEN = "TwitchAPIAccessToken";
        private string TWITCH_PLAYERPREF_REFRESH_TOKEN = "TwitchAPIRefreshToken";
        private string TWITCH_PLAYERPREF_USERNAME = "TwitchAPIUsername";
        private string TWITCH_PLAYERPREF_USERID = "TwitchAPIUserId";

        //Tokens
        private string twitchAccessToken;
        private string twitchRefreshToken;
        private string twitchUserId;

        //actual library itself
        private TwitchPubSub client;

        //Setting true when connected
        private bool connectionIsCurrentlyActive = false;

        //Makes other things wait to talk to this script until twitch info is loaded
        private bool waitForTwitchInfo = false;

        private bool sentTopicsSuccessfully = false;
        public bool WaitForTwitchInfo { get => waitForTwitchInfo; set => waitForTwitchInfo = value; }

        public void Connect()
        {
            try
            {
                // client is only created on the first instance to wake; on a duplicate it is null
                // and the exception is logged here.
                this.client.Connect();
            }catch(Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public void Disconnect()
        {
            this.client.Disconnect();
        }

        private void FirstTimeInitialize()
        {
            //Initialize the library and set the function pointers
            client = new TwitchPubSub();

            // Handlers are wired once, at creation; later Connect calls reuse this client.
            client.OnPubSubServiceConnected += OnPubSubServiceConnected;
            client.OnPubSubServiceClosed += OnPubSubServiceClosed;


            //Subscribe to channel points
            client.OnChannelPointsRewardRedeemed += OnChannelPointsRewardRedeemed;
        }
        //When streamer disconnects PubSub, you will need to reconnect next session
        private void OnPubSubServiceClosed(object sender, EventArgs e)
        {
            connectionIsCurrentlyActive = false;
            sentTopicsSuccessfully = false;
            // Setting this makes Update try to send topics again once auth is ready.
            waitForTwitchInfo = true;
        }
        private void DispatchLog(string log)
        {
        }

        #region Event Functions For Twitch Triggers
        /// <summary>
        /// Forwards a channel point redemption to the event mediator
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChannelPointsRewardRedeemed(object sender, OnChannelPointsRewardRedeemedArgs e)
        {
            // Display name and reward title are the only fields the mediator receives.
            twitchData.redeemerUsername = e.RewardRedeemed.Redemption.User.DisplayName;
            twitchData.twitchEventName = e.RewardRedeemed.Redemption.Reward.Title;
            EventMediator.instance.ReceiveTwitchLibEventData(this.twitchData); //This is where it forwards the data to the executor.
        }

        //Marks the connection as active when connected
        private void OnPubSubServiceConnected(object sender, EventArgs e)
        {
            connectionIsCurrentlyActive = true;
            // Topics can only be sent after the socket is up, so this sets Update to send them.
            waitForTwitchInfo = true;
        }
        #endregion

        //Making a quick function to tell everything else if we're ready to know things or not
        public bool IsConnectedToTwitchForGameplayPurposes()
        {
            // Both must be true: the socket is open and the topics have been sent.
            return connectionIsCurrentlyActive && sentTopicsSuccessfully;
        }


        /// <summary>
        /// General awake sorta thing
        /// </summary>
        private void Awake()
        {
            //if you dont have an instance yet, this one shall be the one. Otherwise, do nothing, please and thanks
            if (instance == null)
            {
                // Later copies do nothing and never create a client.
                instance = this;
                FirstTimeInitialize();
            }
        }

        private void Update()
        {
            // Checked every frame until InitIfReady succeeds.
            if (waitForTwitchInfo)
            {
                if (this.twitchApiAuth != null
                    && this.twitchApiAuth.IsAuthenticated)
                {
                    //We're waiting for twitch info - let's see if we're ready to get it.
                    InitIfReady();
                }
            }
        }

        /// <summary>
        /// Initializing function to send topics and connect to pubsub
        /// </summary>
        private void InitIfReady()
        {
            twitchAccessToken = PlayerPrefs.GetString(TWITCH_PLAYERPREF_ACCESS_TOKEN, "");
            twitchUserId = PlayerPrefs.GetString(TWITCH_PLAYERPREF_USERID, "");
            // The user id is saved only after the affiliate check in TwitchApiAuth, so
            // non-affiliates stay waiting here.
            if (twitchAccessToken == "" || twitchUserId == "") { 
                return; 
            }
            client.ListenToRewards(twitchUserId);
            client.ListenToChannelPoints(twitchUserId);

            // PlayerPrefs holds the ciphered token; PubSub gets it deciphered.
            client.SendTopics(new AccessTokenData { accessToken = twitchAccessToken }.GetDecryptedToken(), false);

            // Clearing this stops the per-frame retries until the connection closes.
            waitForTwitchInfo = false;
            sentTopicsSuccessfully = true;
        }
    }
}
