<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" Inherits="AddActivationRequest" %>
<%@ Register TagPrefix="lp" Namespace="LPWASInterface" Assembly="LPWASInterface" %>
<asp:Content ID="cMain" ContentPlaceHolderID="cphMain" runat="server">
  <table id="tblAddActivationRequest" runat="server">
    <tr><td colspan="2"><asp:Label ID="lblHeader" runat="server" CssClass="Header" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="lblSubHeader" runat="server" CssClass="SubHeader" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="lblInformation" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></td></tr>
    <tr id="TRProjectname" runat="server"><td><asp:Label ID="lblProjectname" runat="server" /></td>
      <td><asp:DropDownList ID="ddlProjects" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjects_SelectedIndexChanged" /></td></tr>
    <tr id="TRModuleID" runat="server"><td id="TDModuleID" runat="server"><asp:Label ID="lblModuleID" runat="server" /></td>
      <td><asp:DropDownList ID="ddlModules" runat="server" /></td></tr>
    <tr id="TREntryKey" runat="server"><td><asp:Label ID="lblEntrykey" runat="server" /></td>
      <td><asp:TextBox ID="tbEntrykey" runat="server" /> <asp:RequiredFieldValidator ID="rfvEntrykey" runat="server" ControlToValidate="tbEntrykey" Display="Dynamic" EnableClientScript="false" /></td></tr>
    <tr id="TRCustomername" runat="server"><td><asp:Label ID="lblCustomername" runat="server" /></td>
      <td><asp:TextBox ID="tbCustomername" runat="server" /> <asp:RequiredFieldValidator ID="rfvCustomername" runat="server" ControlToValidate="tbCustomername" Display="Dynamic" EnableClientScript="false" /></td></tr>
    <tr id="TREmail" runat="server"><td><asp:Label ID="lblEMail" runat="server" /></td><td><asp:TextBox ID="tbEmail" runat="server" /></td></tr>
    <tr id="trOEM" runat="server"><td id="TROEMName" runat="server"><asp:Label ID="lblOEMname" runat="server" /></td><td><asp:TextBox ID="tbOEMname" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblCustomer" runat="server" /></td>
      <td><asp:TextBox ID="tbCustomer" runat="server" /> <input type="button" value="..." onclick="lookupCustomer();" /><asp:HiddenField ID="hfCustomerResult" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblReseller" runat="server" /></td><td><asp:TextBox ID="tbReseller" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblVersion" runat="server" /></td><td><asp:TextBox ID="tbVersion" runat="server" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblCopyProtection" runat="server" /></td><td><asp:CheckBox ID="chkCopyProtection" runat="server" Checked="true" /></td></tr>
    <tr class="LabelBack"><td><asp:Label ID="lblInstCode" runat="server" /></td><td><lp:DropDownMultiBox ID="ddmbInstCodes" runat="server" /></td></tr>
    <tr><td colspan="2"><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span><asp:Label ID="lblReqInfo" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="lblKeyHeader" runat="server" CssClass="SubHeader" /><br /><asp:Label ID="lblKeys" runat="server" /></td></tr>
  </table>
  <asp:HiddenField ID="hfRaiseMaxTries" runat="server" />
  <asp:HiddenField ID="hfRaiseMaxTriesConfirm" runat="server" />
  <asp:HiddenField ID="hfRaiseMaxTriesConfirmResult" runat="server" />
  <script type="text/javascript">
    // the licence server found the activation's tries used up: raise them by one and send again, if the user confirms
    window.addEventListener('load', function () {
      if (document.getElementById('<%= hfRaiseMaxTries.ClientID %>').value == 'true'
          && confirm(document.getElementById('<%= hfRaiseMaxTriesConfirm.ClientID %>').value)) {
        document.getElementById('<%= hfRaiseMaxTriesConfirmResult.ClientID %>').value = 'create';
        document.forms[0].submit();
      }
    });
    // the customer lookup: Lookup.aspx calls lookupDone when a customer was picked
    function lookupCustomer() {
      AddActivationRequest.PrepareLookup('<%= tbCustomer.ClientID %>');
      window.open('Lookup.aspx', 'lookup', 'width=420,height=360');
    }
    function lookupDone() {
      var result = AddActivationRequest.GetLookupResult('<%= tbCustomer.ClientID %>').value;
      var pos = result ? result.indexOf('|') : -1;
      if (pos >= 0) {
        document.getElementById('<%= hfCustomerResult.ClientID %>').value = result.substring(0, pos);
        document.getElementById('<%= tbCustomer.ClientID %>').value = result.substring(pos + 1);
      }
    }
  </script>
</asp:Content>
