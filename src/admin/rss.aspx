<%@ Page Language="C#" MasterPageFile="~/admin/Admin.Master" Inherits="eldaria.web.admin.rss" %>
<asp:Content ContentPlaceHolderID="cpAdmin" runat="server">
    <table>
        <tr><th>ID</th><th>名称</th><th>地址</th><th>最后更新</th><th>错误次数</th><th>操作</th></tr>
        <asp:Repeater ID="rptList" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# Eval("s_id") %></td>
                    <td><%# Eval("s_name") %></td>
                    <td><%# Eval("s_url") %></td>
                    <td><%# Eval("s_last_update") %></td>
                    <td><%# Eval("s_err_count") %></td>
                    <td><a href="rss.aspx?id=<%# Eval("s_id") %>">修改</a> <a href="rss.aspx?o=del&amp;id=<%# Eval("s_id") %>" onclick="return confirm('确定删除吗？');">删除</a></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <form id="formRss" runat="server">
        <p>名称：<asp:TextBox ID="txtName" runat="server" /></p>
        <p>地址：<asp:TextBox ID="txtUrl" runat="server" /></p>
        <p>分类：<asp:DropDownList ID="ddCatalog" runat="server" /></p>
        <p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /> <a href="rss.aspx">新增来源</a></p>
    </form>
</asp:Content>
