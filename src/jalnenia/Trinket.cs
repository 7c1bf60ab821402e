using System;

namespace jalnenia
{
    /// <summary>
    /// An item a boxer wears for the fights of one day: it raises one attribute by a share of its
    /// value that grows with rarity, and wears out after GameManager.TRINKET_MAX_USES fights.
    /// </summary>
    [Serializable]
    public class Trinket
    {
        private static readonly string[] itemNames =
        {
            "Iron Knuckles",     // Strength
            "Steel Guard",       // Blocking
            "Marathon Medal",    // Endurance
            "Dancing Shoes",     // Footwork
            "Hawk Feather",      // Accuracy
            "Lightning Charm",   // Speed
            "Old Master's Scroll" // Technique
        };

        public string Name;
        public TrinketRarity Rarity;
        public BoxerAttributes Attribute;
        public string EquippedBoxerId;
        public LocalDate EquippedDate;
        public int TimesUsed;
        public bool wasPresented;

        /// <summary>
        /// A trinket of the rarity for a random attribute, named after both.
        /// </summary>
        public static Trinket Generate(TrinketRarity rarity)
        {
            BoxerAttributes attribute = (BoxerAttributes)UnityEngine.Random.Range(0, itemNames.Length);
            return new Trinket
            {
                Rarity = rarity,
                Attribute = attribute,
                Name = $"{rarity} {itemNames[(int)attribute]}"
            };
        }

        /// <summary>
        /// The bonus to add to the stat when it is the trinket's attribute: 5%, 10% or 15% of it
        /// for Common, Rare and Masterwork. 0 for any other attribute.
        /// </summary>
        public float GetStatBonus(BoxerAttributes statType, float stat)
        {
            if (statType != Attribute)
                return 0;

            return stat * 0.05f * ((int)Rarity + 1);
        }

        public void UseTrinket()
        {
            TimesUsed++;
        }

        public void UnequipTrinket()
        {
            EquippedBoxerId = null;
            EquippedDate = null;
        }

        public bool ShouldDestroy()
        {
            return TimesUsed >= App.GameManager.TRINKET_MAX_USES;
        }
    }
}
