<%@ Page Language="C#" MasterPageFile="~/admin/Admin.Master" Inherits="eldaria.web.admin.list" %>
<%@ Register TagPrefix="uc" TagName="pagenav" Src="~/wc/wc_pagenav.ascx" %>
<asp:Content ContentPlaceHolderID="cpAdmin" runat="server">
    <form action="list.aspx" method="get">
        <select name="id" onchange="this.form.submit();">
            <option value="0">全部分类</option>
            <asp:Repeater ID="rptCata" runat="server">
                <ItemTemplate>
                    <option value="<%# Eval("c_id") %>"<%# IsSel(Eval("c_id").ToString()) %>><%# Eval("c_name") %></option>
                </ItemTemplate>
            </asp:Repeater>
        </select>
        <input type="submit" value="筛选" />
        <a href="list.aspx?clear=<%= m_nCataId %>" onclick="return confirm('确定清空该分类的信息吗？');">清空</a>
    </form>
    <form action="list.aspx" method="post">
        <table>
            <tr><th></th><th>ID</th><th>标题</th><th>时间</th><th>点击</th></tr>
            <asp:Repeater ID="rptList" runat="server">
                <ItemTemplate>
                    <tr>
                        <td><input type="checkbox" name="del" value="<%# Eval("i_id") %>" /></td>
                        <td><%# Eval("i_id") %></td>
                        <td><a href="../item.aspx?id=<%# Eval("i_id") %>" target="_blank"><%# Eval("i_title") %></a></td>
                        <td><%# Eval("i_date") %></td>
                        <td><%# Eval("i_view_count") %></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
        <input type="submit" value="删除选中" />
    </form>
    <uc:pagenav ID="wcPageNav" runat="server" />
</asp:Content>
