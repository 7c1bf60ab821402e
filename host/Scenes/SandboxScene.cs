/*
 * Builds the Sandbox test bench in code. It creates an inactive root with the Sandbox component,
 * then adds the init buttons, a grid of test buttons, and two hidden option panels whose labels
 * come from the loaded treatment and therapy assets. Every object and asset reaches Sandbox's
 * fields by name through Serialized.Set while the root is still inactive. If a career is already
 * loaded, the root is switched on directly. Otherwise a GameDataDebugger is created with the root
 * in its activateObjects list. BuildCareerManagers is called on its own and attaches the career
 * managers to a given App transform.
 */
using System;
using System.Linq;
using jalnenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The Sandbox test bench: the Sandbox component with its init buttons, its grid of Test…
    /// buttons (each named after the method it calls), the clinic and lounge option panels, the
    /// debug text and the career data from src/Data. When no career is in memory, a
    /// GameDataDebugger loads the career (or starts one) and then shows the bench.
    /// </summary>
    public static class SandboxScene
    {
        public static void Build()
        {
            GameObject root = new GameObject("Sandbox");
            // The root stays inactive until every field below is set, because Unity does not wake
            // a component on an inactive object, so Sandbox never runs against empty fields.
            root.SetActive(false);
            Sandbox sandbox = root.AddComponent<Sandbox>();

            // Button names come from nameof, so renaming a Sandbox method renames its button as
            // well. These three go into initButtons, apart from the grid.
            Button[] initButtons =
            {
                AddButton(root.transform, nameof(Sandbox.InitGame), () => sandbox.InitGame()),
                AddButton(root.transform, nameof(Sandbox.TestNewGame), sandbox.TestNewGame),
                AddButton(root.transform, nameof(Sandbox.TestSelectFirstBoxer), sandbox.TestSelectFirstBoxer),
            };

            GameObject grid = SceneParts.Child(root.transform, "Grid");
            AddButton(grid.transform, nameof(Sandbox.TestAddMoney), sandbox.TestAddMoney);
            AddButton(grid.transform, nameof(Sandbox.TestAddTrainingStats), sandbox.TestAddTrainingStats);
            AddButton(grid.transform, nameof(Sandbox.TestAddInnateSkills), sandbox.TestAddInnateSkills);
            AddButton(grid.transform, nameof(Sandbox.TestAdvanceDay), sandbox.TestAdvanceDay);
            AddButton(grid.transform, nameof(Sandbox.TestTreatment), sandbox.TestTreatment);
            AddButton(grid.transform, nameof(Sandbox.TestTherapy), sandbox.TestTherapy);
            AddButton(grid.transform, nameof(Sandbox.TestImproveGym), sandbox.TestImproveGym);
            AddButton(grid.transform, nameof(Sandbox.TestImproveClinic), sandbox.TestImproveClinic);
            AddButton(grid.transform, nameof(Sandbox.TestImproveLounge), sandbox.TestImproveLounge);
            AddButton(grid.transform, nameof(Sandbox.Test), sandbox.Test);

            // The options are built in the order LoadAll returns the assets, and this same array
            // is stored in clinicTreatments below, so the index a button passes matches
            // treatments[i].
            ClinicTreatmentSO[] treatments = Assets.LoadAll<ClinicTreatmentSO>("Career/ClinicTreatments");
            // A treatment named Massage with energyRestore 20, cost 50 and tier T1 is labelled
            // "Massage (+20 energy, $50, T1)".
            GameObject treatmentOptions = AddOptions(grid.transform, "TreatmentOptions", nameof(Sandbox.TestDoTreatment),
                treatments.Select(x => $"{x.treatmentName} (+{x.energyRestore} energy, ${x.GetCost()}, {x.unlockTier})").ToArray(), sandbox.TestDoTreatment);
            // Therapies follow the same pattern, with a minus sign before stressReduce and the
            // same index match to loungeTherapies.
            LoungeTherapySO[] therapies = Assets.LoadAll<LoungeTherapySO>("Career/LoungeTherapies");
            GameObject therapiesOptions = AddOptions(grid.transform, "TherapiesOptions", nameof(Sandbox.TestDoTherapy),
                therapies.Select(x => $"{x.therapyName} (-{x.stressReduce} stress, ${x.GetCost()}, {x.unlockTier})").ToArray(), sandbox.TestDoTherapy);

            Text debugText = SceneParts.Child(root.transform, "DebugText").AddComponent<Text>();

            // Each field is named by a string, so if a field in Sandbox is renamed, the compiler
            // does not catch it here.
            Serialized.Set(sandbox, "gameMode", GameMode.CareerMode);
            Serialized.Set(sandbox, "grid", grid);
            Serialized.Set(sandbox, "initButtons", initButtons);
            Serialized.Set(sandbox, "debugText", debugText);
            Serialized.Set(sandbox, "statsTrainings", Assets.LoadAll<StatsTrainingSO>("Career/Trainings"));
            Serialized.Set(sandbox, "skillPrefixTrainings", Assets.LoadAll<BoxerSkillPrefixSO>("Career/SkillPrefixes"));
            Serialized.Set(sandbox, "skillSuffixTrainings", Assets.LoadAll<BoxerSkillSuffixSO>("Career/SkillSuffixes"));
            Serialized.Set(sandbox, "treatmentOptions", treatmentOptions);
            Serialized.Set(sandbox, "therapiesOptions", therapiesOptions);
            Serialized.Set(sandbox, "clinicTreatments", treatments);
            Serialized.Set(sandbox, "loungeTherapies", therapies);
            // Each facility is one asset at a fixed path, unlike the folder loads above.
            Serialized.Set(sandbox, "gymUpgrades", Assets.Load<FacilitySO>("Career/Facilities/Gym"));
            Serialized.Set(sandbox, "clinicUpgrades", Assets.Load<FacilitySO>("Career/Facilities/Clinic"));
            Serialized.Set(sandbox, "loungeUpgrades", Assets.Load<FacilitySO>("Career/Facilities/Lounge"));

            // A career already in memory (the bench opened from another scene) is kept as it is.
            if (GameData.Current != null)
            {
                // No debugger is made in this branch, so the career already in memory is not
                // reloaded.
                root.SetActive(true);
                return;
            }

            // The debugger is also created inactive and switched on only after activateObjects is
            // set, so its own start-up code sees the list. The root stays inactive here.
            GameObject debugger = new GameObject("GameDataDebugger");
            debugger.SetActive(false);
            Serialized.Set(debugger.AddComponent<GameDataDebugger>(), "activateObjects", new[] { root });
            debugger.SetActive(true);
        }

        /// <summary>
        /// Adds the career's managers, with their data, to the App object (on a child "Career").
        /// </summary>
        public static void BuildCareerManagers(Transform app)
        {
            // All three managers share the one Career child. Trainings are loaded again here for
            // BoxersManager, separately from the copy given to Sandbox.
            GameObject career = SceneParts.Child(app, "Career");

            BoxersManager boxers = career.AddComponent<BoxersManager>();
            Serialized.Set(boxers, "statsTrainings", Assets.LoadAll<StatsTrainingSO>("Career/Trainings"));

            StaffsManager staffs = career.AddComponent<StaffsManager>();
            Serialized.Set(staffs, "staffSO", Assets.LoadAll<StaffSO>("Career/Staff"));

            ManagersManager managers = career.AddComponent<ManagersManager>();
            Serialized.Set(managers, "managerSO", Assets.LoadAll<ManagerSO>("Career/Managers"));
        }

        /// <summary>
        /// Passes an empty label and false, so each grid and init button is known by its name
        /// alone.
        /// </summary>
        private static Button AddButton(Transform parent, string name, Action onClick)
        {
            return InitializationScene.AddButton(parent, name, "", onClick, false);
        }

        /// <summary>
        /// A hidden panel of option buttons named method0, method1, … calling method(i).
        /// </summary>
        private static GameObject AddOptions(Transform parent, string name, string method, string[] labels, Action<int> onClick)
        {
            GameObject panel = SceneParts.Child(parent, name);
            for (int i = 0; i < labels.Length; i++)
            {
                // The index is copied into a local so each lambda captures its own value. With
                // three labels and no copy, every button would call onClick(3).
                int index = i;
                // Buttons are named after the method plus the index, for example TestDoTreatment0
                // and TestDoTreatment1.
                InitializationScene.AddButton(panel.transform, method + i, labels[i], () => onClick(index), false);
            }
            // The panel is hidden only after its buttons are added, and stays hidden until
            // something activates it.
            panel.SetActive(false);
            return panel;
        }
    }
}
