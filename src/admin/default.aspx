<%@ Page Language="C#" MasterPageFile="~/admin/Admin.Master" Inherits="eldaria.web.admin._default" %>
<asp:Content ContentPlaceHolderID="cpAdmin" runat="server">
    <form id="formAdmin" runat="server">
        <p>新密码：<asp:TextBox ID="txtSysPwd" runat="server" TextMode="Password" />（不修改请留空）</p>
        <p>获取间隔：<asp:TextBox ID="txtInterval" runat="server" />分钟</p>
        <p>网站名称：<asp:TextBox ID="txtSiteName" runat="server" /></p>
        <p>网站描述：<asp:TextBox ID="txtSiteDesc" runat="server" TextMode="MultiLine" /></p>
        <p>网站页脚：<asp:TextBox ID="txtSiteFooter" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="btnSysPwd" runat="server" Text="保存" OnClick="btnSysPwd_Click" /></p>
    </form>
</asp:Content>
