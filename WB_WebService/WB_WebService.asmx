<%@ WebService Class="WB_WebService.WB_Server" %>
