/*
 * Describes a recurring tournament whose first date comes from the day, month and year fields and
 * then repeats every interval days. Each occurrence query rebuilds firstOccurrence from those
 * fields and steps through LocalDate elapsed-day counts in interval-sized increments. Qualifies
 * gates entry on qualifyingTournament. GetFightInfo builds display labels from the type and
 * difficulty. EnemyTier sets a difficulty-based floor on the opponent tier.
 */
using System.Collections.Generic;
using UnityEngine;


namespace jalnenia
{
  [CreateAssetMenu(fileName = "Tournament", menuName = "ScriptableObjects/Tournament")]
  public class TournamentSO : ScriptableObject
  {
    [SerializeField] protected string tournamentName;
    [SerializeField] protected string tournamentDescription;
    [SerializeField] protected FightType fightType;
    [SerializeField] protected TournamentType tournamentType;
    [SerializeField] protected Difficulty difficulty;
    [SerializeField] protected int firstOccurenceDay;
    [SerializeField] protected int firstOccurenceMonth;
    [SerializeField] protected int firstOccurenceYear;
    /// <summary>
    /// Interval is in days and must be above zero: the modulo and division below throw on zero, and
    /// GetAllOccurrences would return one date forever. A new asset starts at one day.
    /// </summary>
    [SerializeField, Range(1, 360)] protected int interval = 1;
    /// <summary>
    /// A null, empty or single-space value means anyone qualifies. "None" admits only boxers with
    /// no tournament win. Any other value names a tournament the boxer must have won.
    /// </summary>
    [SerializeField] protected string qualifyingTournament;

    public string TournamentName => tournamentName;
    public string TournamentDescription => tournamentDescription;
    public FightType FightType => fightType;
    public Difficulty Difficulty => difficulty;
    /// <summary>
    /// Set only by the occurrence methods, so FirstOccurrence keeps its default value until one of
    /// them runs.
    /// </summary>
    protected LocalDate firstOccurrence;
    public LocalDate FirstOccurrence => firstOccurrence;
    public int Interval => interval;
    public string QualifyingTournament => qualifyingTournament;

    /// <summary>
    /// The sequence never ends, so callers must bound it. Because the method is lazy,
    /// firstOccurrence is assigned only when enumeration starts.
    /// </summary>
    public IEnumerable<LocalDate> GetAllOccurrences()
    {
      // Find first occurrence
      firstOccurrence = new LocalDate(firstOccurenceDay, firstOccurenceMonth, firstOccurenceYear);

      int j = 0;
      while (true)
      {
        // The j-th occurrence adds interval × j, e.g. 21 for interval 7 and j = 3.
        yield return firstOccurrence + interval * j;
        j++;
      }
    }

    /// <summary>
    /// The loop starts on the occurrence grid at or below start. With the first occurrence at day
    /// 100, interval 7 and start at day 120: 20 / 7 = 2, giving day 114, which is skipped as
    /// earlier than start, then days 121, 128 and so on up to end. Integer division truncates
    /// toward zero, so with start at day 90 it begins at day 93 and yields that date.
    /// </summary>
    public IEnumerable<LocalDate> GetAllOccurrencesBetween(LocalDate start, LocalDate end)
    {
      // Find first occurrence
      firstOccurrence = new LocalDate(firstOccurenceDay, firstOccurenceMonth, firstOccurenceYear);

      // Find all occurrences between startDate and endDate
      int i = ((start.GetElapsedDays - firstOccurrence.GetElapsedDays) / interval) * interval + firstOccurrence.GetElapsedDays;
      while (true)
      {
        LocalDate localDate = new LocalDate
        {
          elapsedDays = i
        };

        // Breaks the while loop if exceeds end date
        if (localDate > end) break;
        if (localDate >= start) yield return localDate;

        i += interval;
      }
    }

    /// <summary>
    /// The difference must be a whole number of intervals. C# % keeps the sign of the difference,
    /// so a date one interval before the first occurrence (day 93 for day 100, interval 7) also
    /// returns true.
    /// </summary>
    public bool OccursOnDate(LocalDate localDate)
    {
      // Find first occurrence
      firstOccurrence = new LocalDate(firstOccurenceDay, firstOccurenceMonth, firstOccurenceYear);

      // Check if event occurs on this date
      if ((localDate.GetElapsedDays - firstOccurrence.GetElapsedDays) % interval == 0)
      {
        return true;
      }

      return false;
    }

    public virtual bool Qualifies(Boxer boxer)
    {
      return qualifyingTournament switch
      {
        null or "" or " " => true,
        "None" => !boxer.HasWonAnyTournament(),
        _ => boxer.HasWonTournament(qualifyingTournament)
      };
    }

    /// <summary>
    /// Enum values not listed below leave the matching label empty.
    /// </summary>
    public virtual FightInfo GetFightInfo()
    {
      string fightTier = "";
      string fightType = "";

      switch (tournamentType)
      {
        case TournamentType.Sponsored:
          fightType = "Sponsored";
          break;
        case TournamentType.BLOJ:
          fightType = "Boxing League of Juniors";
          break;
        case TournamentType.GBCS:
          fightType = "Global Boxing Confederation Series";
          break;
        case TournamentType.OneOffs:
          fightType = "One-offs";
          break;
        case TournamentType.Seasonal:
          fightType = "Seasonal";
          break;
      }

      switch (difficulty)
      {
        case Difficulty.Easy:
          fightTier = "Amateur~Bronze";
          break;
        case Difficulty.Medium:
          fightTier = "Novice~Silver";
          break;
        case Difficulty.Hard:
          fightTier = "Bronze~Gold";
          break;
        case Difficulty.VeryHard:
          fightTier = "Silver~World Class";
          break;
      }

      return new FightInfo
      {
        fightName = TournamentName,
        fightDescription = TournamentDescription,
        fightType = fightType,
        fightTier = fightTier
      };
    }

    /// <summary>
    /// Passes the boxer's rank as an int, with a floor of 1 to 4 by difficulty, to Mathn.AtLeast
    /// and casts the result back to BoxerTier. Any other difficulty throws.
    /// </summary>
    public virtual BoxerTier EnemyTier(Boxer boxer)
    {
      return difficulty switch
      {
        Difficulty.Easy => (BoxerTier)NoxLibrary.Mathn.AtLeast((int)boxer.GetBoxerRank(), 1),
        Difficulty.Medium => (BoxerTier)NoxLibrary.Mathn.AtLeast((int)boxer.GetBoxerRank(), 2),
        Difficulty.Hard => (BoxerTier)NoxLibrary.Mathn.AtLeast((int)boxer.GetBoxerRank(), 3),
        Difficulty.VeryHard => (BoxerTier)NoxLibrary.Mathn.AtLeast((int)boxer.GetBoxerRank(), 4),
        _ => throw new System.ArgumentOutOfRangeException($"TournamentSO.Difficulty out of range: {difficulty}"),
      };
    }

    /// <summary>
    /// Each value is turned into a display label in GetFightInfo.
    /// </summary>
    protected enum TournamentType
    {
      Sponsored,
      BLOJ,
      GBCS,
      OneOffs,
      Seasonal
    }
  }
}
