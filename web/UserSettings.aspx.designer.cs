public partial class UserSettings
{
	protected System.Web.UI.WebControls.Image imgHeader;
	protected System.Web.UI.WebControls.Label lblHeader;
	protected System.Web.UI.WebControls.Label lblInformation;
	protected System.Web.UI.WebControls.Label lblSubHeader;
	protected System.Web.UI.WebControls.Label lblUser;
	protected System.Web.UI.WebControls.Label lblReqInfo;
	protected System.Web.UI.WebControls.DropDownList ddlUsers;
	protected System.Web.UI.WebControls.Label lblError;
	protected System.Web.UI.WebControls.Label lblInfo;
	protected System.Web.UI.WebControls.RequiredFieldValidator rfvGridItemsCount;
	protected System.Web.UI.WebControls.Label lblDateFormat;
	protected System.Web.UI.WebControls.DropDownList DropDownListDateFormat;
	protected System.Web.UI.WebControls.Label lblGridItemsCount;
	protected System.Web.UI.WebControls.TextBox TextBoxGridItemsCount;
	protected System.Web.UI.WebControls.Label lblLanguage;
	protected System.Web.UI.WebControls.DropDownList ddlLanguages;
	protected System.Web.UI.WebControls.Label lblDefaultProject;
	protected System.Web.UI.WebControls.DropDownList ddlDefaultProject;
	protected System.Web.UI.WebControls.LinkButton lbSave;
	protected System.Web.UI.WebControls.LinkButton lbCancel;
	protected System.Web.UI.WebControls.HyperLink hlChangePassword;
	protected System.Web.UI.WebControls.HyperLink hlCustomizeViewAndModifyScreen;
	protected System.Web.UI.WebControls.Label LabelHelpFontSize;
	protected System.Web.UI.WebControls.Label LabelHelpDateFormat;
	protected System.Web.UI.WebControls.Label LabelHelpGridItemsCount;
	protected System.Web.UI.WebControls.Label LabelHelpDataAmount;
}
