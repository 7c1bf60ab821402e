/*
 * Turns a boxer archetype into a newly built tactics strategy. Three archetypes get a plain
 * strategy with one fixed tactic; the rest get a strategy subtype given a starting tactic and, for
 * some, extra data: two threshold and tactic pairs, or two attributes and a second tactic.
 */
using UnityEngine;

namespace jalnenia
{
    public static class TacticsManager
    {
        /// <summary>
        /// A new strategy each call, so one boxer's strategy never changes another's.
        /// </summary>
        public static TacticsStrategy GetTacticsStrategy(BoxerArchetype archetype)
        {
            switch (archetype)
            {
                case BoxerArchetype.Brawler:
                    return new TacticsStrategy(FightTactic.StayOnTheOffensive);
                case BoxerArchetype.Slugger:
                    return new TacticsStrategy(FightTactic.TakeRisks);
                case BoxerArchetype.CounterPuncher:
                    return new TacticsStrategy(FightTactic.BideYourTime);
                case BoxerArchetype.OutBoxer:
                    // Both pairs go in with the higher threshold first: 0.6 then 0.3 here, 0.5
                    // then 0.25 for Swarmer.
                    return new TacticsEnduranceStrategy(FightTactic.Balanced,
                        new EnduranceStrategySet(0.6f, FightTactic.BideYourTime),
                        new EnduranceStrategySet(0.3f, FightTactic.TakeRisks));
                case BoxerArchetype.Swarmer:
                    return new TacticsEnduranceStrategy(FightTactic.StayOnTheOffensive,
                        new EnduranceStrategySet(0.5f, FightTactic.Balanced),
                        new EnduranceStrategySet(0.25f, FightTactic.TakeRisks));
                case BoxerArchetype.Tactician:
                    return new TacticsStatsDependentStrategy(FightTactic.BideYourTime,
                        BoxerAttributes.Strength, BoxerAttributes.Blocking, FightTactic.StayOnTheOffensive);
                case BoxerArchetype.Mimic:
                    return new TacticsCopyStrategy(FightTactic.Balanced);
                case BoxerArchetype.Wildcard:
                    // The int overload of Random.Range excludes its maximum, so the cast gives a
                    // FightTactic whose underlying value is 0, 1, 2 or 3.
                    return new TacticsRandomStrategy((FightTactic)Random.Range(0, 4));
                // Any archetype without its own case gets a plain strategy fixed on Balanced.
                default:
                    return new TacticsStrategy(FightTactic.Balanced);
            }
        }
    }
}
