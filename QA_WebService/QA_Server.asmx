<%@ WebService Class="QA_WebService.QA_Server" %>
