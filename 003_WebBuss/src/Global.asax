<%@ Application Codebehind="Global.asax.cs" Inherits="WebBuss.MvcApplication" Language="C#" %>
