<%@ Page Language="C#" Inherits="eldaria.web.item" %>
<%@ Register TagPrefix="uc" TagName="header" Src="~/wc/wc_header.ascx" %>
<%@ Register TagPrefix="uc" TagName="footer" Src="~/wc/wc_footer.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
</head>
<body>
    <uc:header ID="wcHeader" runat="server" />
    <div id="pos"><a href="<%= GetHome() %>"><%= SITE_NAME %></a> &gt; <asp:Literal ID="ltPos" runat="server" /></div>
    <div id="main">
        <h1><asp:Literal ID="ltTitle" runat="server" /></h1>
        <div class="idate"><asp:Literal ID="ltDate" runat="server" /></div>
        <div class="summary"><asp:Literal ID="ltSummary" runat="server" /></div>
        <h2>相关文章</h2>
        <ul>
            <asp:Repeater ID="rptRelates" runat="server">
                <ItemTemplate>
                    <li><a href="<%# GetItemLink(Eval("i_id").ToString(), Eval("i_slug").ToString()) %>"><%# SubString(Eval("i_title").ToString(), 60) %></a></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
    </div>
    <div id="side">
        <h2>热点</h2>
        <ul>
            <asp:Repeater ID="rptHots" runat="server">
                <ItemTemplate>
                    <li><a href="<%# GetItemLink(Eval("i_id").ToString(), Eval("i_slug").ToString()) %>"><%# SubString(Eval("i_title").ToString(), 40) %></a></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
    </div>
    <uc:footer ID="wcFooter" runat="server" />
</body>
</html>
