<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<script runat="server">
    // The list's new, edit and display form: Save stores the item, which runs the list's receivers.
    protected void Page_Load(object sender, EventArgs e)
    {
        SaveButton.Visible = SPContext.Current.FormContext.FormMode != SPControlMode.Display;
    }

    protected void Save(object sender, EventArgs e)
    {
        SPListItem item = SPContext.Current.Item;
        foreach (FormField field in new[] { ItemTitle, BeltazaMeetingRoomsRsvfrom, BeltazaMeetingRoomsRsvto, BeltazaMeetingRoomsRsvmemo })
            item[field.FieldName] = field.Value;
        try
        {
            item.Update();
        }
        catch (SPException ex)
        {
            Error.Text = HttpUtility.HtmlEncode(ex.Message);
            return;
        }
        Response.Redirect(Request.QueryString["Source"] ?? SPContext.Current.List.DefaultViewUrl);
    }
</script>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= HttpUtility.HtmlEncode(SPContext.Current.List.Title) %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><%= HttpUtility.HtmlEncode(SPContext.Current.List.Title) %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <p><asp:Label id="Error" ForeColor="Red" runat="server" /></p>
    <table>
        <tr><td>Title</td><td><SharePoint:FormField id="ItemTitle" FieldName="Title" runat="server" /></td></tr>
        <tr><td>Reservation from</td><td><SharePoint:FormField id="BeltazaMeetingRoomsRsvfrom" FieldName="BeltazaMeetingRoomsRsvfrom" runat="server" /></td></tr>
        <tr><td>Reservation to</td><td><SharePoint:FormField id="BeltazaMeetingRoomsRsvto" FieldName="BeltazaMeetingRoomsRsvto" runat="server" /></td></tr>
        <tr><td>Reservation memo</td><td><SharePoint:FormField id="BeltazaMeetingRoomsRsvmemo" FieldName="BeltazaMeetingRoomsRsvmemo" runat="server" /></td></tr>
    </table>
    <asp:Button id="SaveButton" Text="Save" OnClick="Save" runat="server" />
    <a href="<%= SPContext.Current.List.DefaultViewUrl %>">Close</a>
</asp:Content>
