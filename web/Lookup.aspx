<%@ Page Language="C#" Inherits="Lookup" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <meta charset="utf-8" />
  <title>Back end</title>
  <link rel="stylesheet" type="text/css" href="pagecontent/style.css" />
</head>
<body class="Theme1">
  <form id="form1" runat="server">
    <div class="Content">
      <asp:TextBox ID="tbFind" runat="server" /> <asp:Button ID="btnFind" runat="server" OnClick="btnFind_Click" />
      <br />
      <asp:ListBox ID="lbxCustomers" runat="server" Rows="10" Width="300px" />
      <br />
      <asp:Button ID="btnSelect" runat="server" OnClick="btnSelect_Click" />
    </div>
  </form>
</body>
</html>
