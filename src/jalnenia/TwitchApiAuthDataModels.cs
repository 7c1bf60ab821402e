/*
 * Models that token and helix JSON bodies are deserialized into, together with the ciphering of
 * access tokens through StringCipher under a fixed passphrase. AccessTokenData carries both
 * success and error fields, so one parse serves both 200 and 400 answers.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;

namespace jalnenia
{
    /// <summary>
    /// Data Model from first POST Device Requested Device Code
    /// </summary>
    public class DeviceAuthData
    {
        /// <summary>
        /// Sent back unchanged on every token poll.
        /// </summary>
        public string deviceCode { get; set; }
        /// <summary>
        /// Shown to the player in codeDisplay; an empty value stops the device-code flow.
        /// </summary>
        public string userCode { get; set; }
        public string verificationUri { get; set; }
        public int expiresIn { get; set; }
        /// <summary>
        /// Seconds between token polls, passed to CheckDeviceCodeAuthenticationStatus.
        /// </summary>
        public int interval { get; set; }
    }

    public class AccessTokenData
    {
        private const string passphrase = "PASSPHRASE";
        public string accessToken { get; set; }
        public string tokenType { get; set; }
        public string expiresIn { get; set; }
        public string refreshToken { get; set; }
        public string error { get; set; }
        /// <summary>
        /// Filled only from error bodies; the token paths test it for 400 together with message.
        /// </summary>
        public int status { get; set; }
        public string message { get; set; }

        /// <summary>
        /// Returns an empty string when ciphering throws, and SaveTokens then refuses the empty
        /// token.
        /// </summary>
        public string GetEncryptedToken()
        {
            try
            {
                return StringCipher.Encrypt(this.accessToken, passphrase);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty string when deciphering throws, as with a token that was never
        /// ciphered.
        /// </summary>
        public string GetDecryptedToken()
        {
            try
            {
                return StringCipher.Decrypt(this.accessToken, passphrase);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(ex.Message);
                return "";
            }
        }
    }

    public class TwitchUsersList
    {
        public List<TwitchUser> data { get; set; }
    }

    public class TwitchUser
    {
        public string id { get; set; }
        public string login { get; set; }
        public string displayName { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Compared against "affiliate" and "" to decide whether the user id and login are saved.
        /// </summary>
        public string broadcasterType { get; set; }
        public string description { get; set; }
        public string profileImageUrl { get; set; }
        public string offlineImageUrl { get; set; }
        public string viewCount { get; set; }
    }

    public class TwitchErrorResponse
    {
        public string error { get; set; }
        public HttpStatusCode status { get; set; }
        public string message { get; set; }
    }
}
