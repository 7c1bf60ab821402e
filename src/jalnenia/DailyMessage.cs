namespace jalnenia
{
    using System;

    /// <summary>
    /// One message queued for the start of a day. A message built with a cost is a payment
    /// (a staff contract to extend or terminate); the others are alerts or yes/no prompts.
    /// </summary>
    public class DailyMessage
    {
        public string title;
        public string message;
        public string confirmText;
        public string declineText;
        public int cost;
        public bool isPayment;
        public bool isMultipleChoice;
        public Action<bool> onResult;
        public Staff tempStaff;

        public DailyMessage(string title, string message, bool isMultipleChoice, string confirmText, string declineText, Action<bool> onResult)
        {
            this.title = title;
            this.message = message;
            this.isMultipleChoice = isMultipleChoice;
            this.confirmText = confirmText;
            this.declineText = declineText;
            this.onResult = onResult;
        }

        public DailyMessage(int cost, string title, string message, string confirmText, string declineText, Action<bool> onResult)
        {
            this.cost = cost;
            this.title = title;
            this.message = message;
            this.confirmText = confirmText;
            this.declineText = declineText;
            this.onResult = onResult;
            isPayment = true;
        }
    }
}
