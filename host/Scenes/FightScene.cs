/*
 * Builds the Fight scene in code: one inactive root holds the FightSceneController, four boxers,
 * and every panel and HUD the controller references. Each piece is wired through Serialized.Set to
 * the private fields the controller and its panels read. Because the root stays inactive while it
 * is built, none of these components wakes before its references are in place. RoundPanel and Rows
 * build the round panels and link their buttons' keyboard navigation; FillAll then gives every
 * reference still left unset a blank object. Last, the root is activated directly or handed to a
 * GameDataDebugger, and PanelNavigation drives arrow-key selection while a round panel is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Febucci.UI;
using jalnenia;
using NoxLibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    /// <summary>
    /// The Fight scene: the FightSceneController with its four boxers (player and opponent, male
    /// and female), the start-of-round and end-of-round panels, the knockdown minigame, the
    /// pre-match card, the announcer, the scorecards, the tournament table, the match result and
    /// post-match panels, referee, ring girl, arenas and HUDs. It fights today's booked fight.
    /// When no career is in memory (the scene started on its own), a GameDataDebugger loads one
    /// first; otherwise the career in memory (with its booking) is used as it is.
    /// </summary>
    public static class FightScene
    {
        // The corner's items, in EndOfRoundUI's item order (the viewers' item poll names them alike).
        public static readonly string[] ItemNames = { "Vaseline", "Water", "Swab", "Ice Pack" };
        /// <summary>
        /// Parallel to ItemNames: index i names the button for ItemNames[i], and itemDescriptions
        /// follows the same order.
        /// </summary>
        public static readonly string[] ItemButtons = { "ItemVaseline", "ItemWater", "ItemSwab", "ItemIcePack" };
        private static readonly string[] itemDescriptions =
        {
            "Restores a fifth of your HP at once.",
            "Restores almost a third of your stamina at once.",
            "Restores up to 60% HP; half of it wears off after ten seconds. Three rounds to use it again.",
            "Restores up to 80% stamina; half of it wears off after ten seconds. Three rounds to use it again."
        };
        public static readonly string[] TacticNames = { "Balanced", "Stay on the Offensive", "Take Risks", "Bide Your Time" };
        /// <summary>
        /// Indexed like TacticNames and tacticDescriptions, so the three arrays must keep the same
        /// length and order.
        /// </summary>
        public static readonly string[] TacticButtons = { "TacticBalanced", "TacticOffensive", "TacticRisks", "TacticBide" };
        private static readonly string[] tacticDescriptions =
        {
            "Box your usual fight.",
            "Punch more often, dodge and block less.",
            "Punch much more often, rarely dodge or block, and take more crits.",
            "Punch less often, dodge and block twice as well."
        };
        /// <summary>
        /// Created in this order under Arenas, all inactive, and passed to the controller as its
        /// arenas array in the same order.
        /// </summary>
        private static readonly string[] arenaNames =
        {
            "Arena Tough Gym", "Arena Default", "Arena Beach", "Arena Addison", "Arena Stardom", "Arena Stardom Finals",
            "Arena Military", "Arena Harvard", "Arena White House"
        };

        public static void Build()
        {
            GameObject root = new GameObject("FightScene");
            // The root stays inactive until the very end of Build, so the components added below
            // have their fields set before they wake.
            root.SetActive(false);
            FightSceneController fight = root.AddComponent<FightSceneController>();
            Transform t = root.transform;

            GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(Animator));
            // Tagged MainCamera, the tag Camera.main searches for.
            camera.tag = "MainCamera";
            camera.transform.SetParent(t, false);

            // Arenas, fog and HUDs.
            GameObject arenasRoot = Child(t, "Arenas");
            GameObject[] arenas = arenaNames.Select(n => Child(arenasRoot.transform, n, false)).ToArray();
            GameObject[] fogs = { Child(t, "Fog", false) };
            GameObject timerHud = Child(t, "TimerHUD");
            TMP_Text roundHeader = Text(timerHud.transform, "RoundHeader", "");
            TMP_Text timerText = Text(timerHud.transform, "Timer", "20");
            // The timer HUD comes first in huds, followed by the player's HUD and then the
            // opponent's.
            GameObject[] huds = { timerHud, Child(t, "PlayerHUD"), Child(t, "OpponentHUD") };

            // The boxers: the scene shows the pair that matches each boxer's sex.
            FightBoxerController malePlayer = Boxer(t, "BoxerPlayer (M)");
            FightBoxerController femalePlayer = Boxer(t, "BoxerPlayer (F)");
            FightBoxerController maleOpponent = Boxer(t, "BoxerOpponent (M)");
            FightBoxerController femaleOpponent = Boxer(t, "BoxerOpponent (F)");

            // Panels.
            PreMatchUI preMatch = Add<PreMatchUI>(t, "PreMatch", false);
            Text(Button(preMatch.transform, "BeginFight", preMatch.Begin).transform, "Label", "Begin");

            EndOfRoundUI startOfRound = RoundPanel(t, "StartOfRound", fight, null, true);
            // Only the end-of-round panel is given the start panel as its reference; the start
            // panel's own reference is null.
            EndOfRoundUI endOfRound = RoundPanel(t, "EndOfRound", fight, startOfRound, false);
            // Both round panels get keyboard navigation from the one PanelNavigation on the root.
            // It subscribes only when the root becomes active, which is after Panels is set here.
            root.AddComponent<PanelNavigation>().Panels = new[] { startOfRound, endOfRound };

            RoundAnnouncer announcer = Add<RoundAnnouncer>(t, "RoundAnnouncer", false);
            RoundListUI roundList = Add<RoundListUI>(t, "Scorecards", false);

            KnockoutUI knockout = Add<KnockoutUI>(t, "KnockoutTable", false);
            GameObject table = Child(knockout.transform, "Table", false);
            // The table starts inactive under the knockout panel. Its text and Continue button are
            // children of the table, so they show only when it does.
            Serialized.Set(knockout, "table", table);
            Serialized.Set(knockout, "tableText", Text(table.transform, "TableText", ""));
            Button continueTournament = Button(table.transform, "ContinueTournament", knockout.Continue);
            Text(continueTournament.transform, "Label", "Continue");
            Serialized.Set(knockout, "continueButton", continueTournament);

            MatchResultLayout matchResult = Add<MatchResultLayout>(t, "MatchResult", false);
            Button continueResults = Button(matchResult.transform, "ContinueResults", matchResult.Submit);
            Text(continueResults.transform, "Label", "Continue");
            Serialized.Set(matchResult, "controller", fight);
            Serialized.Set(matchResult, "firstSelected", continueResults.gameObject);
            PostMatchLayout postMatch = Add<PostMatchLayout>(t, "PostMatch", false);
            Serialized.Set(postMatch, "controller", fight);

            TrinketReceivedUI trinkets = Add<TrinketReceivedUI>(t, "TrinketReceived", false);
            StoryDialogueUI dialogue = Add<StoryDialogueUI>(t, "StoryDialogue", false);
            FightSimpleLoading loading = Add<FightSimpleLoading>(t, "Loading", false);

            FightSpeedHandler speed = Add<FightSpeedHandler>(t, "FightSpeed");
            Serialized.Set(speed, "speedText", Text(speed.transform, "SpeedText", "1x"));
            Text(Button(speed.transform, "FightSpeedButton", speed.CycleSpeed).transform, "Label", "Speed");

            // The knockdown minigame: Enter mashed to get up before the three seconds run out.
            KnockedOutMinigame minigame = Add<KnockedOutMinigame>(t, "KnockedOutMinigame");
            // The minigame component stays active while its visible part starts inactive; the bars
            // and the text live under that part.
            GameObject minigameObject = Child(minigame.transform, "Minigame", false);
            Serialized.Set(minigame, "sceneController", fight);
            Serialized.Set(minigame, "boxerController", malePlayer);
            Serialized.Set(minigame, "minigameObject", minigameObject);
            Serialized.Set(minigame, "playText", Text(minigameObject.transform, "MashText", "Mash {button} to get up!"));
            Serialized.Set(minigame, "timeBar", Add<Image>(minigameObject.transform, "TimeBar"));
            Serialized.Set(minigame, "progressBar", Add<Image>(minigameObject.transform, "ProgressBar"));
            // Percent of max HP restored on getting up: 30 at once, 10 at the last moment.
            Serialized.Set(minigame, "healRange", new FloatRange(10f, 30f));
            minigame.KOMinigameFeedback = Add<KOFeedback>(minigame.transform, "KOFeedback");

            // Referee, ring girl, commentator and the end-of-match particles.
            RefereeAnimator referee = Add<RefereeAnimator>(t, "Referee", false);
            Animator ringGirl = Add<Animator>(t, "RingGirl");
            Button skipIntro = Button(t, "SkipIntro", fight.SkipRingGirlAnimation);
            Text(skipIntro.transform, "Label", "Skip");
            // Built active so its label can be added, then hidden; the controller holds it as
            // ringGirlSkipButton.
            skipIntro.gameObject.SetActive(false);
            GameObject subtitles = Child(t, "CommentatorSubtitles");
            Text(subtitles.transform, "Subtitle", "");

            fight.fightSceneAnimator = Add<Animator>(t, "SceneAnimator");
            fight.ringGirl = ringGirl;
            fight.ringGirlSkipButton = skipIntro.gameObject;
            fight.referee = referee;
            // A single inactive confetti object is the only end-of-match particle effect.
            fight.endMatchParticles = new[] { Child(t, "Confetti", false) };

            Serialized.Set(fight, "malePlayerController", malePlayer);
            Serialized.Set(fight, "maleOpponentController", maleOpponent);
            Serialized.Set(fight, "femalePlayerController", femalePlayer);
            Serialized.Set(fight, "femaleOpponentController", femaleOpponent);
            Serialized.Set(fight, "matchResult", matchResult);
            Serialized.Set(fight, "preMatch", preMatch);
            Serialized.Set(fight, "dialogueUI", dialogue);
            Serialized.Set(fight, "fightSpeed", speed);
            Serialized.Set(fight, "roundAnnouncer", announcer);
            Serialized.Set(fight, "roundHeaderText", roundHeader);
            Serialized.Set(fight, "endOfRoundUI", endOfRound);
            Serialized.Set(fight, "startOfRoundUI", startOfRound);
            Serialized.Set(fight, "roundListUI", roundList);
            Serialized.Set(fight, "knockedOutMinigame", minigame);
            Serialized.Set(fight, "trinketsUI", trinkets);
            Serialized.Set(fight, "knockoutUI", knockout);
            Serialized.Set(fight, "timerText", timerText);
            Serialized.Set(fight, "arenas", arenas);
            // Loaded through Assets by name rather than built, unlike the other references.
            Serialized.Set(fight, "boxerSettings", Assets.Load<BoxerStatsSettings>("BoxerStatsSettings"));
            Serialized.Set(fight, "huds", huds);
            Serialized.Set(fight, "fightLoading", loading.gameObject);
            Serialized.Set(fight, "fogs", fogs);
            Serialized.Set(fight, "commentatorSubtitles", subtitles);
            // No layout is current during the fight (PanelNavigation moves the panels' selection);
            // the match result becomes current once shown. PostMatch must be layouts[1].
            Serialized.Set(fight, "layouts", new LayoutController[] { null, postMatch });

            // Every other reference of the game's components gets a blank object of its own.
            FillAll(root, endOfRound, startOfRound);

            if (GameData.Current == null)
            {
                // The debugger is created inactive so its activateObjects field is set before it
                // wakes; the debugger is then the one that activates root.
                GameObject debugger = new GameObject("GameDataDebugger");
                debugger.SetActive(false);
                Serialized.Set(debugger.AddComponent<GameDataDebugger>(), "activateObjects", new[] { root });
                debugger.SetActive(true);
            }
            else
            {
                // A career is already in memory, with its booking, so the scene starts at once.
                root.SetActive(true);
            }
        }

        private static FightBoxerController Boxer(Transform parent, string name)
        {
            // Active from the start, as in the scene file: PrepareFight hides the pair not fighting.
            GameObject go = Child(parent, name);
            FightBoxerController boxer = go.AddComponent<FightBoxerController>();
            // Each boxer also carries a FightBoxerSkill on the same object as its controller.
            go.AddComponent<FightBoxerSkill>();
            return boxer;
        }

        /// <summary>
        /// A start-of-round or end-of-round panel: the four items (hidden before the first round)
        /// and the four tactics, each button in its own row with an "applied" tag beside it.
        /// </summary>
        private static EndOfRoundUI RoundPanel(Transform parent, string name, FightSceneController fight, EndOfRoundUI startReference, bool isStart)
        {
            GameObject go = Child(parent, name, false);
            EndOfRoundUI panel = go.AddComponent<EndOfRoundUI>();
            Transform t = go.transform;

            // The countdown object gets both a TextMeshProUGUI and a TextAnimatorPlayer, and the
            // panel is handed each of them separately.
            GameObject timer = new GameObject("RoundTimer", typeof(TextMeshProUGUI), typeof(TextAnimatorPlayer));
            timer.transform.SetParent(t, false);

            // Items and tactics are built the same way. Each call also returns the content object
            // that holds its rows, through the out parameter.
            CustomButton[] items = Rows(t, "MedicalContent", ItemButtons, ItemNames, panel, out RectTransform medicalContent);
            CustomButton[] tactics = Rows(t, "TacticsContent", TacticButtons, TacticNames, panel, out RectTransform tacticsContent);
            // On the start panel the whole item list is hidden, so only tactics can be chosen
            // before the first round.
            if (isStart)
                medicalContent.gameObject.SetActive(false);
            // The wheel over the items goes to the panel.
            Serialized.Set(medicalContent.gameObject.AddComponent<EndOfRoundScrollRect>(), "controller", panel);

            // Up and down move through the tactics; EndOfRoundUI links items and tactics sideways.
            for (int i = 0; i < tactics.Length; i++)
            {
                // Explicit navigation chains the four tactics. Tactic 0 goes down to 1; tactic 1
                // goes up to 0 and down to 2; and so on. The first has nothing above it and the
                // last has nothing below it.
                Navigation nav = tactics[i].navigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnUp = i > 0 ? tactics[i - 1] : null;
                nav.selectOnDown = i < tactics.Length - 1 ? tactics[i + 1] : null;
                tactics[i].navigation = nav;
            }
            foreach (CustomButton item in items)
            {
                Navigation nav = item.navigation;
                // Items are set to explicit navigation with no targets, so the arrows do nothing
                // from an item until EndOfRoundUI links them sideways.
                nav.mode = Navigation.Mode.Explicit;
                item.navigation = nav;
            }

            // Both panels call ReturnToFight; only the button name differs, with StartFight on the
            // start panel.
            Text(Button(t, isStart ? "StartFight" : "ReturnToFight", panel.ReturnToFight).transform, "Label", "Fight!");

            Serialized.Set(panel, "animator", go.AddComponent<Animator>());
            Serialized.Set(panel, "maxDuration", 20f);
            Serialized.Set(panel, "disableTime", 0.5f);
            Serialized.Set(panel, "timerTextPlayer", timer.GetComponent<TextAnimatorPlayer>());
            Serialized.Set(panel, "timerTMPro", timer.GetComponent<TextMeshProUGUI>());
            Serialized.Set(panel, "roundNumberTMPro", Add<TextMeshProUGUI>(t, "RoundNumber"));
            Serialized.Set(panel, "isVotingActiveGO", Child(t, "VotingActive", false));
            Serialized.Set(panel, "selectedNameTextPlayer", TextPlayer(t, "SelectedName"));
            Serialized.Set(panel, "selectedDescTextPlayer", TextPlayer(t, "SelectedDescription"));
            Serialized.Set(panel, "medicalScrollbar", Add<Scrollbar>(t, "MedicalScrollbar"));
            Serialized.Set(panel, "medicalContent", medicalContent);
            Serialized.Set(panel, "medicalButtons", items);
            Serialized.Set(panel, "medicItemNames", ItemNames);
            Serialized.Set(panel, "medicItemDescriptions", itemDescriptions);
            Serialized.Set(panel, "tacticsScrollbar", Add<Scrollbar>(t, "TacticsScrollbar"));
            Serialized.Set(panel, "tacticsContent", tacticsContent);
            Serialized.Set(panel, "tacticsButtons", tactics);
            Serialized.Set(panel, "tacticsNames", TacticNames);
            Serialized.Set(panel, "tacticsDescriptions", tacticDescriptions);
            Serialized.Set(panel, "boxerPortrait", Add<BoxerPortrait>(t, "PortraitMale"));
            Serialized.Set(panel, "boxerFemalePortrait", Add<BoxerPortrait>(t, "PortraitFemale"));
            Serialized.Set(panel, "fightSceneController", fight);
            // Null while the start panel itself is being built.
            Serialized.Set(panel, "startRoundReference", startReference);
            // An empty array, not null, so the panel has nothing to disable when it is enabled.
            Serialized.Set(panel, "disableOnEnable", new GameObject[0]);
            Serialized.Set(panel, "hPBar", Add<Image>(t, "HpBar"));
            Serialized.Set(panel, "projectedHpBar", Add<Image>(t, "ProjectedHpBar"));
            Serialized.Set(panel, "sTBar", Add<Image>(t, "StBar"));
            Serialized.Set(panel, "projectedStBar", Add<Image>(t, "ProjectedStBar"));
            return panel;
        }

        /// <summary>
        /// Rows under a content object: row i holds button i first and its "applied" tag second;
        /// a click selects and applies that row.
        /// </summary>
        private static CustomButton[] Rows(Transform parent, string name, string[] buttonNames, string[] labels, EndOfRoundUI panel, out RectTransform content)
        {
            // A bare RectTransform object, returned through content so the caller can hide it or
            // give it a scroll rect.
            GameObject contentObject = new GameObject(name, typeof(RectTransform));
            contentObject.transform.SetParent(parent, false);
            content = contentObject.GetComponent<RectTransform>();

            var buttons = new List<CustomButton>();
            for (int i = 0; i < buttonNames.Length; i++)
            {
                GameObject row = Child(contentObject.transform, buttonNames[i] + "Row");
                CustomButton button = Add<CustomButton>(row.transform, buttonNames[i]);
                // labels is indexed like buttonNames, so it must be at least as long.
                Text(button.transform, "Label", labels[i]);
                // Copied into a local declared inside the loop body, so each listener applies its
                // own button rather than the last one built.
                GameObject buttonObject = button.gameObject;
                button.onClick.AddListener(() => panel.ApplySelection(buttonObject));
                // The Applied tag starts hidden and sits second in its row.
                Child(row.transform, "Applied", false);
                buttons.Add(button);
            }
            return buttons.ToArray();
        }

        /// <summary>
        /// Fills the unset references of the game's components under root, the new blank objects'
        /// own references included; the round panels are complete already.
        /// </summary>
        private static void FillAll(GameObject root, params Component[] skip)
        {
            // Seeding done with the skipped panels means Fill never touches them.
            var done = new HashSet<Component>(skip);
            // Only behaviours defined in the game's own assembly are filled; engine, UI and
            // TextMeshPro components are passed over.
            Assembly game = typeof(FightSceneController).Assembly;
            bool filled = true;
            // Repeats until a full pass finds no behaviour that has not yet been filled. Fill may
            // add blank objects under root, and their own components then need filling on the next
            // pass.
            while (filled)
            {
                filled = false;
                // The true argument includes inactive objects, and most of the scene is still
                // inactive at this point.
                foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    // done.Add returns false for a behaviour already filled, so each one is filled
                    // at most once.
                    if (behaviour.GetType().Assembly != game || !done.Add(behaviour))
                        continue;
                    Serialized.Fill(behaviour);
                    filled = true;
                }
            }
        }

        private static TextAnimatorPlayer TextPlayer(Transform parent, string name)
        {
            GameObject go = new GameObject(name, typeof(TextMeshProUGUI), typeof(TextAnimatorPlayer));
            go.transform.SetParent(parent, false);
            return go.GetComponent<TextAnimatorPlayer>();
        }

        private static Button Button(Transform parent, string name, UnityAction onClick)
        {
            Button button = Add<Button>(parent, name);
            button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// Stands in for the scene's UI input module: while a round panel is open, the arrow keys
        /// move the selection along the selected button's navigation, as EndOfRoundUI sets it up.
        /// </summary>
        private class PanelNavigation : MonoBehaviour
        {
            /// <summary>
            /// Set by Build before the root is activated, which is the only point at which OnEnable
            /// runs.
            /// </summary>
            public EndOfRoundUI[] Panels;

            private void OnEnable()
            {
                // Subscribing only while enabled, and unsubscribing on disable, keeps the input
                // manager from calling Move on a disabled or destroyed object.
                if (App.InputManager != null)
                    App.InputManager.OnInput += Move;
            }

            private void OnDisable()
            {
                if (App.InputManager != null)
                    App.InputManager.OnInput -= Move;
            }

            private void Move(Key key)
            {
                GameObject selected = App.InputManager.GetCurrentSelection();
                Selectable current = selected != null ? selected.GetComponent<Selectable>() : null;
                // Input is ignored when nothing selectable is selected, when neither round panel
                // is open, or while the tutorial or the pause menu is up.
                if (current == null || !Panels.Any(panel => panel.gameObject.activeInHierarchy) || App.TutorialManager.IsOpen || PauseGame.IsGamePaused())
                    return;

                Navigation nav = current.navigation;
                // Only the four arrow keys map to a direction; any other key yields null and is
                // ignored.
                Selectable next = key == Key.UpArrow ? nav.selectOnUp : key == Key.DownArrow ? nav.selectOnDown :
                    key == Key.LeftArrow ? nav.selectOnLeft : key == Key.RightArrow ? nav.selectOnRight : null;
                // An inactive target, such as an item on the start panel whose list is hidden, is
                // passed over and the selection stays where it is.
                if (next != null && next.gameObject.activeInHierarchy)
                    App.InputManager.StoreSelection(next.gameObject);
            }
        }
    }
}
