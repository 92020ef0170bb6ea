/*
 * Logs users in. The page texts come in the default language, because no user is known yet. A post
 * of the login button counts the tblUser rows that match the user name and the SHA1 hash of the
 * password. When a row matches, the page puts the connection, the user name and a new
 * LPWebFrontend into the session for the other pages. It then redirects to the password page or to
 * Tools.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using LPWASInterface;
using MKLanguageCollection;
using PelteLin.NET;

/// <summary>
/// The way in: checks user name and password against tblUser and makes the user's LPWebFrontend.
/// </summary>
public class Login : Page
{
	protected Label lblHeader;
	protected Label lblError;
	protected Label lblUsername;
	protected TextBox tbUsername;
	protected Label lblPassword;
	protected TextBox tbPassword;
	protected Button btnLogin;

	protected void Page_Load(object sender, EventArgs e)
	{
		// An empty language is passed, since no user, and so no language setting, is known before
		// login.
		lblHeader.Text = LanguageCollection.getTextForID("", 3);
		lblUsername.Text = LanguageCollection.getTextForID("", 1) + ":";
		lblPassword.Text = LanguageCollection.getTextForID("", 2) + ":";
		btnLogin.Text = LanguageCollection.getTextForID("", 3);
		// Other pages transfer here with timeout=true when the session holds no LPWebFrontend.
		if (!IsPostBack && Request.Params["timeout"] == "true")
		{
			lblError.Text = LanguageCollection.getTextForID("", 7);
			lblError.Visible = true;
		}
	}

	protected void btnLogin_Click(object sender, EventArgs e)
	{
		string sConnectionString = ConfigurationManager.ConnectionStrings["AS3"].ConnectionString;
		int count;
		using (SqlConnection cnn = new SqlConnection(sConnectionString))
		{
			SqlCommand cmd = new SqlCommand("SELECT count(*) FROM tblUser WHERE Username=@Username AND Password=@Password", cnn);
			cmd.Parameters.AddWithValue("@Username", tbUsername.Text);
			// Only the hash is compared, so tblUser must hold SHA1 hashes made by this same call.
			cmd.Parameters.AddWithValue("@Password", FormsAuthentication.HashPasswordForStoringInConfigFile(tbPassword.Text, "sha1"));
			cnn.Open();
			count = Convert.ToInt32(cmd.ExecuteScalar());
		}
		// Zero matching rows covers both an unknown user and a wrong password, with one message.
		if (count == 0)
		{
			lblError.Text = LanguageCollection.getTextForID("", 5);
			lblError.Visible = true;
			return;
		}

		SJDBProperty dbp = new SJDBProperty("", sConnectionString);
		LPWebFrontend lpwebfrontend = new LPWebFrontend(dbp, tbUsername.Text);
		// Other pages read these session keys, "LPWebFrontend" above all, to know the user.
		Session["dbp"] = dbp;
		Session["Username"] = tbUsername.Text;
		Session["LPWebFrontend"] = lpwebfrontend;
		// Users who must change their password go to ChangePassword.aspx with their own id first.
		if (lpwebfrontend.IsPasswordRequired)
			Response.Redirect("ChangePassword.aspx?idUser=" + lpwebfrontend.userloggedin.IDString);
		else
			Response.Redirect("Tools.aspx");
	}
}
