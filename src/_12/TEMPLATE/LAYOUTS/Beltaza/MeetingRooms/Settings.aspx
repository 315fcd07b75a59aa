<%@ Page Language="C#" Inherits="Beltaza.MeetingRooms.Pages.Settings, Beltaza.MeetingRooms" MasterPageFile="~/_layouts/application.master" %>
<%@ Register Tagprefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><asp:Literal ID="lblPageTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><asp:Label ID="lblPageTitleInTitleArea" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <SharePoint:InputFormSection ID="InputFormSection1" runat="server">
        <p><asp:Label ID="lblReservationStartHour" runat="server" /> <SharePoint:DateTimeControl ID="startingReservationHour" TimeOnly="true" runat="server" /></p>
        <p><asp:Label ID="lblReservationEndHour" runat="server" /> <SharePoint:DateTimeControl ID="endingReservationHour" TimeOnly="true" runat="server" /></p>
        <asp:Label ID="reservationsIntervalValidator" ForeColor="Red" runat="server" />
    </SharePoint:InputFormSection>
    <SharePoint:InputFormSection ID="InputFormSection2" runat="server">
        <p><asp:Label ID="lblAvailableFutureDate" runat="server" /> <asp:TextBox ID="txtAvailableFutureDates" runat="server" /></p>
        <asp:CompareValidator ID="availableFutureDatesValidator1" ControlToValidate="txtAvailableFutureDates" Operator="DataTypeCheck" Type="Integer" Display="Dynamic" runat="server" />
        <asp:CompareValidator ID="availableFutureDatesValidator2" ControlToValidate="txtAvailableFutureDates" Operator="GreaterThan" ValueToCompare="0" Type="Integer" Display="Dynamic" runat="server" />
    </SharePoint:InputFormSection>
    <SharePoint:InputFormSection ID="InputFormSection3" runat="server">
        <p><asp:Label ID="lblAdministrativeUsers" runat="server" /> <SharePoint:PeopleEditor ID="administrativeUsers" runat="server" /></p>
    </SharePoint:InputFormSection>
    <asp:Button ID="OK" Text="OK" OnClick="OnClickOK" runat="server" />
    <asp:Button ID="Cancel" Text="Cancel" OnClick="OnClickCancel" CausesValidation="false" runat="server" />
</asp:Content>
