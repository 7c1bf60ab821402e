namespace jalnenia
{
    /// <summary>
    /// A local business sends a trinket of the commonest rarity, added unpresented so the office
    /// shows it.
    /// </summary>
    public class LocalPartnership : DailyEvent
    {
        public LocalPartnership()
            : base("LocalPartnership", "Local Partnership",
                  "A local business partners with your agency and sends a trinket as a gift.", 1)
        {
        }

        protected override void OnActivated()
        {
            GameData.AddTrinket(Trinket.Generate(default(TrinketRarity)));
        }
    }
}
