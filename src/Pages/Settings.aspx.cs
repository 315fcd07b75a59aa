/*
 * Layouts page that edits the settings of one meeting room list, named by the GUID in the "List"
 * query string. OnInit reads that id. OnLoad sends non-admins to AccessDenied, then on the first
 * load localizes the labels and fills the controls from the stored settings. OK validates the
 * form, requires the start hour to be before the end hour, serializes a SettingsModel to XML in
 * the list root folder's "MeetingRoomProperties" property, and returns to the list settings page.
 * Cancel returns without saving.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Beltaza.MeetingRooms.Model;
using Beltaza.MeetingRooms.Utility;

namespace Beltaza.MeetingRooms.Pages
{
	/// <summary>
	/// Settings page for ListDefinition and ListInstance edition view
	/// </summary>
	public class Settings : LayoutsPageBase
	{
        protected Literal lblPageTitle;
        protected Label lblPageTitleInTitleArea;
        protected Label lblReservationStartHour;
        protected Label lblReservationEndHour;
        protected DateTimeControl startingReservationHour;
        protected DateTimeControl endingReservationHour;
        protected InputFormSection InputFormSection1;
        protected InputFormSection InputFormSection2;
        protected InputFormSection InputFormSection3;
        protected Label lblAvailableFutureDate;
        protected Label lblAdministrativeUsers;
        protected PeopleEditor administrativeUsers;
        protected TextBox txtAvailableFutureDates;
        protected CompareValidator availableFutureDatesValidator1;
        protected CompareValidator availableFutureDatesValidator2;
        protected Label reservationsIntervalValidator;

		private SPWeb currentWeb;
        private Guid currentListId;

		#region OnInit
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			currentWeb = SPContext.Current.Web;
            // The Guid constructor throws if the "List" parameter is missing or is not a valid
            // GUID.
            currentListId = new Guid(Page.Request.QueryString["List"]);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
            
            // Any user who is not a web admin is redirected to AccessDenied.aspx, with the full
            // current URL passed as Source.
            if (!SPContext.Current.Web.UserIsWebAdmin)
            {
                SPUtility.Redirect("AccessDenied.aspx?Source=" + SPHttpUtility.UrlKeyValueEncode(SPContext.Current.Site.MakeFullUrl(Request.RawUrl)), SPRedirectFlags.UseSource | SPRedirectFlags.Trusted, HttpContext.Current);
            }

            startingReservationHour.LocaleId = currentWeb.Locale.LCID;
            endingReservationHour.LocaleId = currentWeb.Locale.LCID;

            // Labels and stored values are loaded only on the first request, so a postback keeps
            // what the user entered.
            if (!IsPostBack)
            {
                InputFormSection3.Title = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AdministrativeUsers_Title");
                InputFormSection3.Description = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AdministrativeUsers_Description");
                lblAdministrativeUsers.Text = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AdministrativeUsers");

                InputFormSection2.Title = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AvailableFutureDates_Title");
                InputFormSection2.Description = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AvailableFutureDates_Description");
                lblAvailableFutureDate.Text = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AvailableFutureDates");

                InputFormSection1.Title = MeetingRoomsHelper.GetLocalizedString("SettingsPage_ReservationHours_Title");
                InputFormSection1.Description = MeetingRoomsHelper.GetLocalizedString("SettingsPage_ReservationHours_Description");

                lblPageTitleInTitleArea.Text = MeetingRoomsHelper.GetLocalizedString("SettingsPage_TitleInTitleArea");
                lblPageTitle.Text = MeetingRoomsHelper.GetLocalizedString("SettingsPage_Title");
                lblReservationStartHour.Text = MeetingRoomsHelper.GetLocalizedString("SettingsPage_ReservationStartHour");
                lblReservationEndHour.Text = MeetingRoomsHelper.GetLocalizedString("SettingsPage_ReservationEndHour");

                availableFutureDatesValidator1.ErrorMessage = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AvailableFutureDates_Error1");
                availableFutureDatesValidator2.ErrorMessage = MeetingRoomsHelper.GetLocalizedString("SettingsPage_AvailableFutureDates_Error2");

                // setting initial values
                SPList list = currentWeb.Lists[currentListId];
                SettingsModel settings = MeetingRoomsHelper.GetMeetingRoomSettingsFromList(list);

                // With no stored settings, every field is left empty.
                if (settings == null) return;
                if (settings.NextAvailablePeriodInDays.HasValue) txtAvailableFutureDates.Text = settings.NextAvailablePeriodInDays.Value.ToString();
                startingReservationHour.SelectedDate = settings.StartingReservationHour;
                endingReservationHour.SelectedDate = settings.EndingReservationHour;

                string allAdministrativeUsers = string.Empty;
                // Each entry is cast to PickerEntity and its Key is appended with a trailing
                // comma, e.g. keys "a" and "b" give "a,b,".
                foreach (PickerEntity user in settings.AdministrativeUsers)
                {
                    allAdministrativeUsers += user.Key + ",";
                }

                // Removes the final comma ("a,b," becomes "a,b"). With no users there is no comma,
                // and the picker is left untouched.
                if (!(allAdministrativeUsers.LastIndexOf(",") == -1)) administrativeUsers.CommaSeparatedAccounts = allAdministrativeUsers.Remove(allAdministrativeUsers.LastIndexOf(","), 1);
            }
		}

		protected void OnClickOK(object sender, EventArgs args)
		{
            // Runs the page validators, including the two on the future-dates text box, before any
            // value is read.
            Page.Validate();
            if (Page.IsValid)
            {
                // Compares the full DateTime values. An equal or later start shows the error
                // label, and nothing is saved.
                if (startingReservationHour.SelectedDate >= endingReservationHour.SelectedDate)
                {
                    reservationsIntervalValidator.Text = MeetingRoomsHelper.GetLocalizedString("SettingsPage_ReservationHours_Error");
                }
                else
                {
                    reservationsIntervalValidator.Text = string.Empty;
                    SettingsModel settings = new SettingsModel();
                    // ResolvedEntities holds PickerEntity objects; the KnownType attribute on
                    // SettingsModel lets the DataContractSerializer write them.
                    settings.AdministrativeUsers = administrativeUsers.ResolvedEntities;
                    settings.EndingReservationHour = endingReservationHour.SelectedDate;
                    settings.StartingReservationHour = startingReservationHour.SelectedDate;
                    // An empty box leaves NextAvailablePeriodInDays null rather than zero.
                    if (!string.IsNullOrEmpty(txtAvailableFutureDates.Text)) settings.NextAvailablePeriodInDays = Convert.ToInt32(txtAvailableFutureDates.Text);

                    SPList list = currentWeb.Lists[currentListId];

                    // serializing to XML
                    DataContractSerializer ser = new DataContractSerializer(typeof(SettingsModel));
                    string xmlizedString = string.Empty;
                    using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                    {
                        using (System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(stringWriter))
                        {
                            ser.WriteObject(xmlWriter, settings);
                            xmlizedString = stringWriter.ToString();
                        }
                    }
                    #region save XML to list properties
                    // Overwrites the existing property or adds it on first save.
                    if (list.RootFolder.Properties.ContainsKey("MeetingRoomProperties"))
                        list.RootFolder.Properties["MeetingRoomProperties"] = xmlizedString;
                    else
                        list.RootFolder.Properties.Add("MeetingRoomProperties", xmlizedString);

                    // The property bag change is only saved by this Update call.
                    list.RootFolder.Update();
                    #endregion

                    RedirectToInitialPage();
                }
            }
		}

        protected void OnClickCancel(object sender, EventArgs args)
        {
            RedirectToInitialPage();
        }

        /// <summary>
        /// Builds a web-relative URL to listedit.aspx with the same List parameter, so both OK and
        /// Cancel return to that list's settings page.
        /// </summary>
        private void RedirectToInitialPage()
        {
            string listFormPage = currentWeb.ServerRelativeUrl;
            if (!listFormPage.EndsWith("/")) listFormPage += "/";

            Response.Redirect(listFormPage + "_layouts/listedit.aspx?List=" + Page.Request.QueryString["List"]);
        }
		#endregion
	}
}
