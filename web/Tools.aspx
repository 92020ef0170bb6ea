<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" Inherits="Tools" %>
<asp:Content ID="cMain" ContentPlaceHolderID="cphMain" runat="server">
  <table class="SurroundTable">
    <tr><td><asp:Label ID="lblHeader" runat="server" CssClass="Header" /></td></tr>
    <tr><td><asp:Label ID="lblError" runat="server" CssClass="Error" Visible="false" /></td></tr>
    <tr><td><asp:HyperLink ID="hlAddActivationRequest" runat="server" NavigateUrl="AddActivationRequest.aspx" /></td></tr>
    <tr><td><asp:HyperLink ID="hlChangePassword" runat="server" /> &nbsp; <asp:HyperLink ID="hlManagePasswords" runat="server" /></td></tr>
    <tr><td><asp:HyperLink ID="hlUserSettings" runat="server" /> &nbsp; <asp:HyperLink ID="hlManageSettings" runat="server" /></td></tr>
    <tr><td><asp:LinkButton ID="lbLogout" runat="server" OnClick="lbLogout_Click" /></td></tr>
  </table>
</asp:Content>
