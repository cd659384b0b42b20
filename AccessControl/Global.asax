<%@ Application Codebehind="Global.asax.cs" Inherits="AccessControl.WebApiApplication" Language="C#" %>
