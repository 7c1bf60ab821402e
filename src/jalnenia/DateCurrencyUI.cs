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
            cashText.text = "$" + GameData.GetCash().ToString("N0", CultureInfo.GetCultureInfo(LocalizationManager.GetCultureInfo()));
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
