/*
 * The start page after login. It builds the links to the manual activation request and to the
 * password and settings pages, in the user's language. Each link carries the logged-in user's id.
 * The "manage" variants add action=manage. A missing LPWebFrontend sends the request to the login
 * page. An "access=denied" parameter shows the access-denied message. Logout ends the session and
 * shows the login page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using LPWASInterface;
using MKLanguageCollection;

/// <summary>
/// Where a logged-in user starts: links to the manual activation request, the password and the settings
/// of the user (or of the user picked, "manage"), and the message when a page denied access.
/// </summary>
public class Tools : Page
{
	protected Label lblHeader;
	protected Label lblError;
	protected HyperLink hlAddActivationRequest;
	protected HyperLink hlChangePassword;
	protected HyperLink hlManagePasswords;
	protected HyperLink hlUserSettings;
	protected HyperLink hlManageSettings;
	protected LinkButton lbLogout;

	public new ASMaster Master
	{
		get { return (ASMaster)base.Master; }
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		LPWebFrontend lpwebfrontend = Session["LPWebFrontend"] as LPWebFrontend;
		if (lpwebfrontend == null)
		{
			Server.Transfer("Login.aspx?timeout=true");
			return;
		}
		// Sets the master page's theme. The sidebar is turned off here, because the sidebar only
		// leads back to this page.
		Master.Theme = (int)ASMaster.Themes.AS3_1;
		// ASMaster.ShowSidebar reads this key. DisplayFields sets it to "true".
		Session["ShowLPWASSidebar"] = "false";

		string language = lpwebfrontend.Language;
		// The id of the logged-in user, not of a managed one. Every link below starts from it.
		string idUser = lpwebfrontend.userloggedin.IDString;
		lblHeader.Text = LanguageCollection.getTextForID(language, 28);
		hlAddActivationRequest.Text = LanguageCollection.getTextForID(language, 260);
		hlChangePassword.Text = LanguageCollection.getTextForID(language, 10);
		hlChangePassword.NavigateUrl = "ChangePassword.aspx?idUser=" + idUser;
		hlManagePasswords.Text = "(" + LanguageCollection.getTextForID(language, 8) + ")";
		hlManagePasswords.NavigateUrl = "ChangePassword.aspx?action=manage&idUser=" + idUser;
		hlUserSettings.Text = LanguageCollection.getTextForID(language, 82);
		hlUserSettings.NavigateUrl = "UserSettings.aspx?idUser=" + idUser;
		hlManageSettings.Text = "(" + LanguageCollection.getTextForID(language, 8) + ")";
		hlManageSettings.NavigateUrl = "UserSettings.aspx?action=manage&idUser=" + idUser;
		lbLogout.Text = LanguageCollection.getTextForID(language, 4);
		// Other pages send users here with access=denied when they refuse a page.
		if (Request.Params["access"] == "denied")
		{
			lblError.Text = LanguageCollection.getTextForID(language, 6);
			lblError.Visible = true;
		}
	}

	protected void lbLogout_Click(object sender, EventArgs e)
	{
		// The abandoned session ends after this request. The transfer shows the login form at
		// once, and later requests find no LPWebFrontend.
		Session.Abandon();
		Server.Transfer("Login.aspx");
	}
}
