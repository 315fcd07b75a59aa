/*
 * Hosts the Gantt view user control and passes it two per-user settings: the rooms to show and
 * their colors, both kept as plain strings.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;

namespace Beltaza.MeetingRooms.Webparts
{
    [ToolboxItemAttribute(false)]
    public class GanttViewWebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <summary>
        /// The control is loaded from this path under the control templates folder and cast to
        /// GanttViewControl.
        /// </summary>
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/Beltaza/MeetingRooms/GanttViewControl.ascx";
        protected string meetingRooms;
        protected string meetingRoomColors;

        protected override void CreateChildControls()
        {
            Controls.GanttViewControl control = this.Page.LoadControl(_ascxPath) as Controls.GanttViewControl;
            // The settings are copied onto the control before it is added to the Controls
            // collection.
            control.MeetingRooms = this.MeetingRooms;
            control.MeetingRoomsColors = MeetingRoomColors;
            this.Controls.Add(control);
        }

        /// <summary>
        /// User-scoped personalization stores a separate value for each user, and WebBrowsable
        /// shows the property in the tool pane under the Gantt View category.
        /// </summary>
        [Personalizable(PersonalizationScope.User), WebBrowsable(true)]
        [System.ComponentModel.Description("Specify the meeting rooms which will be displayed in the Gantt view.")]
        [SPWebCategoryName("Gantt View"), FriendlyName("Meeting Rooms"), DefaultValue(true)]
        public string MeetingRooms
        {
            get
            {
                return this.meetingRooms;
            }
            set
            {
                this.meetingRooms = value;
            }
        }

        /// <summary>
        /// Edited and stored the same way as MeetingRooms; the string is passed unchanged to the
        /// control's MeetingRoomsColors property.
        /// </summary>
        [Personalizable(PersonalizationScope.User), WebBrowsable(true)]
        [System.ComponentModel.Description("Specify the colors for the meeting rooms which will be displayed in the Gantt view.")]
        [SPWebCategoryName("Gantt View"), FriendlyName("Colors"), DefaultValue(true)]
        public string MeetingRoomColors
        {
            get
            {
                return this.meetingRoomColors;
            }
            set
            {
                this.meetingRoomColors = value;
            }
        }
    }
}
