<%@ WebService Class="SlideWebService.SlideWebServer" %>
