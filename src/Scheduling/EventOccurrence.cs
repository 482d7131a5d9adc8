/*
 * Pairs a scheduled event with the day it falls on; occurrences compare only by the event's start
 * time of day, so Day plays no part in ordering.
 */
using System;

namespace TALDEZA.TaldeTro.Scheduling
{
    public class EventOccurrence : IComparable
    {
        public Event Event { get; set; }
        public DateTime Day { get; set; }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj == this)
                return 0;

            EventOccurrence ev = obj as EventOccurrence;
            if (ev != null)
                return Event.StartDate.TimeOfDay.CompareTo(ev.Event.StartDate.TimeOfDay);

            return -1;
        }
        #endregion
    }
}
