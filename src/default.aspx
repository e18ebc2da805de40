<%@ Page Language="C#" Inherits="eldaria.web._default" %>
<%@ Register TagPrefix="uc" TagName="header" Src="~/wc/wc_header.ascx" %>
<%@ Register TagPrefix="uc" TagName="footer" Src="~/wc/wc_footer.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
</head>
<body>
    <uc:header ID="wcHeader" runat="server" />
    <div id="main">
        <asp:Repeater ID="rptCatalogList" runat="server">
            <ItemTemplate>
                <div class="catalog">
                    <h2><a href="<%# GetLink(Eval("c_id").ToString(), Eval("c_slug").ToString()) %>"><%# ToSafeHtml(Eval("c_name").ToString()) %></a></h2>
                    <ul><%# GetItems(int.Parse(Eval("c_id").ToString()), 5) %></ul>
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </div>
    <div id="side">
        <h2>热点</h2>
        <ul>
            <asp:Repeater ID="rptHots" runat="server">
                <ItemTemplate>
                    <li><a href="<%# GetItemLink(Eval("i_id").ToString(), Eval("i_slug").ToString()) %>" target="_blank"><%# SubString(Eval("i_title").ToString(), 40) %></a></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
    </div>
    <uc:footer ID="wcFooter" runat="server" />
</body>
</html>
