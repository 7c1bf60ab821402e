/*
 * Three rarity grades of a trinket, numbered 0 to 2 in declared order.
 */
namespace jalnenia
{
    public enum TrinketRarity
    {
        Common,
        Rare,
        Masterwork
    }
}
