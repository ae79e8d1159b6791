<%@ WebService Class="Login.Login" %>
