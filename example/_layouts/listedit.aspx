<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Xml.Linq" %>
<%@ Import Namespace="Microsoft.SharePoint.Utilities" %>
<script runat="server">
    // The list settings page: the list's title and the links that active features register here.
    protected SPList list;

    protected void Page_Load(object sender, EventArgs e)
    {
        list = SPContext.Current.Web.Lists[new Guid(Request.QueryString["List"])];
    }

    protected string Text(XElement action, string attribute)
    {
        return HttpUtility.HtmlEncode(SPUtility.GetLocalizedString((string)action.Attribute(attribute), null, SPContext.Current.Web.Language));
    }
</script>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">List settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Customize <%= HttpUtility.HtmlEncode(list.Title) %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <ul>
    <% foreach (XElement action in SPContext.Current.Site.Features.Elements("CustomAction")) {
           if ((string)action.Attribute("Location") != "Microsoft.SharePoint.ListEdit") continue;
           string url = (string)action.Elements().First().Attribute("Url");
           url = url.Replace("~site/", SPContext.Current.Web.ServerRelativeUrl).Replace("{ListId}", list.ID.ToString("B")); %>
        <li><a href="<%= HttpUtility.HtmlAttributeEncode(url) %>" title="<%= Text(action, "Description") %>"><%= Text(action, "Title") %></a></li>
    <% } %>
    </ul>
    <p><a href="<%= list.DefaultViewUrl %>">Back to the list</a></p>
</asp:Content>
