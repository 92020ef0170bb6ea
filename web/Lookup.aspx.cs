/*
 * Customer lookup window. It lists tblCustomerInfo rows whose name contains the search text,
 * sorted by name. The row picked is stored in the session as "id|name", and the window is closed.
 * It only works while the session holds both an LPWebFrontend and a LookupField. Otherwise it
 * sends the request to the login page.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using LPWASInterface;
using MKLanguageCollection;

/// <summary>
/// The lookup window that clLookup.PrepareLookup prepares: finds customers of tblCustomerInfo by a part of
/// their name (QuickFind) and hands the one picked back through the session ("LookupResult": "id|name")
/// to the page that opened it.
/// </summary>
public class Lookup : Page
{
	protected TextBox tbFind;
	protected Button btnFind;
	protected ListBox lbxCustomers;
	protected Button btnSelect;

	protected void Page_Load(object sender, EventArgs e)
	{
		LPWebFrontend lpwebfrontend = Session["LPWebFrontend"] as LPWebFrontend;
		// LookupField must be set before this window opens. Without it, or without a logged-in
		// user, the page goes to the login page.
		if (lpwebfrontend == null || Session["LookupField"] == null)
		{
			Server.Transfer("Login.aspx?timeout=true");
			return;
		}
		btnFind.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 9);
		btnSelect.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 12);
		// On first load tbFind is empty, so the pattern "%%" lists every customer.
		if (!IsPostBack)
			Find();
	}

	protected void btnFind_Click(object sender, EventArgs e)
	{
		Find();
	}

	protected void btnSelect_Click(object sender, EventArgs e)
	{
		// Without a selection nothing is stored and the window stays open.
		if (lbxCustomers.SelectedItem == null)
			return;
		// The value is the customer id and the text is its name. For example, id 7 and "Acme" give
		// "7|Acme".
		Session["LookupResult"] = lbxCustomers.SelectedValue + "|" + lbxCustomers.SelectedItem.Text;
		// Tells the opening window, if there is one, that the result is ready, then closes this
		// window.
		ClientScript.RegisterStartupScript(GetType(), "done", "if (window.opener) { window.opener.lookupDone(); } window.close();", true);
	}

	private void Find()
	{
		// Clears the list so that each search shows only its own matches.
		lbxCustomers.Items.Clear();
		using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["AS3"].ConnectionString))
		{
			SqlCommand cmd = new SqlCommand("SELECT idCustomerInfo, Customername FROM tblCustomerInfo WHERE Customername LIKE @Find ORDER BY Customername", cnn);
			// Wraps the search text in % so it matches anywhere in the name.
			cmd.Parameters.AddWithValue("@Find", "%" + tbFind.Text + "%");
			cnn.Open();
			using (SqlDataReader reader = cmd.ExecuteReader())
			{
				while (reader.Read())
					lbxCustomers.Items.Add(new ListItem(reader.GetString(1), reader.GetInt32(0).ToString()));
			}
		}
	}
}
