<%@ Application Inherits="Lanravia.MvcApplication" Language="C#" %>
