/*
 * Lets a user choose which fields the info boxes of requests and activations show. Each field in
 * FieldTextIDs becomes a checkbox labelled with its text in the user's language. A box is checked
 * unless its label occurs in the stored DisplayFieldsWASRequest string. The first load picks the
 * user into lpwebfrontend.user4settings. On save, that same session object writes the labels of
 * the unchecked boxes back. A missing LPWebFrontend in the session sends the request to the login
 * page.
 */
using System;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using LPWASInterface;
using MKLanguageCollection;
using PelteLin.NET;

/// <summary>
/// "Customize view": which fields the info boxes of requests and activations show to a user. The labels of
/// the fields left out are kept in the user's DisplayFieldsWASRequest, where the info boxes look for them.
/// </summary>
public class DisplayFields : Page
{
	/// <summary>
	/// Text ids of the selectable fields, in the order their checkboxes appear.
	/// </summary>
	private static readonly int[] FieldTextIDs = { 85, 44, 45, 39, 97, 38, 98, 99, 46, 100, 68, 96, 95, 69, 37, 35, 70, 36, 71, 87, 88, 135 };

	protected Label lblHeader;
	protected Label lblSubHeader;
	protected Label lblUser;
	protected Label lblError;
	protected Label lblInfo;
	protected CheckBoxList cblFields;
	protected LinkButton lbSave;
	protected LinkButton lbCancel;

	private LPWebFrontend lpwebfrontend;

	public new ASMaster Master
	{
		get { return (ASMaster)base.Master; }
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		// The session object is the only link to the logged-in user. Without it, the page
		// transfers to Login with the timeout message.
		lpwebfrontend = Session["LPWebFrontend"] as LPWebFrontend;
		if (lpwebfrontend == null)
		{
			Server.Transfer("Login.aspx?timeout=true");
			return;
		}
		Master.Theme = 2;
		Session["ShowLPWASSidebar"] = "true";
		lblError.Visible = false;
		lblInfo.Visible = false;
		if (!IsPostBack)
		{
			// Set only on the first load. lbSave_Click later saves through this same session
			// object.
			lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(Request.Params["idUser"]);
			string language = lpwebfrontend.Language;
			string hidden = lpwebfrontend.user4settings.getFieldByName("DisplayFieldsWASRequest").AsString;
			lblHeader.Text = LanguageCollection.getTextForID(language, 28);
			lblSubHeader.Text = LanguageCollection.getTextForID(language, 84);
			lblUser.Text = " " + LanguageCollection.getTextForID(language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
			lbSave.Text = LanguageCollection.getTextForID(language, 72);
			lbCancel.Text = LanguageCollection.getTextForID(language, 34);
			foreach (int id in FieldTextIDs)
			{
				ListItem item = new ListItem(LanguageCollection.getTextForID(language, id));
				// Stored and compared values are labels in the current language, not ids.
				item.Selected = hidden.IndexOf(item.Text) == -1;
				cblFields.Items.Add(item);
			}
		}
	}

	protected void lbSave_Click(object sender, EventArgs e)
	{
		// Joins the unchecked labels with commas. For example, only "Licence ID" unchecked gives
		// "Licence ID", and two unchecked fields give "A,B".
		string hidden = "";
		foreach (ListItem item in cblFields.Items)
		{
			if (!item.Selected)
				hidden += (hidden == "" ? "" : ",") + item.Text;
		}
		lpwebfrontend.user4settings.getFieldByName("DisplayFieldsWASRequest").AsString = hidden;
		// Uses the connection Login kept in the session, or builds one from the "AS3" connection
		// string when the session has none.
		SJDBProperty dbp = Session["dbp"] as SJDBProperty ?? new SJDBProperty("", ConfigurationManager.ConnectionStrings["AS3"].ConnectionString);
		// storeInRecord reports success as a bool. It picks between the saved message and the
		// error message.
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

	protected void lbCancel_Click(object sender, EventArgs e)
	{
		Server.Transfer("Tools.aspx");
	}
}
