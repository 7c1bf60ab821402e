namespace jalnenia
{
    using System.Globalization;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The office's date and cash display.
    /// </summary>
    public class DateCurrencyUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text dateText;
        [SerializeField] private TMP_Text cashText;

        public void UpdateDate()
        {
            dateText.text = FormatDate(GameData.GetCurrentDate());
            cashText.text = "$" + FormatCash(GameData.GetCash());
        }

        /// <summary>
        /// The cash in the game language's culture, as "1,000" in English and "1.000" in Spanish.
        /// </summary>
        public static string FormatCash(int cash)
        {
            return cash.ToString("N0", CultureInfo.GetCultureInfo(LocalizationManager.GetCultureInfo()));
        }

        /// <summary>
        /// The date as "January 1, Year 1": months 0-11 take the calendar's month names.
        /// </summary>
        public static string FormatDate(LocalDate date)
        {
            string month = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(date.Month + 1);
            return $"{LocalizationManager.RealtimeTextLocalization(month)} {date.Day}, {LocalizationManager.RealtimeTextLocalization("Year")} {date.Year}";
        }
    }
}
