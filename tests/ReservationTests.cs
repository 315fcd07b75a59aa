/*
 * Runs the reservation rules in-process. Each test opens a site as a given user, activates the
 * feature, creates a room list from its template and saves items through the object model, so
 * every refusal surfaces as an SPException from Save. The tests cover the trial window, same-day
 * and ordering rules, past dates, per-room settings with their administrative-user exemption, and
 * overlaps with other items but not with the edited item itself.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Beltaza.MeetingRooms.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Xunit;

namespace Beltaza.MeetingRooms.Tests
{
    /// <summary>The feature activated on a stand-in site, reservations saved in a room list made from its template.</summary>
    public class ReservationTests
    {
        private const string Trial = "In the trial version this interval is between 10:00 and 15:00.";
        private const string Overlap = "Another event exists already for specified time.";

        /// <summary>
        /// The second SPSite argument is the acting user, which the administrative-user exemption
        /// is checked against. Single fails unless exactly one template has that name.
        /// </summary>
        private static SPList NewRoom(string user)
        {
            SPSite site = new SPSite("http://localhost", user);
            site.Features.Add(new Guid("BAED78D4-AF28-4a6b-B252-F8332F9FD087"));
            SPWeb web = site.RootWeb;
            return web.Lists[web.Lists.Add("Room A", "", web.ListTemplates.Single(t => t.Name == "BeltazaMeetingRoom"))];
        }

        /// <summary>
        /// Each date is today plus whole days and hours, so 1, 10, 1, 11 means tomorrow from 10:00
        /// to 11:00.
        /// </summary>
        private static SPListItem Save(SPListItem item, int fromDay, int fromHour, int toDay, int toHour)
        {
            item["Title"] = "Meeting";
            item["BeltazaMeetingRoomsRsvfrom"] = DateTime.Today.AddDays(fromDay).AddHours(fromHour);
            item["BeltazaMeetingRoomsRsvto"] = DateTime.Today.AddDays(toDay).AddHours(toHour);
            item.Update();
            return item;
        }

        private static string Refusal(SPListItem item, int fromDay, int fromHour, int toDay, int toHour)
        {
            // Assert.Throws fails unless an SPException itself is thrown; its message is returned
            // so the caller can compare it.
            return Assert.Throws<SPException>(() => Save(item, fromDay, fromHour, toDay, toHour)).Message;
        }

        private static void StoreSettings(SPList list, int startHour, int endHour, int days, string administrativeUser)
        {
            SettingsModel settings = new SettingsModel
            {
                StartingReservationHour = DateTime.Today.AddHours(startHour),
                EndingReservationHour = DateTime.Today.AddHours(endHour),
                NextAvailablePeriodInDays = days,
                AdministrativeUsers = new ArrayList { new PickerEntity { Key = administrativeUser } }
            };
            // The settings are written as DataContract XML into the root folder's
            // MeetingRoomProperties property. The folder Update persists them before any item is
            // saved.
            StringWriter writer = new StringWriter();
            using (System.Xml.XmlTextWriter xml = new System.Xml.XmlTextWriter(writer))
                new DataContractSerializer(typeof(SettingsModel)).WriteObject(xml, settings);
            list.RootFolder.Properties["MeetingRoomProperties"] = writer.ToString();
            list.RootFolder.Update();
        }

        [Fact]
        public void ActivatedFeatureChecksAddedAndEditedItemsOfItsLists()
        {
            SPList room = NewRoom("user");
            Assert.Equal(Trial, Refusal(room.Items.Add(), 1, 8, 1, 9));
            SPListItem stored = Save(room.Items.Add(), 1, 10, 1, 11);

            // Editing is checked too: moving the end to 16:00 passes the 15:00 limit.
            Assert.Equal(Trial, Refusal(room.Items.GetItemById(stored.ID), 1, 14, 1, 16));
            Assert.Single(room.Items);
        }

        /// <summary>
        /// The day-spanning and past-date rows stay inside 10:00-15:00, so the expected message is
        /// the only rule they break.
        /// </summary>
        [Theory]
        [InlineData(1, 11, 2, 11, "Reservation start and end date must for the same day.")]
        [InlineData(1, 12, 1, 11, "Reservation end date cannot be lower than start date.")]
        [InlineData(-1, 11, -1, 12, "Start date cannot be lower than today.")]
        [InlineData(1, 9, 1, 11, Trial)]
        public void NewReservationBreakingARuleIsRefusedWithItsMessage(int fromDay, int fromHour, int toDay, int toHour, string message)
        {
            SPList room = NewRoom("user");
            Assert.Equal(message, Refusal(room.Items.Add(), fromDay, fromHour, toDay, toHour));
            Assert.Empty(room.Items);
        }

        [Fact]
        public void RoomSettingsLimitHoursAndDaysAheadButNotForAdministrativeUsers()
        {
            SPList room = NewRoom("user");
            StoreSettings(room, 11, 14, 3, "boss");
            // 10:00 is inside the trial window but before the stored 11:00 start.
            Assert.Equal("Valid reservation intervals: 11:00 - 14:00.", Refusal(room.Items.Add(), 1, 10, 1, 11));
            // The message embeds the last allowed date with DateTime's default formatting, so the
            // test builds it the same way.
            Assert.Equal(string.Format("You can book on this date for the {0}.", DateTime.Today.AddDays(3)), Refusal(room.Items.Add(), 5, 11, 5, 12));
            Save(room.Items.Add(), 2, 11, 2, 12);
            // Day 3 itself is accepted, so the 3-days-ahead limit is inclusive.
            Save(room.Items.Add(), 3, 11, 3, 12);

            // The site is opened as "boss", who is named as the administrative user, so day 5 is
            // allowed here.
            SPList bossRoom = NewRoom("boss");
            StoreSettings(bossRoom, 11, 14, 3, "boss");
            Save(bossRoom.Items.Add(), 5, 11, 5, 12);
            Assert.Single(bossRoom.Items);
        }

        [Fact]
        public void OverlappingReservationIsRefusedWhileTouchingOneIsStored()
        {
            SPList room = NewRoom("user");
            Save(room.Items.Add(), 1, 11, 1, 12);
            Assert.Equal(Overlap, Refusal(room.Items.Add(), 1, 10, 1, 13));
            // One reservation ending at 12:00 and another starting at 12:00 do not overlap.
            Save(room.Items.Add(), 1, 12, 1, 13);
            Assert.Equal(2, room.Items.Count());
        }

        [Fact]
        public void EditedReservationDoesNotClashWithItselfButWithOthers()
        {
            SPList room = NewRoom("user");
            SPListItem first = Save(room.Items.Add(), 1, 11, 1, 12);
            Save(room.Items.Add(), 1, 13, 1, 14);

            // Extending to 13:00 overlaps only the item's own stored interval and touches the
            // second item, so the edit is allowed.
            Save(room.Items.GetItemById(first.ID), 1, 11, 1, 13);
            Assert.Equal(Overlap, Refusal(room.Items.GetItemById(first.ID), 1, 12, 1, 14));
            // The refused edit left the stored end at 13:00.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(13), room.Items.GetItemById(first.ID)["BeltazaMeetingRoomsRsvto"]);
        }
    }
}
