<%@ Control Language="C#" Inherits="Beltaza.MeetingRooms.Controls.JavascriptDelegateControl, Beltaza.MeetingRooms" %>
