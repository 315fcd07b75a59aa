/*
 * Books reservations for tomorrow through the room list forms, then reads the home page Gantt web
 * part's JSON source and checks rooms, labels, colours, links and the hour range. Moving the date
 * picker away and back, and refreshing after another user books, show that the chart is rebuilt
 * from the lists on each postback.
 */
using System;
using System.Linq;
using Beltaza.MeetingRooms.Controls;
using Beltaza.MeetingRooms.Model;
using Xunit;

namespace Beltaza.MeetingRooms.Tests
{
    /// <summary>The Gantt view web part on the example site's home page, with Room A in #FF9900 and Room B in an invalid colour.</summary>
    [Collection("Site")]
    public class GanttViewTests
    {
        private static void Book(Browser browser, string room, string title, int fromHour, int toHour)
        {
            // The trailing space lets the hour be appended directly, e.g. 10 gives "yyyy-MM-dd
            // 10:00"; an hour below 10 would get no leading zero.
            string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd ");
            browser.Open("/Lists/" + room + "/NewForm.aspx");
            browser.Submit("SaveButton", "ItemTitle$Value", title, "BeltazaMeetingRoomsRsvfrom$Value", day + fromHour + ":00", "BeltazaMeetingRoomsRsvto$Value", day + toHour + ":00");
        }

        private static GanttModel Chart(Browser browser)
        {
            // The chart data travels in the page as JSON in the ganttSource field, so the test
            // checks the model rather than the drawn bars.
            return GanttViewControl.DeserializeFromJson<GanttModel>(browser.Value("ganttSource"));
        }

        [Fact]
        public void NextDayShowsEachRoomsReservationsAndThePickerAndRefreshRebuildIt()
        {
            Browser user = new Browser("user");
            Book(user, "Room%20A", "Standup", 10, 11);
            Book(user, "Room%20A", "Review", 13, 14);
            Book(user, "Room%20B", "Call", 12, 13);

            user.Open("/");
            user.Submit("rightButton.x");
            GanttModel chart = Chart(user);
            Assert.Equal(new[] { "Room A", "Room B" }, chart.MeetingRooms.Select(r => r.name));
            // Sorting descending puts "Standup" before "Review", so the check does not depend on
            // the order the web part returns the items in.
            Assert.Equal(new[] { "Standup", "Review" }, chart.MeetingRooms[0].values.Select(m => m.label).OrderByDescending(l => l));
            Assert.All(chart.MeetingRooms[0].values, m => Assert.Equal("#FF9900", m.customClass));
            MeetingModel call = Assert.Single(chart.MeetingRooms[1].values);
            Assert.Equal("#CCCCCC", call.customClass);
            Assert.StartsWith("/Lists/Room B/DispForm.aspx?ID=", call.url);
            // The bookings run from 10:00 to 14:00, and the expected range is one hour wider on
            // each side: 9 to 15.
            Assert.Equal(9, chart.StartingHour);
            Assert.Equal(15, chart.EndingHour);

            user.Submit("__EVENTTARGET=currentDate$Date", "currentDate$Date", DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"));
            Assert.All(Chart(user).MeetingRooms, r => Assert.Empty(r.values));

            user.Submit("__EVENTTARGET=currentDate$Date", "currentDate$Date", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            // The new 13:00-14:00 booking only touches Room B's 12:00-13:00 call, so it is stored
            // and the refresh must show two items.
            Book(new Browser("admin"), "Room%20B", "Interview", 13, 14);
            user.Submit("refreshButton.x");
            Assert.Equal(2, Chart(user).MeetingRooms[1].values.Count);
        }
    }
}
