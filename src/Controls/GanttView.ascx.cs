using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace Beltaza.MeetingRooms.Controls
{
    public partial class GanttViewControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Comma or other encoding of room names is decided by the markup that reads these strings.
        /// </summary>
        public string MeetingRooms
        {
            get;
            set;
        }

        public string MeetingRoomsColors
        {
            get;
            set;
        }
    }
}
