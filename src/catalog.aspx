<%@ Page Language="C#" Inherits="eldaria.web.catalog" %>
<%@ Register TagPrefix="uc" TagName="header" Src="~/wc/wc_header.ascx" %>
<%@ Register TagPrefix="uc" TagName="footer" Src="~/wc/wc_footer.ascx" %>
<%@ Register TagPrefix="uc" TagName="pagenav" Src="~/wc/wc_pagenav.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
</head>
<body>
    <uc:header ID="wcHeader" runat="server" />
    <div id="pos"><a href="<%= GetHome() %>"><%= SITE_NAME %></a> &gt; <asp:Literal ID="ltPos" runat="server" /></div>
    <div id="main">
        <ul>
            <asp:Repeater ID="rptList" runat="server">
                <ItemTemplate>
                    <li>
                        <h3><a href="<%# GetItemLink(Eval("i_id").ToString(), Eval("i_slug").ToString()) %>" target="_blank"><%# ToSafeHtml(Eval("i_title").ToString()) %></a></h3>
                        <div class="idate"><%# Eval("i_date") %></div>
                        <p><%# eldaria.web.webhelper.CleanHtml(Eval("i_summary").ToString()) %></p>
                    </li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
        <uc:pagenav ID="wcPageNav" runat="server" />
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
