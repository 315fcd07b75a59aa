/*
 * Drives the Room A forms through a browser session. Opening the new form from the day view, or
 * with CalendarTime and a Source that carries CalendarDate, presets both reservation dates, while
 * a plain new form leaves them empty. A second test shows that a saved reservation appears in the
 * day view and that refused saves, new or edited, change nothing.
 */
using System;
using System.Globalization;
using Xunit;

namespace Beltaza.MeetingRooms.Tests
{
    /// <summary>The example site's list forms, as a user works them; every web test runs in this collection, one at a time.</summary>
    [Collection("Site")]
    public class ListFormTests
    {
        /// <summary>
        /// Computed once, when the class is first used, in the yyyy-MM-dd form that the reservation
        /// fields display.
        /// </summary>
        private static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        [Fact]
        public void NewFormOpenedFromTheDayViewPresetsTheReservationDates()
        {
            // The day view's CalendarDate takes MM/dd/yyyy, and the invariant culture keeps the
            // slashes whatever the machine's culture.
            string calendarDate = DateTime.Today.AddDays(1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            Browser user = new Browser("user");
            user.Open("/Lists/Room%20A/AllItems.aspx?CalendarDate=" + calendarDate);
            user.Open(user.Link("11:00"));
            Assert.Equal(Tomorrow + " 11:00", user.Value("BeltazaMeetingRoomsRsvfrom$Value"));
            Assert.Equal(Tomorrow + " 11:00", user.Value("BeltazaMeetingRoomsRsvto$Value"));

            // This URL gives only a time, so the expected tomorrow date can come only from the
            // CalendarDate inside the escaped Source.
            user.Open("/Lists/Room%20A/NewForm.aspx?CalendarTime=12:00&Source=" + Uri.EscapeDataString("/Lists/Room A/AllItems.aspx?CalendarDate=" + calendarDate));
            Assert.Equal(Tomorrow + " 12:00", user.Value("BeltazaMeetingRoomsRsvfrom$Value"));

            user.Open("/Lists/Room%20A/NewForm.aspx");
            Assert.Null(user.Value("BeltazaMeetingRoomsRsvfrom$Value"));
            Assert.Null(user.Value("BeltazaMeetingRoomsRsvto$Value"));
        }

        [Fact]
        public void SavedReservationIsShownByTheViewAndEditsAreChecked()
        {
            string day = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");
            string view = "/Lists/Room%20A/AllItems.aspx?CalendarDate=" + DateTime.Today.AddDays(2).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            Browser user = new Browser("user");
            user.Open("/Lists/Room%20A/NewForm.aspx");
            user.Submit("SaveButton", "ItemTitle$Value", "Too early", "BeltazaMeetingRoomsRsvfrom$Value", day + " 09:00", "BeltazaMeetingRoomsRsvto$Value", day + " 10:30");
            Assert.Contains("In the trial version this interval is between 10:00 and 15:00.", user.Html);

            user.Open("/Lists/Room%20A/NewForm.aspx");
            user.Submit("SaveButton", "ItemTitle$Value", "Planning", "BeltazaMeetingRoomsRsvfrom$Value", day + " 10:00", "BeltazaMeetingRoomsRsvto$Value", day + " 11:00");
            user.Open(view);
            Assert.Contains("Planning</a>", user.Html);
            // The 09:00 start lies before the trial window, so that item was never stored.
            Assert.DoesNotContain("Too early", user.Html);

            user.Open(user.Link("edit"));
            // Only the end field is posted. 16:00 is past the 15:00 trial limit, and the view
            // below still shows the old 10:00-11:00 interval.
            user.Submit("SaveButton", "BeltazaMeetingRoomsRsvto$Value", day + " 16:00");
            Assert.Contains("In the trial version this interval is between 10:00 and 15:00.", user.Html);
            user.Open(view);
            Assert.Contains("10:00-11:00", user.Html);
        }
    }
}
