<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Access denied</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Access denied</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <p>You are currently signed in as <%= HttpUtility.HtmlEncode(Context.User.Identity.Name) %>, who may not open
    <%= HttpUtility.HtmlEncode(Request.QueryString["Source"]) %>.</p>
    <p><a href="/_layouts/login.aspx?logout=1">Sign in as a different user</a></p>
</asp:Content>
