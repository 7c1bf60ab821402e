namespace jalnenia
{
    using System;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// What the player reads about each trinket: its display name, a description, its effect and a
    /// line of flavour. An entry names a trinket exactly or the item its name ends with (a
    /// trinket's name is its rarity and item, "Rare Steel Guard"), the rarity then kept in front
    /// of the display name. One asset holds them all.
    /// </summary>
    [CreateAssetMenu(fileName = "TrinketTexts", menuName = "ScriptableObjects/Office/Trinket Texts")]
    public class TrinketTextSO : ScriptableObject
    {
        [Serializable]
        public class TrinketText
        {
            public string trinketName;
            public string displayName;
            public string description;
            public string effect;
            public string flavor;
        }

        private const string AssetPath = "Office/TrinketTexts";

        [SerializeField] private TrinketText[] texts = new TrinketText[0];

        private static TrinketTextSO instance;

        /// <summary>The one asset, loaded from the game's data on first use.</summary>
        private static TrinketTextSO Instance
        {
            get
            {
                if (instance == null)
                    instance = Assets.Load<TrinketTextSO>(AssetPath);
                return instance;
            }
        }

        public static bool TryGetText(Trinket trinket, out string displayName, out string description, out string effect, out string flavor)
        {
            string name = trinket?.Name ?? "";
            TrinketText text = Instance?.texts.FirstOrDefault(t => t.trinketName == name)
                ?? Instance?.texts.FirstOrDefault(t => name.EndsWith(" " + t.trinketName));

            displayName = text == null ? null : name.Substring(0, name.Length - text.trinketName.Length) + text.displayName;
            description = text?.description;
            effect = text?.effect;
            flavor = text?.flavor;

            return text != null;
        }
    }
}
