<%@ Application Inherits="WB_WebService.Global" %>
