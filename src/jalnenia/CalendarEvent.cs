using System;

namespace jalnenia
{
    /// <summary>
    /// One booked day on the career calendar: a fight, or a day of skill or stat training.
    /// </summary>
    [Serializable]
    public class CalendarEvent
    {
        public LocalDate date;
        public CalendarEventType calendarEvent;
        public Fight fight;

        private CalendarEvent()
        {
        }

        public CalendarEvent(LocalDate date, CalendarEventType type)
        {
            this.date = date;
            calendarEvent = type;
        }

        public CalendarEvent(LocalDate date, CalendarEventType type, Fight fight)
        {
            this.date = date;
            calendarEvent = type;
            this.fight = fight;
        }
    }
}
