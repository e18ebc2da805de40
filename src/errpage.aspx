<%@ Page Language="C#" Inherits="eldaria.web.errpage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>系统错误</title>
</head>
<body>
    <h1>系统错误</h1>
    <p><asp:Literal ID="ltMsg" runat="server" /></p>
</body>
</html>
