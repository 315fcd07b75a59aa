<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<%@ Register Tagprefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register Tagprefix="Beltaza" Namespace="Beltaza.MeetingRooms.Webparts" Assembly="Beltaza.MeetingRooms" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Meeting Rooms</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Meeting Rooms</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <p><a href="/Lists/Room%20A/AllItems.aspx">Room A</a> | <a href="/Lists/Room%20B/AllItems.aspx">Room B</a></p>
    <WebPartPages:WebPartZone id="Main" runat="server">
        <Beltaza:GanttViewWebPart id="GanttView" runat="server" MeetingRooms="Room A;Room B" MeetingRoomColors="#FF9900;notacolour" />
    </WebPartPages:WebPartZone>
</asp:Content>
