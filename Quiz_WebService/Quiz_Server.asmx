<%@ WebService Class="Quiz_WebService.Quiz_Server" %>
