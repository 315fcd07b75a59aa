<%@ Application Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<script runat="server">
    // The host's start-up, on the first request: the site at the request's address with its web admin,
    // the feature activated, and two room lists made from its template.
    private static readonly object starting = new object();

    private void StartSite()
    {
        lock (starting)
        {
            if (SPContext.WebApplicationSite != null) return;
            SPSite site = new SPSite(Request.Url.GetLeftPart(UriPartial.Authority));
            site.RootWeb.WebAdministrators.Add("admin");
            site.Features.Add(new Guid("BAED78D4-AF28-4a6b-B252-F8332F9FD087"));
            SPListTemplate template = site.RootWeb.ListTemplates.Find(t => t.Name == "BeltazaMeetingRoom");
            site.RootWeb.Lists.Add("Room A", "Ground floor, 8 seats", template);
            site.RootWeb.Lists.Add("Room B", "First floor, 4 seats", template);
            SPContext.WebApplicationSite = site;
        }
    }

    // SharePoint's list URLs /Lists/<name>/<page>.aspx: the context gets the list, the item and the form
    // mode, and the host's list pages in ~/_list/ serve them.
    protected void Application_BeginRequest(object sender, EventArgs e)
    {
        StartSite();
        string[] parts = Request.Path.Split('/');
        if (parts.Length != 4 || parts[1] != "Lists") return;
        SPContext context = SPContext.Current;
        context.List = context.Web.Lists[parts[2]];
        string page = parts[3];
        context.FormContext.FormMode = page == "NewForm.aspx" ? SPControlMode.New : page == "EditForm.aspx" ? SPControlMode.Edit : SPControlMode.Display;
        if (page == "NewForm.aspx") context.Item = context.List.Items.Add();
        else if (page != "AllItems.aspx") context.Item = context.List.Items.GetItemById(int.Parse(Request.QueryString["ID"]));
        Context.RewritePath(page == "AllItems.aspx" ? "~/_list/AllItems.aspx" : "~/_list/Form.aspx", false);
    }
</script>
