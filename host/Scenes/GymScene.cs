/*
 * Builds the Gym scene in code under one inactive root. The root holds the GymSceneController, its
 * four layouts, the prefabs the first two layouts build rows and workouts from, and the date and
 * cash display. Each Build method creates its layout's objects, hands them to the layout's private
 * fields with Serialized.Set, and returns the layout so Build can list all four for the controller
 * in order. A separate StarterBoxer object is built beside the root. Both are activated last,
 * either directly or through a GameDataDebugger, so every reference is set before any component
 * wakes.
 */
using System.Collections.Generic;
using System.Linq;
using jalnenia;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    /// <summary>
    /// The Gym scene: the GymSceneController with its four layouts (the boxers' week rows, one
    /// boxer's week with the workout grid, the three presets, skill training) and the prefabs the
    /// first two build from (a TrainingScheduleItem row, a WorkoutItem). The prefabs sit, active,
    /// under an inactive holder, as assets would. Keys: Enter picks, arrows move, X opens the
    /// presets (and saves a preset there), Escape goes back; the first page's SkillTraining_Button
    /// opens skill training. When no career is in memory, a GameDataDebugger loads one first; a
    /// career without boxers gets its first one.
    /// </summary>
    public static class GymScene
    {
        /// <summary>
        /// Indexed by day up to Boxer.DAYS_IN_SCHEDULE, so it must hold at least that many names;
        /// the names also become object names.
        /// </summary>
        public static readonly string[] DayNames = { "Day1", "Day2", "Day3", "Day4", "Day5", "Day6", "Day7" };
        /// <summary>
        /// Parallel to the stat rows built in BuildSecond: index i names row i.
        /// </summary>
        private static readonly string[] statNames = { "Strength", "Blocking", "Endurance", "Footwork", "Accuracy", "Speed", "Technique", "Reputation" };

        public static void Build()
        {
            GameObject root = new GameObject("GymScene");
            root.SetActive(false);
            GymSceneController gym = root.AddComponent<GymSceneController>();
            Transform t = root.transform;

            // With the holder inactive, the prefabs' own components never wake here, while copies
            // made from them keep the prefabs' own active flag.
            GameObject prefabs = Child(t, "Prefabs", false);
            TrainingScheduleItem rowPrefab = RowPrefab(prefabs.transform);
            WorkoutItem workoutPrefab = WorkoutPrefab(prefabs.transform);

            StatTrainingFirstLayout first = BuildFirst(t, gym, rowPrefab);
            StatTrainingSecondLayout second = BuildSecond(t, gym, workoutPrefab);
            StatTrainingPresetLayout preset = BuildPreset(t, gym);
            SkillTrainingLayout skill = BuildSkill(t, gym);

            // The date and cash, kept up to date while training is paid and refunded.
            GameObject dateGo = Child(t, "DateCurrency");
            DateCurrencyUI dateCurrency = dateGo.AddComponent<DateCurrencyUI>();
            Serialized.Set(dateCurrency, "dateText", Text(dateGo.transform, "Date", ""));
            Serialized.Set(dateCurrency, "cashText", Text(dateGo.transform, "Cash", ""));
            dateGo.AddComponent<DateCurrencyRefresh>();

            // The controller receives the layouts as this array, in the order first, second,
            // preset, skill.
            Serialized.Set(gym, "layouts", new LayoutController[] { first, second, preset, skill });
            Serialized.Set(gym, "restDaySprite", new Sprite("Rest Day"));
            Serialized.Set(gym, "fightDaySprite", new Sprite("Fight Day"));
            Serialized.Set(gym, "skillTrainingSprite", new Sprite("Skill Training"));
            Serialized.Set(gym, "skillPrefixes", Assets.LoadAll<BoxerSkillPrefixSO>("Career/SkillPrefixes"));
            Serialized.Set(gym, "skillSuffixes", Assets.LoadAll<BoxerSkillSuffixSO>("Career/SkillSuffixes"));

            // Kept outside root and inactive; it wakes only when Build or the debugger activates
            // it.
            GameObject starter = new GameObject("StarterBoxer");
            starter.SetActive(false);
            starter.AddComponent<StarterBoxer>();

            if (GameData.Current == null)
            {
                GameObject debugger = new GameObject("GameDataDebugger");
                debugger.SetActive(false);
                // starter is listed before root, the same order the else branch below activates
                // them in.
                Serialized.Set(debugger.AddComponent<GameDataDebugger>(), "activateObjects", new[] { starter, root });
                debugger.SetActive(true);
            }
            else
            {
                // starter is activated before root, so it wakes first.
                starter.SetActive(true);
                root.SetActive(true);
            }
        }

        /// <summary>
        /// Stands in for the gym's money display: refreshes the DateCurrencyUI beside it each frame.
        /// </summary>
        private class DateCurrencyRefresh : MonoBehaviour
        {
            private void Update()
            {
                // Skipped while no career is in memory, for example before the debugger has loaded
                // one. The component is looked up again every frame.
                if (GameData.Current != null)
                    GetComponent<DateCurrencyUI>().UpdateDate();
            }
        }

        private static StatTrainingFirstLayout BuildFirst(Transform parent, GymSceneController gym, TrainingScheduleItem rowPrefab)
        {
            StatTrainingFirstLayout first = Add<StatTrainingFirstLayout>(parent, "StatTrainingFirstLayout");
            Text(first.transform, "Title", "STAT TRAINING");
            ScrollRect scroll = Add<ScrollRect>(first.transform, "ScrollView");
            Transform content = Child(scroll.transform, "Content").transform;
            // The cast needs Child to have given content a RectTransform; otherwise it throws
            // InvalidCastException.
            scroll.content = (RectTransform)content;
            Slider slider = Add<Slider>(first.transform, "Slider");
            GameObject handle = Child(slider.transform, "Handle");
            // ScrollToSelected is handed the same content and slider that the layout itself uses.
            ScrollToSelected follow = scroll.gameObject.AddComponent<ScrollToSelected>();
            Serialized.Set(follow, "content", content);
            Serialized.Set(follow, "slider", slider);
            first.gameObject.AddComponent<MouseWheelDetector>();
            Button(first.transform, "SkillTraining_Button", "Skill Training", gym.GoToSkillTrainingPage);

            Serialized.Set(first, "controller", gym);
            Serialized.Set(first, "trainSchedulePrefab", rowPrefab);
            Serialized.Set(first, "sliderBar", slider);
            Serialized.Set(first, "sliderHandle", handle);
            Serialized.Set(first, "scrollRect", scroll);
            Serialized.Set(first, "content", content);
            return first;
        }

        private static StatTrainingSecondLayout BuildSecond(Transform parent, GymSceneController gym, WorkoutItem workoutPrefab)
        {
            StatTrainingSecondLayout second = Add<StatTrainingSecondLayout>(parent, "StatTrainingSecondLayout", false);
            Transform t = second.transform;
            second.gameObject.AddComponent<MouseWheelDetector>();

            Serialized.Set(second, "controller", gym);
            Serialized.Set(second, "boxerNameText", Text(t, "BoxerName", ""));
            Serialized.Set(second, "actualEnergyValue", Text(t, "Energy", ""));
            Serialized.Set(second, "trainingNameText", Text(t, "TrainingName", ""));
            Serialized.Set(second, "workoutCost", Text(t, "WorkoutCost", "---"));

            // The week: one button a day, siblings in day order (SelectSchedule uses the index).
            GameObject schedule = Child(t, "Schedule");
            var days = new Button[Boxer.DAYS_IN_SCHEDULE];
            var dayTexts = new TMP_Text[Boxer.DAYS_IN_SCHEDULE];
            var images = new Image[Boxer.DAYS_IN_SCHEDULE];
            var costs = new TMP_Text[Boxer.DAYS_IN_SCHEDULE];
            for (int i = 0; i < Boxer.DAYS_IN_SCHEDULE; i++)
            {
                // Each day is a CustomButton holding its energy cost, icon and day text, in that
                // child order.
                CustomButton day = Add<CustomButton>(schedule.transform, DayNames[i]);
                costs[i] = Text(day.transform, "EnergyCost", "--");
                images[i] = Add<Image>(day.transform, "Icon");
                dayTexts[i] = Text(day.transform, "DayText", DayNames[i]);
                // A fresh local on each pass, so each day's listener passes its own transform.
                Transform dayTransform = day.transform;
                day.onClick.AddListener(() =>
                {
                    // SelectSchedule is called before ClickSchedule, so the click follows the day
                    // just selected.
                    second.SelectSchedule(dayTransform);
                    second.ClickSchedule();
                });
                days[i] = day;
            }
            Serialized.Set(second, "daysGo", days);
            Serialized.Set(second, "dayTexts", dayTexts);
            Serialized.Set(second, "trainingImages", images);
            Serialized.Set(second, "energyCosts", costs);
            // The same buttons again, as a List<CustomButton>. The cast holds because every
            // element was made a CustomButton above.
            Serialized.Set(second, "scheduleButtons", days.Cast<CustomButton>().ToList());
            Serialized.Set(second, "scheduleSelectionPointerAnimator", Add<Animator>(t, "SchedulePointer"));
            // The two colours handed to the layout for decreases and for gains.
            Serialized.Set(second, "textColorDecrease", new Color(0.85f, 0.2f, 0.2f, 1f));
            Serialized.Set(second, "textColorGain", new Color(0.2f, 0.8f, 0.3f, 1f));

            // The boxer's stats, Strength to Technique in StatsType order, then Reputation.
            GameObject stats = Child(t, "Stats");
            var statItems = new TrainingStatItem[statNames.Length];
            for (int i = 0; i < statNames.Length; i++)
            {
                // Each stat row gets a bar, a value text named after the stat itself, and a change
                // text with Change appended to that name.
                TrainingStatItem item = Add<TrainingStatItem>(stats.transform, statNames[i] + "Stat");
                Serialized.Set(item, "bar", Add<Image>(item.transform, "Bar"));
                Serialized.Set(item, "valueText", Text(item.transform, statNames[i], ""));
                Serialized.Set(item, "changeText", Text(item.transform, statNames[i] + "Change", ""));
                statItems[i] = item;
            }
            Serialized.Set(second, "statItems", statItems);

            // The energy drain keeps its own controller reference and is also handed to the second
            // layout.
            StatTrainingEnergyDrain drain = Add<StatTrainingEnergyDrain>(t, "EnergyDrain");
            Serialized.Set(drain, "controller", gym);
            Serialized.Set(drain, "energyBar", Add<Image>(drain.transform, "EnergyBar"));
            Serialized.Set(drain, "energyText", Text(drain.transform, "WeekEndEnergy", ""));
            Serialized.Set(second, "statTrainingEnergy", drain);

            // The workout grid, four columns.
            ScrollRect scroll = Add<ScrollRect>(t, "WorkoutScroll");
            Transform content = Child(scroll.transform, "WorkoutContent").transform;
            scroll.content = (RectTransform)content;
            Slider slider = Add<Slider>(t, "WorkoutSlider");
            ScrollToSelected follow = scroll.gameObject.AddComponent<ScrollToSelected>();
            Serialized.Set(follow, "content", content);
            Serialized.Set(follow, "slider", slider);
            Serialized.Set(follow, "columns", 4);
            GameObject pointerHolder = Child(t, "WorkoutPointerHolder");
            Serialized.Set(second, "workoutSelectionPointerAnimator", Add<Animator>(pointerHolder.transform, "WorkoutPointer"));
            Serialized.Set(second, "workoutItemPrefab", workoutPrefab);
            Serialized.Set(second, "scrollRect", scroll);
            Serialized.Set(second, "content", content);
            Serialized.Set(second, "sliderBar", slider);

            // Prompt Buttons sits under a child named Content, which is separate from
            // WorkoutContent.
            GameObject promptButtons = Child(Child(t, "Content").transform, "Prompt Buttons");
            // The X button, labelled Presets, calls EastButton, and the layout keeps its object as
            // presetButton.
            Button presets = Button(promptButtons.transform, "X", "Presets", second.EastButton);
            Serialized.Set(second, "presetButton", presets.gameObject);
            return second;
        }

        private static StatTrainingPresetLayout BuildPreset(Transform parent, GymSceneController gym)
        {
            StatTrainingPresetLayout preset = Add<StatTrainingPresetLayout>(parent, "StatTrainingPresetLayout", false);
            Transform t = preset.transform;
            Serialized.Set(preset, "controller", gym);
            Text(t, "Title", "PRESETS");

            // There are Boxer.PRESETS presets, each with one day text per schedule day and a cost
            // text of its own.
            var items = new PresetItems[Boxer.PRESETS];
            var costs = new TextMeshProUGUI[Boxer.PRESETS];
            for (int i = 0; i < items.Length; i++)
            {
                PresetItems item = Add<PresetItems>(t, "Preset" + (i + 1));
                Serialized.Set(item, "controller", gym);
                var images = new Image[Boxer.DAYS_IN_SCHEDULE];
                var texts = new TMP_Text[Boxer.DAYS_IN_SCHEDULE];
                for (int d = 0; d < Boxer.DAYS_IN_SCHEDULE; d++)
                {
                    texts[d] = Text(item.transform, "Preset" + (i + 1) + DayNames[d], "");
                    // The Image goes on the same object as the text, so each day entry is both a
                    // text and an icon.
                    images[d] = texts[d].gameObject.AddComponent<Image>();
                }
                Serialized.Set(item, "dayImages", images);
                Serialized.Set(item, "dayTexts", texts);
                // The cast requires Text to return a TextMeshProUGUI and throws otherwise.
                costs[i] = (TextMeshProUGUI)Text(t, "Cost" + (i + 1), "");
                items[i] = item;
            }
            Serialized.Set(preset, "presets", items);
            Serialized.Set(preset, "presetsCosts", costs);

            // Load, Save and Exit share one holder, which the layout keeps as promptButtons.
            GameObject promptButtons = Child(t, "PromptButtons");
            Button(promptButtons.transform, "Load_Button", "Load", preset.LoadButton);
            Button(promptButtons.transform, "Save_Button", "Save", preset.OpenSavePrompt);
            Button(promptButtons.transform, "Exit_Button", "Exit", preset.ExitPreset);
            Serialized.Set(preset, "promptButtons", promptButtons);

            // The save confirmation starts hidden. Its Save and Cancel buttons go to SubmitInput
            // and EscapeInput.
            GameObject savePrompt = Child(t, "SavePrompt", false);
            Text(savePrompt.transform, "SaveMessage", "Save this week to the preset?");
            Button(savePrompt.transform, "Save_Confirm", "Save", preset.SubmitInput);
            Button(savePrompt.transform, "Save_Cancel", "Cancel", preset.EscapeInput);
            Serialized.Set(preset, "savePrompt", savePrompt);
            // The no-energy prompt is an empty, inactive object.
            Serialized.Set(preset, "noEnergyPrompt", Child(t, "NoEnergyPrompt", false));
            return preset;
        }

        private static SkillTrainingLayout BuildSkill(Transform parent, GymSceneController gym)
        {
            SkillTrainingLayout skill = Add<SkillTrainingLayout>(parent, "SkillTrainingLayout", false);
            Transform t = skill.transform;
            Serialized.Set(skill, "controller", gym);

            BoxerListUI list = Add<BoxerListUI>(t, "BoxerList");
            Serialized.Set(list, "titleText", Text(list.transform, "Title", ""));
            Serialized.Set(list, "content", Child(list.transform, "Rows").transform);
            Serialized.Set(skill, "boxerListUI", list);

            // Starts hidden. Only its Accept button is stored; Decline is reached only through its
            // click.
            SkillTrainingPrompt prompt = Add<SkillTrainingPrompt>(t, "SkillTrainingPrompt", false);
            Serialized.Set(prompt, "messageText", Text(prompt.transform, "SkillMessage", ""));
            Serialized.Set(prompt, "costText", Text(prompt.transform, "SkillCost", ""));
            Serialized.Set(prompt, "acceptButton", Button(prompt.transform, "Skill_Accept", "Train", prompt.Accept));
            Button(prompt.transform, "Skill_Decline", "Cancel", prompt.Decline);
            Serialized.Set(skill, "trainingPrompt", prompt);
            Serialized.Set(skill, "learnedPrompt", Add<SkillLearnedPrompt>(t, "SkillLearnedPrompt", false));
            return skill;
        }

        /// <summary>One boxer's row: the selectable BoxerRow (name), the energy and the seven days.</summary>
        private static TrainingScheduleItem RowPrefab(Transform parent)
        {
            TrainingScheduleItem row = Add<TrainingScheduleItem>(parent, "TrainingScheduleItem");
            // The selectable part is a child named BoxerRow, which the row also keeps as
            // trainingItem. The name text sits inside it, while the energy text sits beside it.
            CustomButton rowButton = Add<CustomButton>(row.transform, "BoxerRow");
            EventTrigger trigger = rowButton.gameObject.AddComponent<EventTrigger>();
            // One PointerEnter entry is added to the trigger, with no listeners of its own here.
            trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });
            row.trainingItem = rowButton.gameObject;
            Serialized.Set(row, "boxerNameText", Text(rowButton.transform, "Name", ""));
            Serialized.Set(row, "energyText", Text(row.transform, "RowEnergy", ""));

            GameObject days = Child(row.transform, "Days");
            days.AddComponent<TrainingScheduleItemScrollHelper>();
            var images = new Image[Boxer.DAYS_IN_SCHEDULE];
            var texts = new TMP_Text[Boxer.DAYS_IN_SCHEDULE];
            for (int i = 0; i < Boxer.DAYS_IN_SCHEDULE; i++)
            {
                // The day texts are prefixed with Row, so they never share a name with the second
                // layout's Day1 to Day7 buttons when objects are found by name.
                texts[i] = Text(days.transform, "Row" + DayNames[i], "");
                images[i] = texts[i].gameObject.AddComponent<Image>();
            }
            Serialized.Set(row, "dayImages", images);
            Serialized.Set(row, "dayTexts", texts);
            return row;
        }

        /// <summary>A workout of the grid: locked ("?") until the layout sets it up.</summary>
        private static WorkoutItem WorkoutPrefab(Transform parent)
        {
            WorkoutItem item = Add<WorkoutItem>(parent, "WorkoutItem");
            // The button sits on the same object as the WorkoutItem rather than on a child.
            CustomButton button = item.gameObject.AddComponent<CustomButton>();
            item.gameObject.AddComponent<EventTrigger>();
            Serialized.Set(item, "button", button);
            Serialized.Set(item, "nameText", Text(item.transform, "WorkoutName", "?"));
            Serialized.Set(item, "workoutImage", Add<Image>(item.transform, "WorkoutImage"));
            // The Locked overlay is created active, so a copy shows as locked until the layout
            // changes it.
            Serialized.Set(item, "lockedOverlay", Child(item.transform, "Locked"));
            return item;
        }

        private static Button Button(Transform parent, string name, string label, UnityAction onClick)
        {
            Button button = Add<Button>(parent, name);
            Text(button.transform, "Label", label);
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
