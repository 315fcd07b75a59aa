using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.SharePoint.WebControls;

namespace Beltaza.MeetingRooms.Model
{
    /// <summary>
    ///  Serializable settings for a meeting room list
    /// </summary>
    [DataContract]
    [KnownType(typeof(PickerEntity))]
    public class SettingsModel
    {
        /// <summary>
        /// Starting Reservation Hour
        /// </summary>
        [DataMember]
        public DateTime StartingReservationHour { get; set; }
        /// <summary>
        /// Ending Reservation Hour
        /// </summary>
        [DataMember]
        public DateTime EndingReservationHour { get; set; }
        /// <summary>
        /// Count of available future dates
        /// </summary>
        [DataMember]
        public int? NextAvailablePeriodInDays { get; set; }
        /// <summary>
        /// A collection that contains 'administrative' users (users can access to all reservations)
        /// </summary>
        [DataMember]
        public ArrayList AdministrativeUsers { get; set; }
    }

    /// <summary>
    ///  Serializable model for Ajax Gantt Component
    /// </summary>
    [DataContract]
    public class GanttModel
    {
        /// <summary>
        /// Starting hour
        /// </summary>
        [DataMember]
        public int StartingHour { get; set; }

        /// <summary>
        /// Ending hour
        /// </summary>
        [DataMember]
        public int EndingHour { get; set; }

        /// <summary>
        /// Meeting rooms list
        /// </summary>
        [DataMember]
        public List<MeetingRoomModel> MeetingRooms { get; set; }
    }

    /// <summary>
    ///  Serializable model for MeetingRoom
    /// </summary>
    [DataContract]
    public class MeetingRoomModel
    {
        /// <summary>
        /// Meeting room name
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// Meeting room description
        /// </summary>
        [DataMember]
        public string desc { get; set; }

        /// <summary>
        /// Meeting room daily URL
        /// </summary>
        [DataMember]
        public string url { get; set; }

        /// <summary>
        /// Reservations
        /// </summary>
        [DataMember]
        public List<MeetingModel> values { get; set; }
    }

    /// <summary>
    ///  Serializable model for Meeting
    /// </summary>
    [DataContract]
    public class MeetingModel
    {
        /// <summary>
        /// Meeting start date (format: /Date(###)/)
        /// </summary>
        [DataMember]
        public string from { get; set; }

        /// <summary>
        /// Meeting end date (format: /Date(###)/)
        /// </summary>
        [DataMember]
        public string to { get; set; }

        /// <summary>
        /// Meeting details url
        /// </summary>
        [DataMember]
        public string url { get; set; }

        /// <summary>
        /// Meeting css class
        /// </summary>
        [DataMember]
        public string customClass { get; set; }

        /// <summary>
        /// Meeting label
        /// </summary>
        [DataMember]
        public string label { get; set; }
    }
}
