<%@ Application Language="C#" Inherits="eldaria.web.Global" %>
