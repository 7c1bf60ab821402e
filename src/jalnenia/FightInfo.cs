namespace jalnenia
{
    /// <summary>
    /// Texts describing a tournament for the booking screens.
    /// </summary>
    public class FightInfo
    {
        public string fightName;
        public string fightDescription;
        public string fightType;
        public string fightTier;
    }
}
