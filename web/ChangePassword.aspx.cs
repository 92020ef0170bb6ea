/*
 * Lets a logged-in user change the password of the account held as user4settings on the session's
 * shared LPWebFrontend object. When the page is opened with action=manage, a drop-down also lets
 * the user pick another account. Page_Load reads that object from the session and checks the
 * login. Disabling then sets the sidebar and tab flags in the session. On the first request only,
 * the page selects the account from the idUser query value and fills labels and controls. Save
 * checks the inputs and confirms the old password against a SHA1 hash in tblUser. It then writes
 * the new hash, and for admin also the email, and redirects to Tools.aspx. Every failure is
 * reported through lblError.
 */
using System;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using log4net;

using LPWASInterface;
using MKLanguageCollection;

public class ChangePassword : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    #region Declarations

    /// <summary>
    /// One static logger shared by all requests, named after the declaring type.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    protected System.Web.UI.WebControls.Image imgHeader;
    protected Label lblHeader;
    protected Label lblInformation;
    protected Label lblSubHeader;
    protected Label lblUser;
    protected Label lblReqInfo;
    protected DropDownList ddlUsers;
    protected Label lblError;
    protected Label lblInfo;
    protected Label lblUsername;
    protected Label lblUsernameTxt;
    protected Label lblEmail;
    protected TextBox tbEmail;
    protected HtmlTableRow trEmail;
    protected Label LabelOldPwd;
    protected TextBox TextBoxOldPassword;
    protected Label LabelNewPwd;
    protected TextBox TextBoxNewPassword;
    protected RequiredFieldValidator RequiredFieldValidatorNewPassword;
    protected Label LabelRep;
    protected TextBox TextBoxRepetition;
    protected RequiredFieldValidator RequiredFieldValidatorRepetition;
    protected LinkButton lbSave;
    protected LinkButton lbCancel;
    protected HyperLink hlUserSettings2;
    protected HyperLink hlCustomizeViewAndModifyScreen;

    /// <summary>
    /// idUser of the account being edited; it is written only through the UserId setter, which
    /// keeps user4settings and the links in step with it.
    /// </summary>
    private string sUserID = "";

    /// <summary>
    /// Taken from Session["LPWebFrontend"] at the start of each Page_Load; every other method
    /// relies on it already being set.
    /// </summary>
    private LPWebFrontend lpwebfrontend;
    /// <summary>
    /// Decides whether the links built in UserId carry action=manage. As a page field it is reset
    /// on each request, so it is true only when set during that same request.
    /// </summary>
    private bool bManageUser;

    /// <summary>
    /// Typed access to the master page, so Page_Load can set its Theme.
    /// </summary>
    new public ASMaster Master
    {
        get
        {
            return (ASMaster)base.Master;
        }

    }

    #endregion

    #region Subs

    /// <summary>
    /// Succeeds only if all of these hold: the inputs are valid, the old password hash matches, the
    /// new password equals the repetition and, where required, the email is valid. Only then is the
    /// UPDATE run and the user redirected; any other path leaves a message in lblError.
    /// </summary>
    private void Save()
    {
        bool bPasswordChanged = true;

        // ValidatePassword runs last and only if the three string checks pass, because &&
        // short-circuits. It writes its own message into lblError, which is why the final else
        // writes the generic text only when the label is still empty.
        if
        (
            LPWebFrontend.IsValidString(TextBoxOldPassword.Text)
            &&
            LPWebFrontend.IsValidString(TextBoxNewPassword.Text)
            &&
            LPWebFrontend.IsValidString(TextBoxRepetition.Text)
            &&
            ValidatePassword(TextBoxNewPassword.Text)
        )
        {
            string sOldPassword = "";
            string sPassword;

            // An empty old password keeps sOldPassword as "", so the query then looks for a stored
            // Password equal to the empty string.
            if (TextBoxOldPassword.Text != "")
            {
                // Returns the SHA1 hash as uppercase hex, the same form used for the stored
                // Password column and for the new password further down.
                sOldPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(TextBoxOldPassword.Text, "sha1");
            }

            string sSQL;
            SqlConnection cnn;
            SqlDataAdapter adapter;
            DataSet ds;
            SqlCommand comm;

            string sConnectionStringAS3 = ConfigurationManager.ConnectionStrings["AS3"].ConnectionString;
            // count(*) always yields one row. A value above zero means this username and
            // old-password hash exist together in tblUser.
            sSQL = "SELECT count(*) FROM tblUser WHERE Username=@Username AND Password=@Password";
            cnn = new SqlConnection(sConnectionStringAS3);
            adapter = new SqlDataAdapter(sSQL, cnn);
            // A null username is passed as "", so the parameter is never null.
            adapter.SelectCommand.Parameters.AddWithValue("@Username", lpwebfrontend.user4settings.getFieldByName("Username").AsString ?? "");
            adapter.SelectCommand.Parameters.AddWithValue("@Password", sOldPassword);
            ds = new DataSet();

            try
            {
                // The connection is closed right after Fill, so the UPDATE below can open the same
                // connection again.
                cnn.Open();
                adapter.Fill(ds);
                cnn.Close();

                if (ds.Tables[0].Rows.Count > 0 && Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0)
                {
                    // The repetition is compared only after the old password is confirmed, so a
                    // wrong old password is reported first.
                    if (TextBoxNewPassword.Text == TextBoxRepetition.Text)
                    {
                        comm = new SqlCommand();
                        comm.Connection = cnn;
                        sPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(TextBoxNewPassword.Text, "sha1");
                        // SqlClient binds parameters by name, so adding @Password before @Username
                        // does not matter.
                        comm.Parameters.AddWithValue("@Password", sPassword);
                        comm.Parameters.AddWithValue("@Username", lpwebfrontend.user4settings.getFieldByName("Username").AsString ?? "");
                        // The flag is cleared only in memory here; the UPDATE statements clear the
                        // ChangePassword column in the database.
                        lpwebfrontend.user4settings.getFieldByName("ChangePassword").AsBoolean = false;

                        // Only the admin account, and only while a password change is required,
                        // must also give a valid email. The email is written only when it differs
                        // from the stored one; otherwise the shorter UPDATE is used.
                        if (lpwebfrontend.IsPasswordRequired && lpwebfrontend.user4settings.getFieldByName("Username").AsString == "admin")
                        {
                            if (LPWebFrontend.IsValidString(tbEmail.Text) && LPWebFrontend.IsEmail(tbEmail.Text))
                            {
                                if (tbEmail.Text != lpwebfrontend.user4settings.getFieldByName("Email").AsString)
                                {
                                    lpwebfrontend.user4settings.getFieldByName("Email").AsString = tbEmail.Text;
                                    comm.CommandText = "UPDATE tblUser set ChangePassword = 0, Password = @Password, eMail = @Email WHERE Username = @Username";
                                    comm.Parameters.AddWithValue("@Email", tbEmail.Text);
                                }
                                else
                                {
                                    comm.CommandText = "UPDATE tblUser set ChangePassword = 0, Password = @Password WHERE Username = @Username";
                                }
                            }
                            else
                            {
                                log.Debug("ChngPwd: wrong email");
                                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 261);
                                lblError.Visible = true;

                                // false skips both the UPDATE and the redirect, so the page shows
                                // this message.
                                bPasswordChanged = false;
                            }
                        }
                        else
                        {
                            comm.CommandText = "UPDATE tblUser set ChangePassword = 0, Password = @Password WHERE Username = @Username";
                        }

                        if (bPasswordChanged)
                        {
                            try
                            {
                                // Reuses the connection closed after Fill; the finally block
                                // closes it again whether or not the UPDATE succeeds.
                                cnn.Open();
                                comm.ExecuteNonQuery();

                                // Clearing this lets Disabling re-enable the links and session
                                // flags on later requests.
                                lpwebfrontend.IsPasswordRequired = false;
                            }
                            catch (Exception eInner)
                            {
                                log.Error("Error while changing password: ", eInner);
                                // Appends to any message already in lblError rather than replacing
                                // it.
                                lblError.Text += "\r\n\r\n" + eInner.Message;
                                lblError.Visible = true;

                                bPasswordChanged = false;
                            }
                            finally
                            {
                                cnn.Close();
                            }
                        }

                        if (bPasswordChanged)
                        {
                            // Switches the sidebar and tabs back on; Disabling turns them off
                            // while a password change is required.
                            this.Session["EnableLPWASSidebar"] = "true";
                            this.Session["EnableLPWASTabs"] = "true";

                            // false keeps the request running, so execution carries on past this
                            // call.
                            Response.Redirect("Tools.aspx", false);
                        }
                        log.Debug("ChngPwd: Password Changed");
                    }
                    else
                    {
                        log.Debug("ChngPwd: new password != repetition");
                        lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 29);
                        lblError.Visible = true;
                    }
                }
                else
                {
                    log.Debug("ChngPwd: old password not correct");
                    lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 30);
                    lblError.Visible = true;
                }

            }
            catch (Exception eOuter)
            {
                // Catches failures from the first Fill and the count check; the connection is
                // closed here because no finally covers that part.
                log.Error("Error in Save: ", eOuter);
                cnn.Close();
                lblError.Text = eOuter.Message;
                lblError.Visible = true;
            }
        }
        else
        {
            // Only fills in the generic text when a check such as ValidatePassword has not already
            // written its own message.
            if (lblError.Text == "")
            {
                log.Debug("ChngPwd: entries not valid");
                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 31);
                lblError.Visible = true;
            }
        }
    }

    /// <summary>
    /// Shows the edited account's name and email, and rebuilds the drop-down from
    /// lpwebfrontend.Users with that account selected.
    /// </summary>
    private void FillControls()
    {
        log.Debug("ChngPwd: FillControls");
        lblUsernameTxt.Text = lpwebfrontend.user4settings.getFieldByName("Username").AsString;

        // The extra caption with the name is shown only when the edited account is not empty and
        // is not the account that is logged in.
        if
        (
            lpwebfrontend.user4settings.getFieldByName("Username").AsString != ""
            &&
            lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString
        )
        {
            lblUser.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
        }
        else
        {
            lblUser.Text = "";
        }

        // Cleared first, because this method also runs after each drop-down change and would
        // otherwise add the names twice.
        ddlUsers.Items.Clear();

        for (int i = 0; i < lpwebfrontend.Users.Count; i++)
        {
            ddlUsers.Items.Add(lpwebfrontend.Users[i].getFieldByName("Username").AsString);
        }

        ddlUsers.SelectedValue = lpwebfrontend.user4settings.getFieldByName("Username").AsString;

        tbEmail.Text = lpwebfrontend.user4settings.getFieldByName("eMail").AsString;
    }

    /// <summary>
    /// Sets every caption from LanguageCollection in the session's language. Page_Load calls it
    /// only on the first request, and view state keeps the texts on postbacks.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("ChngPwd: FillLabels");
        this.lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        this.hlUserSettings2.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
        this.hlCustomizeViewAndModifyScreen.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
        this.LabelOldPwd.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 23) + ":";
        this.LabelNewPwd.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 24) + ":";
        this.LabelRep.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 25) + ":";
        this.lblUsername.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 1) + ":";
        this.lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 22);
        this.lblReqInfo.Text = "=" + LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
        this.lblEmail.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":";
        this.lbSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        this.lbCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        this.RequiredFieldValidatorNewPassword.ErrorMessage = LanguageCollection.getTextForID(lpwebfrontend.Language, 27);
        this.RequiredFieldValidatorRepetition.ErrorMessage = LanguageCollection.getTextForID(lpwebfrontend.Language, 27);
        this.lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 144);
    }

    /// <summary>
    /// The setter does more than store the ID. It swaps user4settings for the user with that idUser
    /// and rebuilds both links according to bManageUser. For example, with bManageUser true and ID
    /// 7, the first link becomes UserSettings.aspx?action=manage&amp;idUser=7.
    /// </summary>
    private string UserId
    {
        get { return sUserID; }
        set
        {
            sUserID = value;

            lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(sUserID);

            if (bManageUser)
            {
                this.hlUserSettings2.NavigateUrl = "UserSettings.aspx?action=manage&idUser=" + sUserID;
                this.hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?action=manage&idUser=" + sUserID;
            }
            else
            {
                this.hlUserSettings2.NavigateUrl = "UserSettings.aspx?idUser=" + sUserID;
                this.hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?idUser=" + sUserID;
            }
        }
    }

    /// <summary>
    /// Runs on every request before the first-load block, so on a postback it still sees the
    /// user4settings kept in the session object.
    /// </summary>
    private void Disabling()
    {
        // While a password change is required, the links are disabled and the session flags hide
        // the sidebar and tabs; otherwise both are turned back on.
        if (lpwebfrontend.IsPasswordRequired)
        {
            this.hlUserSettings2.Enabled = false;
            this.hlCustomizeViewAndModifyScreen.Enabled = false;

            Session["EnableLPWASSidebar"] = "false";
            Session["EnableLPWASTabs"] = "false";
        }
        else
        {
            this.hlUserSettings2.Enabled = true;
            this.hlCustomizeViewAndModifyScreen.Enabled = true;

            Session["EnableLPWASSidebar"] = "true";
            Session["EnableLPWASTabs"] = "true";
        }

        // The email row is shown only when the stored email is empty, which gives the admin path
        // in Save a field to fill.
        if (String.IsNullOrEmpty(this.lpwebfrontend.user4settings.getFieldByName("Email").AsString))
        {
            trEmail.Style.Clear();
        }
        else
        {
            trEmail.Style.Add("display", "none");
        }
    }
    #endregion

    #region Events

    #region Pageevents

    protected void Page_Load(object sender, EventArgs e)
    {
        // Must come first, because every method below reads lpwebfrontend.
        lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

        // Clears the messages on each request, so no error carried in view state appears again.
        lblError.Visible = false;
        lblError.Text = "";
        lblInfo.Visible = false;
        lblInfo.Text = "";

        //Sessionchecking
        try
        {
            // A missing Session["Username"] makes ToString throw NullReferenceException, which the
            // catch sends to the same login transfer.
            if (Session["Username"].ToString() == "") Server.Transfer("Login.aspx?timeout=true");
        }
        catch (NullReferenceException)
        {
            Server.Transfer("Login.aspx?timeout=true");
        }

        log.Info("ChangePassword.aspx");

        Master.Theme = 2;
        this.Session["ShowLPWASSidebar"] = "true";

        // Has to run before the !IsPostBack block, so the flags are set on postbacks as well.
        Disabling();

        if (!IsPostBack)
        {
            if (Request.Params["action"] == "manage")
            {
                bManageUser = true;
                this.ddlUsers.Visible = true;
            }
            else
            {
                bManageUser = false;
                this.ddlUsers.Visible = false;
            }

            // bManageUser must be set before this line, because the UserId setter uses it to build
            // the links.
            UserId = Request.Params["idUser"];

            FillLabels();
            FillControls();
        }
    }

    #endregion

    #region Link Events

    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("ChngPwd.Save called");
        Save();
    }

    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("ChngPwd.Cancel called");

        // Leaving is blocked while a password change is required; the user gets an error message
        // instead of the transfer.
        if (!lpwebfrontend.IsPasswordRequired)
        {
            Server.Transfer("Tools.aspx");
        }
        else
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", LanguageCollection.getTextForID(lpwebfrontend.Language, 2));
            lblError.Visible = true;
        }
    }

    protected void lbLogout_Click(object sender, EventArgs e)
    {
        log.Debug("Logout");
        // Abandon drops the session, including the LPWebFrontend object, before the user is sent
        // to the login page.
        this.Session.Abandon();
        Server.Transfer("Login.aspx");
    }

    #endregion

    #region Control Events

    /// <summary>
    /// The drop-down is visible only in manage mode, so bManageUser is set again here to keep
    /// action=manage in the rebuilt links. The account is looked up by username, and then the
    /// UserId setter looks it up again by its idUser.
    /// </summary>
    protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        log.Debug("ChngPwd.Userlist changed");
        bManageUser = true;

        lpwebfrontend.user4settings = lpwebfrontend.Users.GetByUsername(this.ddlUsers.SelectedValue);

        UserId = lpwebfrontend.user4settings.getFieldByName("idUser").AsString;

        if
        (
            lpwebfrontend.user4settings.getFieldByName("Username").AsString != ""
            &&
            lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString
        )
        {
            lblUser.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
        }
        else
        {
            lblUser.Text = "";
        }

        FillControls();
    }

    #endregion

    #endregion

    #region Functions

    /// <summary>
    /// Fails when the password is shorter than 5 characters, or when it contains the edited
    /// username in any letter case. For example, username "lab" and password "MyLab77": "mylab77"
    /// contains "lab" at index 2, so the password is rejected. On failure the method writes its own
    /// message into lblError.
    /// </summary>
    private Boolean ValidatePassword(string Value)
    {
        log.Debug("ChngPwd: ValidatePassword");
        Boolean bValid = true;

        if (Value.Length < 5)
        {
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 145);
            lblError.Visible = true;
            bValid = false;
        }
        else if (Value.ToLower().LastIndexOf(lpwebfrontend.user4settings.getFieldByName("Username").AsString.ToLower()) != -1)
        {
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 146);
            lblError.Visible = true;
            bValid = false;
        }

        return bValid;
    }

    #endregion
}
