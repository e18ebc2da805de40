<%@ Control Language="C#" Inherits="eldaria.web.wc.wc_pagenav" %>
<ul class="pagenav"><asp:Literal ID="ltList" runat="server" /></ul>
