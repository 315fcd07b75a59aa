/*
 * Shows one day's reservations from a set of SharePoint lists as a Gantt chart. On first load, and
 * after each date change, refresh or arrow click, it first fills the header (date label, hidden
 * picker text box, button images) and then rebuilds a GanttModel from the semicolon-separated
 * MeetingRooms titles and MeetingRoomsColors, writing it as JSON into a hidden field. Both steps
 * read the selected date in currentDate, so handlers change that date before repopulating. The
 * chart's hour range grows to cover each room's settings and each meeting found, then gets one
 * hour of padding on each side.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Collections.Generic;
using Microsoft.SharePoint.Utilities;

using Beltaza.MeetingRooms.Model;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Drawing;
using Beltaza.MeetingRooms.Utility;

namespace Beltaza.MeetingRooms.Controls
{
    public class GanttViewControl : UserControl
    {
        protected ImageButton leftButton;
        protected Label lblSelectedDate;
        protected ImageButton rightButton;
        protected DateTimeControl currentDate;
        protected ImageButton refreshButton;        
        protected HiddenField ganttSource;

        /// <summary>
        /// Web of the current request, set in OnInit and used by PopulateGantt to look up each room
        /// list by title.
        /// </summary>
        private SPWeb currentWeb;

        #region properties

        /// <summary>
        /// Specifies which MeetingRooms will be shown (list names separed by ';'
        /// </summary>
        public string MeetingRooms { get; set; }

        /// <summary>
        /// Colors for MeetingRooms, separed by ';'
        /// </summary>
        public string MeetingRoomsColors { get; set; }

        #endregion

        #region Overriden methods

        #region OnInit
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            currentWeb = SPContext.Current.Web;
        }
        #endregion

        #region CreateChildControls

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            CssRegistration.Register("/_layouts/Beltaza/MeetingRooms/Styles/Gantt.css");
            // Browsers whose type starts with "IE" get a second, IE-specific stylesheet as well as
            // the base one.
            if (Request.Browser.Type.StartsWith("IE"))
                CssRegistration.Register("/_layouts/Beltaza/MeetingRooms/Styles/Gantt.IE.css");

            // jQuery is registered before the Gantt plugin script.
            ScriptLink.Register(Page, "Beltaza/MeetingRooms/Scripts/jquery-1.5.1.min.js", false);
            ScriptLink.Register(Page, "Beltaza/MeetingRooms/Scripts/jquery.fn.gantt.js", false);
        }
        #endregion

        #region Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on every request, postbacks included, so the picker always uses the web's
            // language.
            currentDate.LocaleId = (int)SPContext.Current.Web.Language;
           
            // Only the first load fills the header and chart here; on a postback each event
            // handler does it after changing the date.
            if (!this.IsPostBack)
            {
                currentDate.SelectedDate = DateTime.Today;
                
                PopulateHeaderControls();
                PopulateGantt();
            }
        }
        #endregion
        #endregion

        #region private methods
        
        #region PopulateGantt
        /// <summary>
        /// Reads from SharePoint list and generates Gantt model
        /// Creates client script for Ajax gantt control
        /// </summary>
        private void PopulateGantt()
        {
            if (string.IsNullOrEmpty(this.MeetingRooms)) return;

            string[] meetingRoomTitles = this.MeetingRooms.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            
            if (meetingRoomTitles == null || meetingRoomTitles.Length == 0) return;

            string defaultColor = "#CCCCCC";
            string[] colors = null;

            if (!string.IsNullOrEmpty(this.MeetingRoomsColors)) 
                colors = MeetingRoomsColors.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            ColorConverter colorConverter = new ColorConverter();

            // The bounds start inverted (start 23, end 0) so that the first real hour seen lowers
            // the start and raises the end.
            GanttModel gantt = new GanttModel() { EndingHour = 0, StartingHour = 23 };    // actual date min / max (for client script optimization)

            // Index i pairs each room title with the color at the same position in the colors
            // array.
            for (int i = 0; i < meetingRoomTitles.Length; i++)
            {
                string meetingRoomTitle = meetingRoomTitles[i];
                string strColor = defaultColor;

                #region check color
                try
                {
                    // If there is no color at this index, the converter returns null or throws,
                    // the default grey stays. The chosen string becomes each meeting's
                    // customClass.
                    if (colors != null && i < colors.Length && colorConverter.ConvertFromString(colors[i]) != null)
                    {
                        strColor = colors[i];
                    }
                }
                catch { }
                #endregion
                //getting meeting rooms
                try
                {
                    // actual meeting room
                    SPList list = currentWeb.Lists[meetingRoomTitle];

                    SettingsModel settings = MeetingRoomsHelper.GetMeetingRoomSettingsFromList(list);
                    if (settings != null)
                    {
                        // A room's start hour only counts when it is set (not DateTime.MinValue).
                        if (settings.StartingReservationHour != DateTime.MinValue && settings.StartingReservationHour.Hour < gantt.StartingHour)
                            gantt.StartingHour = settings.StartingReservationHour.Hour;

                        // A room with no start hour set keeps the shared start hour; its end hour
                        // still counts.
                        if (settings.EndingReservationHour.Hour > gantt.EndingHour)
                            gantt.EndingHour = settings.EndingReservationHour.Hour;
                    }

                    MeetingRoomModel meetingRoom = new MeetingRoomModel()
                    {
                        name = list.Title,
                        desc = list.Description,
                        url = list.DefaultViewUrl + "?CalendarPeriod=day&CalendarDate=" + currentDate.SelectedDate.ToShortDateString(),
                        values = new List<MeetingModel>()
                    };

                    // Drops the last path segment of the default view URL, e.g.
                    // ".../Lists/Room/AllItems.aspx" becomes ".../Lists/Room", so DispForm.aspx
                    // can be appended.
                    string listUrl = list.DefaultViewUrl.Substring(0, list.DefaultViewUrl.LastIndexOf("/"));

                    foreach (SPListItem item in list.Items)
                    {
                        //  PeriodDate filter
                        DateTime day = Convert.ToDateTime(item[new Guid("{421BE06E-8C77-4a37-AEAD-8E7876CF958C}")]);
                        // Keeps only items whose start falls on the selected calendar day, matched
                        // by year and day of year.
                        if (day.Year != currentDate.SelectedDate.Year || day.DayOfYear != currentDate.SelectedDate.DayOfYear)
                            continue;

                        DateTime end = Convert.ToDateTime(item[new Guid("{5B398FB8-D3F0-40ce-B543-140CAA4DE44B}")]);

                        // Times become "/Date(ms)/" strings: milliseconds since 1970-01-01 with
                        // seconds dropped, e.g. 1970-01-02 00:00 gives 86400000.
                        MeetingModel meeting = new MeetingModel()
                        {
                            url = listUrl + "/DispForm.aspx?ID=" + item.ID,
                            customClass = strColor,
                            label = item.Title,
                            from = "/Date(" + (new DateTime(day.Year, day.Month, day.Day, day.Hour, day.Minute, 0) - new DateTime(1970, 1, 1)).TotalMilliseconds + " )/",
                            to = "/Date(" + (new DateTime(end.Year, end.Month, end.Day, end.Hour, end.Minute, 0) - new DateTime(1970, 1, 1)).TotalMilliseconds + ")/",
                        };
                        
                        meetingRoom.values.Add(meeting);

                        // Each meeting's start and end hours widen the chart range as well, so
                        // meetings outside a room's configured hours still show.
                        if (day.Hour < gantt.StartingHour)
                            gantt.StartingHour = day.Hour;
                        if (end.Hour > gantt.EndingHour)
                            gantt.EndingHour = end.Hour;
                    }

                    // The list is created only when the first room succeeds; if every room's
                    // lookup throws, MeetingRooms stays null in the JSON.
                    if (gantt.MeetingRooms == null) gantt.MeetingRooms = new List<MeetingRoomModel>();
                    gantt.MeetingRooms.Add(meetingRoom);
                }
                catch { }
            }

            // Pads the range by one hour, unless it is still at its initial value or at the day's
            // edge. Example: earliest start 9 and latest end 17 give 8 to 18. With no hours seen
            // (23 and 0), the range becomes 0 to 23.
            if (gantt.StartingHour == 23 || gantt.StartingHour == 0) gantt.StartingHour = 0; else gantt.StartingHour -= 1;
            if (gantt.EndingHour == 0 || gantt.EndingHour == 23) gantt.EndingHour = 23; else gantt.EndingHour += 1;

            // The serialized model goes into the hidden field, where the page's client script can
            // read it.
            ganttSource.Value = SerializeToJson<GanttModel>(gantt);
        }
        #endregion

        #region PopulateHeaderControls
        /// <summary>
        /// Shows the selected date in a label and hides the picker's own text box (its first child
        /// control). Button images use the web's server-relative URL with a trailing slash added if
        /// missing.
        /// </summary>
        private void PopulateHeaderControls()
        {
            ((TextBox)currentDate.Controls[0]).Style.Add("display", "none");
            this.lblSelectedDate.Text = currentDate.SelectedDate.Date.ToShortDateString();

            string localeImagesPath = SPContext.Current.Web.ServerRelativeUrl;
            if (!localeImagesPath.EndsWith("/")) localeImagesPath = localeImagesPath + "/";

            this.refreshButton.ImageUrl = localeImagesPath + "_layouts/Beltaza/MeetingRooms/Images/refresh.png";

            this.leftButton.ImageUrl = localeImagesPath + "_layouts/Beltaza/MeetingRooms/Images/arrow-left.gif";
            this.rightButton.ImageUrl = localeImagesPath + "_layouts/Beltaza/MeetingRooms/Images/arrow-right.gif";
        }
        #endregion

        #region Events handler

        #region refreshButton_Click1
        /// <summary>
        /// Rebuilds the header and chart for the unchanged selected date.
        /// </summary>
        protected void refreshButton_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            PopulateHeaderControls();
            PopulateGantt();
        }
        #endregion

        #region currentDate_DateChanged
        protected void currentDate_DateChanged(object sender, EventArgs e)
        {
            PopulateHeaderControls();
            PopulateGantt();
        }
        #endregion

        #region leftButton_Click
        /// <summary>
        /// Moves the selection one day back before repopulating, so both the label and the chart
        /// use the new date.
        /// </summary>
        protected void leftButton_Click(object sender, ImageClickEventArgs e)
        {
            currentDate.SelectedDate = currentDate.SelectedDate.AddDays(-1);
            PopulateHeaderControls();
            PopulateGantt();
        }
        #endregion

        #region rightButton_Click
        /// <summary>
        /// Same as the left button, but one day forward.
        /// </summary>
        protected void rightButton_Click(object sender, ImageClickEventArgs e)
        {
            currentDate.SelectedDate = currentDate.SelectedDate.AddDays(1);
            PopulateHeaderControls();
            PopulateGantt();
        }
        #endregion

        #endregion
        #endregion

        #region static methods
        /// <summary>
        /// Serializes using the object's runtime type, not T. The stream's bytes are decoded as
        /// UTF-8 into the returned string.
        /// </summary>
        public static string SerializeToJson<T>(T obj)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream();
            ser.WriteObject(ms, obj);
            string jsonString = Encoding.UTF8.GetString(ms.ToArray());
            ms.Dispose();

            return jsonString;
        }

        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor. That
        /// instance only supplies the runtime type for the serializer and is then replaced by the
        /// object read from the JSON.
        /// </summary>
        public static T DeserializeFromJson<T>(string json)
        {
            T deserializedObject = Activator.CreateInstance<T>();
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(deserializedObject.GetType());

            deserializedObject = (T)serializer.ReadObject(ms);
            ms.Close();
            ms.Dispose();

            return deserializedObject;
        }
        #endregion
    }
}
