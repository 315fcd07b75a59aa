<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Meeting Rooms</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <p><a href="/Lists/Room%20A/AllItems.aspx">Room A</a> | <a href="/Lists/Room%20B/AllItems.aspx">Room B</a></p>
</asp:Content>
