<%@ Application Inherits="Quiz_WebService.Global" %>
