<%@ Page Language="C#" MasterPageFile="~/admin/Admin.Master" Inherits="eldaria.web.admin.catalog" %>
<asp:Content ContentPlaceHolderID="cpAdmin" runat="server">
    <table>
        <tr><th>ID</th><th>名称</th><th>英文标识</th><th>排序</th><th>操作</th></tr>
        <asp:Repeater ID="rptList" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# Eval("c_id") %></td>
                    <td><%# Eval("c_name") %></td>
                    <td><%# Eval("c_slug") %></td>
                    <td><%# Eval("c_index") %></td>
                    <td><a href="catalog.aspx?id=<%# Eval("c_id") %>">修改</a> <a href="catalog.aspx?o=del&amp;id=<%# Eval("c_id") %>" onclick="return confirm('删除分类将同时删除其来源和信息，确定吗？');">删除</a></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <form id="formCatalog" runat="server">
        <p>名称：<asp:TextBox ID="txtName" runat="server" /></p>
        <p>英文标识：<asp:TextBox ID="txtSlug" runat="server" />（留空则取名称的拼音首字母）</p>
        <p>排序：<asp:TextBox ID="txtIndex" runat="server" /></p>
        <p>描述：<asp:TextBox ID="txtDesc" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /> <a href="catalog.aspx">新增分类</a></p>
    </form>
</asp:Content>
