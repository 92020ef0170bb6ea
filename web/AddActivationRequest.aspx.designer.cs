public partial class AddActivationRequest
{
	protected System.Web.UI.HtmlControls.HtmlTable tblAddActivationRequest;
	protected System.Web.UI.WebControls.Label lblHeader;
	protected System.Web.UI.WebControls.Label lblSubHeader;
	protected System.Web.UI.WebControls.Label lblInformation;
	protected System.Web.UI.WebControls.Label lblError;
	protected System.Web.UI.WebControls.Label lblInfo;
	protected System.Web.UI.HtmlControls.HtmlTableRow TRProjectname;
	protected System.Web.UI.WebControls.Label lblProjectname;
	protected System.Web.UI.WebControls.DropDownList ddlProjects;
	protected System.Web.UI.HtmlControls.HtmlTableRow TRModuleID;
	protected System.Web.UI.HtmlControls.HtmlTableCell TDModuleID;
	protected System.Web.UI.WebControls.Label lblModuleID;
	protected System.Web.UI.WebControls.DropDownList ddlModules;
	protected System.Web.UI.HtmlControls.HtmlTableRow TREntryKey;
	protected System.Web.UI.WebControls.Label lblEntrykey;
	protected System.Web.UI.WebControls.TextBox tbEntrykey;
	protected System.Web.UI.WebControls.RequiredFieldValidator rfvEntrykey;
	protected System.Web.UI.HtmlControls.HtmlTableRow TRCustomername;
	protected System.Web.UI.WebControls.Label lblCustomername;
	protected System.Web.UI.WebControls.TextBox tbCustomername;
	protected System.Web.UI.WebControls.RequiredFieldValidator rfvCustomername;
	protected System.Web.UI.HtmlControls.HtmlTableRow TREmail;
	protected System.Web.UI.WebControls.Label lblEMail;
	protected System.Web.UI.WebControls.TextBox tbEmail;
	protected System.Web.UI.HtmlControls.HtmlTableRow trOEM;
	protected System.Web.UI.HtmlControls.HtmlTableCell TROEMName;
	protected System.Web.UI.WebControls.Label lblOEMname;
	protected System.Web.UI.WebControls.TextBox tbOEMname;
	protected System.Web.UI.WebControls.Label lblCustomer;
	protected System.Web.UI.WebControls.TextBox tbCustomer;
	protected System.Web.UI.WebControls.HiddenField hfCustomerResult;
	protected System.Web.UI.WebControls.Label lblReseller;
	protected System.Web.UI.WebControls.TextBox tbReseller;
	protected System.Web.UI.WebControls.Label lblVersion;
	protected System.Web.UI.WebControls.TextBox tbVersion;
	protected System.Web.UI.WebControls.Label lblCopyProtection;
	protected System.Web.UI.WebControls.CheckBox chkCopyProtection;
	protected System.Web.UI.WebControls.Label lblInstCode;
	protected LPWASInterface.DropDownMultiBox ddmbInstCodes;
	protected System.Web.UI.WebControls.Label lblReqInfo;
	protected System.Web.UI.WebControls.LinkButton lbSave;
	protected System.Web.UI.WebControls.LinkButton lbCancel;
	protected System.Web.UI.WebControls.Label lblKeyHeader;
	protected System.Web.UI.WebControls.Label lblKeys;
	protected System.Web.UI.WebControls.HiddenField hfRaiseMaxTries;
	protected System.Web.UI.WebControls.HiddenField hfRaiseMaxTriesConfirm;
	protected System.Web.UI.WebControls.HiddenField hfRaiseMaxTriesConfirmResult;

	public new ASMaster Master
	{
		get { return (ASMaster)base.Master; }
	}
}
