using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using jalnenia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Twitch and Muxy through the host's streaming objects, against the stand-in server started
/// in-process on a free port.
/// </summary>
public class StreamingTests
{
    private const string AccessKey = "TwitchAPIAccessToken", RefreshKey = "TwitchAPIRefreshToken";
    private static readonly HttpClient http = new HttpClient();
    private static readonly Lazy<string> server = new Lazy<string>(() =>
    {
        string url = StreamServer.StreamServerApp.Start("http://127.0.0.1:0/").Urls.First().TrimEnd('/') + "/";
        Environment.SetEnvironmentVariable("STREAM_SERVER_URL", url);
        return url;
    });

    private static HttpResponseMessage Send(string path, params (string, string)[] form)
    {
        return form.Length == 0 ? http.GetAsync(server.Value + path).Result
            : http.PostAsync(server.Value + path, new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).Result;
    }

    private static JToken Json(string path, params (string, string)[] form)
    {
        return JToken.Parse(Send(path, form).Content.ReadAsStringAsync().Result);
    }

    /// <summary>Frames with a little real time between them, for the sockets and requests.</summary>
    private static bool Until(Func<bool> condition, double seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            EngineLoop.Frame();
            Thread.Sleep(4);
        }
        return true;
    }

    private static void Boot(string scene, bool newCareer = true)
    {
        _ = server.Value;
        TestGame.Boot(scene, newCareer);
        Until(() => false, 0.5); // MuxyManager's Start waits 3 s before opening GameLink
        TestGame.Seconds(3);
    }

    private static void ConnectMuxy(string pin)
    {
        TestGame.Run("click StreamingButton");
        TestGame.Run("type MuxyPinInput " + pin);
        TestGame.Run("click MuxyConnectButton");
    }

    private static bool ValidAtHelix(string token)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, server.Value + "helix/users");
        request.Headers.Add("Authorization", "Bearer " + token);
        request.Headers.Add("Client-Id", "CLIENT-ID");
        return http.SendAsync(request).Result.StatusCode == HttpStatusCode.OK;
    }

    private static string SavedAccessToken()
    {
        return StringCipher.Decrypt(PlayerPrefs.GetString(AccessKey), "PASSPHRASE");
    }

    /// <summary>Tokens of an approved device code, got the way the game gets them.</summary>
    /// Each test signs in as its own streamer, as sockets of earlier tests stay open.
    private static JToken TokensFromServer(string login)
    {
        JToken device = Json("oauth2/device", ("client_id", "CLIENT-ID"), ("scopes", "channel:read:redemptions"));
        Assert.Equal(HttpStatusCode.OK, Send($"activate?user_code={device["user_code"]}&login={login}").StatusCode);
        return Json("oauth2/token?grant_type=urn:ietf:params:oauth:grant-type:device_code", ("client_id", "CLIENT-ID"), ("device_code", (string)device["device_code"]));
    }

    /// <summary>Starts with these tokens saved (the access token ciphered) and Play As Opponent on, as a later session does.</summary>
    private static void BootWithSavedTokens(string scene, string access, string refresh)
    {
        Boot(scene);
        PlayerPrefs.SetString(AccessKey, StringCipher.Encrypt(access, "PASSPHRASE"));
        PlayerPrefs.SetString(RefreshKey, refresh);
        PlayerPrefs.SetInt("Play As Opponent Toggle", 1);
        PlayerPrefs.Save();
        Boot(scene, newCareer: false);
    }

    private static bool Listening()
    {
        return Until(() => TwitchPubSubImplementation.instance.IsConnectedToTwitchForGameplayPurposes());
    }

    [Fact]
    public void WrongPinAlertsAndTheRightPinSavesCipheredTokensAndOpensTwitchSignIn()
    {
        _ = server.Value;
        TestGame.Boot("Title");
        // Until MuxyManager has set up GameLink, the panel shows no status and no Connect.
        TestGame.Run("click StreamingButton");
        string early = TestGame.Run("show");
        Assert.DoesNotContain("StreamingConnectedText", early);
        Assert.DoesNotContain("MuxyConnectButton", early);
        Until(() => false, 0.5);
        TestGame.Seconds(3);
        ConnectMuxy("WRONG1");
        Assert.True(Until(() => App.AlertManager.IsOpen));
        Assert.Contains("Incorrect PIN", TestGame.Run("show"));
        Assert.False(App.MuxyManager.IsMuxyAuthenticated);
        TestGame.Run("click Alert_Confirm");

        TestGame.Run("type MuxyPinInput " + Json("muxy/pin")["pin"]);
        TestGame.Run("click MuxyConnectButton");
        Assert.True(Until(() => App.MuxyManager.IsMuxyAuthenticated));
        string refresh = PlayerPrefs.GetString("MuxyGameLinkRefreshToken");
        Assert.NotEqual("", StringCipher.Decrypt(refresh, ""));
        Assert.Equal("streamer", StringCipher.Decrypt(PlayerPrefs.GetString("Twitch Login"), ""));

        // The Twitch half follows: a device code is requested and shown.
        Assert.True(Until(() => !string.IsNullOrEmpty(TwitchApiAuth.Instance.UserCode)));
        Assert.Contains("input TwitchCodeDisplay: \"" + TwitchApiAuth.Instance.UserCode + "\"", TestGame.Run("show"));

        // A refresh-token reconnect in the same session sends the token the PIN sign-in got; the
        // server knows it, so the token stays saved and the pending keep-alive does not disconnect.
        App.MuxyManager.OnClickAuthWithRefreshToken();
        Until(() => false, 0.5);
        TestGame.Seconds(20);
        Assert.True(App.MuxyManager.IsMuxyAuthenticated);
        Assert.Equal(refresh, PlayerPrefs.GetString("MuxyGameLinkRefreshToken"));
    }

    [Fact]
    public void DeviceCodeSignInWaitsThroughAWrongCodeAndConnectsOnTheRightOne()
    {
        Boot("Title");
        ConnectMuxy((string)Json("muxy/pin")["pin"]);
        Assert.True(Until(() => !string.IsNullOrEmpty(TwitchApiAuth.Instance.UserCode)));
        string code = TwitchApiAuth.Instance.UserCode;

        Send("activate?user_code=" + (code == "AAAAAAAA" ? "BBBBBBBB" : "AAAAAAAA"));
        Until(() => false, 1.5);
        TestGame.Seconds(6);
        Assert.False(TwitchApiAuth.Instance.IsAuthenticated);
        Assert.Contains("TwitchWaitingText", TestGame.Run("show"));

        var console = Console.Out;
        var log = new System.IO.StringWriter();
        Console.SetOut(log);
        Assert.Equal(HttpStatusCode.OK, Send($"activate?user_code={code}&login=dana").StatusCode);
        Assert.True(Until(() => TwitchApiAuth.Instance.IsAuthenticated && PlayerPrefs.GetString("TwitchAPIUserId") != ""));
        // The channel's rewards are listed for the user of the login the sign-in saved.
        bool listed = Until(() => log.ToString().Contains($"broadcaster {PlayerPrefs.GetString("TwitchAPIUserId")}[dana]"));
        Console.SetOut(console);
        Assert.True(listed);
        Assert.True(ValidAtHelix(SavedAccessToken()));
        Assert.Equal("dana", PlayerPrefs.GetString("TwitchAPIUsername"));
        Assert.Contains("StreamingConnectedText", TestGame.Run("show"));
        Assert.True(Listening());

        // A redemption reaches the game; the Play As Opponent toggle is off, which it says.
        string access = SavedAccessToken();
        Assert.True(Until(() => (int)Json("redeem", ("channel", "dana"), ("viewer", "Ann"), ("reward", "Hydrate"))["delivered"] > 0, 5));
        Assert.True(Until(() => App.AlertManager.IsOpen));
        Assert.Contains("Play As Opponent is currently toggled off", TestGame.Run("show"));
        // The redemption's Reconnect refreshes with the refresh token the sign-in saved.
        Assert.True(Until(() => SavedAccessToken() != access));
        Assert.True(ValidAtHelix(SavedAccessToken()));

        // Disconnecting closes the PubSub connection too.
        TestGame.Run("click Alert_Confirm");
        TestGame.Run("click StreamingDisconnectButton");
        Assert.True(Until(() => (int)Json("redeem", ("channel", "dana"), ("viewer", "Ann"), ("reward", "Hydrate"))["delivered"] == 0, 5));
    }

    [Fact]
    public void SessionIsRestoredFromSavedTokensAndExpiredTokensAreRenewedCiphered()
    {
        JToken tokens = TokensFromServer("erin");
        string first = (string)tokens["access_token"];
        Send("twitch/expire", ("all", "1"));

        BootWithSavedTokens("Title", first, (string)tokens["refresh_token"]);
        Assert.True(Until(() => TwitchApiAuth.Instance.IsAuthenticated && PlayerPrefs.GetString("TwitchAPIUserId") != ""));
        string second = SavedAccessToken();
        Assert.NotEqual(first, second);
        Assert.True(ValidAtHelix(second));
        Assert.True(Listening());

        // The token expires during the session: the user lookup's 401 refreshes it.
        Send("twitch/expire", ("all", "1"));
        TwitchApiAuth.Instance.CheckAuthenticationStatus();
        Assert.True(Until(() => SavedAccessToken() != second));
        Assert.True(ValidAtHelix(SavedAccessToken()));

        // A refresh the server refuses during the session signs Twitch out and asks for a new sign-in.
        ConnectMuxy((string)Json("muxy/pin")["pin"]);
        Assert.True(Until(() => App.MuxyManager.IsConnected));
        PlayerPrefs.SetString(RefreshKey, "revoked");
        TwitchApiAuth.Instance.Reconnect();
        Assert.True(Until(() => !TwitchApiAuth.Instance.IsAuthenticated && !string.IsNullOrEmpty(TwitchApiAuth.Instance.UserCode), 5));

        // A refresh token the server does not know leaves the game signed out.
        BootWithSavedTokens("Title", first, "not-a-refresh-token");
        Until(() => false, 2);
        Assert.False(TwitchApiAuth.Instance.IsAuthenticated);
    }

    [Fact]
    public void PlayAsOpponentRedemptionBooksATwitchExhibitionForAFreeBoxer()
    {
        JToken tokens = TokensFromServer("fiona");
        BootWithSavedTokens("Sandbox", (string)tokens["access_token"], (string)tokens["refresh_token"]);
        GameData.SetCurrentDate(new LocalDate(27, 0, 1)); // near a month's end: the fight falls in the next month
        Boxer boxer = App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "", "", false, false, false, false);
        GameData.AddBoxer(boxer);
        Assert.True(App.MuxyManager.IsOpponentPollActive);
        Assert.True(Listening());

        Assert.True(Until(() => (int)Json("redeem", ("channel", "fiona"), ("viewer", "Viewer1"), ("reward", "Play As Opponent"))["delivered"] > 0, 5));
        Assert.True(Until(() => GameData.GetCalendar().Any(e => e.date != null && boxer.IsScheduledForFight(e.date))));

        LocalDate today = GameData.GetCurrentDate();
        CalendarEvent booked = GameData.GetCalendar().Single(e => boxer.IsScheduledForFight(e.date));
        int days = booked.date.GetElapsedDays - today.GetElapsedDays;
        Assert.InRange(days, 3, 10);
        Assert.Contains("Viewer1", App.MuxyManager.TwitchOpponents);
        Assert.Contains($"A match has been scheduled against Viewer1 in {days} days.", TestGame.Run("show"));
        if (days < 7 && boxer.GetScheduledTrainings() != null)
            Assert.Equal(WorkoutType.FightDay, boxer.GetScheduledTrainings()[days].workout);

        // The next redemption sees that fight, in the next month, as taken and books another day.
        // It waits for the first one's Reconnect: a renewed token and a new socket that listens.
        TestGame.Run("click Alert_Confirm");
        Assert.True(Until(() => SavedAccessToken() != (string)tokens["access_token"]));
        Until(() => false, 1);
        Assert.True(Until(() => (int)Json("redeem", ("channel", "fiona"), ("viewer", "Viewer2"), ("reward", "Play As Opponent"))["delivered"] > 0, 5));
        Assert.True(Until(() => GameData.GetCalendar().Count(e => boxer.IsScheduledForFight(e.date)) == 2));
        Assert.Contains("Viewer2", App.MuxyManager.TwitchOpponents);
    }

    [Fact]
    public void VotesDecideTheOpponentsTacticAndItemAndAPollNobodyVotedOnGivesItsFirstChoice()
    {
        Boot("Sandbox");
        ConnectMuxy((string)Json("muxy/pin")["pin"]);
        Assert.True(Until(() => App.MuxyManager.IsMuxyAuthenticated));
        App.MuxyManager.ResetToDefault();
        Assert.False(App.MuxyManager.IsTacticPollActive || App.MuxyManager.IsOpponentItemPollActive);
        // The control toggle switches the tactic and the item polls together.
        App.MuxyManager.StartEnemyControlPoll();
        Assert.True(App.MuxyManager.IsTacticPollActive && App.MuxyManager.IsOpponentItemPollActive);

        // The swab is on cooldown, so the item poll offers three choices and Ice Pack keeps slot 3.
        App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.TacticAndItem, false, true);
        Assert.True(Until(() => ((JArray)Json("muxy/polls")).Count == 2));
        Assert.Equal(new[] { "Vaseline", "Water", "Ice Pack" }, Json("muxy/polls").First(p => (string)p["poll"]["poll_id"] == "opponent-item")["poll"]["options"].ToObject<string[]>());
        foreach (var (viewer, poll, option) in new[] { ("a", "opponent-tactic", "2"), ("b", "opponent-tactic", "2"), ("c", "opponent-tactic", "1"), ("a", "opponent-item", "2") })
            Assert.Equal(HttpStatusCode.OK, Send("muxy/vote", ("poll_id", poll), ("option", option), ("viewer", viewer)).StatusCode);

        Assert.True(Until(() => App.MuxyManager.IsTacticVoted && App.MuxyManager.IsOpponentItemVoted));
        Assert.Equal(FightTactic.TakeRisks, App.MuxyManager.VotedFightTactic);
        Assert.Equal(3, App.MuxyManager.VotedOpponentItemIndex);
        Assert.True(Until(() => !App.MuxyManager.IsPollRunning));

        // Nobody votes on the trinket poll: the first trinket offered is queued for the office.
        App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.RandomTrinket);
        JToken trinketPoll = null;
        Assert.True(Until(() => (trinketPoll = Json("muxy/polls").FirstOrDefault(p => (string)p["poll"]["poll_id"] == "random-trinket")) != null));
        string[] offered = trinketPoll["poll"]["options"].ToObject<string[]>();
        Assert.Equal(4, offered.Length);
        Assert.Equal(GameData.GetCurrentDate() + 7, GameData.TrinketTriggerDate);
        Assert.True(Until(() => App.MuxyManager.GetTrinketsQueue().Count == 1));
        Assert.Equal(offered[0], App.MuxyManager.GetTrinketsQueue()[0].Name);

        // Once a first fight is behind the player (the fight completes AfterFight), the office hands it over.
        GameData.SetTutorialCompleted(TutorialType.AfterFight.ToString());
        TestGame.Run("scene Office");
        Assert.True(Until(() => TestGame.Run("show").Contains("NewTrinketName: " + offered[0])));
        Assert.Single(GameData.GetOwnedTrinkets(), t => t.Name == offered[0]);
        TestGame.Run("scene Gym");
        TestGame.Run("scene Office");
        Until(() => false, 1); // and only once
        Assert.Single(GameData.GetOwnedTrinkets(), t => t.Name == offered[0]);
    }

    [Fact]
    public void AKnockdownAsTheRoundEndsLeavesTheOpponentsPollToThePanelAfterTheMinigame()
    {
        Boot("Sandbox");
        UnityEngine.Object.FindObjectOfType<Sandbox>().TestNewGame();
        foreach (TutorialType tutorial in new[] { TutorialType.FightSpeed, TutorialType.TacticsAndEndOfRound, TutorialType.Items, TutorialType.KnockedOutMinigame })
            GameData.SetTutorialCompleted(tutorial.ToString());
        ConnectMuxy((string)Json("muxy/pin")["pin"]);
        Assert.True(Until(() => App.MuxyManager.IsMuxyAuthenticated));
        App.MuxyManager.ResetToDefault();
        App.MuxyManager.StartEnemyControlPoll();
        TestGame.Run("click Test");
        TestGame.Run("scene Fight");
        FightSceneController fight = UnityEngine.Object.FindObjectOfType<FightSceneController>();
        int clock = 20;
        fight.RoundTimer += t => clock = t;
        bool Enter() { TestGame.Run("key Enter"); return false; }

        // The player goes down with two seconds left: the round ends under the knockdown minigame.
        Assert.True(Until(() => (fight.IsFightOngoing || Enter()) && FightTests.OnTheirFeet(fight) && clock == 2, 60));
        TestGame.Seconds(0.1f);
        fight.PlayerController.TakeHit(9999, 9999, false, false, fight.OpponentController);
        Assert.True(Until(() => fight.koMinigame.minigameEnabled));
        Assert.True(Until(() => clock == 0));
        Assert.True(fight.koMinigame.minigameEnabled);
        Assert.False(App.MuxyManager.IsPollRunning);

        // Mashed back up, the next panel opens the poll.
        Assert.True(Until(() => fight.MinigamePlayed || Enter()));
        Assert.True(Until(() => App.MuxyManager.IsPollRunning && TestGame.Run("show").Contains("before round 2")));
        Assert.True(fight.PlayerController.CurHP > 0);
    }

    [Fact]
    public void AVotedDailyEventIsShownInTheOfficeAsChosenByChat()
    {
        Boot("Office");
        ConnectMuxy((string)Json("muxy/pin")["pin"]);
        Assert.True(Until(() => App.MuxyManager.IsMuxyAuthenticated));
        // The streaming panel and then the poll panel close on Escape.
        TestGame.Run("key Escape");
        Assert.DoesNotContain("MuxyConnectButton", TestGame.Run("show"));
        SceneController office = App.GameManager.CurrentSceneController;
        bool blocked = office.BlockInput;

        App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.RandomEvent);
        JToken poll = null;
        Assert.True(Until(() => (poll = Json("muxy/polls").FirstOrDefault(p => (string)p["poll"]["poll_id"] == "random-event" && (string)p["poll"]["status"] == "active")) != null));
        Assert.Contains("MuxyPollText", TestGame.Run("show"));
        TestGame.Run("key Escape");
        Assert.DoesNotContain("MuxyPollText", TestGame.Run("show"));
        string voted = (string)poll["poll"]["options"].Last;
        Assert.Equal(HttpStatusCode.OK, Send("muxy/vote", ("poll_id", "random-event"), ("option", (poll["poll"]["options"].Count() - 1).ToString()), ("viewer", "a")).StatusCode);
        // The poll's result comes in a callback that may arrive after the running flag clears.
        string shown = "";
        Assert.True(Until(() => !App.MuxyManager.IsPollRunning && (shown = TestGame.Run("show")).Contains("DailyEventTitle")));
        Assert.Contains("DailyEventTitle: " + voted.Substring(0, voted.IndexOf('_')), shown);
        Assert.Contains("Chosen by chat", shown);
        TestGame.Run("click DailyEvent_Continue");
        Assert.True(Until(() => !TestGame.Run("show").Contains("DailyEventTitle")));
        Assert.Equal(blocked, office.BlockInput);
    }
}
