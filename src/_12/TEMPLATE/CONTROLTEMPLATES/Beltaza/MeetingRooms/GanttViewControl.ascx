<%@ Control Language="C#" Inherits="Beltaza.MeetingRooms.Controls.GanttViewControl, Beltaza.MeetingRooms" %>
<%@ Register Tagprefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<div class="ganttHeader">
    <asp:ImageButton ID="leftButton" runat="server" OnClick="leftButton_Click" AlternateText="&lt;" />
    <asp:Label ID="lblSelectedDate" runat="server" CssClass="ganttDate" />
    <asp:ImageButton ID="rightButton" runat="server" OnClick="rightButton_Click" AlternateText="&gt;" />
    <SharePoint:DateTimeControl ID="currentDate" runat="server" DateOnly="true" AutoPostBack="true" OnDateChanged="currentDate_DateChanged" />
    <asp:ImageButton ID="refreshButton" runat="server" OnClick="refreshButton_Click1" AlternateText="Refresh" />
</div>
<asp:HiddenField ID="ganttSource" runat="server" />
<div id="<%= ClientID %>_gantt" class="gantt"></div>
<script type="text/javascript">
    $(function () {
        var source = $("#<%= ganttSource.ClientID %>").val();
        if (!source) return;
        var gantt = $.parseJSON(source);
        $("#<%= ClientID %>_gantt").gantt({ source: gantt.MeetingRooms || [], startingHour: gantt.StartingHour, endingHour: gantt.EndingHour });
    });
</script>
