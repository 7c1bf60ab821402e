using System;

namespace jalnenia
{
    /// <summary>
    /// Options kept apart from the career saves.
    /// </summary>
    [Serializable]
    public class SettingsData
    {
        public int language;
        public bool cameraShakeEnabled = true;
        public bool fogEnabled = true;
    }
}
