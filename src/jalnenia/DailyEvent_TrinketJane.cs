namespace jalnenia
{
    /// <summary>
    /// Jane drops by with a masterwork trinket, added to the owned trinkets unpresented so the
    /// office shows it.
    /// </summary>
    public class DailyEvent_TrinketJane : DailyEvent
    {
        public DailyEvent_TrinketJane()
            : base("TrinketJane", "Jane's Gift",
                  "Jane, an old friend of the gym, drops by with a rare trinket for your boxers.", 1)
        {
        }

        protected override void OnActivated()
        {
            GameData.AddTrinket(Trinket.Generate(TrinketRarity.Masterwork));
        }
    }
}
