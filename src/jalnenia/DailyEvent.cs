namespace jalnenia
{
    /// <summary>
    /// An event that may start a day. Name and Description are what the player (and a Muxy poll,
    /// as "Name_Description") reads; Identifier is the code's key. An activated event stays
    /// active for its duration in days, counted from the day it started, unless its effect is
    /// used up earlier (ResetSavedData). The state is kept in the career save.
    /// </summary>
    public abstract class DailyEvent
    {
        private const string SaveKeyPrefix = "DailyEvent_";

        public string Name { get; }
        public string Description { get; }
        public string Identifier { get; }

        private readonly int durationDays;

        protected DailyEvent(string identifier, string name, string description, int durationDays)
        {
            Identifier = identifier;
            Name = name;
            Description = description;
            this.durationDays = durationDays;
        }

        private string SaveKey => SaveKeyPrefix + Identifier;

        /// <summary>
        /// Active from the day it started until its duration has passed (a one-day event ends
        /// with the day it started).
        /// </summary>
        public bool IsActive()
        {
            int activeUntil = GameData.GetScenarioData(SaveKey);
            return activeUntil > 0 && GameData.GetCurrentDate().GetElapsedDays < activeUntil;
        }

        public void ResetSavedData()
        {
            GameData.SetScenarioData(SaveKey, 0);
        }

        /// <summary>
        /// Whether the event can start today: an agency with boxers, and the event not already
        /// running.
        /// </summary>
        public virtual bool Qualifies()
        {
            return GameData.GetOwnedBoxers().Count > 0 && !IsActive();
        }

        public void Activate()
        {
            GameData.SetScenarioData(SaveKey, GameData.GetCurrentDate().GetElapsedDays + durationDays);
            OnActivated();
        }

        protected virtual void OnActivated()
        {
        }
    }
}
