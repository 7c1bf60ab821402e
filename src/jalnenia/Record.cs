using System;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A record of the career (most damage in a match, quickest win...): the best value and the boxer
    /// holding it, kept per save slot. Beating it lights the office's record star.
    /// </summary>
    [Serializable]
    public class Record
    {
        public string Name;
        /// <summary>True for records where less is better (the quickest win).</summary>
        public bool LowerIsBetter;

        private string Key => "Record_" + DataManager.CurrentSaveSlot + "_" + Name;

        public bool HasValue => PlayerPrefs.HasKey(Key + "_value");
        public int Value => PlayerPrefs.GetInt(Key + "_value", 0);
        public string Holder => PlayerPrefs.GetString(Key + "_holder", "");

        public void CheckRecord(Boxer boxer, int value)
        {
            if (boxer == null)
                return;
            if (HasValue && (LowerIsBetter ? value >= Value : value <= Value))
                return;
            if (!HasValue && !LowerIsBetter && value <= 0)
                return;

            PlayerPrefs.SetInt(Key + "_value", value);
            PlayerPrefs.SetString(Key + "_holder", boxer.GetFullName());
            PlayerPrefs.Save();
            GameData.SetOfficeRecordStar(true);
            Debug.Log("New record, " + Name + ": " + value + " by " + boxer.GetFullName());
        }
    }
}
