<%@ Control Language="C#" Inherits="eldaria.web.wc.wc_header" %>
<div id="header">
    <h1><a href="<%= GetHome() %>"><%= SITE_NAME %></a></h1>
    <ul id="nav">
        <li class="<%= GetItemCss(0) %>"><a href="<%= GetHome() %>">首页</a></li>
        <asp:Repeater ID="rptCatalog" runat="server">
            <ItemTemplate>
                <li class="<%# GetItemCss(int.Parse(Eval("c_id").ToString())) %>"><a href="<%# GetLink(Eval("c_id").ToString(), Eval("c_slug").ToString()) %>"><%# Eval("c_name") %></a></li>
            </ItemTemplate>
        </asp:Repeater>
    </ul>
</div>
