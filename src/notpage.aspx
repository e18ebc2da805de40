<%@ Page Language="C#" Inherits="eldaria.web.notpage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>页面不存在</title>
</head>
<body>
    <h1>页面不存在</h1>
    <p><a href="default.aspx">返回首页</a></p>
</body>
</html>
