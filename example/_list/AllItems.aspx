<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<script runat="server">
    // The list's day view: the reservations of CalendarDate (today by default); each hour opens the new
    // form as SharePoint's day calendar does.
    protected DateTime day;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!DateTime.TryParse(Request.QueryString["CalendarDate"], out day)) day = DateTime.Today;
    }
</script>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= HttpUtility.HtmlEncode(SPContext.Current.List.Title) %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><%= HttpUtility.HtmlEncode(SPContext.Current.List.Title) %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
<% SPList list = SPContext.Current.List;
   string view = SPContext.Current.Site.MakeFullUrl(list.DefaultViewUrl) + "?CalendarPeriod=day&CalendarDate=" + day.ToShortDateString(); %>
<p><a href="?CalendarDate=<%= day.AddDays(-1).ToShortDateString() %>">&lt;</a> <%= day.ToLongDateString() %>
   <a href="?CalendarDate=<%= day.AddDays(1).ToShortDateString() %>">&gt;</a>
   | <a href="/_layouts/listedit.aspx?List=<%= list.ID.ToString("B") %>">List settings</a></p>
<table>
<% for (int hour = 0; hour < 24; hour++) { %>
    <tr><td><a href="NewForm.aspx?Source=<%= HttpUtility.UrlEncode(view) %>&amp;CalendarTime=<%= hour %>:00"><%= hour %>:00</a></td><td>
    <% foreach (SPListItem item in list.Items) {
           DateTime from = (DateTime)item["BeltazaMeetingRoomsRsvfrom"];
           if (from.Date != day || from.Hour != hour) continue; %>
        <a href="DispForm.aspx?ID=<%= item.ID %>"><%= HttpUtility.HtmlEncode(item.Title) %></a>
        <%= from.ToString("HH:mm") %>-<%= ((DateTime)item["BeltazaMeetingRoomsRsvto"]).ToString("HH:mm") %>
        (<a href="EditForm.aspx?ID=<%= item.ID %>">edit</a>)
    <% } %></td></tr>
<% } %>
</table>
</asp:Content>
