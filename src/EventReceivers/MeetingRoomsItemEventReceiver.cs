/*
 * Validates meeting-room reservations before an item is added or updated, and cancels the save
 * with a localized message on the first rule that fails. Both events run the same checks on the
 * incoming values: same calendar day, start before end, not in the past, and a fixed 10:00–15:00
 * window. If the list's root folder holds serialized settings, the configured hours and the
 * advance-booking limit are checked next. Finally every list item is scanned for a time clash.
 * Messages are looked up in the language of the web opened from the event properties.
 */
using System;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace Beltaza.MeetingRooms.EventReceivers
{
    public class MeetingRoomsItemEventReceiver : SPItemEventReceiver
    {
        public override void ItemAdding(SPItemEventProperties properties)
        {
            base.ItemAdding(properties);
            ValidateMeeting(properties);
        }

        public override void ItemUpdating(SPItemEventProperties properties)
        {
            base.ItemUpdating(properties);
            ValidateMeeting(properties);
        }

        private void ValidateMeeting(SPItemEventProperties properties)
        {
            // The web is disposed at the end of the block; it supplies the message language, the
            // list and the current user.
            using (SPWeb web = properties.OpenWeb())
            {
                // Without a start value nothing is checked and the save goes ahead.
                if (properties.AfterProperties["BeltazaMeetingRoomsRsvfrom"] != null)
                {
                    // Both values are read from AfterProperties, the values being saved, as ISO
                    // 8601 strings.
                    DateTime rsvFrom = SPUtility.CreateDateTimeFromISO8601DateTimeString(properties.AfterProperties["BeltazaMeetingRoomsRsvfrom"].ToString());
                    DateTime rsvTo = SPUtility.CreateDateTimeFromISO8601DateTimeString(properties.AfterProperties["BeltazaMeetingRoomsRsvto"].ToString());

                    // Comparing the year and the day of the year means a booking must stay within
                    // one calendar day; for example, 23:00 to 01:00 the next day is rejected.
                    if (rsvFrom.Year != rsvTo.Year || rsvFrom.DayOfYear != rsvTo.DayOfYear)
                    {
                        properties.Cancel = true;
                        properties.ErrorMessage = Utility.MeetingRoomsHelper.GetLocalizedString("MeetingRooms_EventReceiver_Error_DifferentDays", web);
                        return;
                    }
                    // Equal start and end count as invalid, so a zero-length booking is refused.
                    if (rsvFrom >= rsvTo)
                    {
                        properties.Cancel = true;
                        properties.ErrorMessage = Utility.MeetingRoomsHelper.GetLocalizedString("MeetingRooms_EventReceiver_Error_StartDateHigher", web);
                        return;
                    }

                    DateTime rsvFromDate = rsvFrom.Date;
                    // Only the date is compared with today, so a start earlier today still passes.
                    if (rsvFromDate < DateTime.Today.Date)
                    {
                        properties.Cancel = true;
                        properties.ErrorMessage = Utility.MeetingRoomsHelper.GetLocalizedString("MeetingRooms_EventReceiver_Error_StartDateLowerThanToday", web);
                        return;
                    }
                    
                    TimeSpan rsvFromTime = rsvFrom.TimeOfDay;
                    // Only the clock time is compared; the dates built from today just produce
                    // 10:00 and 15:00. Bookings of 09:30–11:00 or 14:00–15:30 fail, while
                    // 10:00–15:00 passes.
                    if (rsvFromTime < new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0).TimeOfDay || rsvTo.TimeOfDay > new DateTime (DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 15, 0, 0).TimeOfDay)
                    {
                        properties.Cancel = true;
                        properties.ErrorMessage = string.Format(Utility.MeetingRoomsHelper.GetLocalizedString("MeetingRooms_EventReceiver_Error_TrialVersion", web), 
                            new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0).ToString("HH:mm"),
                            new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 15, 0, 0).ToString("HH:mm"));
                        return;
                    }

                    // The list is looked up by the event's list ID so that its root folder
                    // settings and its items can be read.
                    SPList currentList = web.Lists[properties.ListId];

                    // Lists without stored settings skip the configured-hours and advance-limit
                    // checks and go straight to the overlap scan.
                    if (currentList.RootFolder.Properties.ContainsKey("MeetingRoomProperties") && currentList.RootFolder.Properties["MeetingRoomProperties"] != null)
                    {
                        Beltaza.MeetingRooms.Model.SettingsModel settingsModel = null;
                        using (System.IO.StringReader sr = new System.IO.StringReader(currentList.RootFolder.Properties["MeetingRoomProperties"].ToString()))
                        {
                            using (System.Xml.XmlTextReader xtr = new System.Xml.XmlTextReader(sr))
                            {
                                // With Prohibit, a DOCTYPE in the stored XML raises an error
                                // instead of being processed, and no resolver is set for external
                                // references.
                                xtr.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                                xtr.XmlResolver = null;
                                System.Runtime.Serialization.DataContractSerializer settingsSerializer = new System.Runtime.Serialization.DataContractSerializer(typeof(Beltaza.MeetingRooms.Model.SettingsModel));
                                settingsModel = settingsSerializer.ReadObject(xtr) as Beltaza.MeetingRooms.Model.SettingsModel;
                            }
                        }

                        // A stored value that does not deserialize to a SettingsModel ends
                        // validation here, so the overlap scan is not reached either.
                        if (settingsModel == null) return;
                        // Uses the same clock-time comparison as the fixed window, this time
                        // against the configured start and end hours.
                        if (rsvFromTime < settingsModel.StartingReservationHour.TimeOfDay || rsvTo.TimeOfDay > settingsModel.EndingReservationHour.TimeOfDay)
                        {
                            properties.Cancel = true;
                            properties.ErrorMessage = string.Format(Utility.MeetingRoomsHelper.GetLocalizedString("MeetingRooms_EventReceiver_Error_IntervalPassed", web), settingsModel.StartingReservationHour.ToString("HH:mm"), settingsModel.EndingReservationHour.ToString("HH:mm"));
                            return;
                        }

                        bool isAdministrativeUser = false;
                        if (settingsModel.AdministrativeUsers != null)
                        {
                            foreach (Microsoft.SharePoint.WebControls.PickerEntity entity in settingsModel.AdministrativeUsers)
                            {
                                // A user counts as administrative when a picker entity's key
                                // exactly equals the current login name.
                                if (entity.Key == web.CurrentUser.LoginName)
                                {
                                    isAdministrativeUser = true;
                                    break;
                                }
                            }
                        }

                        // Admin users bypass only the advance limit, not hours or overlap. E.g.
                        // limit 5 days on 1 Jan: a start on 6 Jan is allowed, one on 7 Jan is
                        // rejected.
                        if (!isAdministrativeUser && settingsModel.NextAvailablePeriodInDays != null && DateTime.Today.AddDays(settingsModel.NextAvailablePeriodInDays.Value) < rsvFromDate)
                        {
                            properties.Cancel = true;
                            properties.ErrorMessage = string.Format(Utility.MeetingRoomsHelper.GetLocalizedString("MeetingRooms_EventReceiver_Error_MaxDayPassed", web), DateTime.Today.AddDays(settingsModel.NextAvailablePeriodInDays.Value).Date);
                            return;
                        }
                    }
                    
                    // Every item in the list is read, so the cost of this scan grows with the size
                    // of the list.
                    foreach (SPListItem item in currentList.Items)
                    {
                        // Skips the item being saved so that an update does not clash with its own
                        // stored times.
                        if (properties.ListItemId != item.ID)
                        {
                            DateTime itemRsvFrom = Convert.ToDateTime(item["BeltazaMeetingRoomsRsvfrom"].ToString());
                            DateTime itemRsvTo = Convert.ToDateTime(item["BeltazaMeetingRoomsRsvto"].ToString());

                            // Intervals are treated as half-open: 10:00–11:00 and 11:00–12:00 do
                            // not clash, because 11:00 < 11:00 is false. By contrast, 10:00–11:30
                            // and 11:00–12:00 do clash.
                            if (rsvFrom < itemRsvTo && itemRsvFrom < rsvTo)
                            {
                                properties.Cancel = true;
                                properties.ErrorMessage = Utility.MeetingRoomsHelper.GetLocalizedString("MeetingRooms_EventReceiver_Error_OverlappingReservation", web);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
