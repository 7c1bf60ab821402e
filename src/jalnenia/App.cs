using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The game's services, found on the App object of the Initialization scene. Every property is
    /// null while no App object exists (a scene opened on its own).
    /// </summary>
    public static class App
    {
        public const string AppObjectName = "App";

        private static GameObject appObject;

        public static InputManager InputManager => Find<InputManager>();
        public static GameManager GameManager => Find<GameManager>();
        public static AlertManager AlertManager => Find<AlertManager>();
        public static TutorialManager TutorialManager => Find<TutorialManager>();
        public static AudioManager AudioManager => Find<AudioManager>();
        public static BoxersManager BoxersManager => Find<BoxersManager>();
        public static MuxyManager MuxyManager => Find<MuxyManager>();
        public static ManagersManager ManagersManager => Find<ManagersManager>();
        public static StaffsManager StaffsManager => Find<StaffsManager>();

        /// <summary>
        /// An alert or a tutorial is open: a pop-up under it leaves the keys to it.
        /// </summary>
        public static bool IsAlertOrTutorialOpen => (AlertManager != null && AlertManager.IsOpen) || (TutorialManager != null && TutorialManager.IsOpen);

        /// <summary>
        /// The App object itself; looked up again once the previous one is destroyed.
        /// </summary>
        public static GameObject AppObject
        {
            get
            {
                if (appObject == null)
                    appObject = GameObject.Find(AppObjectName);
                return appObject;
            }
        }

        private static T Find<T>() where T : Component
        {
            GameObject app = AppObject;
            if (app == null)
                return null;

            T component = app.GetComponent<T>();
            if (component == null)
                component = app.GetComponentInChildren<T>(true);
            return component;
        }
    }
}
