<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["logout"] != null) FormsAuthentication.SignOut();
    }

    protected void LogIn(object sender, EventArgs e)
    {
        if (FormsAuthentication.Authenticate(Name.Text, Password.Text)) FormsAuthentication.RedirectFromLoginPage(Name.Text, false);
        else Message.Text = "Unknown user or wrong password.";
    }
</script>
<html>
<body>
    <form runat="server">
        <p>User name <asp:TextBox id="Name" runat="server" /></p>
        <p>Password <asp:TextBox id="Password" TextMode="Password" runat="server" /></p>
        <asp:Button id="LogInButton" Text="Sign in" OnClick="LogIn" runat="server" />
        <asp:Label id="Message" ForeColor="Red" runat="server" />
    </form>
</body>
</html>
