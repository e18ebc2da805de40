<%@ Control Language="C#" Inherits="eldaria.web.wc.wc_footer" %>
<div id="footer">
    <asp:Literal ID="ltFooter" runat="server" />
</div>
