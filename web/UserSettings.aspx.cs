/*
 * Lets a user view and edit their own settings (grid row count, date format, language and default
 * project), or another user's when the page is opened with action=manage. Page_Load takes the
 * session's LPWebFrontend and sends the request to the login page when the session has no
 * username. It also keeps an SJDBProperty in the session. On the first load it fills the labels,
 * sets UserId and then fills the combos and controls. All of these steps read and write the shared
 * lpwebfrontend.user4settings record. Save writes the control values back into that record and
 * stores it through dbp.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using log4net;

using MKLanguageCollection;

using LPWASInterface;
using PelteLin.NET;

public partial class UserSettings : System.Web.UI.Page
{
	private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	private string sUserID = "";

	/// <summary>
	/// The cast throws InvalidCastException if the page's master is not an ASMaster.
	/// </summary>
	public new ASMaster Master 
	{
		get { return (ASMaster)base.Master; }
	}

	/// <summary>
	/// Read from the session on every load, so user4settings persists across postbacks through the
	/// session, not through view state.
	/// </summary>
	private LPWebFrontend lpwebfrontend;
	/// <summary>
	/// The UserId setter reads this flag, so it must be set before UserId is assigned. It is a
	/// plain field and starts false on every request.
	/// </summary>
	private bool bManageUser;

	private string UserId
	{
		get
		{
			return sUserID;
		}
    // Assigning an ID also loads that user into user4settings and points both links at that user.
    set
    {
      sUserID = value;
      lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(sUserID);
      if (bManageUser)
      {
        // With manage mode and idUser 7, the link becomes
        // ChangePassword.aspx?action=manage&idUser=7.
        hlChangePassword.NavigateUrl = "ChangePassword.aspx?action=manage&idUser=" + sUserID;

        hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?action=manage&idUser=" + sUserID;
      }
      else
      {
        hlChangePassword.NavigateUrl = "ChangePassword.aspx?idUser=" + sUserID;
        
        hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?idUser=" + sUserID;
      }
    }
	}
	
  /// <summary>
  /// Taken from or put into the session in Page_Load. Save passes it to storeInRecord.
  /// </summary>
  SJDBProperty dbp;
	
	/// <summary>
	/// Stores only when the row count parses. Page_Load cleared lblError, so its visibility here
	/// means the parse failed.
	/// </summary>
	private void Save()
	{
		int count = 0;
		// Input such as "abc" or "3000000000" throws. The exception is logged and shown, and
		// nothing is stored.
		try { count = Convert.ToInt32(TextBoxGridItemsCount.Text, 10); }
		catch (Exception ex) 
		{ 
			log.Error("Error converting " + TextBoxGridItemsCount.Text + " to int32: ", ex);
			lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", LanguageCollection.getTextForID(lpwebfrontend.Language, 79), LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
			lblError.Visible = true;
		}
		if (!lblError.Visible)
		{
			lpwebfrontend.user4settings.getFieldByName("GridRowCount").AsInteger = count; 
			lpwebfrontend.user4settings.getFieldByName("DateFormat").AsString = DropDownListDateFormat.SelectedValue;
			lpwebfrontend.user4settings.getFieldByName("Language").AsString = ddlLanguages.SelectedValue;
			lpwebfrontend.user4settings.getFieldByName("DefaultProject").AsString = ddlDefaultProject.SelectedValue;
			// The result of storeInRecord chooses between the info text (ID 281) and the error
			// text (ID 282).
			if (lpwebfrontend.user4settings.storeInRecord(dbp))
			{
				lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 281);
				lblInfo.Visible = true;
			}
			else
			{
				lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 282);
				lblError.Visible = true;
			}
		}
	}

	/// <summary>
	/// Every text comes from the language collection for lpwebfrontend.Language.
	/// </summary>
	private void FillLabels()
	{
		log.Debug("UsrSets.FillLabels called");

		lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
		hlChangePassword.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 10);
		hlCustomizeViewAndModifyScreen.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
		lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
		lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 151);
		lbSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
		lbCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
		lblGridItemsCount.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 79) + ":";
		lblDateFormat.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 81) + ":";
		lblReqInfo.Text = " = " + LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
		lblLanguage.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 206) + ":";
		lblDefaultProject.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 364);
		// Reuses the label set above with its colon removed, so this line must stay after the
		// lblGridItemsCount assignment.
		rfvGridItemsCount.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblGridItemsCount.Text.Replace(":",""));
	}

	/// <summary>
	/// Both lists are rebuilt and then selected from the values stored in user4settings.
	/// </summary>
	private void FillCombos()
	{
		System.Web.UI.WebControls.ListItem objItem;

		ddlLanguages.Items.Clear();
		for (int i = 0; i < LanguageCollection.Languages.Count; i++)
		{
			objItem = new ListItem();
			objItem.Value = LanguageCollection.Languages[i].TagName;
			objItem.Text = LanguageCollection.Languages[i].Name;
			ddlLanguages.Items.Add(objItem);
		}
		// Setting SelectedValue to a value that is not in the list throws. The empty catch keeps
		// the page loading when the stored language is unknown.
		try { ddlLanguages.SelectedValue = lpwebfrontend.user4settings.getFieldByName("Language").AsString; }
		catch (Exception) {}

		lpwebfrontend.FillProjectCombo(ddlDefaultProject, true, false, false);
		// The first entry is selected before the stored value is tried, so an unknown default
		// project leaves the first entry selected.
		ddlDefaultProject.SelectedIndex = 0;
		try { ddlDefaultProject.SelectedValue = lpwebfrontend.user4settings.getFieldByName("DefaultProject").AsString; }
		catch (Exception) {}
	}

	/// <summary>
	/// Each date-format option shows today's date in that format. Day and month are not
	/// zero-padded, so day 5 of month 3 shows as 3/5, 5/3 and 5.3.
	/// </summary>
	private void FillControls()
	{
		log.Debug("UsrSets.FillControls called");

		ListItem objItem;
		string sDay = DateTime.Now.Day.ToString();
		string sMonth = DateTime.Now.Month.ToString();
		string sYear = DateTime.Now.Year.ToString();
		DropDownListDateFormat.Items.Clear();
		objItem = new ListItem();
		objItem.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 183) + ": " + sMonth + "/" + sDay + "/" + sYear;
		objItem.Value = "MM/DD/YYYY";
		DropDownListDateFormat.Items.Add(objItem);
		objItem = new ListItem();
		objItem.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 184) + ": " + sDay + "/" + sMonth + "/" + sYear;
		objItem.Value = "DD/MM/YYYY";
		DropDownListDateFormat.Items.Add(objItem);
		objItem = new ListItem();
		objItem.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 185) + ": " + sDay + "." + sMonth + "." + sYear;
		objItem.Value = "DD.MM.YYYY";
		DropDownListDateFormat.Items.Add(objItem);
		try { DropDownListDateFormat.SelectedValue = lpwebfrontend.user4settings.getFieldByName("DateFormat").AsString; }
		catch (Exception) {}
		TextBoxGridItemsCount.Text = lpwebfrontend.user4settings.getFieldByName("GridRowCount").AsString; 
		// The target user's name is shown only when that name is non-empty and differs from the
		// logged-in user's.
		if (lpwebfrontend.user4settings.getFieldByName("Username").AsString != "" && lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString)
			lblUser.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
		else
			lblUser.Text = "";
		ddlUsers.Items.Clear();
		for (int i = 0; i < lpwebfrontend.Users.Count; i++)
		{
			ddlUsers.Items.Add(lpwebfrontend.Users[i].getFieldByName("Username").AsString);
		}
    ddlUsers.SelectedValue = lpwebfrontend.user4settings.getFieldByName("Username").AsString; 
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

		lblError.Visible = false;
		lblError.Text = "";
		lblInfo.Visible = false;
		lblInfo.Text = "";
		try 
		{
			// A missing session entry makes ToString throw NullReferenceException, which leads to
			// the same login transfer as an empty name.
			if (Session["Username"].ToString() == "")
			{
				Server.Transfer("Login.aspx?timeout=true");
			}
		}
		catch (NullReferenceException) 
		{
			Server.Transfer("Login.aspx?timeout=true");
		}
		
			log.Info("UserSettings.aspx");

		Master.Theme = 2;
		Session["ShowLPWASSidebar"] = "true";

		// Built once per session from the AS3 connection string and then reused.
		dbp = Session["dbp"] as SJDBProperty;
		if (dbp == null)
		{
			dbp = new SJDBProperty("",ConfigurationManager.ConnectionStrings["AS3"].ConnectionString);
			Session["dbp"] = dbp;
		}
		// Postbacks skip this block and rely on the controls' posted state and on the session.
		if (!IsPostBack)
		{
			FillLabels();
			if (Request.Params["action"] == "manage") 
			{
				bManageUser = true;
				ddlUsers.Visible = true;
			}
			else
			{
				bManageUser = false;
				ddlUsers.Visible = false;
			}
			// Must come before FillCombos and FillControls, because both read the user4settings
			// record that this assignment loads.
			UserId = Request.Params["idUser"];
			FillCombos();
			FillControls();
		}
	}

	protected void lbSave_Click(object sender, EventArgs e)
	{
		log.Debug("UsrSets.Save called");
		Save();
	}

	protected void lbCancel_Click(object sender, EventArgs e)
	{
		log.Debug("UsrSets.Cancel called");
		// Leaves without storing anything. Edits stay only in the controls.
		Server.Transfer("Tools.aspx");
	}

	/// <summary>
	/// The flag is set before UserId is assigned, so the setter builds the manage-form links. The
	/// user is found by name and then reloaded by ID through the setter.
	/// </summary>
	protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
	{
		log.Debug("UsrSets.SelectedIndexChanged called");
		bManageUser = true;
		lpwebfrontend.user4settings = lpwebfrontend.Users.GetByUsername(ddlUsers.SelectedValue);
		UserId = lpwebfrontend.user4settings.getFieldByName("idUser").AsString;
		if (lpwebfrontend.user4settings.getFieldByName("Username").AsString != "" && lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString)
			lblUser.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
		else
			lblUser.Text = "";
		FillCombos();
		FillControls();
	}
}
