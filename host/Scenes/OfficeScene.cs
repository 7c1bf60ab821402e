/*
 * Builds the Office scene under one inactive root. It sets up the background and portraits, the
 * date and cash display, an eight-button main menu chained for up and down navigation, four list
 * layouts, and several pop-up panels. Each helper builds its panel, hides it and returns its
 * component, and Build passes those components to OfficeSceneController through Serialized.Set.
 * The final step chooses how the root wakes up. When GameData.Current already holds a career, the
 * starter object and the root are turned on directly. Otherwise a GameDataDebugger is given both
 * objects in its activateObjects field and switched on instead.
 */
using System;
using System.Linq;
using jalnenia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    /// <summary>
    /// The Office scene: the OfficeSceneController with its five layouts (main menu, trinkets,
    /// achievements, boxer list, records), the date and cash, the clock-out handler and its
    /// transition, the daily event pop-up, the new boxer and new trinket prompts, the summary
    /// report, the boxer dialogue scene with its "No Fights" and "Championship Won" dialogues,
    /// and the prize-fight quest notice. With no career in memory (the scene opened on its own) a
    /// GameDataDebugger loads the career (or starts one) first; the starter gives a career without
    /// boxers its first one, and then the office opens.
    /// </summary>
    public static class OfficeScene
    {
        public static void Build()
        {
            GameObject root = new GameObject("Office");
            // The root stays inactive while it is built, so OfficeSceneController and every child
            // component wake only after all their fields are assigned.
            root.SetActive(false);
            OfficeSceneController office = root.AddComponent<OfficeSceneController>();

            // The background and the two portraits are created with no sprite. The controller gets
            // them as fields.
            Image background = Child(root.transform, "Background").AddComponent<Image>();
            Image staffImage = Child(root.transform, "SecretaryPortrait").AddComponent<Image>();
            Image managerImage = Child(root.transform, "ManagerPortrait").AddComponent<Image>();

            GameObject dateGo = Child(root.transform, "DateCurrency");
            DateCurrencyUI dateCurrency = dateGo.AddComponent<DateCurrencyUI>();
            Serialized.Set(dateCurrency, "dateText", Text(dateGo.transform, "Date", ""));
            Serialized.Set(dateCurrency, "cashText", Text(dateGo.transform, "Cash", ""));

            // The main menu: the tutorials look its buttons up by these paths.
            GameObject mainGo = Child(root.transform, "OfficeMainLayout");
            OfficeMainLayout mainLayout = mainGo.AddComponent<OfficeMainLayout>();
            mainGo.AddComponent<CanvasGroup>();
            // Renaming Content, CommonButtons, UniqueButtons or any button name below changes the
            // paths the tutorials look for.
            Transform content = Child(mainGo.transform, "Content").transform;
            Transform common = Child(content, "CommonButtons").transform;
            Transform unique = Child(content, "UniqueButtons").transform;
            // The lambda reads App.GameManager when the button is clicked, not while the scene is
            // being built.
            CustomButton gym = AddButton(common, "Gym_Button", "Gym", () => App.GameManager.UnloadAndGo(SceneName.Gym));
            // Schedule and Recruitment get no click action. They are handed to the controller as
            // fields: scheduleOption and scheduleButton for Schedule, and recruitmentButton on
            // both the layout and the controller for Recruitment.
            CustomButton schedule = AddButton(common, "Schedule_Button", "Schedule", null);
            ButtonCondition scheduleOption = schedule.gameObject.AddComponent<ButtonCondition>();
            CustomButton clockOut = AddButton(common, "ClockOut_Button", "Clock Out", office.OnClockOut);
            CustomButton recruitment = AddButton(unique, "Recruitment_Button", "Recruitment", null);
            CustomButton boxers = AddButton(unique, "Boxers_Button", "Boxers", office.OpenBoxerListUI);
            CustomButton trinkets = AddButton(unique, "Trinkets_Button", "Trinkets", office.OpenTrinketsUI);
            CustomButton achievements = AddButton(unique, "Achievements_Button", "Achievements", office.OpenAchievementsUI);
            CustomButton records = AddButton(unique, "Records_Button", "Records", office.OpenRecordsUI);
            // The "*" text sits among the unique buttons and becomes the only entry of
            // recordStarsUI.
            GameObject recordStar = Text(unique, "RecordStar", "*").gameObject;

            // The array order is the navigation order. Gym is at the top and Records at the
            // bottom, and the layout receives the same array as its selectables.
            Selectable[] menu = { gym, schedule, clockOut, recruitment, boxers, trinkets, achievements, records };
            ChainVertically(menu);
            Serialized.Set(mainLayout, "selectables", menu);
            Serialized.Set(mainLayout, "recruitmentButton", recruitment);
            Serialized.Set(mainLayout, "firstSelected", gym.gameObject);

            TrinketsSelectionLayout trinketsLayout = AddListLayout<TrinketsSelectionLayout>(root.transform, "TrinketsLayout", "Trinkets", office);
            AchievementSelectionLayout achievementsLayout = AddListLayout<AchievementSelectionLayout>(root.transform, "AchievementsLayout", "Achievements", office);
            OfficeBoxerListUI boxerListLayout = AddListLayout<OfficeBoxerListUI>(root.transform, "BoxerListLayout", "Boxers", office);
            RecordSelectionLayout recordsLayout = AddListLayout<RecordSelectionLayout>(root.transform, "RecordsLayout", "Records", office);
            // The main layout comes first in the layouts array, followed by the four list layouts
            // in the order they were built.
            Serialized.Set(office, "layouts", new LayoutController[] { mainLayout, trinketsLayout, achievementsLayout, boxerListLayout, recordsLayout });

            ClockOutHandler clockOutHandler = BuildClockOut(root.transform);
            DailyEventUI dailyEventUI = BuildDailyEvent(root.transform);
            NewBoxerSpritePrompt spritePrompt;
            // The sprite prompt is built inside the new-boxer panel, but the controller also needs
            // it directly. That is why it comes back through an out parameter.
            NewBoxerPromptUI newBoxerPrompt = BuildNewBoxerPrompt(root.transform, out spritePrompt);
            NewTrinketPromptUI newTrinketPrompt = BuildNewTrinketPrompt(root.transform);
            SummaryReportUI summaryReport = BuildSummaryReport(root.transform);
            OfficeDialogueUI dialogueUI = BuildDialogue(root.transform);
            PrizedFightsStoryProgress prizedFights = BuildPrizedFights(root.transform);

            Serialized.Set(office, "clockOutHandler", clockOutHandler);
            Serialized.Set(office, "dateCurrencyUI", dateCurrency);
            Serialized.Set(office, "dailyEventUI", dailyEventUI);
            Serialized.Set(office, "staffImage", staffImage);
            Serialized.Set(office, "managerImage", managerImage);
            Serialized.Set(office, "background", background);
            Serialized.Set(office, "scheduleOption", scheduleOption);
            Serialized.Set(office, "newBoxerPrompt", newBoxerPrompt);
            Serialized.Set(office, "newTrinketPrompt", newTrinketPrompt);
            Serialized.Set(office, "newBoxerSpritePrompt", spritePrompt);
            // Six sprites are created from these names, in this order, and passed as
            // officeBackgrounds.
            Serialized.Set(office, "officeBackgrounds", new[] { "Office", "Office_Underdog", "Office_Brockton", "Office_Harlem", "Office_Excitement", "Office_WhiteHouse" }.Select(n => new Sprite(n)).ToArray());
            Serialized.Set(office, "summaryReportUI", summaryReport);
            Serialized.Set(office, "storyDialogueUI", dialogueUI);
            Serialized.Set(office, "noFightsDialogues", Assets.LoadAll<OfficeDialogueSO>("Office/Dialogues/NoFights"));
            Serialized.Set(office, "championshipWonDialogues", Assets.LoadAll<OfficeDialogueSO>("Office/Dialogues/ChampionshipWon"));
            Serialized.Set(office, "recruitmentButton", recruitment);
            Serialized.Set(office, "scheduleButton", schedule);
            Serialized.Set(office, "clockoutButton", clockOut);
            Serialized.Set(office, "recordStarsUI", new[] { recordStar });
            Serialized.Set(office, "prizedFightNotification", prizedFights);

            // The starter lives outside the root and starts inactive, so StarterBoxer waits for
            // the same activation decision as the office.
            GameObject starter = new GameObject("StarterBoxer");
            starter.SetActive(false);
            starter.AddComponent<StarterBoxer>();

            // A career in memory (coming from the gym or a fight, or a story career) is used as it
            // is: reloading the career-mode save would drop what was not saved yet.
            if (GameData.Current != null)
            {
                // Activation runs Awake and OnEnable right away. The starter therefore wakes
                // before the office and can give a boxer-less career its first boxer first.
                starter.SetActive(true);
                root.SetActive(true);
                return;
            }

            GameObject debugger = new GameObject("GameDataDebugger");
            debugger.SetActive(false);
            // The debugger gets the starter and the root in the same order as the direct path
            // above.
            Serialized.Set(debugger.AddComponent<GameDataDebugger>(), "activateObjects", new[] { starter, root });
            // The debugger is switched on only after its field is set, so it sees both objects
            // when it wakes.
            debugger.SetActive(true);
        }

        private static ClockOutHandler BuildClockOut(Transform root)
        {
            GameObject clockGo = Child(root, "ClockOut");
            ClockOutHandler handler = clockGo.AddComponent<ClockOutHandler>();
            TMP_Text muxyStatus = Text(clockGo.transform, "MuxyStatus", "");
            // The Muxy status text starts hidden. The handler holds it as muxyStatusText.
            muxyStatus.gameObject.SetActive(false);

            GameObject transitionGo = Child(clockGo.transform, "ClockTransition");
            ClockTransition transition = transitionGo.AddComponent<ClockTransition>();
            GameObject overlay = Child(transitionGo.transform, "ClockOverlay");
            Text(overlay.transform, "ClockOverlayTitle", "The day is ending...");
            TMP_Text clockDate = Text(overlay.transform, "ClockDate", "");
            // The overlay is hidden only after its title and date texts exist beneath it.
            // ClockTransition holds the overlay and the date text as fields.
            overlay.SetActive(false);

            Serialized.Set(transition, "overlay", overlay);
            Serialized.Set(transition, "dateText", clockDate);
            Serialized.Set(handler, "clockTransition", transition);
            Serialized.Set(handler, "muxyStatusText", muxyStatus);
            return handler;
        }

        private static DailyEventUI BuildDailyEvent(Transform root)
        {
            GameObject panel = Child(root, "DailyEvent");
            DailyEventUI ui = panel.AddComponent<DailyEventUI>();
            Serialized.Set(ui, "titleText", Text(panel.transform, "DailyEventTitle", ""));
            Serialized.Set(ui, "descriptionText", Text(panel.transform, "DailyEventDescription", ""));
            GameObject muxyLabel = Text(panel.transform, "DailyEventChosenByChat", "Chosen by chat").gameObject;
            // The "Chosen by chat" label starts hidden. DailyEventUI holds it as muxyLabel.
            muxyLabel.SetActive(false);
            Serialized.Set(ui, "muxyLabel", muxyLabel);
            Serialized.Set(ui, "continueButton", AddButton(panel.transform, "DailyEvent_Continue", "Continue", ui.Close));
            // Every pop-up is hidden after setup, and the root is also inactive. No component on
            // these panels runs during construction.
            panel.SetActive(false);
            return ui;
        }

        private static NewBoxerPromptUI BuildNewBoxerPrompt(Transform root, out NewBoxerSpritePrompt spritePrompt)
        {
            GameObject panel = Child(root, "NewBoxerPrompt");
            NewBoxerPromptUI ui = panel.AddComponent<NewBoxerPromptUI>();
            Serialized.Set(ui, "titleText", Text(panel.transform, "NewBoxerTitle", ""));
            Serialized.Set(ui, "infoText", Text(panel.transform, "NewBoxerInfo", ""));

            GameObject spriteGo = Child(panel.transform, "NewBoxerSprite");
            spritePrompt = spriteGo.AddComponent<NewBoxerSpritePrompt>();
            Serialized.Set(spritePrompt, "portrait", Child(spriteGo.transform, "NewBoxerPortrait").AddComponent<Image>());
            // The same two portrait names are used again for the dialogue scene's boxer sprites.
            Serialized.Set(spritePrompt, "malePortrait", new Sprite("BoxerPortrait_Male"));
            Serialized.Set(spritePrompt, "femalePortrait", new Sprite("BoxerPortrait_Female"));
            Serialized.Set(spritePrompt, "caption", Text(spriteGo.transform, "NewBoxerCaption", ""));
            Serialized.Set(ui, "spritePrompt", spritePrompt);

            Serialized.Set(ui, "continueButton", AddButton(panel.transform, "NewBoxer_Continue", "Continue", ui.Close));
            panel.SetActive(false);
            return ui;
        }

        private static NewTrinketPromptUI BuildNewTrinketPrompt(Transform root)
        {
            GameObject panel = Child(root, "NewTrinketPrompt");
            NewTrinketPromptUI ui = panel.AddComponent<NewTrinketPromptUI>();
            Serialized.Set(ui, "titleText", Text(panel.transform, "NewTrinketTitle", ""));
            Serialized.Set(ui, "nameText", Text(panel.transform, "NewTrinketName", ""));
            Serialized.Set(ui, "descriptionText", Text(panel.transform, "NewTrinketDescription", ""));
            GameObject pollLabel = Text(panel.transform, "NewTrinketFromPoll", "Voted by your audience").gameObject;
            // The poll label starts hidden. NewTrinketPromptUI holds it as pollLabel.
            pollLabel.SetActive(false);
            Serialized.Set(ui, "pollLabel", pollLabel);
            Serialized.Set(ui, "continueButton", AddButton(panel.transform, "NewTrinket_Continue", "Continue", ui.Close));
            panel.SetActive(false);
            return ui;
        }

        private static SummaryReportUI BuildSummaryReport(Transform root)
        {
            GameObject panel = Child(root, "SummaryReport");
            SummaryReportUI ui = panel.AddComponent<SummaryReportUI>();
            Serialized.Set(ui, "titleText", Text(panel.transform, "SummaryTitle", ""));
            Serialized.Set(ui, "reportText", Text(panel.transform, "SummaryText", ""));
            Serialized.Set(ui, "closeButton", AddButton(panel.transform, "Summary_Close", "Continue", ui.Close));
            panel.SetActive(false);
            return ui;
        }

        private static OfficeDialogueUI BuildDialogue(Transform root)
        {
            GameObject panel = Child(root, "OfficeDialogue");
            OfficeDialogueUI ui = panel.AddComponent<OfficeDialogueUI>();
            Serialized.Set(ui, "boxerPortrait", Child(panel.transform, "DialogueBoxerPortrait").AddComponent<Image>());
            Serialized.Set(ui, "managerPortrait", Child(panel.transform, "DialogueManagerPortrait").AddComponent<Image>());
            Serialized.Set(ui, "maleBoxerSprite", new Sprite("BoxerPortrait_Male"));
            Serialized.Set(ui, "femaleBoxerSprite", new Sprite("BoxerPortrait_Female"));
            Serialized.Set(ui, "speakerText", Text(panel.transform, "DialogueSpeaker", ""));
            Serialized.Set(ui, "lineText", Text(panel.transform, "DialogueLine", ""));
            // The Next button is bound to this OfficeDialogueUI instance's Next method.
            Serialized.Set(ui, "nextButton", AddButton(panel.transform, "Dialogue_Next", "Next", ui.Next));
            panel.SetActive(false);
            return ui;
        }

        private static PrizedFightsStoryProgress BuildPrizedFights(Transform root)
        {
            GameObject notice = Child(root, "PrizedFightNotification");
            PrizedFightsStoryProgress progress = notice.AddComponent<PrizedFightsStoryProgress>();
            GameObject panel = Child(notice.transform, "PrizedFightQuest");
            Serialized.Set(progress, "questText", Text(panel.transform, "PrizedFightQuestText", ""));
            Serialized.Set(progress, "questPanel", panel);
            // Only the quest panel is hidden. The notice object stays active, so
            // PrizedFightsStoryProgress wakes with the root.
            panel.SetActive(false);
            return progress;
        }

        /// <summary>
        /// A layout that lists things in one text, with a back button (its default selection) that
        /// returns to the main menu.
        /// </summary>
        private static T AddListLayout<T>(Transform root, string name, string title, OfficeSceneController office) where T : LayoutController
        {
            GameObject go = Child(root, name);
            go.SetActive(false);
            T layout = go.AddComponent<T>();
            // The title text is not stored in any field. It only labels the layout.
            Text(go.transform, name + "_Title", title);
            Serialized.Set(layout, "listText", Text(go.transform, name + "_List", ""));
            // Back is bound to this controller's GoToPreviousLayout and is also set as the
            // layout's firstSelected.
            CustomButton back = AddButton(go.transform, name + "_Back", "Back", office.GoToPreviousLayout);
            Serialized.Set(layout, "firstSelected", back.gameObject);
            return layout;
        }

        private static void ChainVertically(Selectable[] selectables)
        {
            for (int i = 0; i < selectables.Length; i++)
            {
                // Navigation is a struct, so the copy is edited and written back. Changing
                // selectables[i].navigation's fields in place would be lost.
                Navigation navigation = selectables[i].navigation;
                // For eight buttons, index 0 (Gym) gets no up target and index 7 (Records) gets no
                // down target. Moving past either end does not wrap.
                navigation.selectOnUp = i > 0 ? selectables[i - 1] : null;
                navigation.selectOnDown = i < selectables.Length - 1 ? selectables[i + 1] : null;
                selectables[i].navigation = navigation;
            }
        }

        /// <summary>
        /// A CustomButton (the office's buttons) with a label; no action leaves it unwired.
        /// </summary>
        private static CustomButton AddButton(Transform parent, string name, string label, Action onClick)
        {
            CustomButton button = Child(parent, name).AddComponent<CustomButton>();
            Text(button.transform, name + "_Label", label);
            // Passing a null action leaves the button with no listener instead of failing when it
            // is clicked.
            if (onClick != null)
                button.onClick.AddListener(() => onClick());
            return button;
        }
    }
}
