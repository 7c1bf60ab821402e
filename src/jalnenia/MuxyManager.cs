/*
 * Connects the game to a Twitch extension through the MuxyGameLink SDK, keeps the connection
 * status on screen, and turns chat poll results into in-game effects. After a three-second delay,
 * Start builds the SDK and websocket transport, tries a refresh token stored encrypted in
 * PlayerPrefs, and restores the saved poll toggles. From then on, Update pumps the transport every
 * frame so SDK callbacks can fire. Muxy authentication completes in the SDK debug-message handler,
 * which parses the refresh reply, saves the tokens and moves the status panel through
 * ChangeStatusText. Poll toggles flip boolean flags exposed through public properties, and
 * StopPoll applies a poll's winning index to events, trinkets, tactics or items, queueing event
 * and trinket results when the office scene is not current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using MuxyGameLink;
using MoreLinq;

namespace jalnenia
{
	public partial class MuxyManager : MonoBehaviour
	{
		/// <summary>
		/// PlayerPrefs keys for the saved toggle states, stored as 0 or 1 by SaveToggleLocally and
		/// read back in CheckSavedToggles; renaming a key makes that toggle read as its default,
		/// off.
		/// </summary>
		private const string PlayAsOpponentPollToggle = "Play As Opponent Toggle";
		private const string OpponentTacticPollToggle = "Opponent Tactic Toggle";
		private const string OpponentItemPollToggle   = "Opponent Item Toggle";
		private const string RandomTrinketPollToggle  = "Random Trinket Toggle";
		private const string RandomEventPollToggle    = "Random Event Toggle";

		public TMP_InputField codeInput;
		[Header("Serialized Fields")]
		[SerializeField] private string clientId = "CLIENT-ID";
		/// <summary>
		/// Key for StringCipher in EncryptToken and DecryptToken; values stored in PlayerPrefs only
		/// decrypt with the passphrase they were written under.
		/// </summary>
		[SerializeField] private string passPhrase = "";
		[SerializeField] private string extensionVer = "0.0.3";
		[SerializeField] private string extensionURL = "Extension-URL";
		[SerializeField] private string faqURL = "FAQ-URL";
		[SerializeField] private string pinURL = "https://dashboard.twitch.tv/u/streamer-name/extensions/manage?configure=true&extensionID=EXTENSION-ID-0.0.3";
		[SerializeField] private GameObject muxyPollPanel;
		[SerializeField] private GameObject tacticAndItemPollToggleOn, tacticAndItemPollToggleOff;
		[SerializeField] private GameObject trinketPollToggleOn, trinketPollToggleOff;
		[SerializeField] private GameObject eventPollToggleOn, eventPollToggleOff;
		[SerializeField] private GameObject playAsOpponentPollToggleOn, playAsOpponentPollToggleOff;
		[SerializeField] private TMP_InputField pinInputField;
		[SerializeField] private Button instructionsButton;
		[SerializeField] private GameObject[] connectButtons;
		[SerializeField] private GameObject disconnectButton;
		[SerializeField] private GameObject[] disconnectButtons;

		/// <summary>
		/// Built in GameLinkSetup; AuthCB is passed to each authentication call, and the other
		/// three are registered with the SDK.
		/// </summary>
		private MuxyGameLink.SDK.AuthenticationCallback AuthCB;
		private MuxyGameLink.SDK.TransactionCallback TransactionCB;
		private MuxyGameLink.SDK.DatastreamCallback DatastreamCB;
		private MuxyGameLink.SDK.PollUpdateResponseCallback PollCB;
		/// <summary>
		/// Replaced together by InitializeMuxyGamelink; Update pumps Transport with GameLink every
		/// frame.
		/// </summary>
		private MuxyGameLink.SDK GameLink;
		private MuxyGameLink.WebsocketTransport Transport;
		private Poll polls;

		public bool PollIsPending { get; private set; } = false;
		private bool isConnecting = false;
		private bool isTacticVoted = false;
		private bool isOpponentItemVoted = false;
		private bool isTacticPollActive = false;
		private bool isOpponentItemPollActive = false;
		private bool isOpponentControlActive = false;
		/// <summary>
		/// Compared in StopPoll with DataManager.CurrentSaveSlot; when the two differ, the poll
		/// result is dropped.
		/// </summary>
		private int muxySavedSlot;
		private PollTypes pendingPoll;

		private bool isEventPollActive, isTrinketPollActive;

		/// <summary>
		/// Entries have the form "Name_Description" as built by GenerateRandomEvents; StopPoll
		/// indexes this list and randomTrinkets with the poll's winner index, so the entry at the
		/// winning position is the one applied.
		/// </summary>
		[SerializeField] private List<string> randomEvents = new List<string>();
		[SerializeField] private List<Trinket> randomTrinkets = new List<Trinket>();

		/// <summary>
		/// Results that arrive outside the office scene wait here; GetTrinketsQueue and
		/// GetEventsQueue return these lists themselves, so a caller's changes affect the queues.
		/// </summary>
		private List<Trinket> trinketQueue = new List<Trinket>();
		private List<string> eventQueue = new List<string>();

		/// <summary>
		/// isMuxyAuthenticated is set only by the refresh reply in OnDebugMessage and is cleared in
		/// DisconnectMuxyGameLink; it also gates that handler, so replies are processed only while
		/// not authenticated.
		/// </summary>
		private bool isMuxyAuthenticated, PollIsRunning;
		private FightTactic votedFightTactic;
		private int votedOpponenItemIndex;

		[SerializeField] private bool isTestMode;

		private float PollDuration = 15f;

		/// <summary>
		/// Values stored under the refresh-token, JWT and Twitch keys are encrypted with
		/// passPhrase.
		/// </summary>
		string MUXY_PLAYERPREF_REFRESH_TOKEN = "MuxyGameLinkRefreshToken";
		/// <summary>
		/// Holds the decrypted token after CheckRefreshToken, or the plain token taken from a
		/// refresh reply.
		/// </summary>
		string muxyRefreshToken;
		string MUXY_PLAYERPREF_JWT = "Muxy JWT";
		string MUXY_PLAYERPREF_TWITCH_NAME = "Twitch Name";
		string MUXY_PLAYERPREF_TWITCH_LOGIN = "Twitch Login";

		MuxyAuthResponse muxyAR;

		[SerializeField] private GameObject connectedText, muxyWaitingText, twitchWaitingText, disconnectedText;
		[SerializeField] private Animator ani;
		[SerializeField] private TMP_InputField codeInputField;
		[SerializeField] private GameObject getPINBtn, connectMuxyBtn;
		public bool instructionsPanelActive;
		public bool settingsPanelActive;

        public List<Trinket> GetTrinketsQueue() {
            return trinketQueue;
        }

        public List<string> GetEventsQueue() {
            return eventQueue;
        }

        [field: SerializeField] public List<string> TwitchOpponents { get; private set; }
		public bool IsPollRunning { get { return PollIsRunning; } }
		public bool IsOpponentItemVoted { get { return isOpponentItemVoted; } }
		public bool IsOpponentItemPollActive { get { return isOpponentItemPollActive; } }
		public bool IsTacticVoted { get { return isTacticVoted; } }
		public bool IsTacticPollActive { get { return isTacticPollActive; } }
		public bool IsOpponentControlActive { get { return isOpponentControlActive; } }
		public bool IsEventPollActive { get { return isEventPollActive; } }
		public bool IsOpponentPollActive { get; private set; }
		public bool IsTrinketPollActive { get { return isTrinketPollActive; } }
		public bool IsTwitchFightActive { get; private set; } = false;
		public FightTactic VotedFightTactic { get { return votedFightTactic; } }
		public int VotedOpponentItemIndex { get { return votedOpponenItemIndex; } }
		public string TwitchOpponentName { get; private set; }
		public bool IsPlayAsOpponentActive { get; private set; }
		public bool IsMuxyAuthenticated { get { return isMuxyAuthenticated; } }
        /// <summary>
        /// True only when both Muxy and Twitch are authenticated.
        /// </summary>
        public bool IsConnected => IsMuxyAuthenticated && TwitchApiAuth.Instance.IsAuthenticated;

        /// <summary>
        /// Subscribes before any load can finish; OnGameDataReady unsubscribes itself.
        /// </summary>
        private void Awake() {
			DataManager.OnLoadedAll += OnGameDataReady;
		}

		/// <summary>
		/// InitializeMuxyGamelink must run before CheckAuthenticationStatus, because
		/// CheckRefreshToken calls GameLink with AuthCB, both of which are built there; with no
		/// stored token the status check initializes a second time.
		/// </summary>
		IEnumerator Start() {
			yield return new WaitForSeconds(3f);
			InitializeMuxyGamelink();
			CheckAuthenticationStatus();
			CheckSavedToggles();
			OpenPollSettings();
			// Replaces the list, so names added or serialized before this point are dropped.
			TwitchOpponents = new List<string>();
			if (isTestMode) {
				TestTrinketLoop();
			}
		}

		/// <summary>
		/// The null check covers calls made before Start has created the list.
		/// </summary>
		public void AddTwitchOpponent(string _name) {
			if (TwitchOpponents == null) {
				TwitchOpponents = new List<string>();
			}
			TwitchOpponents.Add(_name);
		}

		public void RemoveTwitchOpponent(string _name) {
			// Removes only the first matching name; names that are absent are ignored.
			if (TwitchOpponents.Count <= 0) return;
			int index = TwitchOpponents.IndexOf(_name);
			if (index >= 0)
				TwitchOpponents.RemoveAt(index);
		}

		public void TwitchFight(bool val) {
			IsTwitchFightActive = val;
		}

		public void ResetVotedTactic() {
			isTacticVoted = false;
		}

		public void ResetVotedItem() {
			isOpponentItemVoted = false;
		}

		public void ForceConnect() {
			ChangeStatusText(MuxyIntegrationStatus.Connected);
		}

		public void ForceDisconnect() {
			ChangeStatusText(MuxyIntegrationStatus.NotConnected);
		}

		public void ForceMuxyWaiting() {
			ChangeStatusText(MuxyIntegrationStatus.MuxyPending);
		}

		public void ForceTwitchWaiting() {
			ChangeStatusText(MuxyIntegrationStatus.TwitchPending);
		}

		/// <summary>
		/// An empty PIN skips the SDK call but still shows the pending state, so PendingKeepAlive
		/// disconnects about fifteen seconds later.
		/// </summary>
		public void OnClickAuthWithPIN() {
			if (isConnecting) return;
			if (codeInput.text != "") {
				GameLink.AuthenticateWithPIN(codeInput.text, AuthCB);
			}
			ChangeStatusText(MuxyIntegrationStatus.MuxyPending);
		}

		/// <summary>
		/// Polls every 3 seconds while the Muxy waiting text is visible. From the sixth check
		/// (attempts reaches 5, about 15 seconds in) each pass disconnects unless GameLink has
		/// authenticated meanwhile, and disconnecting hides that text, which ends the loop.
		/// </summary>
		IEnumerator PendingKeepAlive() {
			int attempts = 0;
			while (muxyWaitingText.activeSelf) {
				if (attempts >= 5 && !GameLink.IsAuthenticated())
					DisconnectMuxyGameLink();
				yield return new WaitForSeconds(3f);
				attempts++;
			}
		}

		/// <summary>
		/// Each status shows one of the four status texts and hides the other three; only
		/// NotConnected and Connected change the connect and disconnect buttons and the PIN field.
		/// </summary>
		public void ChangeStatusText(MuxyIntegrationStatus status) {
			switch (status) {
				case MuxyIntegrationStatus.NotConnected:
					// Resetting the flag makes OpenPollSettings show the play-as-opponent tutorial
					// again after the next full connection.
					PlayerPrefs.SetInt("PlayerAsOpponentTutorial", 0);
					disconnectedText.SetActive(true);
					connectedText.SetActive(false);
					muxyWaitingText.SetActive(false);
					twitchWaitingText.SetActive(false);
					foreach (GameObject g in connectButtons) {
						g.SetActive(true);
					}
					disconnectButtons.ForEach(x => { x.SetActive(false); });
					disconnectButton.SetActive(false);
					// Tells the input manager which button to focus in this state: the get-PIN
					// button here, and the disconnect button when connected.
					App.InputManager.StoreSelection(getPINBtn);
					pinInputField.interactable = true;
					instructionsButton.interactable = true;
					break;
				case MuxyIntegrationStatus.MuxyPending:
					disconnectedText.SetActive(false);
					connectedText.SetActive(false);
					muxyWaitingText.SetActive(true);
					twitchWaitingText.SetActive(false);
					instructionsButton.interactable = true;
					// The coroutine keeps running until another status hides muxyWaitingText.
					StartCoroutine(PendingKeepAlive());
					break;
				case MuxyIntegrationStatus.Connected:
					disconnectedText.SetActive(false);
					connectedText.SetActive(true);
					muxyWaitingText.SetActive(false);
					twitchWaitingText.SetActive(false);
					foreach (GameObject g in connectButtons) {
						g.SetActive(false);
					}
					disconnectButtons.ForEach(x => { x.SetActive(true); });
					disconnectButton.SetActive(true);
					App.InputManager.StoreSelection(disconnectButton);
					pinInputField.interactable = false;
					instructionsButton.interactable = false;
					break;
				case MuxyIntegrationStatus.TwitchPending:
					disconnectedText.SetActive(false);
					connectedText.SetActive(false);
					muxyWaitingText.SetActive(false);
					twitchWaitingText.SetActive(true);
					instructionsButton.interactable = true;
					// If Twitch is already authenticated, the permissions panel opens; otherwise
					// only the text changes.
					if (TwitchApiAuth.Instance.IsAuthenticated) {
						OpenTwitchPanel();
					}
					break;
			}
		}

		/// <summary>
		/// Uses muxyRefreshToken as it stands; the refresh reply in OnDebugMessage sets it to the
		/// plain token.
		/// </summary>
		public void OnClickAuthWithRefreshToken() {
			GameLink.AuthenticateWithRefreshToken(muxyRefreshToken, AuthCB);
			ChangeStatusText(MuxyIntegrationStatus.MuxyPending);
		}

		/// <summary>
		/// Reads the raw stored value only to test whether it is empty; decryption happens in
		/// CheckRefreshToken. AuthCB blanks the stored value on failure, which sends the next check
		/// down the reinitialize path.
		/// </summary>
		public void CheckAuthenticationStatus() {
			muxyRefreshToken = PlayerPrefs.GetString(MUXY_PLAYERPREF_REFRESH_TOKEN, "");
			if (muxyRefreshToken != "") {
				CheckRefreshToken();
			} else {
				InitializeMuxyGamelink();
			}
		}

		public void OpenMuxyInstructionsPanel() {
			StartCoroutine(OnMuxyInstructionsPanel());
		}

		/// <summary>
		/// Toggles the instructions panel; if settings are open, it plays the settings outro and
		/// waits one second before triggering the instructions animation.
		/// </summary>
		IEnumerator OnMuxyInstructionsPanel() {
			if (!instructionsPanelActive) {
				instructionsPanelActive = true;
                if (settingsPanelActive) {
					settingsPanelActive = false;
					ani.SetTrigger("TwitchSettingsOutro");
					yield return new WaitForSeconds(1f);
				}
				ani.SetTrigger("Instructions");
			}
			else {
				instructionsPanelActive = false;
				ani.SetTrigger("InstructionsOutro");
			}
		}

		public void OpenMuxyExtensionInstallationURL() {
			Application.OpenURL(extensionURL);
		}

		public void OpenFAQURL() {
			Application.OpenURL(faqURL);
		}

		public void OpenPinURL() {
			Application.OpenURL(pinURL);
		}

		/// <summary>
		/// Once the token key is deleted, CheckAuthenticationStatus finds no token and calls
		/// InitializeMuxyGamelink, so a new SDK and transport replace the stopped ones, ready for a
		/// fresh PIN. NotConnected also hides the Muxy waiting text, which ends PendingKeepAlive.
		/// </summary>
		public void DisconnectMuxyGameLink() {
			TwitchApiAuth.Instance.DisconnectTwitchAccount();
			PlayerPrefs.DeleteKey(MUXY_PLAYERPREF_REFRESH_TOKEN);
			isMuxyAuthenticated = false;
			Transport.Stop();
			CheckAuthenticationStatus();
			ChangeStatusText(MuxyIntegrationStatus.NotConnected);
		}

		/// <summary>
		/// Unsubscribes before awaiting, so the handler runs once even if the load raises
		/// OnLoadedAll again.
		/// </summary>
		private async void OnGameDataReady() {
			DataManager.OnLoadedAll -= OnGameDataReady;
			await DataManager.LoadAllAsync(GameMode.CareerMode);
		}

		/// <summary>
		/// Each flag is only ever set to true here, and a missing key reads as 0, meaning off;
		/// opponent control comes back on only when both the item key and the tactic key are 1.
		/// </summary>
		private void CheckSavedToggles() {
			if (Convert.ToBoolean(PlayerPrefs.GetInt(OpponentItemPollToggle, 0)) && Convert.ToBoolean(PlayerPrefs.GetInt(OpponentTacticPollToggle, 0))) {
				isOpponentControlActive = true;
				isOpponentItemPollActive = true;
				isTacticPollActive = true;
				tacticAndItemPollToggleOn.SetActive(true);
				tacticAndItemPollToggleOff.SetActive(false);
			} else {
				tacticAndItemPollToggleOn.SetActive(false);
				tacticAndItemPollToggleOff.SetActive(true);
			}

			if (Convert.ToBoolean(PlayerPrefs.GetInt(RandomEventPollToggle, 0))) {
				isEventPollActive = true;
				eventPollToggleOn.SetActive(true);
				eventPollToggleOff.SetActive(false);
			} else {
				eventPollToggleOn.SetActive(false);
				eventPollToggleOff.SetActive(true);
			}

			if (Convert.ToBoolean(PlayerPrefs.GetInt(RandomTrinketPollToggle, 0))) {
				isTrinketPollActive = true;
				trinketPollToggleOn.SetActive(true);
				trinketPollToggleOff.SetActive(false);
			} else {
				trinketPollToggleOn.SetActive(false);
				trinketPollToggleOff.SetActive(true);
			}

			if (Convert.ToBoolean(PlayerPrefs.GetInt(PlayAsOpponentPollToggle, 0))) {
				// The toggle and EventMediator use IsOpponentPollActive; the saved state goes there.
				IsOpponentPollActive = true;
				playAsOpponentPollToggleOn.SetActive(true);
				playAsOpponentPollToggleOff.SetActive(false);
			} else {
				playAsOpponentPollToggleOn.SetActive(false);
				playAsOpponentPollToggleOff.SetActive(true);
			}
		}

		void Update() {
			// Transport is null until Start initializes it three seconds in; the null-conditional
			// skips those frames.
			Transport?.Update(GameLink);
		}

		/// <summary>
		/// With both services authenticated, opens the settings panel and shows the tutorial once
		/// per connection through the PlayerPrefs flag; with only Muxy authenticated, opens the
		/// Twitch panel; otherwise does nothing.
		/// </summary>
		public void OpenPollSettings() {
			if (isMuxyAuthenticated && TwitchApiAuth.Instance.IsAuthenticated) {
				ani.SetTrigger("TwitchSettings");
				settingsPanelActive = true;
				codeInputField.interactable = false;
				if (PlayerPrefs.GetInt("PlayerAsOpponentTutorial") != 1) {
					PlayerPrefs.SetInt("PlayerAsOpponentTutorial", 1);
					App.TutorialManager.ShowTutorial(TutorialType.MuxyPlayAsOpponent);
				}
			}
			if (!TwitchApiAuth.Instance.IsAuthenticated && isMuxyAuthenticated) {
				OpenTwitchPanel();
			}
		}

		/// <summary>
		/// Exceptions from Stop are logged so that quitting is not interrupted.
		/// </summary>
		void OnApplicationQuit() {
			if (Transport != null) {
				try {
					Transport.Stop();
				} catch (Exception e) {
					Debug.Log("Error on stopping Muxy: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Shows NotConnected, builds a new SDK with its callbacks, and opens a websocket transport
		/// to the production stage, replacing any previous GameLink and Transport.
		/// </summary>
		void InitializeMuxyGamelink() {
			ChangeStatusText(MuxyIntegrationStatus.NotConnected);
			GameLinkSetup();
			Transport = new WebsocketTransport();
			Transport.OpenAndRunInStage(GameLink, Stage.Production);
		}

		/// <summary>
		/// A non-empty decrypted token starts authentication and shows the pending state, whose
		/// keep-alive disconnects if authentication has not succeeded within about fifteen seconds.
		/// </summary>
		void CheckRefreshToken() {
			muxyRefreshToken = DecryptToken(PlayerPrefs.GetString(MUXY_PLAYERPREF_REFRESH_TOKEN, ""));
			if (muxyRefreshToken != "") {
				GameLink.AuthenticateWithRefreshToken(muxyRefreshToken, AuthCB);
				ChangeStatusText(MuxyIntegrationStatus.MuxyPending);
			}
		}

		void GameLinkSetup() {
			GameLink = new SDK(clientId);
			// On error, the stored token is blanked so it is not retried; on success, the SDK
			// subscribes to purchases and datastream updates.
			AuthCB = (AuthenticationResponse AuthResp) => {
				if (AuthResp.GetFirstError() != null) {
					PlayerPrefs.SetString(MUXY_PLAYERPREF_REFRESH_TOKEN, "");
					return;
				}
				if (GameLink.IsAuthenticated()) {
					GameLink.SubscribeToAllPurchases();
					GameLink.SubscribeToDatastream();
				}
			};
			TransactionCB = (Transaction Purchase) => {
			};
			DatastreamCB = (DatastreamUpdate Data) => {
			};
			PollCB = (PollUpdateResponse Poll) => {
				Debug.Log(Poll.Results);
			};

			GameLink.OnTransaction((Transaction Transaction) => {

			});

			// Authentication results are read from the SDK's debug text; "Invalid authorization
			// token" while not yet authenticated is reported as a rejected PIN.
			GameLink.OnDebugMessage((string message) => {
				if (message.Contains("Invalid authorization token") && !isMuxyAuthenticated) {
					ChangeStatusText(MuxyIntegrationStatus.NotConnected);
					App.AlertManager.ShowAlert("Muxy Connect", "Incorrect PIN, please try again", "Continue", null, null, false, false);
				}
				// The reply's JSON follows a log prefix, so Substring keeps everything from the
				// first "{" onward; for text like "prefix {...}", only the brace part reaches
				// JsonConvert.
				if (message.Contains("refresh") && message.Contains("recv") && !isMuxyAuthenticated) {

					// Extract responses from message.
					int start = message.IndexOf("{");
					muxyAR = new MuxyAuthResponse();
					muxyAR.root = JsonConvert.DeserializeObject<MuxyAuthResponse.Root>(message.Substring(start));
					// The field keeps the new token for OnClickAuthWithRefreshToken.
					muxyRefreshToken = muxyAR.root.data.refresh;

					// Twitch info is stored only when the reply carries a JWT; SaveTokens ignores
					// an empty refresh token.
					if (muxyAR.root.data.jwt != null) {
						SaveTwitchInfo(muxyAR.root);
					}
					SaveTokens(muxyRefreshToken);
					ani.SetTrigger("InstructionsOutro");
					instructionsPanelActive = false;
					isMuxyAuthenticated = true;
					// If Twitch is not yet authenticated, the Connected state waits for
					// OnTwitchConnected, and OpenTwitchPanel below requests a device code.
					if (TwitchApiAuth.Instance.IsAuthenticated) {
						ChangeStatusText(MuxyIntegrationStatus.Connected);
						getPINBtn.SetActive(false);
						connectMuxyBtn.SetActive(false);
					}
					OpenTwitchPanel();

				}
			});

			GameLink.OnTransaction(TransactionCB);
			GameLink.OnDatastream(DatastreamCB);
			GameLink.OnPollUpdate(PollCB);
		}

		/// <summary>
		/// Only closes the panel; each toggle has already saved its own state.
		/// </summary>
		public void SavePollSettings() {
			ani.SetTrigger("TwitchSettingsOutro");
		}

		/// <summary>
		/// DisconnectMuxyGameLink also disconnects the Twitch account and resets the status panel.
		/// </summary>
		public void Disconnect() {
			getPINBtn.SetActive(true);
			connectMuxyBtn.SetActive(true);
			ani.SetTrigger("TwitchSettingsOutro");
			TwitchApiAuth.Instance.DisconnectTwitchAccount();
			DisconnectMuxyGameLink();
		}

		/// <summary>
		/// Every flag is set to true first, so each toggle call flips it to false and saves it,
		/// leaving all polls off; if a tutorial is open, the toggles return early and the flags
		/// stay true without being saved.
		/// </summary>
		public void ResetToDefault() {
			isOpponentControlActive = true;
			// StartEnemyControlPoll flips the tactic and item flags too; left as they were, a reset turned them on.
			isTacticPollActive = true;
			isOpponentItemPollActive = true;
			isEventPollActive = true;
			isTrinketPollActive = true;
			IsOpponentPollActive = true;
			StartEnemyControlPoll();
			StartEventPoll();
			StartTrinketPoll();
			StartPlayAsOpponentPoll();
		}

		/// <summary>
		/// Always plays the permissions animation; a device code is requested only when Twitch is
		/// not authenticated.
		/// </summary>
		void OpenTwitchPanel() {
			ani.SetTrigger("GrantingPermissions");
			if (!TwitchApiAuth.Instance.IsAuthenticated) {
				TwitchApiAuth.Instance.RequestDeviceCode();
			}
		}

		/// <summary>
		/// Runs StartPoll as a coroutine, passing the Swab and Ice Pack flags through.
		/// </summary>
		public void TriggerPoll(PollTypes value, bool canUseSwab = true, bool canUseIcePack = true) {
			StartCoroutine(StartPoll(value, canUseSwab, canUseIcePack));
		}

		/// <summary>
		/// Stores true as 1 and false as 0, the format CheckSavedToggles reads.
		/// </summary>
		private void SaveToggleLocally(string key, bool val) {
			PlayerPrefs.SetInt(key, Convert.ToInt32(val));
		}

		/// <summary>
		/// The three flags are toggled independently; if they ever differ the saved item and tactic
		/// keys disagree, and CheckSavedToggles then restores control as off.
		/// </summary>
		public void StartEnemyControlPoll() {
			// Each toggle ignores clicks while a tutorial is open.
			if (App.TutorialManager.IsOpen) return;
			isOpponentControlActive = !isOpponentControlActive;
			isTacticPollActive = !isTacticPollActive;
			isOpponentItemPollActive = !isOpponentItemPollActive;

			tacticAndItemPollToggleOn.SetActive(isOpponentControlActive);
			tacticAndItemPollToggleOff.SetActive(!isOpponentControlActive);

			SaveToggleLocally(OpponentItemPollToggle, isOpponentControlActive);
			SaveToggleLocally(OpponentTacticPollToggle, isTacticPollActive);
		}

		void StartTrinketPoll() {
			if (App.TutorialManager.IsOpen) return;
			isTrinketPollActive = !isTrinketPollActive;

			trinketPollToggleOn.SetActive(isTrinketPollActive);
			trinketPollToggleOff.SetActive(!isTrinketPollActive);
			SaveToggleLocally(RandomTrinketPollToggle, isTrinketPollActive);

			// A trinket poll starts at once only when no trinket trigger date is recorded and the
			// loaded scene at index 1 is the office.
			if (GameData.TrinketTriggerDate == null) {
				if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(1).name == "Office") {
					TriggerPoll(PollTypes.RandomTrinket);
				}
			}
		}

		/// <summary>
		/// Ignored until Muxy is authenticated; otherwise closes the permissions panel, shows
		/// Connected and opens the poll settings.
		/// </summary>
		public void OnTwitchConnected() {
			if (!isMuxyAuthenticated) return;
			ani.SetTrigger("GrantingPermissionsOutro");
			disconnectedText.SetActive(false);
			connectedText.SetActive(true);
			App.MuxyManager.ChangeStatusText(MuxyIntegrationStatus.Connected);
			OpenPollSettings();
		}

		void TestTrinketLoop() {
			StartCoroutine(OnTestTrinketLoop());
		}

		/// <summary>
		/// Test mode only: triggers a trinket poll, waits 60 seconds, then starts itself again, so
		/// it repeats for the object's lifetime.
		/// </summary>
		IEnumerator OnTestTrinketLoop() {
			TriggerPoll(PollTypes.RandomTrinket);
			yield return new WaitForSeconds(60f);
			StartCoroutine(OnTestTrinketLoop());
		}

		void StartEventPoll() {
			if (App.TutorialManager.IsOpen) return;
			isEventPollActive = !isEventPollActive;

			eventPollToggleOn.SetActive(isEventPollActive);
			eventPollToggleOff.SetActive(!isEventPollActive);
			SaveToggleLocally(RandomEventPollToggle, isEventPollActive);

			if (GameData.Current != null) {
				if (GameData.EventTriggerDate == null) {
					// On day 14 no poll starts; from day 15 one does, provided no event trigger
					// date is set and the scene at index 1 is the office.
					if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(1).name == "Office" && GameData.GetCurrentDate().Day >= 15) {
						TriggerPoll(PollTypes.RandomEvent);
					}
				}
			}
		}

		/// <summary>
		/// Flips IsOpponentPollActive, updates its toggle and saves it; no poll is started here.
		/// </summary>
		public void StartPlayAsOpponentPoll() {
			if (App.TutorialManager.IsOpen) return;
			IsOpponentPollActive = !IsOpponentPollActive;

			playAsOpponentPollToggleOn.SetActive(IsOpponentPollActive);
			playAsOpponentPollToggleOff.SetActive(!IsOpponentPollActive);
			SaveToggleLocally(PlayAsOpponentPollToggle, IsOpponentPollActive);
		}

		/// <summary>
		/// Fetches the named poll and applies its winning choice according to its type; Free and
		/// TacticAndItem have no case, so for them only PollIsRunning is cleared.
		/// </summary>
		IEnumerator StopPoll(MuxyPolls p) {
			if (DataManager.CurrentSaveSlot != muxySavedSlot) {
				yield break;
			}
			GameLink.GetPoll(p.pollName, (GetPollResponse Poll) => {
				// Depending on the type, winnerIndex indexes randomEvents, randomTrinkets or
				// pollChoices.
				int winnerIndex = Poll.GetWinnerIndex();
				switch (p.pollType) {
					case PollTypes.RandomEvent:
						if (randomEvents.Count >= 1) {
							// Entries are "Name_Description", so the name is everything before the
							// first underscore; for example, "Storm_Rain all day" gives "Storm".
							int strIndex = randomEvents[winnerIndex].IndexOf("_");
							string eventName = randomEvents[winnerIndex].Substring(0, strIndex);
							OfficeSceneController officeSceneController = App.GameManager.CurrentSceneController as OfficeSceneController;
							if (officeSceneController != null) {
								// Shown as chosen by chat, as the queued path does; without the flag an
								// event that gives no trinket shows nothing, and the toggle below then
								// leaves the office's input blocked.
								officeSceneController.PlayDailyEvent(eventName, true);
								officeSceneController.BlockInput = !officeSceneController.BlockInput;
							} 
							else {
								// Outside the office, the name waits in eventQueue.
								eventQueue.Add(eventName);
							}
							jalnenia.GameData.Save();
						}
						break;
					case PollTypes.RandomTrinket:
						if (randomTrinkets.Count >= 1) {
							Trinket trinket = randomTrinkets[winnerIndex];
							// Sets TimesUsed one below TRINKET_MAX_USES; for example, 2 when the
							// maximum is 3.
							trinket.TimesUsed = App.GameManager.TRINKET_MAX_USES - 1;
							OfficeSceneController officeSceneController = App.GameManager.CurrentSceneController as OfficeSceneController;
							if (officeSceneController != null) {
								officeSceneController.ShowTrinketPrompt(trinket);
								GameData.AddTrinket(trinket);
								jalnenia.GameData.Save();
							} else {
								// Queued trinkets are not added to GameData here; only the office
								// path adds and saves them.
								trinketQueue.Add(trinket);
							}
						}
						break;
					case PollTypes.OpponentTactic:
						isTacticVoted = true;
						// Casts the index straight to FightTactic, so the choice order must follow
						// the enum's order.
						votedFightTactic = (FightTactic)winnerIndex;
						FightSceneController fightSceneController = (FightSceneController)App.GameManager.CurrentSceneController;
						GameLink.SendBroadcast("show_tactic_result", JsonConvert.SerializeObject(new {
							index = winnerIndex
						}));
						break;
					case PollTypes.OpponentItem:
						votedOpponenItemIndex = winnerIndex;
						// In a three-choice list, an Ice Pack win is stored as 3; for example, two
						// items followed by "Ice Pack" turn winner 2 into 3. The broadcast below
						// still sends the raw winnerIndex.
						if (p.pollChoices[winnerIndex] == "Ice Pack" && p.pollChoices.Count == 3)
							votedOpponenItemIndex = 3;
						isOpponentItemVoted = true;
						GameLink.SendBroadcast("show_item_result", JsonConvert.SerializeObject(new {
							index = winnerIndex
						}));
						break;
				}
			});
			// PollIsRunning is cleared after a fixed half-second wait, not inside the GetPoll
			// callback.
			yield return new WaitForSeconds(0.5f);
			PollIsRunning = false;
			jalnenia.GameData.Save();
		}

		/// <summary>
		/// Broadcasts a get_user_by_id request carrying the id as userId; the reply is not handled
		/// here.
		/// </summary>
		public void GetUserProfileImageURL(string id) {
			GameLink.SendBroadcast("get_user_by_id", "{\"userId\":\"" + id + "\"}");
		}

		/// <summary>
		/// With more than three qualified events, draws random indices until three distinct ones
		/// are collected (draws 2, 2, 4, 0 give {2, 4, 0}); with three or fewer, takes them all.
		/// Entries are appended as "Name_Description" without clearing randomEvents first.
		/// </summary>
		private void GenerateRandomEvents() {
			List<DailyEvent> qualifiedEvents;
			DailyEventManager.GetQualifiedDailyEvents(out qualifiedEvents);
			List<int> eventLocs = new List<int>();

			if (qualifiedEvents.Count > 3) {
				do {
					int ind = UnityEngine.Random.Range(0, qualifiedEvents.Count);
					if (!eventLocs.Contains(ind)) {
						eventLocs.Add(ind);
					}
				} while (eventLocs.Count < 3);
			} else {
				for (int i = 0; i < qualifiedEvents.Count; i++) {
					eventLocs.Add(i);
				}
			}

			if (eventLocs.Count > 0) {
				for (int i = 0; i < eventLocs.Count; i++) {
					randomEvents.Add(qualifiedEvents[eventLocs[i]].Name + "_" + qualifiedEvents[eventLocs[i]].Description);
				}
			}
		}

		/// <summary>
		/// Generates one Masterwork trinket per call, skips it if its name is already present, and
		/// calls itself until the list holds four; for example, at three trinkets a duplicate name
		/// is dropped and another is generated.
		/// </summary>
		private void GenerateRandomTrinkets() {
			if (randomTrinkets.Count == 4) return;
			Trinket t = Trinket.Generate(TrinketRarity.Masterwork);
			bool allow = true;

			foreach (Trinket x in randomTrinkets) {
				if (x.Name == t.Name) {
					allow = false;
				}
			}

			if (allow)
				randomTrinkets.Add(t);

			GenerateRandomTrinkets();
		}

		/// <summary>
		/// An empty token returns false and leaves the stored one unchanged; otherwise the
		/// encrypted token is saved and true is returned.
		/// </summary>
		bool SaveTokens(string refreshToken = "", string username = "") {
			if (refreshToken == "") {
				return false;
			}

			PlayerPrefs.SetString(MUXY_PLAYERPREF_REFRESH_TOKEN, EncryptToken(refreshToken));
			return true;
		}

		/// <summary>
		/// The login and display name are stored encrypted under their own keys, alongside the JWT.
		/// </summary>
		void SaveTwitchInfo(MuxyAuthResponse.Root res) {
			PlayerPrefs.SetString(MUXY_PLAYERPREF_JWT, EncryptToken(res.data.jwt));
			PlayerPrefs.SetString(MUXY_PLAYERPREF_TWITCH_LOGIN, EncryptToken(res.data.twitch_login));
			PlayerPrefs.SetString(MUXY_PLAYERPREF_TWITCH_NAME, EncryptToken(res.data.twitch_name));
		}

		string EncryptToken(string token) {
			return StringCipher.Encrypt(token, passPhrase);
		}

		string DecryptToken(string token) {
			return jalnenia.StringCipher.Decrypt(token, passPhrase);
		}

		/// <summary>
		/// Holds poll names, descriptions and option lists as parallel lists, with a count and a
		/// duration.
		/// </summary>
		private class PollSettings
		{
			public List<string> pollName = new List<string>();
			public List<string> pollDesc = new List<string>();
			public List<Options> options = new List<Options>();
			public int pollCount;
			public float duration;

			public class Options
			{
				public List<string> options = new List<string>();
			}
		}

		/// <summary>
		/// Property names follow the JSON keys of the refresh reply parsed in OnDebugMessage;
		/// JsonConvert fills a Root, which is stored in root.
		/// </summary>
		class MuxyAuthResponse
		{
			public Root root;

			public class Data
			{
				public string jwt { get; set; }
				public string refresh { get; set; }
				public string twitch_login { get; set; }
				public string twitch_name { get; set; }
			}

			public class Meta
			{
				public int request_id { get; set; }
				public string action { get; set; }
				public string target { get; set; }
				public long timestamp { get; set; }
			}

			public class Root
			{
				public Meta meta { get; set; }
				public Data data { get; set; }
			}
		}

		/// <summary>
		/// Groups several MuxyPolls with a shared duration, a play-as-opponent flag and an opponent
		/// name.
		/// </summary>
		private class Poll
		{
			public List<MuxyPolls> muxyPolls;
			public float duration;
			public bool playAsOpponent = false;
			public string opponentName = "";
		}

		/// <summary>
		/// pollName is the key StopPoll passes to GetPoll, and the winner index refers to the order
		/// of pollChoices.
		/// </summary>
		private class MuxyPolls
		{
			public String pollName;
			public String pollDesc;
			public List<String> pollChoices = new List<string> { };
			public PollTypes pollType;
		}

		/// <summary>
		/// Each value selects one branch of ChangeStatusText.
		/// </summary>
		public enum MuxyIntegrationStatus
		{
			NotConnected,
			Connected,
			MuxyPending,
			TwitchPending
		}

		/// <summary>
		/// StopPoll acts only on OpponentTactic, OpponentItem, RandomEvent and RandomTrinket.
		/// </summary>
		public enum PollTypes
		{
			Free,
			OpponentTactic,
			OpponentItem,
			RandomEvent,
			RandomTrinket,
			TacticAndItem
		}
	}
}
