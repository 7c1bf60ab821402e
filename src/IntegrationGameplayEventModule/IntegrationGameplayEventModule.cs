namespace IntegrationGameplayEventModule
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Muxy.GameLink.Model.Events;
    using jalnenia;

    // The TwitchEventData is used to communicate miscellaneous data between your TriggerEvent function and the
    // Twitch API when it triggers.
    public class TwitchEventData : Object
    {
        public string userName;
        public string userId;
        public int choiceIndex;
    }

    //  A generic Event data used to pull important informations out
    public class SampleMuxyApiData
    {
        public string sku;
        public string redeemerUsername;
        public string redeemerID;
    }
    public class SampleTwitchLibApiData
    {
        public string twitchEventName;
        public string redeemerUsername;
    }

    // The event mediator receives event data from Twitch alongside the custom data object.
    public class EventMediator : MonoBehaviour
    {
        // All added event defintions are stored here
        public List<IntegrationEventDefinition> eventDefinitions;

        [SerializeField] private TournamentSO[] tournaments;

        /// <summary>
        /// Singleton; a second mediator destroys its whole GameObject in Awake.
        /// </summary>
        public static EventMediator instance { get; private set; }

        private void Awake()
        {
            if (instance == null)
                instance = this;
            else
                GameObject.Destroy(this.gameObject);
        }

        public void ReceiveTwitchLibEventData(SampleTwitchLibApiData twitchApiData)
        {
            bool foundDay = false;

            LocalDate foundDate = new LocalDate();

            // Each event definition registered for this Twitch event runs, logged in the events UI.
            foreach (IntegrationEventDefinition definition in eventDefinitions.Where(d => d.twitchEventName == twitchApiData.twitchEventName))
            {
                definition.TriggerEvent(twitchApiData);
                if (EventsUI.instance != null)
                    EventsUI.instance.UpdateEventsLog(twitchApiData.twitchEventName, "Twitch");
            }

            // When the opponent toggle is off, every event just raises the alert and goes on to
            // reconnect.
            if (!App.MuxyManager.IsOpponentPollActive)
            {
                Debug.Log("Toggle is off");
                App.AlertManager.ShowAlert("Play As Opponent", "Play As Opponent is currently toggled off", "Continue", null, null);
            }
            else if (twitchApiData.twitchEventName == "Play As Opponent")
            {
                LocalDate startDate = new LocalDate(GameData.GetCurrentDate().Day, GameData.GetCurrentDate().Month, GameData.GetCurrentDate().Year);

                List<LocalDate> datesScheduled = new List<LocalDate>();

                int minDays = 3;
                int maxDays = 10;
                // LocalDate rolls day numbers past the month's end into the next month, so the
                // window is 3 to 10 days ahead, e.g. day 25 gives day 28 to the next month's day 7.
                LocalDate timeMin = new LocalDate(startDate.Day + minDays, startDate.Month, startDate.Year);
                LocalDate timeMax = new LocalDate(startDate.Day + maxDays, startDate.Month, startDate.Year);

                // Recurring fights, calendar entries and tournaments are all taken between timeMin
                // and timeMax by date, across a month's end.
                datesScheduled = App.GameManager.RecurringFights.Where(f => f.date >= timeMin && f.date <= timeMax)
                    .Select(f => new LocalDate(f.date.Day, f.date.Month, f.date.Year)).ToList();

                //Fetch all scheduled tournament dates
                foreach (TournamentSO tournament in tournaments)
                {
                    foreach (var day in tournament.GetAllOccurrencesBetween(timeMin, timeMax).ToArray())
                    {
                        datesScheduled.Add(day);
                    }
                }

                // Also checks for fight events scheduled by the player
                List<LocalDate> onDemandFightDates = GameData.GetCalendar().Where(f => f.date >= timeMin && f.date <= timeMax)
                .Select(f => new LocalDate(f.date.Day, f.date.Month, f.date.Year)).ToList();
                datesScheduled.AddRange(onDemandFightDates);

                for (int i = startDate.Day + minDays; i <= startDate.Day + maxDays; i++)
                {
                    LocalDate scheduledDay = new LocalDate(i, startDate.Month, startDate.Year);
                    // Contains relies on LocalDate equality; new instances are built for each
                    // comparison.
                    if (!datesScheduled.Contains(scheduledDay))
                    {
                        foundDate = scheduledDay;
                        foundDay = true;
                        break;
                    }
                }

                if (foundDay)
                {
                    bool booked = false;
                    foreach (Boxer boxer in GameData.GetOwnedBoxers())
                    {
                        // Only the first owned boxer who is free that day gets the fight; the loop
                        // breaks after booking.
                        if (!boxer.IsScheduledForFight(foundDate))
                        {
                            App.MuxyManager.AddTwitchOpponent(twitchApiData.redeemerUsername);
                            GameData.AddCalendarEvent(new CalendarEvent(foundDate, CalendarEventType.FightEvent, new Fight(FightType.TwitchExhibition, boxer.GetId(), false)));
                            boxer.AddScheduleForFight(foundDate);

                            //Automatically add a fight day in the boxer's schedule (overrides if a workout has been scheduled)
                            int daysFromNow = foundDate.GetElapsedDays - startDate.GetElapsedDays;

                            //If the fight is less than 7 days from now, sync the boxer's schedule
                            if (daysFromNow < Boxer.DAYS_IN_SCHEDULE)
                            {
                                // Find the boxer's scheduled trainings
                                Training[] scheduled = boxer.GetScheduledTrainings();

                                // If the boxer has scheduled trainings, then update the corresponding day
                                if (scheduled != null)
                                {
                                    // daysFromNow counts days across a month's end, so it is 3 to 6 here
                                    // and the schedule must hold at least seven entries, one per day from today.
                                    scheduled[daysFromNow].workout = WorkoutType.FightDay;
                                }

                                // Save the changes back to the boxer object
                                boxer.SetTrainingsSchedule(scheduled);
                            }

                            Debug.Log("Booked successfully");
                            App.AlertManager.ShowAlert("Viewer Opponent", $"A match has been scheduled against {twitchApiData.redeemerUsername} in {daysFromNow} days.", "Continue");
                            booked = true;
                            break;
                        }
                        else
                        {
                            Debug.Log("Boxer is already booked");
                        }
                    }
                    // Only a fight that was scheduled is announced.
                    if (booked)
                        App.AlertManager.ShowAlert("Play As Opponent", "A fight has been booked by a Twitch viewer", "Continue", null, null, false, true);
                }
                else
                {
                    App.AlertManager.ShowAlert("Play As Opponent", $"The entire month is currently busy, try again later", "Continue", null, null, false, true);
                }
            }

            // Runs on every path, including when the toggle is off or the event name does not
            // match.
            TwitchApiAuth.Instance.Reconnect();
        }
    }
}
