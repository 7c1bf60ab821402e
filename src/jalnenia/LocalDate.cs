using System;

namespace jalnenia
{
    /// <summary>
    /// A game date: 28-day months, 12 months a year. Stored as the days elapsed since day 0; days
    /// run 1-28 and months 0-11, so elapsed day 36 is month 1, day 8. The constructor normalizes
    /// days past the month's end into the following months. Compared by value.
    /// </summary>
    [Serializable]
    public class LocalDate
    {
        public const int DAYS_PER_MONTH = 28;
        public const int MONTHS_PER_YEAR = 12;
        public const int DAYS_PER_YEAR = DAYS_PER_MONTH * MONTHS_PER_YEAR;

        public int elapsedDays;

        public LocalDate()
        {
        }

        public LocalDate(int day, int month, int year)
        {
            elapsedDays = (year * MONTHS_PER_YEAR + month) * DAYS_PER_MONTH + day;
        }

        public int Day => (elapsedDays - 1) % DAYS_PER_MONTH + 1;
        public int Month => (elapsedDays - 1) / DAYS_PER_MONTH % MONTHS_PER_YEAR;
        public int Year => (elapsedDays - 1) / DAYS_PER_YEAR;
        public int GetElapsedDays => elapsedDays;

        public LocalDate GetDeepCopy()
        {
            return new LocalDate { elapsedDays = elapsedDays };
        }

        /// <summary>
        /// The same number of days after a fixed start, so differences between dates are exact.
        /// </summary>
        public DateTime ToDateTime()
        {
            return DateTime.MinValue.AddDays(elapsedDays);
        }

        public static LocalDate operator +(LocalDate d, int days)
        {
            return new LocalDate { elapsedDays = d.elapsedDays + days };
        }

        public static LocalDate operator -(LocalDate d, int days)
        {
            return new LocalDate { elapsedDays = d.elapsedDays - days };
        }

        public static LocalDate operator ++(LocalDate d)
        {
            return new LocalDate { elapsedDays = d.elapsedDays + 1 };
        }

        // A null date compares false with everything but another null (==).
        public static bool operator <(LocalDate a, LocalDate b) => a is object && b is object && a.elapsedDays < b.elapsedDays;
        public static bool operator >(LocalDate a, LocalDate b) => a is object && b is object && a.elapsedDays > b.elapsedDays;
        public static bool operator <=(LocalDate a, LocalDate b) => a is object && b is object && a.elapsedDays <= b.elapsedDays;
        public static bool operator >=(LocalDate a, LocalDate b) => a is object && b is object && a.elapsedDays >= b.elapsedDays;

        public static bool operator ==(LocalDate a, LocalDate b)
        {
            if (a is null || b is null)
                return a is null && b is null;
            return a.elapsedDays == b.elapsedDays;
        }

        public static bool operator !=(LocalDate a, LocalDate b) => !(a == b);

        public override bool Equals(object obj) => obj is LocalDate other && other.elapsedDays == elapsedDays;

        public override int GetHashCode() => elapsedDays;
    }
}
