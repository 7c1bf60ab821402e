namespace jalnenia
{
    /// <summary>
    /// The office secretary. Hired and working, she scouts the next opponent before a fight.
    /// </summary>
    public class Secretary : Staff
    {
        /// <summary>
        /// The scouting report: the boxer's seven attributes, strongest and weakest named.
        /// </summary>
        public static string RevealStats(Boxer boxer)
        {
            return $"{boxer.GetFullName()} ({boxer.GetBoxerRank()}) is strongest in {boxer.GetHighestStatType()} and weakest in {boxer.GetLowestStatType()}. " +
                   StatsLine(boxer);
        }

        public static string StatsLine(Boxer boxer)
        {
            return $"Strength {boxer.GetStrength():0}, Blocking {boxer.GetBlocking():0}, Endurance {boxer.GetEndurance():0}, " +
                   $"Footwork {boxer.GetFootwork():0}, Accuracy {boxer.GetAccuracy():0}, Speed {boxer.GetSpeed():0}, Technique {boxer.GetTechnique():0}";
        }
    }
}
