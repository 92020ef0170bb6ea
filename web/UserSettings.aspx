<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" Inherits="UserSettings" %>
<asp:Content ID="cMain" ContentPlaceHolderID="cphMain" runat="server">
  <table class="SurroundTable">
    <tr><td colspan="3"><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/pseudo.png" /> <asp:Label ID="lblHeader" runat="server" CssClass="Header" /></td></tr>
    <tr><td colspan="3"><asp:Label ID="lblSubHeader" runat="server" CssClass="SubHeader" /><asp:Label ID="lblUser" runat="server" /> <asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" /></td></tr>
    <tr><td colspan="3"><asp:Label ID="lblInformation" runat="server" /></td></tr>
    <tr><td colspan="3"><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></td></tr>
    <tr class="RequiredLabelBack"><td><asp:Label ID="lblGridItemsCount" runat="server" /></td><td><asp:TextBox ID="TextBoxGridItemsCount" runat="server" />
      <asp:RequiredFieldValidator ID="rfvGridItemsCount" runat="server" ControlToValidate="TextBoxGridItemsCount" Display="Dynamic" EnableClientScript="false" /></td><td><asp:Label ID="LabelHelpGridItemsCount" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblDateFormat" runat="server" /></td><td><asp:DropDownList ID="DropDownListDateFormat" runat="server" /></td><td><asp:Label ID="LabelHelpDateFormat" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblLanguage" runat="server" /></td><td><asp:DropDownList ID="ddlLanguages" runat="server" /></td><td><asp:Label ID="LabelHelpFontSize" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblDefaultProject" runat="server" /></td><td><asp:DropDownList ID="ddlDefaultProject" runat="server" /></td><td><asp:Label ID="LabelHelpDataAmount" runat="server" /></td></tr>
    <tr><td colspan="3"><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span><asp:Label ID="lblReqInfo" runat="server" /></td></tr>
    <tr><td colspan="3"><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></td></tr>
    <tr><td colspan="3"><asp:HyperLink ID="hlChangePassword" runat="server" /> &nbsp; <asp:HyperLink ID="hlCustomizeViewAndModifyScreen" runat="server" /></td></tr>
  </table>
</asp:Content>
