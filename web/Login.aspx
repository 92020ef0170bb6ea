<%@ Page Language="C#" Inherits="Login" %>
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
      <table class="SurroundTable">
        <tr><td colspan="2"><asp:Label ID="lblHeader" runat="server" CssClass="Header" /></td></tr>
        <tr><td colspan="2"><asp:Label ID="lblError" runat="server" CssClass="Error" Visible="false" /></td></tr>
        <tr class="LabelBack"><td><asp:Label ID="lblUsername" runat="server" /></td><td><asp:TextBox ID="tbUsername" runat="server" /></td></tr>
        <tr class="LabelBack"><td><asp:Label ID="lblPassword" runat="server" /></td><td><asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnLogin" runat="server" OnClick="btnLogin_Click" /></td></tr>
      </table>
    </div>
  </form>
</body>
</html>
