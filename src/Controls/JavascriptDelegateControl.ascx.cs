/*
 * Pre-fills the start and end fields of a new-item form with the day and time passed in by a
 * calendar link. This happens at pre-render time, once the form's field controls exist, and the
 * helpers below search the page's whole control tree for a FormField by internal field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Beltaza.MeetingRooms.ExtensionMethods;

namespace Beltaza.MeetingRooms.Controls
{
    public class JavascriptDelegateControl : UserControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Leaves the form untouched outside an item form context, for lists not built from
            // this one template feature, and in edit or display mode.
            if (SPContext.Current == null || SPContext.Current.Item == null || SPContext.Current.List == null) return;
            if (SPContext.Current.List.TemplateFeatureId != new Guid("{BAED78D4-AF28-4a6b-B252-F8332F9FD087}") || SPContext.Current.FormContext.FormMode != SPControlMode.New) return;

            if (Page.Request.QueryString["Source"] == null) return;
            // A server-relative Source is resolved against this request's URL.
            Uri sourceUri = new Uri(Page.Request.Url, Page.Request.QueryString["Source"]);
            // The day comes from the query string of the Source URL, while the time below comes
            // from this page's own query string.
            string dateString = HttpUtility.ParseQueryString(sourceUri.Query).Get("CalendarDate");
            if (dateString == null) return;
            DateTime result;
            // If parsing fails, result keeps its default of DateTime.MinValue, and that value is
            // still written to the fields.
            DateTime.TryParse(dateString, out result);

            string timeString = Page.Request.QueryString["CalendarTime"];
            if (timeString != null)
            {
                TimeSpan timeResult;
                TimeSpan.TryParse(timeString, out timeResult);
                // For example, a CalendarTime of "09:30" adds 9 h 30 min to midnight of the parsed
                // day.
                result = result.Add(timeResult);
            }

            // Start and end get the same value, and the event receiver rejects an end that is not
            // after the start, so the user must move the end before saving.
            SetFieldValue("BeltazaMeetingRoomsRsvfrom", result);
            SetFieldValue("BeltazaMeetingRoomsRsvto", result);
        }

        public void SetFieldValue(string fieldName, object value)
        {
            // The first match in the recursive search wins; with no match the call does nothing.
            FormField objField = Page.Controls.GetControlsOfType<FormField>().Where(f => f.FieldName == fieldName).FirstOrDefault();
            if (objField == null) return;
            objField.Value = value;
        }

        public object GetFieldValue(string fieldName)
        {
            FormField objField = Page.Controls.GetControlsOfType<FormField>().Where(f => f.FieldName == fieldName).FirstOrDefault();
            if (objField == null) return null;
            return objField.Value;
        }
    }
}
