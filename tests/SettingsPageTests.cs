/*
 * Opens Room B's settings page through the list settings links as a given login. The tests check
 * that a web administrator's saved values are shown again and applied to new reservations, and
 * that Cancel stores nothing. They also check that invalid values are reported and not kept, and
 * that other users are sent to the access denied page.
 */
using System;
using Xunit;

namespace Beltaza.MeetingRooms.Tests
{
    /// <summary>The room settings page of Room B, reached from its list settings page.</summary>
    [Collection("Site")]
    public class SettingsPageTests
    {
        private static Browser OpenSettings(string login)
        {
            Browser browser = new Browser(login);
            browser.Open("/Lists/Room%20B/AllItems.aspx");
            browser.Open(browser.Link("List settings"));
            browser.Open(browser.Link("Beltaza Meeting Rooms Settings menu item."));
            return browser;
        }

        [Fact]
        public void WebAdminStoresRoomSettingsThatTheReservationCheckApplies()
        {
            Browser admin = OpenSettings("admin");
            Assert.Contains("Reservation start hour", admin.Html);
            // Saves 11:00-14:00, five days ahead, with "user" as the administrative user. A
            // successful save returns to the list settings page.
            admin.Submit("OK", "startingReservationHour$Time", "11:00", "endingReservationHour$Time", "14:00", "txtAvailableFutureDates", "5", "administrativeUsers$Accounts", "user");
            Assert.Contains("/_layouts/listedit.aspx?List=", admin.Url.ToString());

            admin = OpenSettings("admin");
            // Cancel with a changed start hour must leave the stored 11:00 in place, as the
            // reopened page shows.
            admin.Submit("Cancel", "startingReservationHour$Time", "12:00");
            admin = OpenSettings("admin");
            Assert.Equal("11:00", admin.Value("startingReservationHour$Time"));
            Assert.Equal("14:00", admin.Value("endingReservationHour$Time"));
            Assert.Equal("5", admin.Value("txtAvailableFutureDates"));
            Assert.Equal("user", admin.Value("administrativeUsers$Accounts"));

            string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd ");
            admin.Open("/Lists/Room%20B/NewForm.aspx");
            // admin is not among the administrative users just stored, so the 11:00 start applies
            // to this 10:00 booking.
            admin.Submit("SaveButton", "ItemTitle$Value", "Early", "BeltazaMeetingRoomsRsvfrom$Value", day + "10:00", "BeltazaMeetingRoomsRsvto$Value", day + "11:00");
            Assert.Contains("Valid reservation intervals: 11:00 - 14:00.", admin.Html);
        }

        [Fact]
        public void InvalidSettingsShowTheirErrorsAndAreNotStored()
        {
            Browser admin = OpenSettings("admin");
            // A start after the end is refused and the page stays on Settings.aspx. A fresh
            // session confirms that 14:00 was not stored.
            admin.Submit("OK", "startingReservationHour$Time", "14:00", "endingReservationHour$Time", "11:00");
            Assert.Contains("Incorrect reservation values.", admin.Html);
            Assert.Contains("Settings.aspx", admin.Url.ToString());
            Assert.NotEqual("14:00", OpenSettings("admin").Value("startingReservationHour$Time"));

            // The browser is still on the settings form, so each further Submit posts that form
            // again.
            admin.Submit("OK", "txtAvailableFutureDates", "x");
            Assert.Contains("The specified value must be an integer.", admin.Html);
            admin.Submit("OK", "txtAvailableFutureDates", "-1");
            Assert.Contains("The specified value must be a positive integer.", admin.Html);
            // Only the message for the current value shows; the integer error caused by "x" is
            // gone.
            Assert.DoesNotContain("The specified value must be an integer.", admin.Html);
        }

        [Fact]
        public void OtherUsersAreSentToTheAccessDeniedPage()
        {
            Browser user = OpenSettings("user");
            Assert.Contains("/_layouts/AccessDenied.aspx?Source=", user.Url.ToString());
            Assert.DoesNotContain("Reservation start hour", user.Html);
        }
    }
}
