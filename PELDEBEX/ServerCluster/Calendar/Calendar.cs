/*
 * Gathers calendar entries for the search index. GetCalendarsForIndex reads the index columns
 * through ItemIndexQueries, then fills each entry's participant list with a second query per
 * entry. GetAllRequireIndexCalendarIds and UpdateIndexField hand the Calendar table and item type
 * to the same ItemIndexQueries helpers.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Calendar
{
    public enum CalendarType { Appointment, Meeting, Event }

    public enum MeetingStatus { None, Tentative, Accepted, Declined, Cancelled }

    /// <summary>A participant of a calendar entry (CVcalendarId).</summary>
    [Serializable]
    [Item("Participant")]
    public class Participant : ObjectBase<Participant>
    {
        /// <summary>
        /// Links the participant to its calendar entry by id; GetCalendarsForIndex queries this
        /// column.
        /// </summary>
        [Field("CVcalendarId")] public Guid CalendarId { get; set; }
        [Field("CVemail")] public string Email { get; set; }
        [Field("CVname")] public string Name { get; set; }
        [Field("CVstatus")] public string Status { get; set; }
    }

    /// <summary>The columns of a calendar entry that the search index reads, with its participants.</summary>
    [Serializable]
    [Item("CalendarIndex")]
    public class CalendarIndex : ItemIndexRow
    {
        [Field("CVcalendarType")] public string CalendarType { get; set; }
        [Field("CVsubject")] public string Subject { get; set; }
        [Field("CVlocation")] public string Location { get; set; }
        [Field("CVstartTime")] public DateTime StartTime { get; set; }
        [Field("CVendTime")] public DateTime EndTime { get; set; }
        [Field("CVcreatedOn")] public DateTime CreatedOn { get; set; }
        [Field("CVmodifiedOn")] public DateTime ModifiedOn { get; set; }
        [Field("CVorganizer")] public string Organizer { get; set; }
        [Field("CVmeetingStatus")] public string MeetingStatus { get; set; }
        [Field("CVownerId")] public Guid OwnerId { get; set; }
        /// <summary>
        /// Carries no [Field], so TypeInfo maps no column to it; GetCalendarsForIndex fills it
        /// after the rows load.
        /// </summary>
        public IList<Participant> Participants { get; set; }
    }

    public static class CalendarOps
    {
        public static IList<CalendarIndex> GetCalendarsForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // Hands the Calendar table and its CVbinaryFileId column to ItemIndexQueries.From, and
            // selects the file columns alongside every column of T.
            IList<CalendarIndex> calendars = ItemIndexQueries.ForIndex<CalendarIndex>(access,
                "SELECT T.*, " + ItemIndexQueries.FileColumns + " " + ItemIndexQueries.From("Calendar", "CVbinaryFileId"), indexUpdate);
            // Runs one participant query per entry, even for entries without participants. Removed
            // participants, where CVisRemoved is not 0, are left out.
            foreach (CalendarIndex calendar in calendars)
            {
                Parameters parameters = new Parameters();
                parameters.Add("@calendarId", calendar.Id);
                calendar.Participants = EntityDao<Participant>.LoadAll(access, "SELECT * FROM Participant WHERE CVcalendarId=@calendarId AND CVisRemoved=0", parameters);
            }
            return calendars;
        }

        public static IList<Guid> GetAllRequireIndexCalendarIds(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Calendar", ItemType.Calendar.ToString()); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Calendar", id); }
    }
}
