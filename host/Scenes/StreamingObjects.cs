/*
 * Builds the streaming integration under an App transform. It creates a MuxyManager, the auth
 * component, a panel of inputs, buttons and status texts opened from the options screen, a poll
 * panel, the API base and PubSub components, and an EventMediator with one example event. Each
 * component is added first and then given its references through Serialized.Set or public fields
 * while the root is inactive. ServerUrl supplies the base for every endpoint and is read again on
 * each access.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IntegrationGameplayEventModule;
using IntegrationGameplayEventModule.ExampleEventDefinitions;
using jalnenia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    /// <summary>
    /// The Twitch and Muxy objects of the Initialization scene's App object: the streaming panel
    /// (MuxyApiPanel with MuxyManager's inputs, texts and buttons), the poll panel, TwitchApiAuth
    /// with its addresses on the stand-in server (STREAM_SERVER_URL), TwitchApiBase, the PubSub
    /// listener and the EventMediator. Built under an inactive object that is switched on at the
    /// end, so every Awake sees the fields a scene file would have set.
    /// </summary>
    public static class StreamingObjects
    {
        /// <summary>
        /// The value is not cached: each use below reads the environment variable again. A set
        /// value has its trailing slashes trimmed and exactly one added back, so "abc//" becomes
        /// "abc/". An unset or empty variable gives the built-in default.
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("STREAM_SERVER_URL");
                return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url.TrimEnd('/') + "/";
            }
        }

        public static void Build(Transform app)
        {
            GameObject root = Child(app, "Streaming");
            root.SetActive(false);

            MuxyManager muxy = Child(root.transform, "MuxyManager").AddComponent<MuxyManager>();
            TwitchApiAuth auth = Child(root.transform, "TwitchApiAuth").AddComponent<TwitchApiAuth>();

            // The options screen's way into the streaming panel.
            OptionsController options = Child(root.transform, "Options").AddComponent<OptionsController>();
            // Starts hidden; the options button is its only way in, through OpenPanel.
            GameObject panel = Child(root.transform, "MuxyApiPanel");
            panel.SetActive(false);
            Button(options.transform, "StreamingButton", "Streaming (Twitch and Muxy)", () => options.OpenPanel(panel));

            Transform p = panel.transform;
            MuxyApiPanel apiPanel = panel.AddComponent<MuxyApiPanel>();
            TMP_InputField pin = Child(p, "MuxyPinInput").AddComponent<TMP_InputField>();
            // The get-PIN and connect buttons form the connect set. Disconnect and the poll
            // buttons form the other set, which is shown in their place.
            GameObject getPin = Button(p, "MuxyGetPinButton", "Get a PIN", muxy.OpenPinURL);
            GameObject connect = Button(p, "MuxyConnectButton", "Connect with PIN", muxy.OnClickAuthWithPIN);
            GameObject instructions = Button(p, "MuxyInstructionsButton", "Instructions", muxy.OpenMuxyInstructionsPanel);
            // The button's event also closes the PubSub connection, which nothing in the code does.
            GameObject disconnect = Button(p, "StreamingDisconnectButton", "Disconnect", () =>
            {
                muxy.Disconnect();
                // The static instance is read when the button is clicked, not while building, so
                // it refers to whatever PubSub component exists at that moment.
                TwitchPubSubImplementation.instance.Disconnect();
            });
            Button(p, "StreamingPanelCloseButton", "Close", apiPanel.EscapeButton);
            // The poll buttons are kept in disconnectButtons, so they are shown and hidden
            // together with the disconnect button.
            var disconnectButtons = new List<GameObject>
            {
                Button(p, "TacticAndItemPollButton", "Toggle tactic and item polls", muxy.StartEnemyControlPoll),
                Button(p, "TrinketPollButton", "Toggle trinket poll", () => CallPrivate(muxy, "StartTrinketPoll")),
                Button(p, "EventPollButton", "Toggle event poll", () => CallPrivate(muxy, "StartEventPoll")),
                Button(p, "PlayAsOpponentPollButton", "Toggle Play As Opponent", muxy.StartPlayAsOpponentPoll),
                Button(p, "ResetPollSettingsButton", "Reset to default", muxy.ResetToDefault),
                Button(p, "SavePollSettingsButton", "Save", muxy.SavePollSettings)
            };
            Button(p, "TwitchActivateButton", "Open the Twitch activation page", auth.OpenTwitchActivateURL);
            TMP_InputField codeDisplay = Child(p, "TwitchCodeDisplay").AddComponent<TMP_InputField>();
            // Hidden as the scene holds them until ChangeStatusText shows one set or the other.
            foreach (GameObject hidden in new List<GameObject>(disconnectButtons) { getPin, connect, disconnect })
                hidden.SetActive(false);

            // MuxyApiPanel receives the get-PIN button and the disconnect button.
            Serialized.Set(apiPanel, "pinButton", getPin);
            Serialized.Set(apiPanel, "disconnectButton", disconnect);

            GameObject pollPanel = Child(root.transform, "MuxyPollPanel");
            pollPanel.SetActive(false);
            pollPanel.AddComponent<MuxyPollPanel>();
            SceneParts.Text(pollPanel.transform, "MuxyPollText", "Audience poll running: viewers vote in the Muxy extension");

            // The one PIN input is assigned to the public codeInput and to both pinInputField and
            // codeInputField, so every one of those fields points at the same input.
            muxy.codeInput = pin;
            Serialized.Set(muxy, "pinInputField", pin);
            Serialized.Set(muxy, "codeInputField", pin);
            // The PIN address is the base plus "muxy/pin".
            Serialized.Set(muxy, "pinURL", ServerUrl + "muxy/pin");
            Serialized.Set(muxy, "muxyPollPanel", pollPanel);
            // This field takes the Button component, not the GameObject that the Button helper
            // returns, hence the GetComponent call.
            Serialized.Set(muxy, "instructionsButton", instructions.GetComponent<Button>());
            Serialized.Set(muxy, "connectButtons", new[] { getPin, connect });
            Serialized.Set(muxy, "disconnectButton", disconnect);
            Serialized.Set(muxy, "disconnectButtons", disconnectButtons.ToArray());
            Serialized.Set(muxy, "getPINBtn", getPin);
            Serialized.Set(muxy, "connectMuxyBtn", connect);
            // The Animator is added to the panel with no controller assigned here.
            Serialized.Set(muxy, "ani", panel.AddComponent<Animator>());
            Serialized.Set(muxy, "connectedText", Text(p, "StreamingConnectedText", "Connected to Muxy and Twitch"));
            Serialized.Set(muxy, "muxyWaitingText", Text(p, "MuxyWaitingText", "Waiting for Muxy..."));
            Serialized.Set(muxy, "twitchWaitingText", Text(p, "TwitchWaitingText", "Waiting for Twitch: enter the code below on the activation page"));
            Serialized.Set(muxy, "disconnectedText", Text(p, "StreamingDisconnectedText", "Not connected"));
            // Field and object names are joined from the prefix. For example, "trinket" sets
            // trinketPollToggleOn and trinketPollToggleOff to objects named trinketPollOn and
            // trinketPollOff, labelled "Trinket poll: on" and "Trinket poll: off".
            foreach (var (toggle, label) in new[] { ("tacticAndItem", "Tactic and item polls"), ("trinket", "Trinket poll"), ("event", "Event poll"), ("playAsOpponent", "Play As Opponent") })
            {
                Serialized.Set(muxy, toggle + "PollToggleOn", Text(p, toggle + "PollOn", label + ": on"));
                Serialized.Set(muxy, toggle + "PollToggleOff", Text(p, toggle + "PollOff", label + ": off"));
            }

            // idUrl and apiUrl are both the bare base, and activationUrl is the base plus
            // "activate".
            Serialized.Set(auth, "idUrl", ServerUrl);
            Serialized.Set(auth, "apiUrl", ServerUrl);
            Serialized.Set(auth, "activationUrl", ServerUrl + "activate");
            Serialized.Set(auth, "codeDisplay", codeDisplay);
            // TwitchApiBase and the PubSub component both reference the same auth instance created
            // above.
            Serialized.Set(Child(root.transform, "TwitchApiBase").AddComponent<TwitchApiBase>(), "twitchApiAuth", auth);
            Serialized.Set(Child(root.transform, "TwitchPubSub").AddComponent<TwitchPubSubImplementation>(), "twitchApiAuth", auth);

            EventMediator mediator = Child(root.transform, "EventMediator").AddComponent<EventMediator>();
            Serialized.Set(mediator, "tournaments", Assets.LoadAll<TournamentSO>("Tournaments"));
            // One example event is given its name, SKU and chat command for the three channels.
            // The assignment below replaces the mediator's list with this single entry.
            ExampleEventDefinition hydrate = Child(mediator.transform, "HydrateEvent").AddComponent<ExampleEventDefinition>();
            hydrate.twitchEventName = "Hydrate";
            hydrate.muxySku = "hydrate";
            hydrate.chatCommand = "!hydrate";
            mediator.eventDefinitions = new List<IntegrationEventDefinition> { hydrate };

            // Only the root is switched on here, so the panels and texts that were set inactive
            // above stay hidden.
            root.SetActive(true);
        }

        /// <summary>A status or toggle text, hidden as the scene holds it until MuxyManager shows it.</summary>
        private static GameObject Text(Transform parent, string name, string text)
        {
            // The status text is hidden right away, and only MuxyManager switches it on.
            GameObject shown = SceneParts.Text(parent, name, text).gameObject;
            shown.SetActive(false);
            return shown;
        }

        private static GameObject Button(Transform parent, string name, string label, Action onClick)
        {
            // Returns the GameObject rather than the Button, so callers can hide it or pass it to
            // fields that expect objects.
            return InitializationScene.AddButton(parent, name, label, onClick, false).gameObject;
        }

        /// <summary>A scene's event may name a private method, as these two toggles need.</summary>
        private static void CallPrivate(object target, string method)
        {
            // The lookup uses the runtime type with instance and non-public flags, so public or
            // static methods are not found. Invoking with null arguments only fits a method that
            // takes no parameters.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
        }
    }
}
