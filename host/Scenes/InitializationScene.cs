/*
 * Builds the App object that stays alive across scenes, all in one pass. It is created inactive,
 * marked to survive scene loads, and given its manager components and UI pieces. Each helper fills
 * serialized fields through Serialized.Set before anything runs. Only the final SetActive(true)
 * wakes every component, so Awake and OnEnable always see their references already set. The nested
 * NotificationClip runs the achievement notification's hide timer from the App object.
 */
using System;
using jalnenia;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    /// <summary>
    /// The Initialization scene: the App object, kept across scenes, with the game's managers, the
    /// alert panel, the tutorial pop-up, the achievement notification, the pause menu, the loading
    /// screen, the career managers (SandboxScene.BuildCareerManagers) and the Twitch/Muxy objects
    /// (StreamingObjects.Build).
    /// </summary>
    public static class InitializationScene
    {
        public static void Build()
        {
            GameObject app = new GameObject(App.AppObjectName);
            // Everything is put in place first; Awake and OnEnable run when the App object turns on.
            app.SetActive(false);
            // DontDestroyOnLoad works on a root object. The App object has no parent, so it and
            // every child added below survive later scene loads.
            UnityEngine.Object.DontDestroyOnLoad(app);

            // The EventSystem is a child of the persistent object, so UI input keeps working in
            // every scene loaded after this one.
            new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(app.transform, false);

            GameManager gameManager = app.AddComponent<GameManager>();
            // The tournament list is assigned while the object is still inactive, so GameManager
            // already holds it when it wakes.
            Serialized.Set(gameManager, "recurringTournaments", Assets.LoadAll<TournamentSO>("Tournaments"));
            app.AddComponent<InputManager>();
            app.AddComponent<AudioManager>();
            app.AddComponent<MouseDisabler>();

            BuildAlertPanel(app);
            BuildTutorial(app);
            BuildAchievementNotification(app);
            BuildPauseMenu(app);
            BuildLoadingScreen(app);

            // Both builders parent their objects under app.transform, so those objects persist and
            // wake in the same activation below.
            SandboxScene.BuildCareerManagers(app.transform);
            StreamingObjects.Build(app.transform);

            // This wakes the components on active objects. Panels switched off above stay off,
            // because their own activeSelf is false.
            app.SetActive(true);
        }

        private static void BuildAlertPanel(GameObject app)
        {
            AlertManager alerts = app.AddComponent<AlertManager>();
            GameObject panel = Child(app.transform, "AlertPanel");
            // The panel is off from the start, so AlertManager has it hidden until it turns it on.
            panel.SetActive(false);

            Serialized.Set(alerts, "panel", panel);
            Serialized.Set(alerts, "titleText", Text(panel.transform, "AlertTitle", ""));
            Serialized.Set(alerts, "messageText", Text(panel.transform, "AlertMessage", ""));
            Serialized.Set(alerts, "costText", Text(panel.transform, "AlertCost", ""));
            // Neither alert button is localized. Their label objects are handed to AlertManager as
            // confirmText and declineText.
            Button confirm = AddButton(panel.transform, "Alert_Confirm", "Continue", alerts.Confirm, false);
            Serialized.Set(alerts, "confirmButton", confirm);
            // includeInactive must be true here: the panel is inactive, so a plain lookup would
            // skip the label and return null.
            Serialized.Set(alerts, "confirmText", confirm.GetComponentInChildren<TMP_Text>(true));
            Button decline = AddButton(panel.transform, "Alert_Decline", "", alerts.Decline, false);
            Serialized.Set(alerts, "declineButton", decline);
            Serialized.Set(alerts, "declineText", decline.GetComponentInChildren<TMP_Text>(true));
        }

        private static void BuildTutorial(GameObject app)
        {
            TutorialManager tutorials = app.AddComponent<TutorialManager>();
            Serialized.Set(tutorials, "tutorialSteps", Assets.LoadAll<TutorialStep>("Tutorials"));

            GameObject popup = Child(app.transform, "Tutorial");
            popup.SetActive(false);
            // TutorialUI sits on the hidden pop-up, so its Awake is deferred until the pop-up is
            // first shown.
            TutorialUI tutorialUI = popup.AddComponent<TutorialUI>();
            Serialized.Set(tutorialUI, "textTitle", Text(popup.transform, "TutorialTitle", ""));
            Serialized.Set(tutorialUI, "textDescription", Text(popup.transform, "TutorialDescription", ""));
            Serialized.Set(tutorialUI, "goPointer", Child(popup.transform, "TutorialPointer"));
            AddButton(popup.transform, "Tutorial_Next", "Next", tutorialUI.OnClickEnter, true);
            Serialized.Set(tutorials, "tutorialUI", tutorialUI);
        }

        private static void BuildAchievementNotification(GameObject app)
        {
            GameObject notification = Child(app.transform, "AchievementNotification");
            notification.SetActive(false);
            AchievementsNotification component = notification.AddComponent<AchievementsNotification>();
            Serialized.Set(component, "achievementTitle", Text(notification.transform, "AchievementTitle", ""));
            GameObject icon = Child(notification.transform, "AchievementIcon");
            Serialized.Set(component, "achievementIcon", icon.AddComponent<Image>());
            Serialized.Set(component, "anim", notification.AddComponent<Animator>());
            Serialized.Set(component, "trophies", new Sprite[0]);

            // NotificationClip sits on the always-active App object, not on the hidden
            // notification. Its Update therefore keeps running and can tell when the notification
            // is off.
            app.AddComponent<NotificationClip>().notification = component;
        }

        private static void BuildPauseMenu(GameObject app)
        {
            GameObject menu = Child(app.transform, "PauseMenu");
            // PauseGame sits on the menu object, which stays active. Only its child panel is
            // hidden, so PauseGame runs while nothing is on screen.
            PauseGame pause = menu.AddComponent<PauseGame>();
            GameObject panel = Child(menu.transform, "PausePanel");
            panel.SetActive(false);
            // Only the title and the Resume label get TextLocalization. The other labels built
            // here keep their English text.
            Text(panel.transform, "PauseTitle", "Paused").gameObject.AddComponent<TextLocalization>();
            AddButton(panel.transform, "Pause_Resume", "Resume", pause.Resume, true);
            Serialized.Set(pause, "pausePanel", panel);
        }

        private static void BuildLoadingScreen(GameObject app)
        {
            GameObject screen = Child(app.transform, "LoadingScreen");
            LoadingScreenPanel panel = screen.AddComponent<LoadingScreenPanel>();
            AddButton(screen.transform, "LoadingScreen_Title", "Back to title", panel.GoToTitleNow, true);
        }

        /// <summary>
        /// A button whose label is an English text; localized is for labels the scene translates.
        /// </summary>
        internal static Button AddButton(Transform parent, string name, string label, Action onClick, bool localized)
        {
            Button button = Child(parent, name).AddComponent<Button>();
            TMP_Text text = Text(button.transform, name + "_Label", label);
            if (localized)
                text.gameObject.AddComponent<TextLocalization>();
            // The Action is wrapped in a lambda so it can be added as a UnityAction. Method groups
            // such as alerts.Confirm are bound to their instance now, when the button is built.
            button.onClick.AddListener(() => onClick());
            return button;
        }

        /// <summary>
        /// Stands in for the notification's animation clip, whose end event calls
        /// OnFinishAnimation: each notification shows for ShowSeconds.
        /// </summary>
        private class NotificationClip : MonoBehaviour
        {
            public const float ShowSeconds = 3f;

            public AchievementsNotification notification;
            private float shown;

            /// <summary>
            /// Counting uses unscaled time, so it still advances when Time.timeScale is 0. At 60
            /// frames a second, a frame adds about 0.0167, and three seconds take about 180 frames.
            /// </summary>
            private void Update()
            {
                if (notification == null || !notification.gameObject.activeSelf)
                {
                    // The counter is cleared while the notification is hidden, so the next
                    // notification always gets the full ShowSeconds.
                    shown = 0;
                    return;
                }

                shown += Time.unscaledDeltaTime;
                if (shown >= ShowSeconds)
                {
                    // The counter is cleared before the callback. If the notification is still
                    // active afterwards, another full ShowSeconds passes before the next call.
                    shown = 0;
                    notification.OnFinishAnimation();
                }
            }
        }
    }
}
