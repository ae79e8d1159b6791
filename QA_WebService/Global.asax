<%@ Application Inherits="QA_WebService.Global" %>
