<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" Inherits="DisplayFields" %>
<asp:Content ID="cMain" ContentPlaceHolderID="cphMain" runat="server">
  <table class="SurroundTable">
    <tr><td><asp:Label ID="lblHeader" runat="server" CssClass="Header" /></td></tr>
    <tr><td><asp:Label ID="lblSubHeader" runat="server" CssClass="SubHeader" /><asp:Label ID="lblUser" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></td></tr>
    <tr><td><asp:CheckBoxList ID="cblFields" runat="server" RepeatColumns="2" /></td></tr>
    <tr><td><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" OnClick="lbCancel_Click" /></td></tr>
  </table>
</asp:Content>
