<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" Inherits="ChangePassword" %>
<asp:Content ID="cMain" ContentPlaceHolderID="cphMain" runat="server">
  <table class="SurroundTable">
    <tr><td colspan="2"><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/pseudo.png" /> <asp:Label ID="lblHeader" runat="server" CssClass="Header" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="lblSubHeader" runat="server" CssClass="SubHeader" /><asp:Label ID="lblUser" runat="server" /> <asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="lblInformation" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblUsername" runat="server" /></td><td><asp:Label ID="lblUsernameTxt" runat="server" /></td></tr>
    <tr id="trEmail" runat="server" class="RequiredLabelBack"><td><asp:Label ID="lblEmail" runat="server" /></td><td><asp:TextBox ID="tbEmail" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="LabelOldPwd" runat="server" /></td><td><asp:TextBox ID="TextBoxOldPassword" runat="server" TextMode="Password" /></td></tr>
    <tr class="RequiredLabelBack"><td><asp:Label ID="LabelNewPwd" runat="server" /></td><td><asp:TextBox ID="TextBoxNewPassword" runat="server" TextMode="Password" />
      <asp:RequiredFieldValidator ID="RequiredFieldValidatorNewPassword" runat="server" ControlToValidate="TextBoxNewPassword" Display="Dynamic" EnableClientScript="false" /></td></tr>
    <tr class="RequiredLabelBack"><td><asp:Label ID="LabelRep" runat="server" /></td><td><asp:TextBox ID="TextBoxRepetition" runat="server" TextMode="Password" />
      <asp:RequiredFieldValidator ID="RequiredFieldValidatorRepetition" runat="server" ControlToValidate="TextBoxRepetition" Display="Dynamic" EnableClientScript="false" /></td></tr>
    <tr><td colspan="2"><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span><asp:Label ID="lblReqInfo" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /> &nbsp; <asp:LinkButton ID="lbLogout" runat="server" CausesValidation="false" OnClick="lbLogout_Click"><%= MKLanguageCollection.LanguageCollection.getTextForID(((LPWASInterface.LPWebFrontend)Session["LPWebFrontend"]).Language, 4) %></asp:LinkButton></td></tr>
    <tr><td colspan="2"><asp:HyperLink ID="hlUserSettings2" runat="server" /> &nbsp; <asp:HyperLink ID="hlCustomizeViewAndModifyScreen" runat="server" /></td></tr>
  </table>
</asp:Content>
